/*
 * Sends HttpClient requests through Rebex instead of the framework's own HTTP stack. SendAsync
 * converts the HttpRequestMessage using the configured user agent and timeout, then gets the Rebex
 * response under the cancellation token and wraps it as an HttpResponseMessage. Error responses
 * that Rebex raises as a WebException carrying an HttpResponse are wrapped the same way, so
 * callers see the status code instead of an exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NodaTime;
using NodaTime.Extensions;
using Rebex.Net;
using Evtalor.RuntimeSupport;

namespace Evtalor.Common
{
    public class CustomMessageHandler : HttpMessageHandler
    {
        private readonly string _userAgent = null;
        /// <summary>
        /// Stays null when options or options.Timeout is absent; it is resolved against
        /// DefaultTimeout on every send.
        /// </summary>
        private readonly Duration? _timeout = null;

        /// <summary>
        /// A 100-second timeout is used when no timeout was configured.
        /// </summary>
        private static Duration DefaultTimeout = Duration.FromSeconds(100);

        internal CustomMessageHandler(BuildHttpClientOptions options)
        {
            if (options != null)
            {
                _userAgent = options.UserAgent;
                if (options.Timeout.HasValue)
                {
                    _timeout = options.Timeout.Value.ToDuration();
                }
            }
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                var resolvedTimeout = _timeout.GetValueOrDefault(DefaultTimeout);
                var converted = await request.ToHttpRequestAsync(_userAgent, resolvedTimeout);

                var response = converted.GetHttpResponse(cancellationToken);
                return response.ToHttpResponseMessage(request, cancellationToken);
            }
            catch (WebException ex) when (ex.Response is HttpResponse)
            {
                var response = (HttpResponse)ex.Response;
                return response.ToHttpResponseMessage(request, cancellationToken);
            }
        }
    }
}
