/*
 * Reads the External section of an Outlook discovery reply. Each OWAUrl child becomes an
 * OutlookWebAccessUrl in a list, and each Protocol child is collected field by field and then
 * turned into one protocol object chosen by its Type. Parse walks the reader node by node, with an
 * inner loop per Protocol that fills locals and builds the object only at the Protocol end tag, so
 * child order inside a Protocol does not matter. Internal and External children of a Protocol go
 * to nested parsers; for External that means this same class, recursively.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
    public class ExternalAccess
    {
        /// <summary>
        /// Created empty up front, so the property never returns null; one entry is added per
        /// OWAUrl, in document order.
        /// </summary>
        private IList<OutlookWebAccessUrl> outlookWebAccessUrls = new List<OutlookWebAccessUrl>();
        /// <summary>
        /// Set only for a Protocol whose Type is Exchange, empty or missing. A later such Protocol
        /// replaces the earlier one, and null means none was seen.
        /// </summary>
        private ExchangeProtocol exchangeProtocol;
        /// <summary>
        /// Set only for a Protocol typed ExchangeProxy.
        /// </summary>
        private ExchangeProxyProtocol exchangeProxyProtocol;
        /// <summary>
        /// Set for any Protocol whose Type is neither Exchange nor ExchangeProxy; it receives only
        /// that Protocol's Internal and External parts.
        /// </summary>
        private WebProtocol webProtocol;

        public ExternalAccess()
        {
           
        }

        /// <summary>
        /// Expects the reader on the External start tag. On return the reader sits on the matching
        /// end tag, or on the start tag itself if the element was empty.
        /// </summary>
        internal ExternalAccess(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Two nested loops share one reader: the outer one walks the External children and the
        /// inner one walks a single Protocol. Each loop leaves the reader on its own end tag.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // Tests the current node before advancing, so the first pass sees the External start
            // tag; an empty <External/> is caught by the IsEmptyElement test below and breaks at
            // once.
            while (true)
            {
                // IsStartElement first calls MoveToContent, which skips whitespace and comments,
                // so each test in the chain sees the next element or end tag.
                if (reader.IsStartElement() && reader.LocalName == "OWAUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                {
                    // Receives the reader positioned on the OWAUrl start tag; the loop then
                    // continues from wherever that constructor leaves it.
                    OutlookWebAccessUrl outlookWebAccessUrl = new OutlookWebAccessUrl(reader);
                    outlookWebAccessUrls.Add(outlookWebAccessUrl);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Protocol" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                {
                    // Per-Protocol values start at the same defaults as the protocol classes. A
                    // Protocol with no Type therefore builds an ExchangeProtocol, and missing
                    // elements leave null, None or true.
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

                    // Filled only by nested Internal and External elements, and used only if the
                    // Protocol turns out to be a web type.
                    InternalAccess internalAccess = null;
                    ExternalAccess externalAccess = null; 

                    // Runs until this Protocol's end tag. For example, <Protocol/> matches
                    // nothing, hits the IsEmptyElement test on the first pass and yields an
                    // ExchangeProtocol with all defaults.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Type" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                        {
                            string protocolTypeString = reader.ReadString();

                            // An empty Type leaves protocolType at Exchange.
                            if (protocolTypeString != null && protocolTypeString.Length > 0)
                            {
                                // Whatever EnumUtil returns decides the branch after the loop; any
                                // result other than Exchange or ExchangeProxy leads to a
                                // WebProtocol.
                                protocolType = EnumUtil.ParseProtocolType(protocolTypeString);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AuthPackage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                        {
                            string authenticationPackageString = reader.ReadString();

                            // Empty AuthPackage text keeps None.
                            if (authenticationPackageString != null && authenticationPackageString.Length > 0)
                            {
                                authenticationPackage = EnumUtil.ParseAuthenticationPackage(authenticationPackageString);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Server" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                        {
                            // ReadString leaves the reader on the child's end tag, which the end
                            // test below ignores and the Read at the bottom steps over.
                            server = reader.ReadString();                           
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ServerDN" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                        {
                            serverDn = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ServerVersion" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                        {
                            serverVersion = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AD" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                        {
                            activeDirectory = reader.ReadString();  
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MdbDN" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                        {
                            mailboxDatabaseLegacyDN = reader.ReadString();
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
                            // ReadString gives an empty string rather than null for an element
                            // without text, so ToLower has a string to work on.
                            string sslValue = reader.ReadString();
                            sslValue = sslValue.ToLower();

                            // Lower-casing first makes "OFF" and "False" match too; any other
                            // text, including "on", "true" or empty, leaves sslEnabled true.
                            if (sslValue == "off" || sslValue == "false")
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
                            // Elements not listed in this chain, and the text between them, are
                            // skipped by the Read at the bottom without being stored.
                            publicFolderServer = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Internal" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                        {
                            // Hands the reader to InternalAccess at the Internal start tag; the
                            // result is kept only for the WebProtocol branch.
                            internalAccess = new InternalAccess(reader); 
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "External" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
                        {
                            // Recursive use of this class: the nested parser stops on the inner
                            // External end tag, so this loop's Protocol end test is not confused
                            // by it. If a Protocol holds several External children, the last one
                            // wins.
                            externalAccess = new ExternalAccess(reader);
                        }

                        // Matches only the Protocol end tag, or an empty Protocol start tag, in
                        // the outlook namespace; end tags of children fail the name test.
                        if (reader.LocalName == "Protocol" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }

                    // Exchange branch: copies every collected value, and drops any Internal and
                    // External parts parsed for this Protocol.
                    if (protocolType == ProtocolType.Exchange)
                    {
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
                        // Carries over the false set by an "off" or "false" SSL element; otherwise
                        // the value is true.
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
                        // Same copy as the Exchange branch, into the proxy class, whose Type is
                        // fixed at ExchangeProxy.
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
                        // Every other type ends here. Only Internal and External are kept; the
                        // server, URL, SSL and other collected values are discarded.
                        webProtocol = new WebProtocol();
                        // Either part may be null when the Protocol had no such child.
                        webProtocol.InternalAccess = internalAccess;
                        webProtocol.ExternalAccess = externalAccess;
                    }
                }

                // Outer end test. After a Protocol the reader is on the Protocol end tag, so this
                // fires only at the External end tag or on an empty External element.
                if (reader.LocalName == "External" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Moves past the node just handled, including the Protocol end tag left by the
                // inner loop.
                reader.Read();
            }
        }        

        /// <summary>
        /// Returns the live list, so changes a caller makes to it change this object.
        /// </summary>
        public IList<OutlookWebAccessUrl> OutlookWebAccessUrls
        {
            get { return outlookWebAccessUrls; }
        }

        /// <summary>
        /// Null when the section held no Exchange-type Protocol.
        /// </summary>
        public ExchangeProtocol ExchangeProtocol
        {
            get { return exchangeProtocol; }
        }

        /// <summary>
        /// Null when no ExchangeProxy Protocol was seen.
        /// </summary>
        public ExchangeProxyProtocol ExchangeProxyProtocol
        {
            get { return exchangeProxyProtocol; }
        }

        /// <summary>
        /// Null unless a Protocol of some other type was seen; a later one replaces the earlier.
        /// </summary>
        public WebProtocol WebProtocol
        {
            get { return webProtocol; }
        }
    }
}
