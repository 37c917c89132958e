using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Evtalor.Common;

namespace Rebex.Net
{
    /// <summary>
    /// Provides some extension methods for types that inherit from <see cref="HttpResponse"/>.
    /// </summary>
    public static class HttpResponseExtensions
    {
        /// <summary>
        /// Throws a <see cref="NullReferenceException"/> if the specified response is null. If the
        /// <see cref="HttpResponse.StatusCode"/> is not HTTP status code 200 (OK), then an
        /// <see cref="ApplicationException"/> is thrown.
        /// </summary>
        /// <param name="response">The <see cref="HttpResponse"/>.</param>
        /// <returns>The <see cref="HttpResponse"/>.</returns>
        /// <exception cref="NullReferenceException">
        /// The response object is null.
        /// </exception>
        /// <exception cref="ApplicationException">
        /// The response code is not 200 (OK).
        /// </exception>
        public static HttpResponse EnsureValid(this HttpResponse response)
        {
            if (response == null)
                throw new NullReferenceException("The response object is not set");

            if (response.StatusCode != HttpStatusCode.OK)
                throw new ApplicationException($"The response status is {response.StatusCode} ({response.StatusDescription})");

            return response;
        }

        /// <summary>
        /// Gets the MIME content type, if present, of this response.
        /// </summary>
        /// <param name="response">The <see cref="HttpResponse"/> from which the content type should
        /// be read.</param>
        /// <returns>The MIME content type if present; otherwise null.</returns>
        public static string GetContentType(this HttpResponse response)
        {
            if (response != null && !response.ContentType.IsNullOrWhiteSpace())
                return response.ContentType.Split(new[] { ';' })[0].Trim();

            return null;
        }

        /// <summary>
        /// Reads the character set text encoding via the <see cref="HttpResponse.ContentEncoding"/>
        /// property or content type declaration (examples: 'text/plain; charset=iso-8859-1' and
        /// 'text/plain;charset=iso-8859-1').
        ///
        /// If no character encoding is specified, the provided <paramref name="defaultEncoding"/>
        /// will be returned.
        /// </summary>
        /// <param name="response">The <see cref="HttpResponse"/> from which the text encoding should
        /// be read.</param>
        /// <param name="defaultEncoding">The <see cref="Encoding"/> to use if no encoding can be determined
        /// from the the specified response.</param>
        /// <returns>An re-usable <see cref="Encoding"/> if the character set could be read (and was
        /// supported); otherwise the specified <paramref name="defaultEncoding"/>.
        /// </returns>
        public static Encoding GetEncoding(this HttpResponse response, Encoding defaultEncoding = null)
        {
            var encoding = defaultEncoding;

            if (response != null)
            {
                var charset = response.ContentEncoding;

                if (charset.IsNullOrWhiteSpace())
                {
                    if (!response.ContentType.IsNullOrWhiteSpace())
                    {
                        var splits = response.ContentType.Split(new[] { ';', '=', ' ' });

                        var foundName = false;

                        foreach (var split in splits)
                        {
                            if (split.Equals("charset", StringComparison.OrdinalIgnoreCase))
                                foundName = true;

                            else if (foundName)
                            {
                                charset = split;
                                break;
                            }
                        }
                    }
                }

                if (!charset.IsNullOrWhiteSpace())
                {
                    try
                    {
                        encoding = Encoding.GetEncoding(charset);
                    }
                    catch (ArgumentException)
                    { }
                }
            }

            return encoding;
        }

        internal static HttpResponseMessage ToHttpResponseMessage(this HttpResponse response, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Guard.NotNull(response);

            var message = new Evtalor.Common.CustomResponseMessage(response, request);

            return message.Populate(cancellationToken);
        }

        internal static ByteArrayContent GetByteArrayContent(this HttpResponse response, CancellationToken cancellationToken)
        {
            Guard.NotNull(response);

            using (cancellationToken.Register(() => response.Close(), useSynchronizationContext: false))
            {
                try
                {
                    using (var mem = new MemoryStream())
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            stream.CopyTo(mem);
                        }

                        var content = mem.ToArray();
                        return new ByteArrayContent(content);
                    }
                }
                catch (Exception ex) when (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException("The HTTP request has been cancelled", ex);
                }
            }
        }
    }
}
