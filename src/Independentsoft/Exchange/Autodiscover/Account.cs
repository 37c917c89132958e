/*
 * Reads one account block of an autodiscover response from a forward-only XmlTextReader and keeps
 * what it finds in fields that only getters expose. The internal constructor hands the reader to
 * Parse. Parse walks node by node until the Account element closes. It copies the text of known
 * child elements, and passes Error, Internal and External subtrees to those types' own reader
 * constructors. Each Protocol element is first gathered into local values and only then turned
 * into an ExchangeProtocol, ExchangeProxyProtocol or WebProtocol, chosen by its Type child;
 * nothing can change the fields once parsing is done.
 */
using System;

namespace Independentsoft.Exchange.Autodiscover
{
    /// <summary>
    /// Represents an account in a Exchange Server.
    /// </summary>
    public class Account
    {
        /// <summary>
        /// Every element test in Parse requires this namespace as well as the local name, so an
        /// element with a matching name in any other namespace is skipped like an unknown element.
        /// </summary>
        private const string ResponseNamespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";

        /// <summary>
        /// Each of these stays null until Parse meets the matching element, and there are no
        /// setters. An Account made with the public constructor therefore reports null everywhere,
        /// and one made from a reader reports null for whatever the response left out.
        /// </summary>
        private string type;
        private string action;
        private string redirectUrl;
        private string redirectEmailAddress;
        private string imagePath;
        private string serviceHomeUrl;
        private ExchangeProtocol exchangeProtocol;
        private ExchangeProxyProtocol exchangeProxyProtocol;
        private WebProtocol webProtocol;
        private Error error;

        /// <summary>
        /// Initializes a new instance of the Account class.
        /// </summary>
        public Account() { }

        /// <summary>
        /// The reader must already be positioned on, or inside, the Account element. Parsing starts
        /// from the current node and only stops at the Account end tag or an empty Account element,
        /// leaving the reader there.
        /// </summary>
        internal Account(System.Xml.XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Each pass tests the current node against the known names, then checks for the end of
        /// Account, then advances one node. IsStartElement calls MoveToContent first, so whitespace
        /// and comments between elements are skipped before the name is compared. Unknown elements,
        /// including the opening Account tag itself, fall through every branch and are stepped over
        /// by the Read at the bottom.
        /// </summary>
        private void Parse(System.Xml.XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "AccountType" && reader.NamespaceURI == ResponseNamespace)
                {
                    // ReadString consumes the element's text and leaves the reader on its end tag.
                    // That end tag is not Account, so the loop advances normally; a repeated
                    // element simply overwrites the earlier value.
                    type = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Action" && reader.NamespaceURI == ResponseNamespace)
                {
                    action = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "RedirectURL" && reader.NamespaceURI == ResponseNamespace)
                {
                    redirectUrl = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "RedirectAddr" && reader.NamespaceURI == ResponseNamespace)
                {
                    redirectEmailAddress = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Image" && reader.NamespaceURI == ResponseNamespace)
                {
                    imagePath = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ServiceHome" && reader.NamespaceURI == ResponseNamespace)
                {
                    serviceHomeUrl = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Error" && reader.NamespaceURI == ResponseNamespace)
                {
                    // The Error constructor reads its own subtree from the same reader, and the
                    // loop carries on from wherever that constructor leaves the reader.
                    error = new Error(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Protocol" && reader.NamespaceURI == ResponseNamespace)
                {
                    // These locals hold one Protocol element's values with their defaults. Type
                    // defaults to Exchange, AuthPackage to None and SSL to enabled. Any child
                    // missing from the response keeps these values, or null, in the object built
                    // after the inner loop.
                    ProtocolType protocolType = ProtocolType.Exchange;
                    AuthenticationPackage authenticationPackage = AuthenticationPackage.None;
                    string server = null;
                    string serverDn = null;
                    string serverVersion = null;
                    string activeDirectory = null;
                    string mailboxDatabaseLegacyDN = null;
                    string availabilityServiceUrl = null;
                    string exchangeWebServiceUrl = null;
                    string unifiedMessagingServiceUrl = null;
                    string outOfOfficeUrl = null;
                    string offlineAddressBookUrl = null;
                    bool sslEnabled = true;
                    string exchangeControlPanelUrl = null;
                    string exchangeControlPanelUnifiedMessagingUrl = null;
                    string exchangeControlPanelEmailAggregationUrl = null;
                    string exchangeControlPanelTextMessagingUrl = null;
                    string exchangeControlPanelMessageTrackingUrl = null;
                    string exchangeControlPanelRetentionTagsUrl = null;
                    string publicFolderServer = null;
                    InternalAccess internalAccess = null;
                    ExternalAccess externalAccess = null;

                    // The inner loop mirrors the outer one but stops at the Protocol end tag. For
                    // an empty Protocol element, no child matches and the empty-element test
                    // breaks out at once, so an ExchangeProtocol is built with every string null,
                    // AuthenticationPackage None and SslEnabled true.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Type" && reader.NamespaceURI == ResponseNamespace)
                        {
                            string text = reader.ReadString();

                            // An empty Type element keeps the Exchange default instead of passing
                            // an empty string to EnumUtil.ParseProtocolType.
                            if (text != null && text.Length > 0)
                            {
                                protocolType = EnumUtil.ParseProtocolType(text);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AuthPackage" && reader.NamespaceURI == ResponseNamespace)
                        {
                            string text = reader.ReadString();

                            if (text != null && text.Length > 0)
                            {
                                authenticationPackage = EnumUtil.ParseAuthenticationPackage(text);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Server" && reader.NamespaceURI == ResponseNamespace)
                        {
                            server = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ServerDN" && reader.NamespaceURI == ResponseNamespace)
                        {
                            serverDn = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ServerVersion" && reader.NamespaceURI == ResponseNamespace)
                        {
                            serverVersion = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AD" && reader.NamespaceURI == ResponseNamespace)
                        {
                            activeDirectory = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MdbDN" && reader.NamespaceURI == ResponseNamespace)
                        {
                            mailboxDatabaseLegacyDN = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ASUrl" && reader.NamespaceURI == ResponseNamespace)
                        {
                            availabilityServiceUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "EwsUrl" && reader.NamespaceURI == ResponseNamespace)
                        {
                            exchangeWebServiceUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "UMUrl" && reader.NamespaceURI == ResponseNamespace)
                        {
                            unifiedMessagingServiceUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "OOFUrl" && reader.NamespaceURI == ResponseNamespace)
                        {
                            outOfOfficeUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "OABUrl" && reader.NamespaceURI == ResponseNamespace)
                        {
                            offlineAddressBookUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "SSL" && reader.NamespaceURI == ResponseNamespace)
                        {
                            string text = reader.ReadString();
                            // ToLower makes the test case-insensitive. For example, "Off" and
                            // "FALSE" both turn SSL off, while "On", "yes", an empty element or
                            // any other text leaves the default of true.
                            text = text.ToLower();

                            if (text == "off" || text == "false")
                            {
                                sslEnabled = false;
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "EcpUrl" && reader.NamespaceURI == ResponseNamespace)
                        {
                            exchangeControlPanelUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-um" && reader.NamespaceURI == ResponseNamespace)
                        {
                            exchangeControlPanelUnifiedMessagingUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-aggr" && reader.NamespaceURI == ResponseNamespace)
                        {
                            exchangeControlPanelEmailAggregationUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-sms" && reader.NamespaceURI == ResponseNamespace)
                        {
                            exchangeControlPanelTextMessagingUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-mt" && reader.NamespaceURI == ResponseNamespace)
                        {
                            exchangeControlPanelMessageTrackingUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "EcpUrl-ret" && reader.NamespaceURI == ResponseNamespace)
                        {
                            exchangeControlPanelRetentionTagsUrl = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "PublicFolderServer" && reader.NamespaceURI == ResponseNamespace)
                        {
                            publicFolderServer = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Internal" && reader.NamespaceURI == ResponseNamespace)
                        {
                            // Internal and External are only used when the protocol ends up as a
                            // WebProtocol; for the two other protocol types they are read and then
                            // dropped.
                            internalAccess = new InternalAccess(reader);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "External" && reader.NamespaceURI == ResponseNamespace)
                        {
                            externalAccess = new ExternalAccess(reader);
                        }

                        // This check runs after the branches, so when a child's ReadString stops
                        // on the child's own end tag, the name is not Protocol and the loop
                        // continues. Only the closing Protocol tag, or an empty Protocol element,
                        // ends the block.
                        if (reader.LocalName == "Protocol" && reader.NamespaceURI == ResponseNamespace && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }

                    // Each Protocol element replaces the field for its type. If two blocks have
                    // the same Type the last one wins, while blocks of different types fill
                    // different fields, so all three protocol properties can be set at once.
                    if (protocolType == ProtocolType.Exchange)
                    {
                        // The Exchange and ExchangeProxy branches copy the same set of values;
                        // Internal and External never reach these objects.
                        exchangeProtocol = new ExchangeProtocol();
                        exchangeProtocol.AuthenticationPackage = authenticationPackage;
                        exchangeProtocol.Server = server;
                        exchangeProtocol.ServerDN = serverDn;
                        exchangeProtocol.ServerVersion = serverVersion;
                        exchangeProtocol.ActiveDirectory = activeDirectory;
                        exchangeProtocol.MailboxDatabaseLegacyDN = mailboxDatabaseLegacyDN;
                        exchangeProtocol.AvailabilityServiceUrl = availabilityServiceUrl;
                        exchangeProtocol.ExchangeWebServiceUrl = exchangeWebServiceUrl;
                        exchangeProtocol.UnifiedMessagingServiceUrl = unifiedMessagingServiceUrl;
                        exchangeProtocol.OutOfOfficeUrl = outOfOfficeUrl;
                        exchangeProtocol.OfflineAddressBookUrl = offlineAddressBookUrl;
                        exchangeProtocol.SslEnabled = sslEnabled;
                        exchangeProtocol.ExchangeControlPanelUrl = exchangeControlPanelUrl;
                        exchangeProtocol.ExchangeControlPanelUnifiedMessagingUrl = exchangeControlPanelUnifiedMessagingUrl;
                        exchangeProtocol.ExchangeControlPanelEmailAggregationUrl = exchangeControlPanelEmailAggregationUrl;
                        exchangeProtocol.ExchangeControlPanelTextMessagingUrl = exchangeControlPanelTextMessagingUrl;
                        exchangeProtocol.ExchangeControlPanelMessageTrackingUrl = exchangeControlPanelMessageTrackingUrl;
                        exchangeProtocol.ExchangeControlPanelRetentionTagsUrl = exchangeControlPanelRetentionTagsUrl;
                        exchangeProtocol.PublicFolderServer = publicFolderServer;
                    }
                    else if (protocolType == ProtocolType.ExchangeProxy)
                    {
                        exchangeProxyProtocol = new ExchangeProxyProtocol();
                        exchangeProxyProtocol.AuthenticationPackage = authenticationPackage;
                        exchangeProxyProtocol.Server = server;
                        exchangeProxyProtocol.ServerDN = serverDn;
                        exchangeProxyProtocol.ServerVersion = serverVersion;
                        exchangeProxyProtocol.ActiveDirectory = activeDirectory;
                        exchangeProxyProtocol.MailboxDatabaseLegacyDN = mailboxDatabaseLegacyDN;
                        exchangeProxyProtocol.AvailabilityServiceUrl = availabilityServiceUrl;
                        exchangeProxyProtocol.ExchangeWebServiceUrl = exchangeWebServiceUrl;
                        exchangeProxyProtocol.UnifiedMessagingServiceUrl = unifiedMessagingServiceUrl;
                        exchangeProxyProtocol.OutOfOfficeUrl = outOfOfficeUrl;
                        exchangeProxyProtocol.OfflineAddressBookUrl = offlineAddressBookUrl;
                        exchangeProxyProtocol.SslEnabled = sslEnabled;
                        exchangeProxyProtocol.ExchangeControlPanelUrl = exchangeControlPanelUrl;
                        exchangeProxyProtocol.ExchangeControlPanelUnifiedMessagingUrl = exchangeControlPanelUnifiedMessagingUrl;
                        exchangeProxyProtocol.ExchangeControlPanelEmailAggregationUrl = exchangeControlPanelEmailAggregationUrl;
                        exchangeProxyProtocol.ExchangeControlPanelTextMessagingUrl = exchangeControlPanelTextMessagingUrl;
                        exchangeProxyProtocol.ExchangeControlPanelMessageTrackingUrl = exchangeControlPanelMessageTrackingUrl;
                        exchangeProxyProtocol.ExchangeControlPanelRetentionTagsUrl = exchangeControlPanelRetentionTagsUrl;
                        exchangeProxyProtocol.PublicFolderServer = publicFolderServer;
                    }
                    else
                    {
                        // Every ProtocolType other than Exchange and ExchangeProxy lands here.
                        // Only Internal and External are kept; server names, URLs, the
                        // authentication package and SSL read in the same block are discarded.
                        webProtocol = new WebProtocol();
                        webProtocol.InternalAccess = internalAccess;
                        webProtocol.ExternalAccess = externalAccess;
                    }
                }

                // The outer check runs after any branch, including a finished Protocol block whose
                // reader sits on the Protocol end tag; that tag is not Account, so Read moves past
                // it.
                if (reader.LocalName == "Account" && reader.NamespaceURI == ResponseNamespace && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Account type
        /// </summary>
        public string Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Account action
        /// </summary>
        public string Action
        {
            get
            {
                return action;
            }
        }

        /// <summary>
        /// Redirect URL
        /// </summary>
        public string RedirectUrl
        {
            get
            {
                return redirectUrl;
            }
        }

        /// <summary>
        /// Redirect email address
        /// </summary>
        public string RedirectEmailAddress
        {
            get
            {
                return redirectEmailAddress;
            }
        }

        /// <summary>
        /// Display images path
        /// </summary>
        public string ImagePath
        {
            get
            {
                return imagePath;
            }
        }

        /// <summary>
        /// Location of global service configuration
        /// </summary>
        public string ServiceHomeUrl
        {
            get
            {
                return serviceHomeUrl;
            }
        }

        /// <summary>
        /// Exchange protocol
        /// </summary>
        public ExchangeProtocol ExchangeProtocol
        {
            // Null unless a Protocol element whose Type parsed to Exchange, or had no usable Type,
            // was read.
            get
            {
                return exchangeProtocol;
            }
        }

        /// <summary>
        /// Exchange proxy protocol.
        /// </summary>
        public ExchangeProxyProtocol ExchangeProxyProtocol
        {
            // Null unless a Protocol element whose Type parsed to ExchangeProxy was read.
            get
            {
                return exchangeProxyProtocol;
            }
        }

        /// <summary>
        /// Web protocol.
        /// </summary>
        public WebProtocol WebProtocol
        {
            // Null unless a Protocol element whose Type parsed to some value other than Exchange
            // or ExchangeProxy was read.
            get
            {
                return webProtocol;
            }
        }

        /// <summary>
        /// Error
        /// </summary>
        public Error Error
        {
            // Null when the response had no Error element in the response namespace.
            get
            {
                return error;
            }
        }
    }
}
