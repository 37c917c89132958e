/*
 * Blocks on ReadAsStreamAsync through a thread-pool task, rethrowing its exception unwrapped
 * rather than as AggregateException.
 */
using System.IO;
using System.Threading.Tasks;

namespace System.Net.Http;

public static class HttpContentExtensions
{

	public static Stream ReadAsStream(this HttpContent content)
	{
		return Task.Run(() => content.ReadAsStreamAsync()).GetAwaiter().GetResult();
	}
}
