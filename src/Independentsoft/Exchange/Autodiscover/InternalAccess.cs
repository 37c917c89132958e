/*
 * Reads an Internal element of an Outlook autodiscover reply (2006a response schema) from a reader
 * shared with the caller, collecting OWAUrl entries and one protocol object per protocol kind.
 * Each Protocol child is first read into local values. Only then does its Type text decide whether
 * those values become an ExchangeProtocol, an ExchangeProxyProtocol or a WebProtocol. A Protocol
 * may hold its own Internal element, which a nested InternalAccess reads on the same reader, so
 * the parse is recursive. When Parse returns, the reader sits on the closing tag of the Internal
 * element it started on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class InternalAccess
	{
		/// <summary>
		/// Filled in document order, one entry per OWAUrl child; stays empty, not null, when none
		/// appear.
		/// </summary>
		private IList<OutlookWebAccessUrl>		outlookWebAccessUrls				= new List<OutlookWebAccessUrl>();
		/// <summary>
		/// Only the last Protocol of each kind is kept, because a second Protocol of the same kind
		/// replaces the first. Each of these three fields stays null when no Protocol of its kind
		/// appears.
		/// </summary>
		private ExchangeProtocol				exchangeProtocol;
		private ExchangeProxyProtocol			exchangeProxyProtocol;
		private WebProtocol						webProtocol;
		
		/// <summary>
		/// Creates new internal access
		/// </summary>
		public InternalAccess()
		{   
		}

		/// <summary>
		/// The reader must be on the Internal start tag. On return it rests on the matching end
		/// tag, or on the element itself if it was self-closing, so the calling loop can move on
		/// with one Read.
		/// </summary>
		internal InternalAccess(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// Each pass inspects the current node and then moves one node forward. Branches that
			// call ReadString or a nested parser leave the reader on a closing tag, which the
			// shared Read at the bottom steps past.
			while(true)
			{
				// OutlookWebAccessUrl reads the attribute and the text, then leaves the reader on
				// the OWAUrl end tag.
				if(reader.IsStartElement() && reader.LocalName == "OWAUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
				{
					OutlookWebAccessUrl url = new OutlookWebAccessUrl(reader);
					outlookWebAccessUrls.Add(url);
				}   
				else if (reader.IsStartElement() && reader.LocalName == "Protocol" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
				{
					// These are the defaults when a child is missing: a Protocol without Type
					// counts as Exchange, one without AuthPackage gets None, every string stays
					// null and SSL counts as on.
					ProtocolType								type								= ProtocolType.Exchange;
					AuthenticationPackage						authenticationPackage				= AuthenticationPackage.None;
					string										server								= null;
					string										serverDN							= null;
					string										serverVersion						= null;
					string										ad									= null;
					string										mdbDN								= null;
					string										availabilityServiceUrl				= null;
					string										exchangeWebServiceUrl				= null;
					string										unifiedMessagingServiceUrl			= null;
					string										outOfOfficeUrl						= null;
					string										offlineAddressBookUrl				= null;
					bool										sslEnabled							= true;
					string										exchangeControlPanelUrl				= null;
					string										exchangeControlPanelUnifiedMessagingUrl = null;
					string										exchangeControlPanelEmailAggregationUrl = null;
					string										exchangeControlPanelTextMessagingUrl    = null;
					string										exchangeControlPanelMessageTrackingUrl	= null;
					string										exchangeControlPanelRetentionTagsUrl	= null;
					string										publicFolderServer						= null;
					InternalAccess								internalAccess							= null;
					ExternalAccess								externalAccess							= null;
					
					// Runs until the end tag of this Protocol. An empty <Protocol/> ends on the
					// first pass with all defaults, so it becomes an ExchangeProtocol whose values
					// are null.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "Type" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							string protocol = reader.ReadString();
						
							// An empty Type keeps the Exchange default and is not passed to the
							// parser.
							if(protocol != null && protocol.Length > 0)
							{
								type = EnumUtil.ParseProtocolType(protocol);
							}
						}
						else if (reader.IsStartElement() && reader.LocalName == "AuthPackage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							string authPackage = reader.ReadString();
						
							// An empty AuthPackage likewise stays None.
							if(authPackage != null && authPackage.Length > 0)
							{
								authenticationPackage = EnumUtil.ParseAuthenticationPackage(authPackage);
							}
						}
						else if (reader.IsStartElement() && reader.LocalName == "Server" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							server = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "ServerDN" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							serverDN = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "ServerVersion" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							serverVersion = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "AD" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							ad = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "MdbDN" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							mdbDN = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "ASUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							availabilityServiceUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "EwsUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							exchangeWebServiceUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "UMUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							unifiedMessagingServiceUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "OOFUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							outOfOfficeUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "OABUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							offlineAddressBookUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "SSL" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							string ssl = reader.ReadString();
						    // Lowercasing makes the test case-insensitive. "OFF" and "False" both
						    // turn SSL off, while "on", "true", empty text or any other value
						    // leave it on.
						    ssl = ssl.ToLower();

							if (ssl == "off" || ssl == "false")
							{
								sslEnabled = false;
							}
						}
						else if (reader.IsStartElement() && reader.LocalName == "EcpUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							exchangeControlPanelUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-um" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							exchangeControlPanelUnifiedMessagingUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-aggr" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							exchangeControlPanelEmailAggregationUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-sms" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							exchangeControlPanelTextMessagingUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-mt" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							exchangeControlPanelMessageTrackingUrl = reader.ReadString();
						}                        
                        else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-ret" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							exchangeControlPanelRetentionTagsUrl = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "PublicFolderServer" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							publicFolderServer = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "Internal" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							// A nested Internal is read by a new InternalAccess on the same
							// reader, which returns on the nested end tag. The Read below then
							// passes that tag, so the end test of this outer Internal never sees
							// it.
							internalAccess = new InternalAccess(reader);
						}
						else if (reader.IsStartElement() && reader.LocalName == "External" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
						{
							// ExternalAccess gets the same reader, so this loop can only go on to
							// find </Protocol> if that constructor leaves the reader inside this
							// Protocol.
							externalAccess = new ExternalAccess(reader);
						}
		        
						// Stops on </Protocol> or on a self-closing <Protocol/> and leaves the
						// reader there, so the outer loop's Read moves past it.
						if(reader.LocalName == "Protocol" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a" && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}

					// Only the values that fit the chosen kind are copied. The two Exchange kinds
					// take the server, URL and SSL values and drop any nested Internal or
					// External. Every other type keeps only the nested Internal and External and
					// drops the rest.
					if(type == ProtocolType.Exchange)
					{
						exchangeProtocol								= new ExchangeProtocol();
						exchangeProtocol.AuthenticationPackage			= authenticationPackage;
						exchangeProtocol.Server							= server;
						exchangeProtocol.ServerDN						= serverDN;
						exchangeProtocol.ServerVersion					= serverVersion;
						exchangeProtocol.ActiveDirectory				= ad;
						exchangeProtocol.MailboxDatabaseLegacyDN		= mdbDN;
						exchangeProtocol.AvailabilityServiceUrl			= availabilityServiceUrl;
						exchangeProtocol.ExchangeWebServiceUrl			= exchangeWebServiceUrl;
						exchangeProtocol.UnifiedMessagingServiceUrl		= unifiedMessagingServiceUrl;
						exchangeProtocol.OutOfOfficeUrl					= outOfOfficeUrl;
						exchangeProtocol.OfflineAddressBookUrl			= offlineAddressBookUrl;
						exchangeProtocol.SslEnabled						= sslEnabled;
						exchangeProtocol.ExchangeControlPanelUrl		= exchangeControlPanelUrl;
						exchangeProtocol.ExchangeControlPanelUnifiedMessagingUrl = exchangeControlPanelUnifiedMessagingUrl;
						exchangeProtocol.ExchangeControlPanelEmailAggregationUrl = exchangeControlPanelEmailAggregationUrl;
						exchangeProtocol.ExchangeControlPanelTextMessagingUrl    = exchangeControlPanelTextMessagingUrl;
						exchangeProtocol.ExchangeControlPanelMessageTrackingUrl  = exchangeControlPanelMessageTrackingUrl;
						exchangeProtocol.ExchangeControlPanelRetentionTagsUrl    = exchangeControlPanelRetentionTagsUrl;
						exchangeProtocol.PublicFolderServer							= publicFolderServer;
					}
					else if(type == ProtocolType.ExchangeProxy)
					{
						exchangeProxyProtocol								= new ExchangeProxyProtocol();
						exchangeProxyProtocol.AuthenticationPackage			= authenticationPackage;
						exchangeProxyProtocol.Server						= server;
						exchangeProxyProtocol.ServerDN						= serverDN;
						exchangeProxyProtocol.ServerVersion					= serverVersion;
						exchangeProxyProtocol.ActiveDirectory				= ad;
						exchangeProxyProtocol.MailboxDatabaseLegacyDN		= mdbDN;
						exchangeProxyProtocol.AvailabilityServiceUrl			= availabilityServiceUrl;
						exchangeProxyProtocol.ExchangeWebServiceUrl			= exchangeWebServiceUrl;
						exchangeProxyProtocol.UnifiedMessagingServiceUrl		= unifiedMessagingServiceUrl;
						exchangeProxyProtocol.OutOfOfficeUrl					= outOfOfficeUrl;
						exchangeProxyProtocol.OfflineAddressBookUrl			= offlineAddressBookUrl;
						exchangeProxyProtocol.SslEnabled						= sslEnabled;
						exchangeProxyProtocol.ExchangeControlPanelUrl		= exchangeControlPanelUrl;
						exchangeProxyProtocol.ExchangeControlPanelUnifiedMessagingUrl = exchangeControlPanelUnifiedMessagingUrl;
						exchangeProxyProtocol.ExchangeControlPanelEmailAggregationUrl = exchangeControlPanelEmailAggregationUrl;
						exchangeProxyProtocol.ExchangeControlPanelTextMessagingUrl    = exchangeControlPanelTextMessagingUrl;
						exchangeProxyProtocol.ExchangeControlPanelMessageTrackingUrl  = exchangeControlPanelMessageTrackingUrl;
						exchangeProxyProtocol.ExchangeControlPanelRetentionTagsUrl    = exchangeControlPanelRetentionTagsUrl;
						exchangeProxyProtocol.PublicFolderServer							= publicFolderServer;

					}
					else
					{
						// Any ProtocolType other than Exchange and ExchangeProxy ends up here.
						webProtocol								= new WebProtocol();
						webProtocol.InternalAccess				= internalAccess;
						webProtocol.ExternalAccess				= externalAccess;
					}
				}
		        
				// The same end test as in the Protocol loop, applied to this Internal element. An
				// empty <Internal/> ends on the first pass with no URLs and no protocols.
				if(reader.LocalName == "Internal" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a" && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}
        
		/// <summary>
		/// Returns the live list, so entries a caller adds or removes change this object.
		/// </summary>
		public IList<OutlookWebAccessUrl> OutlookWebAccessUrls 
		{ 
			get
			{
				return outlookWebAccessUrls;
			}
		}
		
		public ExchangeProtocol ExchangeProtocol 
		{ 
			get
			{
				return exchangeProtocol;
			}   
		}
		
		public ExchangeProxyProtocol ExchangeProxyProtocol 
		{ 
			get
			{
				return exchangeProxyProtocol;
			}   
		}
		
		public WebProtocol WebProtocol 
		{ 
			get
			{
				return webProtocol;
			}  
		}
	}
}
