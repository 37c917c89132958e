/*
 * Adapts Rebex HTTP requests to the HttpClient pipeline. SendAsync turns each HttpRequestMessage
 * into a Rebex request that carries the stored user agent and timeout, runs it, and converts the
 * Rebex response back. A WebException that still carries an HttpResponse is turned into an
 * ordinary response message instead of being rethrown.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NodaTime;
using NodaTime.Extensions;
using Rebex.Net;

namespace Evtalor.RuntimeSupport;

public class CustomMessageHandler : HttpMessageHandler
{
    private static Duration DefaultTimeout = Duration.FromSeconds(100);

    private readonly string _userAgent;
    private readonly Duration? _timeout;

    internal CustomMessageHandler(BuildHttpClientOptions options)
    {
        if (options is not null)
        {
            _userAgent = options.UserAgent;

            if (options.Timeout.HasValue)
            {
                _timeout = options.Timeout.Value.ToDuration();
            }
        }
    }

    protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        try
        {
            // With no configured timeout, the 100-second default applies. A null options object
            // leaves the user agent unset as well.
            return (await request.ToHttpRequestAsync(_userAgent, _timeout ?? DefaultTimeout))
            .GetHttpResponse(cancellationToken)
            .ToHttpResponseMessage(request, cancellationToken);
        }
        catch (WebException ex) when (ex.Response is HttpResponse httpResponse)
        {
            return httpResponse.ToHttpResponseMessage(request, cancellationToken);
        }
    }
}
