/*
 * Synchronous helpers over Rebex `HttpRequest`. `GetHttpResponse` sends the request, aborting it
 * if the token is cancelled and turning the resulting failure into an
 * `OperationCanceledException`. `DownloadContentAsString` builds on it: it requires a 200 status
 * and decodes the body only for text/plain. `WithAccessToken` adds a bearer Authorization header
 * and returns the request for chaining.
 */
using Evtalor.Common;
using System;
using Rebex.Net;
using System.IO;
using System.Text;
using System.Threading;

namespace Rebex.Net;

public static class HttpRequestExtensions
{
    /// <summary>
    /// Returns the contents of a given request as a string.
    /// </summary>
    /// <param name="request">The object from which to read the contents.</param>
    /// <returns>The contents of the request, or null if unsupported.</returns>
    public static string DownloadContentAsString(this HttpRequest request, CancellationToken cancellationToken)
    {
        Guard.NotNull(request);

        string result = null;
        using HttpResponse response = request.GetHttpResponse(cancellationToken);
        // `EnsureValid` throws for any status other than 200, so error responses never reach the
        // content-type check.
        string contentType = response.EnsureValid().GetContentType();
        // Any other content type returns null without reading the body.
        if (contentType != null && contentType.Equals("text/plain", StringComparison.OrdinalIgnoreCase))
        {
            // Uses the charset from the response and falls back to UTF-8 when it is missing or
            // unknown.
            Encoding encoding = response.GetEncoding(Encoding.UTF8);
            using (var stream = response.GetResponseStream())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                result = encoding.GetString(buffer.ToArray());
            }
        }

        // A cancellation that came in while the body was being read still ends in an exception,
        // even though the text is already decoded.
        cancellationToken.ThrowIfCancellationRequested();

        return result;
    }

    public static HttpRequest WithAccessToken(this HttpRequest request, string accessToken)
    {
        request.Headers.Add("Authorization", "Bearer " + accessToken);
        return request;
    }

    public static HttpResponse GetHttpResponse(this HttpRequest request, CancellationToken cancellationToken)
    {
        Guard.NotNull(request);

        // The registration is disposed when the method returns, so a later cancellation can no
        // longer abort a request that has already completed.
        using var ctr = cancellationToken.Register(() => request.Abort());

        try
        {
            var response = request.GetResponse();

            if (response is HttpResponse result)
            {
                return result;
            }

            var type = response.GetType();

            throw new InvalidCastException("The returned response was not of the expected type: " + type.FullName);
        }
        catch (Exception ex) when (cancellationToken.IsCancellationRequested)
        {
            throw new OperationCanceledException("The HTTP request has been cancelled", ex);
        }
    }
}
