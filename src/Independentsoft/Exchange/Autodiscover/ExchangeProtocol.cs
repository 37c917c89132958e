/*
 * Holds the settings of one protocol entry of type Exchange from an Outlook discovery reply:
 * server names and versions, directory and database names, service URLs, control panel URLs and
 * the SSL flag. ExternalAccess fills it through the setters after parsing a Protocol element. The
 * class does no parsing or checking of its own, so every string is null when its element was
 * absent.
 */
using System;
using Independentsoft.Exchange;

namespace Independentsoft.Exchange.Autodiscover
{
    public class ExchangeProtocol
    {
        /// <summary>
        /// Never assigned in this class, and Type has no setter, so Type always returns the default
        /// value of ProtocolType.
        /// </summary>
        private ProtocolType type;
        /// <summary>
        /// Starts at None, the same default the parser uses, so a reply without AuthPackage leaves
        /// this at None.
        /// </summary>
        private AuthenticationPackage authenticationPackage = AuthenticationPackage.None;
        private string server;
        private string serverDN;
        private string serverVersion;
        /// <summary>
        /// Filled from the AD element.
        /// </summary>
        private string activeDirectory;
        /// <summary>
        /// Filled from the MdbDN element.
        /// </summary>
        private string mailboxDatabaseLegacyDN;
        /// <summary>
        /// Filled from the ASUrl element.
        /// </summary>
        private string availabilityServiceUrl;
        /// <summary>
        /// Filled from the EwsUrl element.
        /// </summary>
        private string exchangeWebServiceUrl;
        /// <summary>
        /// Filled from the UMUrl element.
        /// </summary>
        private string unifiedMessagingServiceUrl;
        /// <summary>
        /// Filled from the OOFUrl element.
        /// </summary>
        private string outOfOfficeUrl;
        /// <summary>
        /// Filled from the OABUrl element.
        /// </summary>
        private string offlineAddressBookUrl;
        /// <summary>
        /// True unless the SSL element's text, lower-cased, is "off" or "false". For example, "Off"
        /// gives false and "yes" keeps true.
        /// </summary>
        private bool sslEnabled = true;
        /// <summary>
        /// Filled from EcpUrl. The following control panel fields come from EcpUrl-um, EcpUrl-aggr,
        /// EcpUrl-sms, EcpUrl-mt and EcpUrl-ret, in that order.
        /// </summary>
        private string exchangeControlPanelUrl;
        private string exchangeControlPanelUnifiedMessagingUrl;
        private string exchangeControlPanelEmailAggregationUrl;
        private string exchangeControlPanelTextMessagingUrl;
        private string exchangeControlPanelMessageTrackingUrl;
        private string exchangeControlPanelRetentionTagsUrl;
        /// <summary>
        /// Filled from the PublicFolderServer element; like the other strings, it stays null when
        /// the element is missing.
        /// </summary>
        private string publicFolderServer;

        public ExchangeProtocol()
        {
           
        }

        public ProtocolType Type
        {
            get { return type; }
        }

        public AuthenticationPackage AuthenticationPackage
        {
            get { return authenticationPackage; }
            set { authenticationPackage = value; }
        }

        public string Server
        {
            get { return server; }
            set { server = value; }
        }

        public string ServerDN
        {
            get { return serverDN; }
            set { serverDN = value; }
        }

        public string ServerVersion
        {
            get { return serverVersion; }
            set { serverVersion = value; }
        }

        public string ActiveDirectory
        {
            get { return activeDirectory; }
            set { activeDirectory = value; }
        }

        public string MailboxDatabaseLegacyDN
        {
            get { return mailboxDatabaseLegacyDN; }
            set { mailboxDatabaseLegacyDN = value; }
        }

        public string AvailabilityServiceUrl
        {
            get { return availabilityServiceUrl; }
            set { availabilityServiceUrl = value; }
        }

        public string ExchangeWebServiceUrl
        {
            get { return exchangeWebServiceUrl; }
            set { exchangeWebServiceUrl = value; }
        }

        public string UnifiedMessagingServiceUrl
        {
            get { return unifiedMessagingServiceUrl; }
            set { unifiedMessagingServiceUrl = value; }
        }

        public string OutOfOfficeUrl
        {
            get { return outOfOfficeUrl; }
            set { outOfOfficeUrl = value; }
        }

        public string OfflineAddressBookUrl
        {
            get { return offlineAddressBookUrl; }
            set { offlineAddressBookUrl = value; }
        }

        public bool SslEnabled
        {
            get { return sslEnabled; }
            set { sslEnabled = value; }
        }

        public string ExchangeControlPanelUrl
        {
            get { return exchangeControlPanelUrl; }
            set { exchangeControlPanelUrl = value; }
        }

        public string ExchangeControlPanelUnifiedMessagingUrl
        {
            get { return exchangeControlPanelUnifiedMessagingUrl; }
            set { exchangeControlPanelUnifiedMessagingUrl = value; }
        }

        public string ExchangeControlPanelEmailAggregationUrl
        {
            get { return exchangeControlPanelEmailAggregationUrl; }
            set { exchangeControlPanelEmailAggregationUrl = value; }
        }

        public string ExchangeControlPanelTextMessagingUrl
        {
            get { return exchangeControlPanelTextMessagingUrl; }
            set { exchangeControlPanelTextMessagingUrl = value; }
        }

        public string ExchangeControlPanelMessageTrackingUrl
        {
            get { return exchangeControlPanelMessageTrackingUrl; }
            set { exchangeControlPanelMessageTrackingUrl = value; }
        }        

        public string ExchangeControlPanelRetentionTagsUrl
        {
            get { return exchangeControlPanelRetentionTagsUrl; }
            set { exchangeControlPanelRetentionTagsUrl = value; }
        }

        public string PublicFolderServer
        {
            get { return publicFolderServer; }
            set { publicFolderServer = value; }
        }
    }
}
