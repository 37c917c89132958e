/*
 * Reading helpers for Rebex `HttpResponse`. `EnsureValid` rejects non-200 responses.
 * `GetContentType` and `GetEncoding` pull the media type and charset out of the headers.
 * `ToHttpResponseMessage` converts the response into a `CustomResponseMessage` and populates it,
 * and that population buffers the body through `GetByteArrayContent`. Cancellation in the
 * buffering step closes the response and surfaces as an `OperationCanceledException`.
 */
using Evtalor.Common;
using System;
using Rebex.Net;
using System.Net;
using Evtalor.RuntimeSupport;
using System.Net.Http;
using System.IO;
using System.Text;
using System.Threading;

namespace Rebex.Net;

public static class HttpResponseExtensions
{
    /// <summary>
    /// Ensures the response is valid.
    /// </summary>
    /// <param name="response">The response instance.</param>
    /// <returns>
    /// The given response.
    /// </returns>
    /// <exception cref="ApplicationException">The status code was not <see cref="HttpStatusCode.OK"/>.</exception>
    /// <exception cref="NullReferenceException">The response was <see langword="null" />.</exception>
    public static HttpResponse EnsureValid(this HttpResponse response)
    {
        if (response == null)
        {
            throw new NullReferenceException("The response object is not set");
        }

        // Only 200 passes; other success codes such as 201 or 204 also throw.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            throw new ApplicationException($"The response status is {response.StatusCode} ({response.StatusDescription})");
        }

        return response;
    }

    /// <summary>
    /// Gets the response content type, or null if it's not set.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <returns>The content type.</returns>
    public static string GetContentType(this HttpResponse response)
    {
        if (response != null && !response.ContentType.IsNullOrWhiteSpace())
        {
            // Keeps only the first segment before any parameters, trimmed. A null or blank
            // ContentType returns null.
            return response.ContentType.Split(StringSplitConstants.SemiColon)[0].Trim();
        }

        return null;
    }

    /// <summary>
    /// Gets the response encoding, or the default if not set.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="defaultEncoding">The default encoding to use.</param>
    /// <returns>The encoding.</returns>
    public static Encoding GetEncoding(this HttpResponse response, Encoding defaultEncoding = null)
    {
        // The default can be null, in which case a response without a usable charset yields null.
        Encoding result = defaultEncoding;
        if (response != null)
        {
            var encodingName = response.ContentEncoding;
            // An explicit `ContentEncoding` takes precedence. The Content-Type parameters are
            // scanned only when it is blank.
            if (encodingName.IsNullOrWhiteSpace() && !response.ContentType.IsNullOrWhiteSpace())
            {
                var parts = response.ContentType.Split(StringSplitConstants.SemiColonEqualsAndSpace);
                var ready = false;
                // The token right after one equal to "charset" (case-insensitive) is taken as the
                // name. If that token is empty, the blank check below keeps the default.
                foreach (var part in parts)
                {
                    if (part.Equals("charset", StringComparison.OrdinalIgnoreCase))
                    {
                        ready = true;
                        continue;
                    }

                    if (ready)
                    {
                        encodingName = part;
                        break;
                    }
                }
            }
            if (!encodingName.IsNullOrWhiteSpace())
            {
                try
                {
                    // An unknown name makes `Encoding.GetEncoding` throw `ArgumentException`. That
                    // is swallowed and the default is returned.
                    result = Encoding.GetEncoding(encodingName);
                }
                catch (ArgumentException)
                {
                }
            }
        }

        return result;
    }

    internal static HttpResponseMessage ToHttpResponseMessage(
        this HttpResponse response,
        HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        Guard.NotNull(response);

        // The constructor only copies the status line; `Populate` reads the body and headers, and
        // needs the token for that.
        CustomResponseMessage converted = new(response, request);
        return converted.Populate(cancellationToken);
    }

    internal static ByteArrayContent GetByteArrayContent(this HttpResponse response, CancellationToken cancellationToken)
    {
        Guard.NotNull(response);

        // Closing the response on cancellation interrupts `CopyTo` below, and its exception is
        // turned into an `OperationCanceledException`.
        using var ctr = cancellationToken.Register(() => response.Close());

        try
        {
            using MemoryStream stream = new();
            using Stream responseStream = response.GetResponseStream();
            responseStream.CopyTo(stream);
            // The whole body is held in memory before it is wrapped.
            return new ByteArrayContent(stream.ToArray());
        }
        catch (Exception ex) when (cancellationToken.IsCancellationRequested)
        {
            throw new OperationCanceledException("The HTTP request has been cancelled", ex);
        }
    }
}
