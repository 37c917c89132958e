/*
 * Sends Exchange Autodiscover requests as HTTP POSTs and turns the XML replies into result
 * objects. SendRequest copies the configurable fields onto a fresh Rebex HttpRequest on every
 * call, so a changed property affects the next request only. The Outlook and mobile-sync lookups
 * post a plain XML document to the configured url and scan the reply for a response-schema
 * Autodiscover element. The user, domain and federation lookups rewrite the url to the .svc
 * endpoint, wrap a SOAP envelope, and follow 301, 302 and 307 replies themselves through
 * GetRedirectUrl. An error reported inside any reply is raised as an AutodiscoverException.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Net;
using Evtalor.RuntimeSupport;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Rebex;
using Rebex.Net;
using Rebex.Security.Cryptography;
using Rebex.Security.Certificates;


namespace Independentsoft.Exchange.Autodiscover
{
	public class AutodiscoverService
	{
		private bool sendChunked;
		/// <summary>
		/// False by default, so request.AllowAutoRedirect stays off and 3xx replies reach the
		/// redirect loops in the SOAP lookups, where GetRedirectUrl checks the scheme and repeated
		/// URLs; with it true, redirect handling is left to the request object and those loops may
		/// never see a 3xx status.
		/// </summary>
		private bool allowAutoRedirect;
		private int timeout = 100000;
		private string url;
		private bool keepAlive = true;
		private bool preAuthenticate = true;
		private bool allowWriteStreamBuffering = true;
		private ICredentials credentials;
		/// <summary>
		/// One container is shared by every request this instance sends, including redirect hops,
		/// so cookies set by one reply go out with later requests; when the property is set to
		/// null, SendRequest skips assigning a container.
		/// </summary>
		private CookieContainer cookieContainer = new CookieContainer();
		private X509Certificate clientCertificate;
		private Encoding requestEncoding = Encoding.UTF8;
		private RequestServerVersion requestServerVersion = RequestServerVersion.Exchange2007SP1;
		private string userAgent = "Exchange Web Services .NET 3.0, www.independentsoft.example";

		public AutodiscoverService()
		{
			// ServerCertificateValidationCallback is a static property of ServicePointManager, so
			// each construction installs this handler for the whole application domain and
			// replaces any handler set earlier by other code.
			ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallBack;
		}

		public AutodiscoverService(string url)
			: this()
		{
			this.url = url;
		}

		public AutodiscoverService(string url, ICredentials credentials)
			: this()
		{
			this.url = url;
			this.credentials = credentials;
		}

		public AutodiscoverService(string url, ICredentials credentials, string userAgent)
			: this(url, credentials)
		{
			// A null or empty userAgent keeps the default string in the field.
			if (!String.IsNullOrEmpty(userAgent))
			{
				this.userAgent = userAgent;
			}
		}

		/// <summary>
		/// Posts to the configured url as is; the Outlook and mobile-sync lookups use it and do not
		/// rewrite the url to the .svc endpoint.
		/// </summary>
		private HttpResponse SendRequest(string requestBody)
		{
			return SendRequest(url, requestBody);
		}

		/// <summary>
		/// Builds one POST request from the current field values and returns its response
		/// undisposed; the caller owns it, and every caller here disposes it with using. The body
		/// is always encoded as UTF-8 to match the charset in ContentType, and ContentLength is set
		/// from the byte count before the request stream is opened. The using block closes the
		/// request stream before GetResponse, so the whole body is written first. Exceptions pass
		/// through unchanged.
		/// </summary>
		private HttpResponse SendRequest(string requestUrl, string requestBody)
		{
			HttpRequest request = null;
			HttpResponse response = null;

			try
			{
				request = RebexHelper.CreateRequest(requestUrl, null, null, null);
				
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
			
				if (cookieContainer != null)
				{
					request.CookieContainer = cookieContainer;
				}

				// Only this one certificate is attached; it is cast to Certificate before being
				// added to the request.
				if (clientCertificate != null)
				{
					request.ClientCertificates.Add((Certificate)clientCertificate);
				}
				
				byte[] requestBytes = Encoding.UTF8.GetBytes(requestBody);
				request.ContentLength = requestBytes.Length;
				
				using (Stream requestStream = request.GetRequestStream())
				{
					requestStream.Write(requestBytes, 0, requestBytes.Length);
				}

				response = (HttpResponse)request.GetResponse ();
			}
			catch (Exception)
			{
				throw;
			}
		
			return response;
		}

		public MobileSyncProvider AutodiscoverMobileSyncProvider(string emailAddress)
		{
			return AutodiscoverMobileSyncProviderImplementation(emailAddress);
		}

		/// <summary>
		/// Sends the mobile-sync request schema with the address escaped by
		/// Util.EncodeEscapeCharacters and parses the reply with ParseMobileSyncProvider. A reply
		/// with no matching Autodiscover element yields null and becomes an XmlException. A parsed
		/// Error becomes an AutodiscoverException carrying its Status, Message and DebugData, so a
		/// returned provider never has Error set.
		/// </summary>
		private MobileSyncProvider AutodiscoverMobileSyncProviderImplementation(string emailAddress)
		{
			if (emailAddress == null)
			{
				throw new ArgumentNullException("emailAddress");
			}

			string body = "<Autodiscover xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/mobilesync/requestschema/2006\">";
			body = body + "<Request>";
			body = body + "<EMailAddress>" + Util.EncodeEscapeCharacters(emailAddress) + "</EMailAddress>";
			body = body + "<AcceptableResponseSchema>http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006</AcceptableResponseSchema>";
			body = body + "</Request>";
			body = body + "</Autodiscover>";

			MobileSyncProvider mobileSyncProvider;

			try
			{
				using (HttpResponse response = SendRequest(body))
				{
					using (Stream responseStream = response.GetResponseStream())
					{
						mobileSyncProvider = ParseMobileSyncProvider(responseStream);
					}
				}
			}
			catch (Exception)
			{
				throw;
			}

			if (mobileSyncProvider == null)
			{
				throw new XmlException("The response does not contain an Autodiscover element.");
			}

			if (mobileSyncProvider.Error != null)
			{
				throw new AutodiscoverException(mobileSyncProvider.Error.Status, mobileSyncProvider.Error.Message, mobileSyncProvider.Error.DebugData);
			}

			return mobileSyncProvider;
		}
		
		/// <summary>
		/// Wraps the single address and the single setting name in one-element lists and calls the
		/// list overload.
		/// </summary>
		public GetUserSettingsResponse GetUserSettings(string emailAddress, UserSettingName settingName)
		{
			IList<string> emailAddresses = new List<string>();
			emailAddresses.Add(emailAddress);

			IList<UserSettingName> settingNames = new List<UserSettingName>();
			settingNames.Add(settingName);

			return GetUserSettings(emailAddresses, settingNames);
		}

		/// <summary>
		/// Wraps only the address; settingNames passes through, so a null or empty list leaves
		/// RequestedSettings out of the request.
		/// </summary>
		public GetUserSettingsResponse GetUserSettings(string emailAddress, IList<UserSettingName> settingNames)
		{
			IList<string> emailAddresses = new List<string>();
			emailAddresses.Add(emailAddress);

			return GetUserSettings(emailAddresses, settingNames);
		}
		
		public GetUserSettingsResponse GetUserSettings(IList<string> emailAddresses, IList<UserSettingName> settingNames)
		{
			return GetUserSettingsImplementation(emailAddresses, settingNames);
		}
		
		private GetUserSettingsResponse GetUserSettingsImplementation(IList<string> emailAddresses, IList<UserSettingName> settingNames)
		{
			string tempUrl = url.ToLower();
			tempUrl = tempUrl.Replace("autodiscover.xml", "autodiscover.svc");

			string soapHeader ="<soap:Header>";
			soapHeader = soapHeader + "<a:RequestedServerVersion>Exchange2010</a:RequestedServerVersion>";
			soapHeader = soapHeader + "<wsa:Action>http://schemas.microsoft.com/exchange/2010/Autodiscover/Autodiscover/GetUserSettings</wsa:Action>";
			soapHeader = soapHeader + "<wsa:To>" + tempUrl + "</wsa:To>";
			soapHeader = soapHeader + "</soap:Header>";

			string requestBody ="<a:GetUserSettingsRequestMessage xmlns:a=\"http://schemas.microsoft.com/exchange/2010/Autodiscover\">";
			requestBody = requestBody + "<a:Request>";

			// A null or empty list leaves the Users element out entirely rather than sending an
			// empty one; each address is escaped before it is inserted.
			if (emailAddresses != null && emailAddresses.Count > 0)
			{
				requestBody = requestBody + "<a:Users>";

				for (int i = 0; i < emailAddresses.Count; i++)
				{
					requestBody = requestBody + "<a:User>";
					requestBody = requestBody + "<a:Mailbox>" + Util.EncodeEscapeCharacters(emailAddresses[i]) + "</a:Mailbox>";
					requestBody = requestBody + "</a:User>";
				}

				requestBody = requestBody + "</a:Users>";
			}

			// EnumUtil.ParseUserSettingName turns each enum value into its wire name; a null or
			// empty list leaves RequestedSettings out.
			if (settingNames != null && settingNames.Count > 0)
			{
				requestBody = requestBody + "<a:RequestedSettings>";

				for (int i = 0; i < settingNames.Count; i++)
				{
					requestBody = requestBody + "<a:Setting>" + EnumUtil.ParseUserSettingName(settingNames[i]) + "</a:Setting>";
				}

				requestBody = requestBody + "</a:RequestedSettings>";
			}

			requestBody = requestBody + "</a:Request>";
			requestBody = requestBody + "</a:GetUserSettingsRequestMessage>";

			// soapBody is built once, before the loop, so after a redirect the same text is posted
			// to the new URL and wsa:To still names the first URL.
			string soapBody = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
			soapBody = soapBody + "<soap:Envelope xmlns:a=\"http://schemas.microsoft.com/exchange/2010/Autodiscover\" xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">";
			soapBody = soapBody + soapHeader;
			soapBody = soapBody + "<soap:Body>";
			soapBody = soapBody + requestBody;
			soapBody = soapBody + "</soap:Body>";
			soapBody = soapBody + "</soap:Envelope>";

			GetUserSettingsResponse getUserSettingsResponse = null;
			List<string> visitedUrls = new List<string>();
			// Seeds the visited list with the starting URL in AbsoluteUri form, so a redirect
			// straight back to it is reported as a loop; new Uri throws UriFormatException here if
			// the url is not absolute.
			visitedUrls.Add(new Uri(tempUrl).AbsoluteUri);

			try
			{
				bool end = false;
				
				while (!end)
				{
					using (HttpResponse response = SendRequest(tempUrl, soapBody))
					{
						// In System.Net.HttpStatusCode, Moved and MovedPermanently are both 301
						// and Found and Redirect are both 302, so this test covers 301, 302 and
						// 307. Each pass either ends the loop or moves tempUrl to a URL not yet
						// visited, because GetRedirectUrl throws otherwise; the using disposes the
						// redirect response before the next send.
						if (response.StatusCode == System.Net.HttpStatusCode.Found ||
							response.StatusCode == System.Net.HttpStatusCode.MovedPermanently ||
							response.StatusCode == System.Net.HttpStatusCode.Moved ||
							response.StatusCode == System.Net.HttpStatusCode.Redirect ||
							response.StatusCode == System.Net.HttpStatusCode.TemporaryRedirect)
						{
							tempUrl = GetRedirectUrl(response, tempUrl, visitedUrls);
						}
						else
						{
							end = true;

							using (Stream responseStream = response.GetResponseStream())
							{
								getUserSettingsResponse = new GetUserSettingsResponse(responseStream);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}

			if (getUserSettingsResponse != null && getUserSettingsResponse.ErrorCode != ErrorCode.NoError)
			{
				throw new AutodiscoverException(getUserSettingsResponse.ErrorCode, getUserSettingsResponse.ErrorMessage);
			}
			
			return getUserSettingsResponse;
		}
		
		public GetDomainSettingsResponse GetDomainSettings(string domain, DomainSettingName settingName)
		{
			IList<string> domains = new List<string>();
			domains.Add(domain);

			IList<DomainSettingName> settingNames = new List<DomainSettingName>();
			settingNames.Add(settingName);

			return GetDomainSettings(domains, settingNames);
		}

		public GetDomainSettingsResponse GetDomainSettings(string domain, IList<DomainSettingName> settingNames)
		{
			IList<string> domains = new List<string>();
			domains.Add(domain);

			return GetDomainSettings(domains, settingNames);
		}
		
		public GetDomainSettingsResponse GetDomainSettings(IList<string> domains, IList<DomainSettingName> settingNames)
		{
			return GetDomainSettingsImplementation(domains, settingNames);
		}
		
		/// <summary>
		/// Mirrors GetUserSettingsImplementation with the GetDomainSettings action and Domains in
		/// place of Users. It uses the same lowercase url rewrite, the same envelope built once,
		/// the same redirect loop, and the same ErrorCode check, here on GetDomainSettingsResponse.
		/// </summary>
		private GetDomainSettingsResponse GetDomainSettingsImplementation(IList<string> domains, IList<DomainSettingName> settingNames)
		{
			string tempUrl = url.ToLower();
			tempUrl = tempUrl.Replace("autodiscover.xml", "autodiscover.svc");

			string soapHeader ="<soap:Header>";
			soapHeader = soapHeader + "<a:RequestedServerVersion>Exchange2010</a:RequestedServerVersion>";
			soapHeader = soapHeader + "<wsa:Action>http://schemas.microsoft.com/exchange/2010/Autodiscover/Autodiscover/GetDomainSettings</wsa:Action>";
			soapHeader = soapHeader + "<wsa:To>" + tempUrl + "</wsa:To>";
			soapHeader = soapHeader + "</soap:Header>";

			string requestBody ="<a:GetDomainSettingsRequestMessage xmlns:a=\"http://schemas.microsoft.com/exchange/2010/Autodiscover\">";
			requestBody = requestBody + "<a:Request>";

			// Domains are escaped and listed directly under Domains, with no per-item wrapper as
			// Users has; a null or empty list leaves the element out.
			if (domains != null && domains.Count > 0)
			{
				requestBody = requestBody + "<a:Domains>";

				for (int i = 0; i < domains.Count; i++)
				{
					requestBody = requestBody + "<a:Domain>" + Util.EncodeEscapeCharacters(domains[i]) + "</a:Domain>";
				}

				requestBody = requestBody + "</a:Domains>";
			}

			if (settingNames != null && settingNames.Count > 0)
			{
				requestBody = requestBody + "<a:RequestedSettings>";

				for (int i = 0; i < settingNames.Count; i++)
				{
					requestBody = requestBody + "<a:Setting>" + EnumUtil.ParseDomainSettingName(settingNames[i]) + "</a:Setting>";
				}

				requestBody = requestBody + "</a:RequestedSettings>";
			}

			requestBody = requestBody + "</a:Request>";
			requestBody = requestBody + "</a:GetDomainSettingsRequestMessage>";

			string soapBody = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
			soapBody = soapBody + "<soap:Envelope xmlns:a=\"http://schemas.microsoft.com/exchange/2010/Autodiscover\" xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">";
			soapBody = soapBody + soapHeader;
			soapBody = soapBody + "<soap:Body>";
			soapBody = soapBody + requestBody;
			soapBody = soapBody + "</soap:Body>";
			soapBody = soapBody + "</soap:Envelope>";

			GetDomainSettingsResponse getDomainSettingsResponse = null;
			List<string> visitedUrls = new List<string>();
			visitedUrls.Add(new Uri(tempUrl).AbsoluteUri);

			try
			{
				bool end = false;
				
				while (!end)
				{
					using (HttpResponse response = SendRequest(tempUrl, soapBody))
					{
						if (response.StatusCode == System.Net.HttpStatusCode.Found ||
							response.StatusCode == System.Net.HttpStatusCode.MovedPermanently ||
							response.StatusCode == System.Net.HttpStatusCode.Moved ||
							response.StatusCode == System.Net.HttpStatusCode.Redirect ||
							response.StatusCode == System.Net.HttpStatusCode.TemporaryRedirect)
						{
							tempUrl = GetRedirectUrl(response, tempUrl, visitedUrls);
						}
						else
						{
							end = true;

							using (Stream responseStream = response.GetResponseStream())
							{
								getDomainSettingsResponse = new GetDomainSettingsResponse(responseStream);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}

			if (getDomainSettingsResponse != null && getDomainSettingsResponse.ErrorCode != ErrorCode.NoError)
			{
				throw new AutodiscoverException(getDomainSettingsResponse.ErrorCode, getDomainSettingsResponse.ErrorMessage);
			}
			
			return getDomainSettingsResponse;
		}
		
		public GetFederationInformationResponse GetFederationInformation(string domain)
		{
			return GetFederationInformationImplementation(domain);
		}
		
		/// <summary>
		/// Sends one escaped domain in a GetFederationInformation SOAP request, with the same url
		/// rewrite, redirect loop and ErrorCode check as the settings lookups.
		/// </summary>
		private GetFederationInformationResponse GetFederationInformationImplementation(string domain)
		{
			string tempUrl = url.ToLower();
			tempUrl = tempUrl.Replace("autodiscover.xml", "autodiscover.svc");

			string soapHeader ="<soap:Header>";
			soapHeader = soapHeader + "<a:RequestedServerVersion>Exchange2010</a:RequestedServerVersion>";
			soapHeader = soapHeader + "<wsa:Action>http://schemas.microsoft.com/exchange/2010/Autodiscover/Autodiscover/GetFederationInformation</wsa:Action>";
			soapHeader = soapHeader + "<wsa:To>" + tempUrl + "</wsa:To>";
			soapHeader = soapHeader + "</soap:Header>";

			string requestBody ="<a:GetFederationInformationRequestMessage xmlns:a=\"http://schemas.microsoft.com/exchange/2010/Autodiscover\">";
			requestBody = requestBody + "<a:Request>";
			requestBody = requestBody + "<a:Domain>" + Util.EncodeEscapeCharacters(domain) + "</a:Domain>";
			requestBody = requestBody + "</a:Request>";
			requestBody = requestBody + "</a:GetFederationInformationRequestMessage>";

			string soapBody = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
			soapBody = soapBody + "<soap:Envelope xmlns:a=\"http://schemas.microsoft.com/exchange/2010/Autodiscover\" xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">";
			soapBody = soapBody + soapHeader;
			soapBody = soapBody + "<soap:Body>";
			soapBody = soapBody + requestBody;
			soapBody = soapBody + "</soap:Body>";
			soapBody = soapBody + "</soap:Envelope>";

			GetFederationInformationResponse getFederationInformationResponse = null;
			List<string> visitedUrls = new List<string>();
			visitedUrls.Add(new Uri(tempUrl).AbsoluteUri);
			try
			{
				bool end = false;
				
				while (!end)
				{
					using (HttpResponse response = SendRequest(tempUrl, soapBody))
					{
						if (response.StatusCode == System.Net.HttpStatusCode.Found ||
							response.StatusCode == System.Net.HttpStatusCode.MovedPermanently ||
							response.StatusCode == System.Net.HttpStatusCode.Moved ||
							response.StatusCode == System.Net.HttpStatusCode.Redirect ||
							response.StatusCode == System.Net.HttpStatusCode.TemporaryRedirect)
						{
							tempUrl = GetRedirectUrl(response, tempUrl, visitedUrls);
						}
						else
						{
							end = true;

							using (Stream responseStream = response.GetResponseStream())
							{
								getFederationInformationResponse = new GetFederationInformationResponse(responseStream);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}

			if (getFederationInformationResponse != null && getFederationInformationResponse.ErrorCode != ErrorCode.NoError)
			{
				throw new AutodiscoverException(getFederationInformationResponse.ErrorCode, getFederationInformationResponse.ErrorMessage);
			}
			
			return getFederationInformationResponse;
		}
	
		public OutlookProvider AutodiscoverOutlookProvider(string emailAddress)
		{
			return AutodiscoverOutlookProviderImplementation(emailAddress);
		}

		/// <summary>
		/// Posts the Outlook request schema to the url without rewriting it and parses the reply
		/// with ParseOutlookProvider. It throws XmlException when no Autodiscover element is found,
		/// and an AutodiscoverException built from the Error object when one is present.
		/// </summary>
		private OutlookProvider AutodiscoverOutlookProviderImplementation(string emailAddress)
		{
			if (emailAddress == null)
			{
				throw new ArgumentNullException("emailAddress");
			}

			string body = "<Autodiscover xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006\">";
			body = body + "<Request>";

			// The input goes out as LegacyDN when its lowercase form contains both /o and cn=,
			// anywhere and in any order; a value like /o=Org/ou=Group/cn=Recipients/cn=name
			// matches, and an input lacking either substring goes out as EMailAddress.
			if (emailAddress.ToLower().IndexOf("/o") > -1 && emailAddress.ToLower().IndexOf("cn=") > -1)
			{
				body = body + "<LegacyDN>" + Util.EncodeEscapeCharacters(emailAddress) + "</LegacyDN>";
			}
			else
			{
				body = body + "<EMailAddress>" + Util.EncodeEscapeCharacters(emailAddress) + "</EMailAddress>";
			}

			body = body + "<AcceptableResponseSchema>http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a</AcceptableResponseSchema>";
			body = body + "</Request>";
			body = body + "</Autodiscover>";

			OutlookProvider outlookProvider;

			try
			{
				using (HttpResponse response = SendRequest(body))
				{
					using (Stream responseStream = response.GetResponseStream())
					{
						outlookProvider = ParseOutlookProvider(responseStream);
					}
				}
			}
			catch (Exception)
			{
				throw;
			}

			if (outlookProvider == null)
			{
				throw new XmlException("The response does not contain an Autodiscover element.");
			}

			if (outlookProvider.Error != null)
			{
				throw new AutodiscoverException(outlookProvider.Error);
			}

			return outlookProvider;
		}

		/// <summary>
		/// Reads the whole stream and builds an OutlookProvider at every Autodiscover start element
		/// in the response-schema namespace; with several the last one wins, and with none the
		/// method returns null.
		/// </summary>
		private static OutlookProvider ParseOutlookProvider(Stream stream)
		{
			OutlookProvider outlookProvider = null;

			XmlTextReader reader = new XmlTextReader(stream);
			// With no resolver, the reader does not fetch external DTDs or entities named in the
			// reply.
			reader.XmlResolver = null;

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "Autodiscover" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006")
				{
					outlookProvider = new OutlookProvider(reader);
				}
			}

			return outlookProvider;
		}

		/// <summary>
		/// Runs the same scan as ParseOutlookProvider and returns a MobileSyncProvider from the
		/// last matching Autodiscover element, or null when none is present.
		/// </summary>
		private static MobileSyncProvider ParseMobileSyncProvider(Stream stream)
		{
			MobileSyncProvider mobileSyncProvider = null;

			XmlTextReader reader = new XmlTextReader(stream);
			reader.XmlResolver = null;

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "Autodiscover" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006")
				{
					mobileSyncProvider = new MobileSyncProvider(reader);
				}
			}

			return mobileSyncProvider;
		}

		/// <summary>
		/// Accepts a server certificate only when no SSL policy errors were reported; a name
		/// mismatch, an unverifiable chain or a missing certificate each make it return false.
		/// </summary>
		private static bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		private static string GetRedirectUrl(HttpResponse response, string currentUrl, IList<string> visitedUrls)
		{
			string location = response.Headers["Location"];

			if (String.IsNullOrEmpty(location))
			{
				throw new WebException("Redirect response does not contain a Location header.");
			}

			Uri current = new Uri(currentUrl);
			Uri target = new Uri(current, location);

			if (current.Scheme == Uri.UriSchemeHttps && target.Scheme != Uri.UriSchemeHttps)
			{
				throw new WebException("Redirect to " + target.AbsoluteUri + " is not allowed.");
			}

			if (visitedUrls.Contains(target.AbsoluteUri))
			{
				throw new WebException("Redirect loop detected at " + target.AbsoluteUri + ".");
			}

			visitedUrls.Add(target.AbsoluteUri);

			return target.AbsoluteUri;
		}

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

		/// <summary>
		/// Copied onto every request, including each redirect hop, so it limits each request
		/// separately rather than a whole lookup.
		/// </summary>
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

		/// <summary>
		/// Passed unchanged to every request, including redirect hops to other hosts.
		/// </summary>
		public ICredentials Credentials
		{
			get { return credentials; }
			set { credentials = value; }
		}

		/// <summary>
		/// Read by every lookup at call time; the SOAP lookups rewrite a lowercased copy and leave
		/// this value unchanged.
		/// </summary>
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

		public RequestServerVersion RequestServerVersion
		{
			get { return requestServerVersion; }
			set { requestServerVersion = value; }
		}
	}
}
