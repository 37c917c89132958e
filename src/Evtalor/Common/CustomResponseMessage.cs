/*
 * Wraps a Rebex HttpResponse as an HttpResponseMessage. The constructor copies the status code,
 * reason phrase and protocol version. Populate must then be called to read the body and copy the
 * headers, because AddHeader's content-header fallback needs Content to exist. The message owns
 * the wrapped response and disposes of it together with itself.
 */
using System;
using System.Net.Http;
using System.Threading;
using Rebex.Net;

namespace Evtalor.Common
{
    public class CustomResponseMessage : HttpResponseMessage
    {
        private readonly HttpResponse _response;

        internal CustomResponseMessage(HttpResponse response, HttpRequestMessage request) : base(response.StatusCode)
        {
            _response = response;
            RequestMessage = request;
            ReasonPhrase = response.StatusDescription;
            Version = response.ProtocolVersion;
        }

        internal CustomResponseMessage Populate(CancellationToken cancellationToken)
        {
            // The whole body is buffered into memory before any header is copied, so that Content
            // is set when AddHeader needs it.
            Content = _response.GetByteArrayContent(cancellationToken);

            if (_response.Headers != null)
            {
                for (var index = 0; index < _response.Headers.Count; index++)
                {
                    var key = _response.Headers.GetKey(index);
                    var values = _response.Headers.GetValues(index);

                    if (values != null)
                    {
                        foreach (var value in values)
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
            // Response headers reject content headers such as Content-Type, so a rejected header
            // is retried on Content.Headers; if both collections reject it, the header is dropped
            // silently.
            if (!Headers.TryAddWithoutValidation(name, value) && Content != null)
            {
                Content.Headers.TryAddWithoutValidation(name, value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Runs whatever the value of disposing is, and releases the Rebex response before the
            // base message.
            _response.DisposeWithoutException();
            base.Dispose(disposing);
        }
    }
}
