/*
 * Converts an `HttpRequestMessage` into a Rebex `HttpRequest`. The request is created from the
 * URI, method, user agent and timeout. Content headers are copied first, then request headers, and
 * finally the buffered body is written to the request stream. `ToHttpRequest` is a blocking
 * wrapper around the async conversion.
 */
using Evtalor.Common;
using System.Net.Http;
using System.Threading.Tasks;
using Rebex.Net;
using System.Net.Http.Headers;
using Evtalor.RuntimeSupport;
using NodaTime;

namespace System.Net.Http
{
    public static partial class HttpRequestMessageExtensions
    {
        internal static async Task<HttpRequest> ToHttpRequestAsync(
            this HttpRequestMessage request,
            string userAgent = null,
            Duration? timeout = default)
        {
            Guard.NotNull(request);

            // A null or blank user agent is replaced with the value from
            // `RuntimeSupportMetadata.GetExecutingAssemblyVersion`.
            userAgent = userAgent.OrIfNullOrWhiteSpace(RuntimeSupportMetadata.GetExecutingAssemblyVersion);

            HttpRequest converted = RebexHelper.CreateRequest(request.RequestUri, request.Method.Method, userAgent, timeout);

            // Fill request body
            byte[] data = null;
            if (request.Content != null)
            {
                // The body is buffered in full so it can be written only after every header has
                // been added.
                data = await request.Content.ReadAsByteArrayAsync();

                // Content headers such as Content-Type live on `Content.Headers`, not
                // `request.Headers`, so they are copied separately.
                foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<string>> header in request.Content.Headers)
                {
                    string key = header.Key;
                    foreach (string value in header.Value)
                    {
                        converted.Headers.Add(key, value);
                    }
                }
            }

            // HTTP headers.
            if (request.Headers != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<string>> header in request.Headers)
                {
                    string key = header.Key;
                    foreach (string value in header.Value)
                    {
                        converted.Headers.Add(key, value);
                    }
                }
            }

            // The request stream is opened only after all headers are in place. Requests without
            // content never open it.
            if (data != null)
            {
                using (System.IO.Stream stream = converted.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }

            return converted;
        }

        internal static HttpRequest ToHttpRequest(
            this HttpRequestMessage request,
            string userAgent = null,
            Duration? timeout = default)
        {
            // Runs the async conversion on a thread-pool thread and blocks on it, so its awaits do
            // not depend on the caller's synchronization context.
            return Task.Run(async () => await request.ToHttpRequestAsync(userAgent, timeout)).GetAwaiter().GetResult();
        }
    }
}
