/*
 * Extension helpers that attach a User-Agent header to a request fluently and read the header back
 * as text.
 */
using Evtalor.Common;

namespace System.Net.Http;

public static partial class HttpRequestMessageExtensions
{
    public static HttpRequestMessage WithUserAgent(this HttpRequestMessage request, string? userAgent)
    {
        Guard.NotNull(request);
        // NOTE: Do not use userAgent.NotNullNorWhiteSpace()!

        if (!userAgent.IsNullOrWhiteSpace())
        {
            // ParseAdd throws a FormatException if the text is not a valid product list, so a
            // malformed agent string fails here.
            request.Headers.UserAgent.ParseAdd(userAgent);
        }

        return request;
    }

    public static string? GetUserAgent(this HttpRequestMessage? request)
    {
        // A null request yields null instead of throwing.
        if (request != null)
            return request.Headers.UserAgent.ToString();
        return null;
    }
}
