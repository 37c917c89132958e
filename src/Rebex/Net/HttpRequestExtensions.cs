using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Evtalor.Common;

namespace Rebex.Net
{
    /// <summary>
    /// Provides some extension methods for types that inherit from <see cref="HttpRequest"/>.
    /// </summary>
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// Gets the HTTP response of the specified request and performs basic validation, throwing an
        /// <see cref="OperationCanceledException"/> if cancellation is requested.
        /// </summary>
        /// <param name="request">The <see cref="HttpRequest"/> from which the <see cref="HttpResponse"/> is to
        /// be obtained.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that controls when the operation
        /// should be cancelled.</param>
        /// <returns>The <see cref="HttpResponse"/> that relates to the specified request.</returns>
        /// <exception cref="WebException">The request failed due to a request error.</exception>
        /// <exception cref="OperationCanceledException">
        /// Cancellation was requested (via the <see cref="CancellationToken"/>).
        /// </exception>
        /// <exception cref="InvalidCastException">
        /// The response object is not of an expected type.
        /// </exception>
        public static HttpResponse GetHttpResponse(this HttpRequest request, CancellationToken cancellationToken)
        {
            Guard.NotNull(request);

            using (cancellationToken.Register(() => request.Abort(), useSynchronizationContext: false))
            {
                try
                {
                    var response = request.GetResponse();

                    if (response is HttpResponse httpResponse)
                        return httpResponse;

                    var actualType = response.GetType();

                    throw new InvalidCastException("The returned response was not of the expected type: " + actualType.FullName);
                }
                catch (Exception ex) when (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException("The HTTP request has been cancelled", ex);
                }
            }
        }

        /// <summary>
        /// Adds an 'Authorization' HTTP header for the specified request, representing the provided access token
        /// as a 'Bearer' token.
        /// </summary>
        /// <param name="request">The <see cref="HttpRequest"/> to which the token header should be added.</param>
        /// <param name="accessToken">The access token value.</param>
        /// <returns>The <see cref="HttpRequest"/>, with the new header added.</returns>
        public static HttpRequest WithAccessToken(this HttpRequest request, string accessToken)
        {
            request.Headers.Add("Authorization", "Bearer " + accessToken);
            return request;
        }

        /// <summary>
        /// Downloads the content of the response as a string, provided the response specified the content type
        /// 'text/plain'. If cancellation is requested, an <see cref="OperationCanceledException"/> will be thrown.
        /// </summary>
        /// <param name="request">The <see cref="HttpRequest"/> from which the response is to be obtained.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that controls when the operation
        /// should be cancelled.</param>
        /// <returns>The content of the response as a string if the content type specified was 'text/plain'; otherwise
        /// null.</returns>
        /// <exception cref="OperationCanceledException">
        /// Cancellation was requested (via the <see cref="CancellationToken"/>).
        /// </exception>
        public static string DownloadContentAsString(this HttpRequest request, CancellationToken cancellationToken)
        {
            Guard.NotNull(request);

            string result = null;

            using (var response = request.GetHttpResponse(cancellationToken))
            {
                var contentType = response.EnsureValid().GetContentType();

                if (contentType != null && contentType.Equals("text/plain", StringComparison.OrdinalIgnoreCase))
                {
                    var encoding = response.GetEncoding(defaultEncoding: Encoding.UTF8);

                    using (var stream = response.GetResponseStream())
                    using (var buffer = new MemoryStream())
                    {
                        stream.CopyTo(buffer);
                        result = encoding.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
                    }
                }

                cancellationToken.ThrowIfCancellationRequested();
            }

            return result;
        }
    }
}
