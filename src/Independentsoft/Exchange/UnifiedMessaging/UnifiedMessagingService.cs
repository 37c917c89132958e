/*
 * Calls Exchange Web Services unified messaging operations. Each public method forwards to a
 * private implementation, which checks its arguments, builds a SOAP body element in the messages
 * namespace and posts it through SendRequest. SendRequest wraps that body in an envelope whose
 * header carries the requested server version, the optional mailbox culture and the optional
 * impersonation. It then sends it on a new HttpWebRequest configured from this instance's fields.
 * Replies are read by static parsers that scan the XML for the expected response element, and
 * operations with no result just dispose the response. A WebException goes through
 * ParseWebException, which turns an XML error reply with status 500 into a
 * ServiceRequestException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace Independentsoft.Exchange.UnifiedMessaging
{
    public class UnifiedMessagingService
    {
        private bool sendChunked;
        private bool unsafeAuthenticatedConnectionSharing;
        /// <summary>
        /// Request timeout in milliseconds, handed to HttpWebRequest.Timeout; 100000 is 100
        /// seconds.
        /// </summary>
        private int timeout = 100000;
        private bool keepAlive = true;
        private bool preAuthenticate = true;
        private bool allowAutoRedirect = true;
        private bool allowWriteStreamBuffering = true;
        /// <summary>
        /// Endpoint for every request; it must be set before any operation is called, because
        /// SendRequest passes it straight to WebRequest.Create.
        /// </summary>
        private string url;
        /// <summary>
        /// Optional; when not null, it is escaped and sent as MailboxCulture in every request
        /// header.
        /// </summary>
        private string mailboxCulture;
        private WebProxy proxy;
        private ICredentials credentials;
        /// <summary>
        /// Optional; when set, its ToXml output goes into every request header after the culture.
        /// </summary>
        private Identity exchangeImpersonation;
        private Encoding requestEncoding = Encoding.UTF8;
        /// <summary>
        /// Written into the RequestServerVersion header of every request via
        /// EnumUtil.ParseRequestServerVersion.
        /// </summary>
        private RequestServerVersion requestServerVersion = RequestServerVersion.Exchange2007SP1;
        /// <summary>
        /// One container shared by every request from this instance, so cookies the server sets on
        /// one call are sent on the next. Setting it to null leaves requests without a container.
        /// </summary>
        private CookieContainer cookieContainer = new CookieContainer();
        private X509Certificate clientCertificate;

        public bool AllowAutoRedirect
        {
            get { return allowAutoRedirect; }
            set { allowAutoRedirect = value; }
        }

        public bool AllowWriteStreamBuffering
        {
            get { return allowWriteStreamBuffering; }
            set { allowWriteStreamBuffering = value; }
        }

        public bool SendChunked
        {
            get { return sendChunked; }
            set { sendChunked = value; }
        }

        public bool PreAuthenticate
        {
            get { return preAuthenticate; }
            set { preAuthenticate = value; }
        }

        public bool KeepAlive
        {
            get { return keepAlive; }
            set { keepAlive = value; }
        }

        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        public CookieContainer CookieContainer
        {
            get { return cookieContainer; }
            set { cookieContainer = value; }
        }

        public X509Certificate ClientCertificate
        {
            get { return clientCertificate; }
            set { clientCertificate = value; }
        }

        public bool UnsafeAuthenticatedConnectionSharing
        {
            get { return unsafeAuthenticatedConnectionSharing; }
            set { unsafeAuthenticatedConnectionSharing = value; }
        }

        public ICredentials Credentials
        {
            get { return credentials; }
            set { credentials = value; }
        }

        public WebProxy Proxy
        {
            get { return proxy; }
            set { proxy = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public Encoding RequestEncoding
        {
            get { return requestEncoding; }
            set { requestEncoding = value; }
        }

        public Identity ExchangeImpersonation
        {
            get { return exchangeImpersonation; }
            set { exchangeImpersonation = value; }
        }

        public RequestServerVersion RequestServerVersion
        {
            get { return requestServerVersion; }
            set { requestServerVersion = value; }
        }

        public string MailboxCulture
        {
            get { return mailboxCulture; }
            set { mailboxCulture = value; }
        }

        public UnifiedMessagingService()
        {
            // Assigns the process-wide ServicePointManager callback. Constructing any instance
            // therefore changes server certificate checks for every HTTPS request in the
            // application domain, not only this service's, and the last assignment wins.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationCallBack);

        }

        /// <summary>
        /// Sets only the endpoint; credentials stay null until assigned, and SendRequest passes
        /// that null to the request.
        /// </summary>
        public UnifiedMessagingService(string url)
            : this()
        {
            this.url = url;
        }

        public UnifiedMessagingService(string url, ICredentials credentials)
            : this()
        {
            this.url = url;
            this.credentials = credentials;
        }

        /// <summary>
        /// Builds and sends one POST and returns the live response, which the caller owns and must
        /// dispose; every caller here does so with a using block. Settings are read from the fields
        /// at call time, so a property change affects only later calls. HTTP error statuses surface
        /// from GetResponse as a WebException and propagate to the caller.
        /// </summary>
        private HttpWebResponse SendRequest(string requestBody)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;

            try
            {
                // WebRequest.Create throws for a null or malformed url.
                request = (HttpWebRequest)WebRequest.Create(url);

                request.Method = "POST";
                request.AllowAutoRedirect = allowAutoRedirect;
                request.SendChunked = sendChunked;
                request.AllowWriteStreamBuffering = allowWriteStreamBuffering;
                request.PreAuthenticate = preAuthenticate;
                request.KeepAlive = keepAlive;
                request.Timeout = timeout;
                request.Credentials = credentials;
                request.ContentType = "text/xml; charset=utf-8";
                request.UserAgent = "Exchange Web Services .NET 3.0, www.ewsvendor.example";

                // Assigned only when set, so without a configured proxy the request keeps the
                // framework's default proxy.
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }

                request.UnsafeAuthenticatedConnectionSharing = unsafeAuthenticatedConnectionSharing;

                if (cookieContainer != null)
                {
                    request.CookieContainer = cookieContainer;
                }

                // Each call creates a new request, so the certificate is added once per request
                // and never accumulates.
                if (clientCertificate != null)
                {
                    request.ClientCertificates.Add(clientCertificate);
                }

                // The header always carries RequestServerVersion first; MailboxCulture and then
                // the impersonation XML follow only when set.
                string soapHeader = "<soap:Header>";
                soapHeader += "<t:RequestServerVersion Version=\"" + EnumUtil.ParseRequestServerVersion(requestServerVersion) + "\"/>";

                if (mailboxCulture != null)
                {
                    // The culture text is escaped because the header is assembled by string
                    // concatenation; the Identity.ToXml output below is inserted as it is.
                    soapHeader += "<t:MailboxCulture>" + Util.EncodeEscapeCharacters(mailboxCulture) + "</t:MailboxCulture>";
                }

                if (exchangeImpersonation != null)
                {
                    soapHeader += exchangeImpersonation.ToXml();
                }

                soapHeader += "</soap:Header>";

                string soap = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                // Only the soap and t prefixes are declared here; each body element declares the
                // messages namespace as its own default.
                soap += "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"  xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
                soap += soapHeader;
                soap += "<soap:Body>";
                soap += requestBody;
                soap += "</soap:Body>";
                soap += "</soap:Envelope>";

                // ContentLength must equal the bytes written below, which is the UTF-8 byte count
                // and not the string length. For example, a body containing "é" adds two bytes for
                // that one character.
                byte[] requestBuffer = Encoding.UTF8.GetBytes(soap);
                request.ContentLength = requestBuffer.Length;

                // Disposing the request stream finishes the upload before GetResponse is called.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(requestBuffer, 0, requestBuffer.Length);
                }

                response = (HttpWebResponse)request.GetResponse();
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }

            return response;
        }

        public UnifiedMessagingProperties GetUnifiedMessagingProperties()
        {
            return GetUnifiedMessagingPropertiesImplementation();
        }

        /// <summary>
        /// Sends an empty GetUMProperties element and returns the parsed properties, or null if the
        /// reply has no GetUMPropertiesResponse element.
        /// </summary>
        private UnifiedMessagingProperties GetUnifiedMessagingPropertiesImplementation()
        {
            string requestBody = "<GetUMProperties xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"/>";

            UnifiedMessagingProperties result;

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        result = ParseUnifiedMessagingProperties(responseStream);
                    }
                }
            }
            catch (WebException exception)
            {
                // A SOAP fault reply becomes a ServiceRequestException; any other web error comes
                // back as the same WebException and is thrown again from here.
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        public string PlayOnPhone(string entryId, string dialString)
        {
            return PlayOnPhoneImplementation(entryId, dialString);
        }

        /// <summary>
        /// Both arguments are required and are escaped into the entryId and DialString elements.
        /// The result is the text of PlayOnPhoneResponse, or null if no such element appears at
        /// depth 3.
        /// </summary>
        private string PlayOnPhoneImplementation(string entryId, string dialString)
        {
            if (entryId == null) { throw new ArgumentNullException("entryId"); }
            if (dialString == null) { throw new ArgumentNullException("dialString"); }

            string requestBody = "<PlayOnPhone xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">";
            // Element names differ in case between operations (entryId, DialString, dialString)
            // and are sent exactly as written.
            requestBody += "<entryId>" + Util.EncodeEscapeCharacters(entryId) + "</entryId>";
            requestBody += "<DialString>" + Util.EncodeEscapeCharacters(dialString) + "</DialString>";
            requestBody += "</PlayOnPhone>";

            string result = null;

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        result = ParsePlayOnPhone(responseStream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        public string PlayOnPhoneGreeting(GreetingType greetingType, string dialString)
        {
            return PlayOnPhoneGreetingImplementation(greetingType, dialString);
        }

        /// <summary>
        /// Only dialString is checked; greetingType is an enum and is not validated here.
        /// </summary>
        private string PlayOnPhoneGreetingImplementation(GreetingType greetingType, string dialString)
        {
            if (dialString == null) { throw new ArgumentNullException("dialString"); }

            string requestBody = "<PlayOnPhoneGreeting xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">";
            // The greeting type is written through EnumUtil.ParseGreetingType without escaping,
            // unlike the string arguments.
            requestBody += "<GreetingType>" + EnumUtil.ParseGreetingType(greetingType) + "</GreetingType>";
            requestBody += "<DialString>" + Util.EncodeEscapeCharacters(dialString) + "</DialString>";
            requestBody += "</PlayOnPhoneGreeting>";

            string result = null;

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        result = ParsePlayOnPhoneGreeting(responseStream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        public void SetPlayOnPhoneDialString(string dialString)
        {
            SetPlayOnPhoneDialStringImplementation(dialString);
        }

        /// <summary>
        /// Sends the new dial string and discards the reply.
        /// </summary>
        private void SetPlayOnPhoneDialStringImplementation(string dialString)
        {
            if (dialString == null) { throw new ArgumentNullException("dialString"); }

            string requestBody = "<SetPlayOnPhoneDialString xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">";
            requestBody += "<dialString>" + Util.EncodeEscapeCharacters(dialString) + "</dialString>";
            requestBody += "</SetPlayOnPhoneDialString>";

            try
            {
                // No body is read: a reply that raises no WebException counts as success, and the
                // using block only releases the connection.
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetTelephoneAccessFolderEmail(string folderId)
        {
            SetTelephoneAccessFolderEmailImplementation(folderId);
        }

        private void SetTelephoneAccessFolderEmailImplementation(string folderId)
        {
            if (folderId == null) { throw new ArgumentNullException("folderId"); }

            string requestBody = "<SetTelephoneAccessFolderEmail xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">";
            // folderId is sent inside base64FolderID exactly as given, after escaping; no base64
            // encoding happens here.
            requestBody += "<base64FolderID>" + Util.EncodeEscapeCharacters(folderId) + "</base64FolderID>";
            requestBody += "</SetTelephoneAccessFolderEmail>";

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Disconnect(string callId)
        {
            DisconnectImplementation(callId);
        }

        private void DisconnectImplementation(string callId)
        {
            // callId is required; the reply body is not read.
            if (callId == null) { throw new ArgumentNullException("callId"); }

            string requestBody = "<Disconnect xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">";
            requestBody += "<CallId>" + Util.EncodeEscapeCharacters(callId) + "</CallId>";
            requestBody += "</Disconnect>";

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public CallInfo GetCallInfo(string callId)
        {
            return GetCallInfoImplementation(callId);
        }

        /// <summary>
        /// Returns a CallInfo built from the GetCallInfoResponse element at depth 3, or null if the
        /// reply has none.
        /// </summary>
        private CallInfo GetCallInfoImplementation(string callId)
        {
            if (callId == null) { throw new ArgumentNullException("callId"); }

            string requestBody = "<GetCallInfo xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">";
            requestBody += "<CallId>" + Util.EncodeEscapeCharacters(callId) + "</CallId>";
            requestBody += "</GetCallInfo>";

            CallInfo result = null;

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        result = ParseCallInfo(responseStream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        public void SetOutOfOffice(bool enable)
        {
            SetOutOfOfficeImplementation(enable);
        }

        private void SetOutOfOfficeImplementation(bool enable)
        {
            // The flag is written as the literal "true" or "false"; bool.ToString would give
            // "True".
            string status = "false";

            if (enable)
            {
                status = "true";
            }

            string requestBody = "<SetOofStatus xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">";
            requestBody += "<status>" + status + "</status>";
            requestBody += "</SetOofStatus>";

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetMissedCallNotification(bool enable)
        {
            SetMissedCallNotificationImplementation(enable);
        }

        private void SetMissedCallNotificationImplementation(bool enable)
        {
            string status = "false";

            if (enable)
            {
                status = "true";
            }

            // Same request shape as SetOofStatus, with a status element holding "true" or "false".
            string requestBody = "<SetMissedCallNotificationEnabled xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">";
            requestBody += "<status>" + status + "</status>";
            requestBody += "</SetMissedCallNotificationEnabled>";

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool IsUnifiedMessagingEnabled()
        {
            return IsUnifiedMessagingEnabledImplementation();
        }

        private bool IsUnifiedMessagingEnabledImplementation()
        {
            string requestBody = "<IsUMEnabled xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"/>";

            // Stays false when the reply holds no matching element.
            bool result = false;

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        result = ParseIsUnifiedMessagingEnabled(responseStream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        public void ResetPin()
        {
            ResetPinImplementation();
        }

        private void ResetPinImplementation()
        {
            // Empty request element; success is judged only by the absence of a WebException.
            string requestBody = "<ResetPIN xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"/>";

            try
            {
                using (HttpWebResponse response = SendRequest(requestBody))
                {
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestBody);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Scans every node to the end of the stream. A match is an IsUMEnabledResponse start
        /// element at Depth 3, three levels below the document's root element. Its text is parsed
        /// with bool.Parse: an empty value keeps false, and any value other than true or false
        /// throws FormatException. If more than one element matches, the last one wins.
        /// </summary>
        private static bool ParseIsUnifiedMessagingEnabled(Stream stream)
        {
            bool result = false;

            XmlTextReader xmlReader = new XmlTextReader(stream);
            xmlReader.DtdProcessing = DtdProcessing.Prohibit;

            while (xmlReader.Read())
            {
                if (xmlReader.Depth == 3 && xmlReader.IsStartElement() && xmlReader.LocalName == "IsUMEnabledResponse" && xmlReader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string value = xmlReader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        result = bool.Parse(value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The CallInfo constructor receives the reader positioned on the matched element and reads
        /// from there; the outer loop then carries on from wherever it leaves the reader.
        /// </summary>
        private static CallInfo ParseCallInfo(Stream stream)
        {
            CallInfo result = null;

            XmlTextReader xmlReader = new XmlTextReader(stream);
            xmlReader.DtdProcessing = DtdProcessing.Prohibit;

            while (xmlReader.Read())
            {
                if (xmlReader.Depth == 3 && xmlReader.IsStartElement() && xmlReader.LocalName == "GetCallInfoResponse" && xmlReader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    result = new CallInfo(xmlReader);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the direct text of PlayOnPhoneResponse at depth 3, or null when none is found;
        /// the last match wins.
        /// </summary>
        private static string ParsePlayOnPhone(Stream stream)
        {
            string result = null;

            XmlTextReader xmlReader = new XmlTextReader(stream);
            xmlReader.DtdProcessing = DtdProcessing.Prohibit;

            while (xmlReader.Read())
            {
                if (xmlReader.Depth == 3 && xmlReader.IsStartElement() && xmlReader.LocalName == "PlayOnPhoneResponse" && xmlReader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    result = xmlReader.ReadString();
                }
            }

            return result;
        }

        /// <summary>
        /// Same scan as ParsePlayOnPhone, matching PlayOnPhoneGreetingResponse instead.
        /// </summary>
        private static string ParsePlayOnPhoneGreeting(Stream stream)
        {
            string result = null;

            XmlTextReader xmlReader = new XmlTextReader(stream);
            xmlReader.DtdProcessing = DtdProcessing.Prohibit;

            while (xmlReader.Read())
            {
                if (xmlReader.Depth == 3 && xmlReader.IsStartElement() && xmlReader.LocalName == "PlayOnPhoneGreetingResponse" && xmlReader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    result = xmlReader.ReadString();
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the other parsers this one has no depth check, so a GetUMPropertiesResponse start
        /// element at any depth matches. UnifiedMessagingProperties consumes nodes up to that
        /// element's closing tag, and the outer Read continues past it.
        /// </summary>
        private static UnifiedMessagingProperties ParseUnifiedMessagingProperties(Stream stream)
        {
            UnifiedMessagingProperties result = null;

            XmlTextReader xmlReader = new XmlTextReader(stream);
            xmlReader.DtdProcessing = DtdProcessing.Prohibit;

            while (xmlReader.Read())
            {
                if (xmlReader.IsStartElement() && xmlReader.LocalName == "GetUMPropertiesResponse" && xmlReader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    result = new UnifiedMessagingProperties(xmlReader);
                }
            }

            return result;
        }

        /// <summary>
        /// Converts only when there is an HTTP response with status 500, a ContentLength other than
        /// zero and a content type containing "text/xml". An unknown length of -1 therefore still
        /// qualifies. A 401 reply, or a 500 with an HTML body, returns the original WebException.
        /// The request body is passed on so the new exception can carry it.
        /// </summary>
        private static Exception ParseWebException(WebException webException, string requestBody)
        {
            HttpWebResponse response = webException.Response as HttpWebResponse;

            if (response != null && response.StatusCode == HttpStatusCode.InternalServerError &&
                response.ContentLength != 0 && response.ContentType != null && response.ContentType.IndexOf("text/xml") > -1)
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        reader.DtdProcessing = DtdProcessing.Prohibit;
                        // The ServiceRequestException constructor reads the fault from the reader
                        // before the using blocks dispose the reader and the response stream.
                        return new ServiceRequestException(reader, requestBody, webException);
                    }
                }
            }

            return webException;
        }

        /// <summary>
        /// Accepts a server certificate only when the framework reported no policy errors. A name
        /// mismatch, an untrusted chain or a missing certificate therefore makes the TLS handshake
        /// fail.
        /// </summary>
        private static bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
