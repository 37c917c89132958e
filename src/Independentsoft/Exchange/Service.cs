using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Rebex.Net;
using Rebex.Security.Certificates;
using Rebex.Security.Cryptography;

namespace Independentsoft.Exchange
{
    public partial class Service
    {
		private bool sendChunked = false;
        private string url;
		private string mailboxCulture;
        private ICredentials credentials;
        private Identity exchangeImpersonation;
        private X509Certificate clientCertificate;
        private TimeZoneDefinition timeZoneContext;
        private string connectionGroupName;
        private OAuthToken oAuthToken;

        private int timeout = 100000;
        private bool keepAlive = true;
        private bool preAuthenticate = true;
        private bool allowAutoRedirect = true;
        private bool allowWriteStreamBuffering = true;

        private CookieContainer cookieContainer = new CookieContainer();
		private System.Text.Encoding requestEncoding = System.Text.Encoding.UTF8;

		private RequestServerVersion requestServerVersion = RequestServerVersion.Exchange2007SP1;
		private DateTimePrecision dateTimePrecision = DateTimePrecision.None;
		private IDictionary<String, String> headers = new Dictionary<String, String>();

		private string userAgent = "Exchange Web Services .NET 3.0, www.ews-library.example";

        public Service()
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationCallBack);
        }

        public Service(String url) :
            this()
        {
            this.url = url;
        }

        public Service(String url, ICredentials credentials) :
            this()
        {
            this.url = url;
            this.credentials = credentials;
        }

        public Service(String url, ICredentials credentials, String userAgent) :
            this(url, credentials)
        {
            if (!String.IsNullOrEmpty(userAgent))
            {
                this.userAgent = userAgent;
            }
        }
		
        private Rebex.Net.HttpResponse SendRequest(String requestBody)
        {
            Rebex.Net.HttpRequest request = null;
            Rebex.Net.HttpResponse response = null;

            try
            {
                request = Evtalor.RuntimeSupport.RebexHelper.CreateRequest(url, null, null, default(NodaTime.Duration?));
                request.Method = "POST";
                request.AllowAutoRedirect = allowAutoRedirect;
                request.SendChunked = sendChunked;
                request.AllowWriteStreamBuffering = allowWriteStreamBuffering;
                request.PreAuthenticate = preAuthenticate;
                request.KeepAlive = keepAlive;
                request.Timeout = timeout;
                request.Credentials = credentials;
                request.ContentType = "text/xml; charset=utf-8";
                request.UserAgent = userAgent;
                request.ConnectionGroupName = connectionGroupName;

                if (oAuthToken?.AccessToken != null)
                {
                    request.Headers.Add("Authorization", "Bearer " + oAuthToken.AccessToken);
                }
                
                foreach (String headerName in headers.Keys)
                {
                    request.Headers.Add(headerName, headers[headerName]);
                }

                if (cookieContainer != null)
                {
                    request.CookieContainer = cookieContainer;
                }

                if (clientCertificate != null)
                {
                    request.ClientCertificates.Add((Certificate)clientCertificate);
                }

                String header = "<soap:Header>";

                header += "<t:RequestServerVersion Version=\"" + EnumUtil.ParseRequestServerVersion(requestServerVersion) + "\"/>";

				if(mailboxCulture != null)
				{
					header += "<t:MailboxCulture>" + Util.EncodeEscapeCharacters(mailboxCulture) + "</t:MailboxCulture>";
				}
				
                if (exchangeImpersonation != null)
                {
                    header += exchangeImpersonation.ToXml();
                }

				if (timeZoneContext != null)
				{
					header += "<t:TimeZoneContext>" + timeZoneContext.ToXml("TimeZoneDefinition") + "</t:TimeZoneContext>";
				}

				if (dateTimePrecision != DateTimePrecision.None)
				{
					header += "<t:DateTimePrecision>" + EnumUtil.ParseDateTimePrecision(dateTimePrecision) + "</t:DateTimePrecision>";
				}

                header += "</soap:Header>";

                String requestMessage = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"  xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

                requestMessage += header;
                requestMessage += "<soap:Body>";
                requestMessage += requestBody;
                requestMessage += "</soap:Body>";
                requestMessage += "</soap:Envelope>";

                byte[] data = Encoding.UTF8.GetBytes(requestMessage);

                request.ContentLength = data.Length;

                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }

                response = (Rebex.Net.HttpResponse)request.GetResponse();
            }
            catch (Exception)
            {
                throw;
            }

            return response;
        }

        /// <summary>
        /// Gets free busy and suggestion information for one or more users during a specified time period. 
        /// </summary>
        /// <param name="mailbox">Mailbox to get availability for.</param>
        /// <param name="timeZone">Collection of time zone data.</param>
        /// <param name="suggestionsViewOptions">Use this element to specify options that control what type of suggestions are returned and when the suggestions expire.</param>
        /// <returns>Returns free busy and suggestion information for one or more users during a specified time period toghether with time zone data.</returns>
        public AvailabilityResponse GetAvailability(MailboxData mailbox, SerializableTimeZone timeZone, SuggestionsViewOptions suggestionsViewOptions)
        {
            return GetAvailability(mailbox, timeZone, null, suggestionsViewOptions);
        }

        /// <summary>
        /// Gets free busy and suggestion information for one or more users during a specified time period. 
        /// </summary>
        /// <param name="mailbox">Mailbox to get availability for.</param>
        /// <param name="timeZone">Collection of time zone data.</param>
        /// <param name="freeBusyViewOptions">Use this element to specify options that control the contents and time frame of free busy information that is returned.</param>
        /// <returns>Returns free busy and suggestion information for one or more users during a specified time period toghether with time zone data.</returns>
        public AvailabilityResponse GetAvailability(MailboxData mailbox, SerializableTimeZone timeZone, FreeBusyViewOptions freeBusyViewOptions)
        {
            return GetAvailability(mailbox, timeZone, freeBusyViewOptions, null);
        }

        /// <summary>
        /// Gets free busy and suggestion information for one or more users during a specified time period. 
        /// </summary>
        /// <param name="mailbox">Mailbox to get availability for.</param>
        /// <param name="timeZone">Collection of time zone data.</param>
        /// <param name="freeBusyViewOptions">Use this element to specify options that control the contents and time frame of free busy information that is returned.</param>
        /// <param name="suggestionsViewOptions">Use this element to specify options that control what type of suggestions are returned and when the suggestions expire.</param>
        /// <returns>Returns free busy and suggestion information for one or more users during a specified time period toghether with time zone data.</returns>
        public AvailabilityResponse GetAvailability(MailboxData mailbox, SerializableTimeZone timeZone, FreeBusyViewOptions freeBusyViewOptions, SuggestionsViewOptions suggestionsViewOptions)
	    {
            IList<MailboxData> mailboxes = new List<MailboxData>();
            mailboxes.Add(mailbox);

            return GetAvailability(mailboxes, timeZone, freeBusyViewOptions, suggestionsViewOptions);
	    }

        /// <summary>
        /// Gets free busy and suggestion information for one or more users during a specified time period. 
        /// </summary>
        /// <param name="mailboxes">Mailboxes to get availability for.</param>
        /// <param name="timeZone">Collection of time zone data.</param>
        /// <param name="suggestionsViewOptions">Use this element to specify options that control what type of suggestions are returned and when the suggestions expire.</param>
        /// <returns>Returns free busy and suggestion information for one or more users during a specified time period toghether with time zone data.</returns>
        public AvailabilityResponse GetAvailability(IList<MailboxData> mailboxes, SerializableTimeZone timeZone, SuggestionsViewOptions suggestionsViewOptions)
        {
            return GetAvailability(mailboxes, timeZone, null, suggestionsViewOptions);
        }

        /// <summary>
        /// Gets free busy and suggestion information for one or more users during a specified time period. 
        /// </summary>
        /// <param name="mailboxes">Mailboxes to get availability for.</param>
        /// <param name="timeZone">Collection of time zone data.</param>
        /// <param name="freeBusyViewOptions">Use this element to specify options that control the contents and time frame of free busy information that is returned.</param>
        /// <returns>Returns free busy and suggestion information for one or more users during a specified time period toghether with time zone data.</returns>
        public AvailabilityResponse GetAvailability(IList<MailboxData> mailboxes, SerializableTimeZone timeZone, FreeBusyViewOptions freeBusyViewOptions)
        {
            return GetAvailability(mailboxes, timeZone, freeBusyViewOptions, null);
        }

        /// <summary>
        /// Gets free busy and suggestion information for one or more users during a specified time period. 
        /// </summary>
        /// <param name="mailboxes">Mailboxes to get availability for.</param>
        /// <param name="timeZone">Collection of time zone data.</param>
        /// <param name="freeBusyViewOptions">Use this element to specify options that control the contents and time frame of free busy information that is returned.</param>
        /// <param name="suggestionsViewOptions">Use this element to specify options that control what type of suggestions are returned and when the suggestions expire.</param>
        /// <returns>Returns free busy and suggestion information for one or more users during a specified time period toghether with time zone data.</returns>
        public AvailabilityResponse GetAvailability(IList<MailboxData> mailboxes, SerializableTimeZone timeZone, FreeBusyViewOptions freeBusyViewOptions, SuggestionsViewOptions suggestionsViewOptions)
        {
            return GetAvailabilityImplementation(mailboxes, timeZone, freeBusyViewOptions, suggestionsViewOptions);
        }

        private AvailabilityResponse GetAvailabilityImplementation(IList<MailboxData> mailboxes, SerializableTimeZone timeZone, FreeBusyViewOptions freeBusyViewOptions, SuggestionsViewOptions suggestionsViewOptions)
        {
            if (mailboxes == null)
            {
                throw new ArgumentNullException("mailboxes");
            }

            String request = "<GetUserAvailabilityRequest xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (timeZone != null)
            {
                request += timeZone.ToXml();
            }

            request += "<MailboxDataArray>";

            for (int i = 0; i < mailboxes.Count; i++)
            {
                request += mailboxes[i].ToString();
            }

            request += "</MailboxDataArray>";

            if (freeBusyViewOptions != null)
            {
                request += freeBusyViewOptions.ToXml();
            }

            if (suggestionsViewOptions != null)
            {
                request += suggestionsViewOptions.ToXml();
            }

            request += "</GetUserAvailabilityRequest>";

            AvailabilityResponse availabilityResponse;

            try
            {
                using (HttpResponse response = SendRequest(request))
                {
                    using (var stream = response.GetResponseStream())
                    {
                        availabilityResponse = new AvailabilityResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            if (availabilityResponse.FreeBusyResponses.Count == 1 && availabilityResponse.FreeBusyResponses[0].ResponseClass == ResponseClass.Error)
            {
                String responseCode = EnumUtil.ParseResponseCode(availabilityResponse.FreeBusyResponses[0].ResponseCode);
                String message = availabilityResponse.FreeBusyResponses[0].Message;
                String xmlMessage = availabilityResponse.FreeBusyResponses[0].XmlMessage;
                ServerVersionInfo serverVersionInfo = availabilityResponse.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
            }
            else if (availabilityResponse.FreeBusyResponses.Count == 0 && availabilityResponse.SuggestionsResponse != null && availabilityResponse.SuggestionsResponse.ResponseClass == ResponseClass.Error)
            {
                String responseCode = EnumUtil.ParseResponseCode(availabilityResponse.SuggestionsResponse.ResponseCode);
                String message = availabilityResponse.SuggestionsResponse.Message;
                String xmlMessage = availabilityResponse.SuggestionsResponse.XmlMessage;
                ServerVersionInfo serverVersionInfo = availabilityResponse.SuggestionsResponse.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
            }

            return availabilityResponse;
        }

        /// <summary>
        /// Gets the current out-of-office status for a specified user. 
        /// </summary>
        /// <param name="emailAddress">The email address of the contact that will be checked for out-of-office status.</param>
        /// <returns>Returns out-of-office response.</returns>
        public OutOfOfficeResponse GetOutOfOffice(String emailAddress)
        {
            EmailAddress address = new EmailAddress(emailAddress);
            return GetOutOfOffice(address);
        }

        /// <summary>
        /// Gets the current out-of-office status for a specified user. 
        /// </summary>
        /// <param name="emailAddress">Email address of the contact that will be checked for out-of-office status.</param>
        /// <returns>Returns out-of-office response.</returns>
        public OutOfOfficeResponse GetOutOfOffice(EmailAddress emailAddress)
        {
            return GetOutOfOfficeImplementation(emailAddress);
        }

        private OutOfOfficeResponse GetOutOfOfficeImplementation(EmailAddress emailAddress)
        {
            if (emailAddress == null)
            {
                throw new ArgumentNullException("emailAddress");
            }

            String request = "<GetUserOofSettingsRequest xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            request += emailAddress.ToXml("Mailbox");
            request += "</GetUserOofSettingsRequest>";

            OutOfOfficeResponse outOfOfficeResponse;

            try
            {
                using (HttpResponse response = SendRequest(request))
                {
                    using (var stream = response.GetResponseStream())
                    {
                        outOfOfficeResponse = new OutOfOfficeResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            if (outOfOfficeResponse.ResponseClass == ResponseClass.Error)
            {
                String responseCode = EnumUtil.ParseResponseCode(outOfOfficeResponse.ResponseCode);
                String message = outOfOfficeResponse.Message;
                String xmlMessage = outOfOfficeResponse.XmlMessage;
                ServerVersionInfo serverVersionInfo = outOfOfficeResponse.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
            }

            return outOfOfficeResponse;
        }

        /// <summary>
        /// Sets the out-of-office status for a specified user. 
        /// </summary>
        /// <param name="outOfOffice">Out-of-office settings for a user.</param>
        /// <param name="emailAddress">Email address of the contact.</param>
        /// <returns>Returns set out-of-office response.</returns>
        public Response SetOutOfOffice(OutOfOffice outOfOffice, String emailAddress)
        {
            EmailAddress address = new EmailAddress(emailAddress);
            return SetOutOfOffice(outOfOffice, address);
        }

        /// <summary>
        /// Sets the out-of-office status for a specified user. 
        /// </summary>
        /// <param name="outOfOffice">Out-of-office settings for a user.</param>
        /// <param name="emailAddress">Email address of the contact.</param>
        /// <returns>Returns set out-of-office response.</returns>
        public Response SetOutOfOffice(OutOfOffice outOfOffice, EmailAddress emailAddress)
        {
            return SetOutOfOfficeImplementation(outOfOffice, emailAddress);
        }

        private Response SetOutOfOfficeImplementation(OutOfOffice outOfOffice, EmailAddress emailAddress)
        {
            if (outOfOffice == null)
            {
                throw new ArgumentNullException("outOfOffice");
            }

            if (emailAddress == null)
            {
                throw new ArgumentNullException("emailAddress");
            }

            String request = "<SetUserOofSettingsRequest xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            request += emailAddress.ToXml("Mailbox");
            request += outOfOffice.ToXml();
            request += "</SetUserOofSettingsRequest>";

            Response response;

            try
            {
                using (HttpResponse httpResponse = SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        response = ParseResponse(stream, "SetUserOofSettingsResponse")[0];
                    }
                }
            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                String message = response.Message;
                String xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// Converts push notification byte array to SendNotification response.
        /// </summary>
        /// <param name="buffer">Byte array to parse.</param>
        /// <returns>Returns SendNotification response</returns>
        public SendNotificationResponse ParseSendNotificationResponse(Byte[] buffer)
		{
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

			SendNotificationResponse sendNotificationResponse = null;

			String message = requestEncoding.GetString(buffer, 0, buffer.Length);

			int index = message.IndexOf("\r\n\r\n");

			String xml = message.Substring(index+4);

			if (xml != null && xml.Length > 10)
			{
				XmlTextReader reader = new XmlTextReader(new MemoryStream(requestEncoding.GetBytes(xml)));
				reader.XmlResolver = null;

				while (reader.Read())
				{
					if (reader.IsStartElement() && reader.LocalName == "SendNotificationResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
					{
						sendNotificationResponse = new SendNotificationResponse(reader);
					}
				}
			}

			return sendNotificationResponse;
		}

        /// <summary>
        /// Retrieves events that are generated by using the Subscribe operation. 
        /// </summary>
        /// <param name="subscribeResponse">Pull subscription response.</param>
        /// <returns>Returns response that contains information about events related to the user's mailbox.</returns>
		public GetEventsResponse GetEvents(SubscribeResponse subscribeResponse)
        {
            if (subscribeResponse == null)
            {
                throw new ArgumentNullException("subscribeResponse");
            }

            return GetEvents(subscribeResponse.SubscriptionId, subscribeResponse.Watermark);
		}

        /// <summary>
        /// Retrieves events that are generated by using the Subscribe operation. 
        /// </summary>
        /// <param name="subscriptionId">Subscription id. Every call to the Subscribe operation returns a unique subscription identifier.</param>
        /// <param name="watermark">Watermark.</param>
        /// <returns>Returns response that contains information about events related to the user's mailbox.</returns>
		public GetEventsResponse GetEvents(String subscriptionId, String watermark)
        {
            return GetEventsImplementation(subscriptionId, watermark);
        }

        private GetEventsResponse GetEventsImplementation(String subscriptionId, String watermark)
        {
            if (subscriptionId == null)
            {
                throw new ArgumentNullException("subscriptionId");
            }

            if (watermark == null)
            {
                throw new ArgumentNullException("watermark");
            }

			String request = "<GetEvents xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

			request += "<SubscriptionId>" + Util.EncodeEscapeCharacters(subscriptionId) + "</SubscriptionId>";
			request += "<Watermark>" + Util.EncodeEscapeCharacters(watermark) + "</Watermark>";

            request += "</GetEvents>";

            GetEventsResponse getEventsResponse;

            try
            {
                using (HttpResponse response = SendRequest(request))
                {
                    using (var stream = response.GetResponseStream())
                    {
                        getEventsResponse = new GetEventsResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            if (getEventsResponse.ResponseClass == ResponseClass.Error)
            {
                String responseCode = EnumUtil.ParseResponseCode(getEventsResponse.ResponseCode);
                String message = getEventsResponse.Message;
                String xmlMessage = getEventsResponse.XmlMessage;
                ServerVersionInfo serverVersionInfo = getEventsResponse.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
            }

            return getEventsResponse;
		}

        /// <summary>
        /// Gets response streem that contains events of specified subscription ids. Connection timeout is 30 minutes.
        /// </summary>
        /// <param name="subscriptionIds">A semicolon-separated list of subscription ids.</param>
        /// <returns>Returns response stream that contains events of specified subscriptions. </returns>
        public Stream GetStreamingEvents(String subscriptionIds)
        {
            return GetStreamingEvents(subscriptionIds, 30);
        }

        /// <summary>
        /// Gets response streem that contains events of specified subscription ids. 
        /// </summary>
        /// <param name="subscriptionIds">A semicolon-separated list of subscription ids.</param>
        /// <param name="connectionTimeout">The amount of time, in minutes, before the response stream is closed out.  Maximum value is 30 minutes, not longer.</param>
        /// <returns>Returns response stream that contains events of specified subscriptions. </returns>
        public Stream GetStreamingEvents(String subscriptionIds, Int32 connectionTimeout)
        {
            IList<String> ids = new List<String>();
            ids.Add(subscriptionIds);

            return GetStreamingEvents(ids, connectionTimeout);
        }

        /// <summary>
        /// Gets response streem that contains events of specified subscription ids. Connection timeout is 30 minutes.
        /// </summary>
        /// <param name="subscriptionIds">List of subscription ids.</param>
        /// <returns>Returns response stream that contains events of specified subscriptions. </returns>
        public Stream GetStreamingEvents(IList<String> subscriptionIds)
        {
            return GetStreamingEvents(subscriptionIds, 30);
        }
        
        /// <summary>
        /// Gets response streem that contains events of specified subscription ids. 
        /// </summary>
        /// <param name="subscriptionIds">List of subscription ids.</param>
        /// <param name="connectionTimeout">The amount of time, in minutes, before the response stream is closed out. Maximum value is 30 minutes, not longer.</param>
        /// <returns>Returns response stream that contains events of specified subscriptions. </returns>
        public Stream GetStreamingEvents(IList<String> subscriptionIds, Int32 connectionTimeout)
        {
            return GetStreamingEventsImplementation(subscriptionIds, connectionTimeout);
        }

        private Stream GetStreamingEventsImplementation(IList<String> subscriptionIds, Int32 connectionTimeout)
        {
            if (subscriptionIds == null)
            {
                throw new ArgumentNullException("subscriptionIds");
            }

            if (connectionTimeout < 1 || connectionTimeout > 30)
            {
                connectionTimeout = 30;
            }

            String request = "<GetStreamingEvents xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            request += "<SubscriptionIds>";

            for (int i = 0; i < subscriptionIds.Count; i++)
            {
                request += "<t:SubscriptionId>" + Util.EncodeEscapeCharacters(subscriptionIds[i]) + "</t:SubscriptionId>";
            }

            request += "</SubscriptionIds>";

            request += "<ConnectionTimeout>" + connectionTimeout.ToString() + "</ConnectionTimeout>";

            request += "</GetStreamingEvents>";

            Stream stream;

            try
            {
                stream = SendRequest(request).GetResponseStream();
            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            return stream;
        }

        /// <summary>
        /// Unsubscribes a client application from push or pull notifications that are sent by the Exchange server.
        /// </summary>
        /// <param name="subscriptionId">Subscription id. Every call to the Subscribe operation returns a unique subscription identifier.</param>
        /// <returns>Returns unsubscribe response.</returns>
        public Response Unsubscribe(String subscriptionId)
        {
            return UnsubscribeImplementation(subscriptionId);
        }

        private Response UnsubscribeImplementation(String subscriptionId)
        {
            if (subscriptionId == null)
            {
                throw new ArgumentNullException("subscriptionId");
            }

            String request = "<Unsubscribe xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            request += "<SubscriptionId>" + Util.EncodeEscapeCharacters(subscriptionId) + "</SubscriptionId>";

            request += "</Unsubscribe>";

            Response response;

            try
            {
                using (HttpResponse httpResponse = SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        response = ParseResponse(stream, "UnsubscribeResponseMessage")[0];
                    }
                }

            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                String message = response.Message;
                String xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// Creates push or pull notification subscriptions for the specified folders and mailboxes.
        /// </summary>
        /// <param name="subscription">Notification subscription.</param>
        /// <returns>Returns subscribe response.</returns>
        public SubscribeResponse Subscribe(Subscription subscription)
        {
            return SubscribeImplementation(subscription);
        }

        private SubscribeResponse SubscribeImplementation(Subscription subscription)
        {
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            String request = "<Subscribe xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            request += subscription.ToXml();

            request += "</Subscribe>";

            SubscribeResponse subscribeResponse;

            try
            {
                using (HttpResponse response = SendRequest(request))
                {
                    using (var stream = response.GetResponseStream())
                    {
                        subscribeResponse = new SubscribeResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            if (subscribeResponse.ResponseClass == ResponseClass.Error)
            {
                String responseCode = EnumUtil.ParseResponseCode(subscribeResponse.ResponseCode);
                String message = subscribeResponse.Message;
                String xmlMessage = subscribeResponse.XmlMessage;
                ServerVersionInfo serverVersionInfo = subscribeResponse.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
            }

            return subscribeResponse;
        }

        /// <summary>
        /// Represents SOAP SendNotificationResult element that is sent as a response to a SendNotification request.
        /// </summary>
        /// <param name="status">Subscription status.</param>
        /// <returns>Returns SOAP SendNotificationResult element.</returns>
        public String SendNotificationResult(SubscriptionStatus status)
		{
			String result = SendNotificationResultImplementation(status);

			return result;
		}

        private String SendNotificationResultImplementation(SubscriptionStatus status)
		{
			String result = "<?xml version=\"1.0\"?>";

			result += "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">";
			result += "<s:Body>";
			result += "<SendNotificationResult xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">";
			result += "<SubscriptionStatus>" + EnumUtil.ParseSubscriptionStatus(status) + "</SubscriptionStatus>";
			result += "</SendNotificationResult>";
			result += "</s:Body>";
			result += "</s:Envelope>";

			int length = requestEncoding.GetByteCount(result);

			String dateNow = DateTime.Now.ToUniversalTime().ToString("ddd, dd MMM yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + " GMT";

			return "HTTP/1.1 200 OK\r\n" + "Date: " + dateNow + "\r\n" + "Connection: close\r\n" + "Content-Type: text/xml; charset=utf-8\r\n" + "Content-Length: " + length + "\r\n" + "\r\n" + result;
		}

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, IList<PropertyPath> propertyPaths)
		{
            return SyncItems(standardFolder, propertyPaths, null);
		}

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, String state)
        {
            return SyncItems(standardFolder, propertyPaths, state, null);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, String state, IList<ItemId> ignoreItems)
        {
            return SyncItems(standardFolder, propertyPaths, state, ignoreItems, 512);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, String state, Int32 maxChangesReturned)
        {
            return SyncItems(standardFolder, propertyPaths, state, null, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, String state, IList<ItemId> ignoreItems, Int32 maxChangesReturned)
        {
            return SyncItems(new StandardFolderId(standardFolder), propertyPaths, state, ignoreItems, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, IList<PropertyPath> propertyPaths)
        {
            return SyncItems(folderId, propertyPaths, null);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, IList<PropertyPath> propertyPaths, String state)
        {
            return SyncItems(folderId, propertyPaths, state, null);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, IList<PropertyPath> propertyPaths, String state, IList<ItemId> ignoreItems)
        {
            return SyncItems(folderId, propertyPaths, state, ignoreItems, 512);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, IList<PropertyPath> propertyPaths, String state, Int32 maxChangesReturned)
        {
            return SyncItems(folderId, propertyPaths, state, null, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, IList<PropertyPath> propertyPaths, String state, IList<ItemId> ignoreItems, Int32 maxChangesReturned)
        {
            ItemShape itemShape = new ItemShape(propertyPaths);

            return SyncItems(folderId, itemShape, state, ignoreItems, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder)
		{
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return SyncItems(standardFolder, itemShape);
		}

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, String state)
        {
            return SyncItems(standardFolder, state, null);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, String state, IList<ItemId> ignoreItems)
        {
            return SyncItems(standardFolder, state, ignoreItems, 512);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, String state, Int32 maxChangesReturned)
        {
            return SyncItems(standardFolder, state, null, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, String state, IList<ItemId> ignoreItems, Int32 maxChangesReturned)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return SyncItems(standardFolder, itemShape, state, ignoreItems, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, ItemShape itemShape)
		{
            return SyncItems(standardFolder, itemShape, null);
		}

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, ItemShape itemShape, String state)
        {
            return SyncItems(standardFolder, itemShape, state, null);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, ItemShape itemShape, String state, IList<ItemId> ignoreItems)
        {
            return SyncItems(standardFolder, itemShape, state, ignoreItems, 512);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, ItemShape itemShape, String state, Int32 maxChangesReturned)
        {
            return SyncItems(standardFolder, itemShape, state, null, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(StandardFolder standardFolder, ItemShape itemShape, String state, IList<ItemId> ignoreItems, Int32 maxChangesReturned)
        {
            return SyncItems(new StandardFolderId(standardFolder), itemShape, state, ignoreItems, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(FolderId folderId)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return SyncItems(folderId, itemShape);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, String state)
        {
            return SyncItems(folderId, state, null);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, String state, IList<ItemId> ignoreItems)
        {
            return SyncItems(folderId, state, ignoreItems, 512);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, String state, Int32 maxChangesReturned)
        {
            return SyncItems(folderId, state, null, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, String state, IList<ItemId> ignoreItems, Int32 maxChangesReturned)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return SyncItems(folderId, itemShape, state, ignoreItems, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, ItemShape itemShape)
        {
            return SyncItems(folderId, itemShape, null);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, ItemShape itemShape, String state)
        {
            return SyncItems(folderId, itemShape, state, null);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, ItemShape itemShape, String state, IList<ItemId> ignoreItems)
        {
            return SyncItems(folderId, itemShape, state, ignoreItems, 512);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, ItemShape itemShape, String state, Int32 maxChangesReturned)
        {
            return SyncItems(folderId, itemShape, state, null, maxChangesReturned);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, ItemShape itemShape, String state, IList<ItemId> ignoreItems, Int32 maxChangesReturned)
        {
            return SyncItemsImplementation(folderId, itemShape, state, ignoreItems, maxChangesReturned, SyncItemsScope.None);
        }

        public SyncItemsResponse SyncItems(FolderId folderId, ItemShape itemShape, String state, IList<ItemId> ignoreItems, Int32 maxChangesReturned, SyncItemsScope scope)
        {
            return SyncItemsImplementation(folderId, itemShape, state, ignoreItems, maxChangesReturned, scope);
        }
    }
} // namespace Independentsoft.Exchange
