/*
 * Wraps a Rebex `HttpResponse` as a `System.Net.Http` `HttpResponseMessage`. The constructor
 * copies the status code, reason phrase, protocol version and originating request. `Populate` must
 * be called afterwards to buffer the body and copy the headers. Disposing the message also
 * disposes the wrapped response.
 */
using Rebex.Net;
using System;
using System.Net.Http;
using System.Threading;

namespace Evtalor.Common;

public class CustomResponseMessage : HttpResponseMessage
{
    /// <summary>
    /// Kept so that `Populate` can read the body and headers later and `Dispose` can release the
    /// response.
    /// </summary>
    private readonly HttpResponse _response;

    internal CustomResponseMessage(
        HttpResponse response,
        HttpRequestMessage request)
        : base(response.StatusCode)
    {
        _response = response;

        RequestMessage = request;
        ReasonPhrase = response.StatusDescription;
        Version = response.ProtocolVersion;
    }

    internal CustomResponseMessage Populate(CancellationToken cancellationToken)
    {
        // The body is read before any header is copied, so `Content` already exists when
        // `AddHeader` falls back to content headers.
        Content = _response.GetByteArrayContent(cancellationToken);

        if (_response.Headers != null)
        {
            for (int i = 0; i < _response.Headers.Count; i++)
            {
                string key = _response.Headers.GetKey(i);
                string[] values =_response.Headers.GetValues(i);
                if (values != null)
                {
                    foreach (string value in values)
                    {
                        AddHeader(key, value);
                    }
                }
                else
                {
                    // A header with no values is still added, with a null value.
                    AddHeader(key, null);
                }
            }
        }

        return this;
    }

    private void AddHeader(string name, string value)
    {
        // Headers the response collection rejects (for example content headers such as
        // Content-Type) go to `Content.Headers` instead. A failure there is ignored silently.
        if (!Headers.TryAddWithoutValidation(name, value))
        {
            if (Content != null)
            {
                Content.Headers.TryAddWithoutValidation(name, value);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        _response.DisposeWithoutException();
        base.Dispose(disposing);
    }
}
