/*
 * Adds a blocking Send that runs SendAsync on the thread pool and waits; GetResult rethrows the
 * original exception, not AggregateException.
 */
using System.Threading;
using System.Threading.Tasks;

namespace System.Net.Http;

public static partial class HttpClientExtensions
{
	public static HttpResponseMessage Send(this HttpClient client, HttpRequestMessage request, CancellationToken cancellationToken)
	{
		return Task.Run(() => client.SendAsync(request, cancellationToken)).GetAwaiter().GetResult();
	}
}
