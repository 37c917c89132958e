/*
 * Holds the settings of a protocol entry whose Type parsed as ExchangeProxy, with the same fields
 * as ExchangeProtocol. ExternalAccess creates it and copies every collected value through the
 * setters once the Protocol element closes. The class itself only stores values and does no
 * checks.
 */
using System;
using Independentsoft.Exchange;

namespace Independentsoft.Exchange.Autodiscover
{
    public class ExchangeProxyProtocol
    {
        /// <summary>
        /// Fixed at ExchangeProxy and read-only through Type, so it matches the branch that builds
        /// this object.
        /// </summary>
        private ProtocolType type = ProtocolType.ExchangeProxy;
        /// <summary>
        /// Defaults to None; the parser sets it from AuthPackage only when that element has text.
        /// </summary>
        private AuthenticationPackage authenticationPackage = AuthenticationPackage.None;
        /// <summary>
        /// Text of the Server element; null when absent, since the parser starts each value at
        /// null.
        /// </summary>
        private string server;
        private string serverDN;
        /// <summary>
        /// Text of ServerVersion, kept as the raw string with no parsing.
        /// </summary>
        private string serverVersion;
        /// <summary>
        /// From the AD element.
        /// </summary>
        private string activeDirectory;
        /// <summary>
        /// From the MdbDN element.
        /// </summary>
        private string mailboxDatabaseLegacyDN;
        /// <summary>
        /// From the ASUrl element.
        /// </summary>
        private string availabilityServiceUrl;
        /// <summary>
        /// From the EwsUrl element.
        /// </summary>
        private string exchangeWebServiceUrl;
        /// <summary>
        /// From the UMUrl element.
        /// </summary>
        private string unifiedMessagingServiceUrl;
        /// <summary>
        /// From the OOFUrl element.
        /// </summary>
        private string outOfOfficeUrl;
        /// <summary>
        /// From the OABUrl element.
        /// </summary>
        private string offlineAddressBookUrl;
        /// <summary>
        /// Only "off" or "false", in any letter case, turn this off; an empty or missing SSL
        /// element leaves it true.
        /// </summary>
        private bool sslEnabled = true;
        /// <summary>
        /// The six control panel URLs map to EcpUrl, EcpUrl-um, EcpUrl-aggr, EcpUrl-sms, EcpUrl-mt
        /// and EcpUrl-ret.
        /// </summary>
        private string exchangeControlPanelUrl;
        private string exchangeControlPanelUnifiedMessagingUrl;
        private string exchangeControlPanelEmailAggregationUrl;
        private string exchangeControlPanelTextMessagingUrl;
        private string exchangeControlPanelMessageTrackingUrl;
        private string exchangeControlPanelRetentionTagsUrl;
        /// <summary>
        /// From the PublicFolderServer element.
        /// </summary>
        private string publicFolderServer;

        public ExchangeProxyProtocol()
        {
           
        }

        /// <summary>
        /// Returns ExchangeProxy for every instance, because nothing changes the field.
        /// </summary>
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
