using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Xml;
using Independentsoft.Exchange.Autodiscover;
using Evtalor.Common;
using Evtalor.Cryptography;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.MSAL;
using Evtalor.MSAL.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.Common.Dns;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.ExchangeWebServices
{
    /// <summary>
    /// Class containing the configuration settings for Exchange Online a.k.a. Office 365
    /// </summary>
    public sealed class Office365Settings : EWSSettingsBase
    {
#region Constants

        /// <summary>
        /// Constants used by the class
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// URL of the dedicated Exchange Online (Office 365) EWS direct endpoint
            /// </summary>
            public const string OFFICE_365_STANDARD_EWS_URL = "https://outlook.office365.com/EWS/Exchange.asmx";

            /// <summary>
            /// URL of the dedicated Exchange Online (Office 365) autodiscover direct endpoint
            /// </summary>
            public const string OFFICE_365_AUTODISCOVER_URL = "https://autodiscover-s.outlook.com/Autodiscover/Autodiscover.xml";


            // XML element and attribute names
            internal const string ELEMENT_NAME_USE_STANDARD_URL_DIRECT = "UseStandardUrlDirect";
            internal const string ELEMENT_NAME_USE_MODERN_AUTHENTICATION = "UseModernAuthentication";
            internal const string ELEMENT_NAME_APPLICATION_ID = "ApplicationId";
            internal const string ELEMENT_NAME_TENANT_ID = "TenantId";
            internal const string ELEMENT_NAME_CERTIFICATE = "Certificate";
            internal const string ELEMENT_NAME_REDIRECT_URI = "RedirectUri";
            internal const string ELEMENT_NAME_TOKEN_CACHE_DATA = "TokenCacheData";
            internal const string ELEMENT_NAME_USER_PRINCIPAL_NAME = "UserPrincipalName";
        }
#endregion
#region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        private Office365Settings()
        {
            this.UseModernAuthentication = true;
            this.UseStandardUrlDirect = false;
            this.ApplicationId = null;
            this.TenantId = null;
            this.Certificate = null;
        }
#endregion
#region Properties

        #region Type property 

        /// <summary>
        /// Returns the runtime type of the settings
        /// </summary>
        public override EWSSettingsType Type
        {
            get { return EWSSettingsType.Office365; }
        }
#endregion

        #region UseStandardUrlDirect property (read-write)

        /// <summary>
        /// Indicates whether to use the standard URL for the Exchange WebService without first utilising the autodiscover service to find a service endpoint URL
        /// </summary>
        public bool UseStandardUrlDirect { get; set; }
#endregion

        #region AutoDiscoverUrl property (read-only)

        /// <summary>
        /// Gets the autodiscover service URL
        /// </summary>
        public override string AutodiscoverUrl
        {
            get
            {
                if (this.UseStandardUrlDirect || this.UseModernAuthentication)
                    return null;
                else
                    return Constants.OFFICE_365_AUTODISCOVER_URL;
            }
            set { }
        }
#endregion

        #region FixedEWSUrl property (read-only)

        /// <summary>
        /// Gets a value that, if not null, forces a specific EWS service URL
        /// </summary>
        public override string FixedEwsUrl
        {
            get
            {
                if (this.UseStandardUrlDirect || this.UseModernAuthentication)
                    return Constants.OFFICE_365_STANDARD_EWS_URL;
                else
                    return null;
            }
            set { }
        }
#endregion

        #region UseModernAuthentication property (read-write)

        /// <summary>
        /// Indicates whether to use modern authentication
        /// </summary>
        public bool UseModernAuthentication { get; set; }
#endregion

        #region CanAcquireOAuthToken property (read-only)

        /// <summary>
        /// Property exposing whether OAuth tokens can be acquired from these settings
        /// </summary>
        public override bool CanAcquireOAuthToken
        {
            get { return (this.UseModernAuthentication); }
        }
#endregion 

        #region Credentials property (read-write)

        /// <summary>
        /// Credentials to use for accessing the server, may be account credentials or may be an OAuthToken if the <see cref="UseModernAuthentication" /> property is set to true
        /// </summary>
        public override System.Net.ICredentials Credentials
        {
            get
            {
                return this.UseModernAuthentication ? AcquireOAuthToken.Instance : base.Credentials;
            }
            protected set
            {
                base.Credentials = value;
            }
        }
#endregion

        #region ApplicationId property (read-write)

        /// <summary>
        /// Gets or sets the Azure AD Application ID
        /// </summary>
        public string ApplicationId { get; set; }
#endregion

        #region TenantId property (read-write)

        /// <summary>
        /// Gets or sets the Azure AD Tenant ID
        /// </summary>
        public string TenantId { get; set; }
#endregion

        #region Certificate property (read-write)

        /// <summary>
        /// Gets or sets the certificate to use for authenticating the application
        /// </summary>
        public CertificateInfo Certificate { get; set; }
#endregion

        #region CertificateDecryptionFailure property (read-only)

        /// <summary>
        /// If true, indicates that we accept the fact that the certificate cannot be decrypted because it was serialised using a more secure provider (e.g. CNG) which prevents decryption on a different machine to the one that performed the serialisation
        /// </summary>
        internal bool CertificateDecryptionFailure { get; private set; }
#endregion

        #region RedirectUri property (read-write)

        /// <summary>
        /// Gets or sets the redirection URL to use for acquiring tokens using user credentials
        /// </summary>
        public string RedirectUri { get; set; }
#endregion

        #region UserPrincipalName property (read-write)

        /// <summary>
        /// Gets or sets the user principal name, in the format 'john@example.com', to use for acquiring tokens using user credentials
        /// </summary>
        public string UserPrincipalName { get; set; }
#endregion

        #region TokenCacheData property (read-wrote)

        // Used to store the previously serialised token cache data
        private string _tokenCacheData;
        private bool? _isLegacyTokenCacheData;
        private bool _hasTokenCacheDataUpdated;

        /// <summary>
        /// Gets or sets serialised token cache data created by MSAL or empty if no cache data is available
        /// </summary>
        public string TokenCacheData
        {
            get
            {
                return _tokenCacheData;
            }
            set
            {
                if (!string.Equals(value, _tokenCacheData, StringComparison.Ordinal))
                {
                    _tokenCacheData = value;
                    _isLegacyTokenCacheData = null;
                    _hasTokenCacheDataUpdated = true;
                }
            }
        }
#endregion

        #region HasTokenCacheData property (read-only)

        /// <summary>
        /// Gets a value indicating whether token cache data is available or has been set
        /// </summary>
        public bool HasTokenCacheData
        {
            get
            {
                return (!_tokenCacheData.IsNullOrWhiteSpace());
            }
        }
#endregion

        #region HasTokenCacheDataUpdated property (read-only)

        /// <summary>
        /// Gets a value indicating whether <see cref="TokenCacheData" /> has been changed since these settings were created or serialised
        /// </summary>
        public bool HasTokenCacheDataUpdated
        {
            get
            {
                return _hasTokenCacheDataUpdated;
            }
        }
#endregion

        #region IsLegacyTokenCacheData property (read-only)

        /// <summary>
        /// Gets a value indicating whether the token cache data is in the ADAL.NET format (e.g. applications created using the legacy ADAL.NET SDK)
        /// </summary>
        public bool? IsLegacyTokenCacheData
        {
            get
            {
                if (!_isLegacyTokenCacheData.HasValue && !_tokenCacheData.IsNullOrWhiteSpace())
                    _isLegacyTokenCacheData = Office365Application.IsLegacyTokenCache(_tokenCacheData, this.ApplicationId);

                return _isLegacyTokenCacheData;
            }
        }
#endregion

        #region RequiresReconfiguration property (read-only)

        /// <summary>
        /// Gets a value indicating whether the settings must be reconfigured by requesting credentials from the user
        /// </summary>
        public bool RequiresReconfiguration
        {
            get
            {
                return (!this.UseModernAuthentication || !this.UserPrincipalName.IsNullOrWhiteSpace());
            }
        }
#endregion

        #region DefaultCertificateExpiryWindow (static) property (read-only)

        /// <summary>
        /// Gets the default value of the <paramref name="certificateExpiryWindow" /> parameter of the <see cref="IsValid()" /> function
        /// </summary>
        public static readonly TimeSpan DefaultCertificateExpiryWindow = TimeSpan.FromDays(7);
#endregion

#endregion
#region Static methods

        #region BuildForModernAuthentication() method

        /// <summary>
        /// Builds settings for accessing Office 365 using modern authentication
        /// </summary>
        /// <returns><see cref="Office365Settings" /> object</returns>
        public static Office365Settings BuildForModernAuthentication()
        {
            return new Office365Settings();
        }
#endregion

        #region BuildForBasicAuthentication() method

        /// <summary>
        /// Builds settings for accessing Office 365 using basic authentication
        /// </summary>
        /// <param name="userNane">Mailbox user name; this should be a fully qualified e-mail address e.g. john@example.com</param>
        /// <param name="password">Password for the mailbox</param>
        /// <param name="useFixedUrl">Indicates whether or not to use the full URL</param>
        /// <returns><see cref="Office365Settings" /> object</returns>
        public static Office365Settings BuildForBasicAuthentication(string userNane, string password, bool useFixedUrl)
        {
            Office365Settings settings = new Office365Settings();

            settings.UseModernAuthentication = false;
            settings.UseStandardUrlDirect = useFixedUrl;
            settings.SetCredentials(userNane, password);

            return settings;
        }
#endregion

#endregion
#region AcquireTokenSilently() method

        /// <summary>
        /// Acquires an access token silently using the stored token cache data or as an application
        /// </summary>
        /// <returns>The result of acquiring the token</returns>
        public override AcquireTokenResult AcquireTokenSilently()
        {
            return AcquireTokenSilently(true);
        }
#endregion

#region AcquireTokenSilently(updateTokenCache) method

        /// <summary>
        /// Acquires an access token silently using the stored token cache data or as an application
        /// </summary>
        /// <param name="updateTokenCache">Indicates whether the token cache should be updated, a.k.a. preemptive authentication, which allows the operation to proceed without a 401/407 challenge from the server</param>
        /// <returns>The result of acquiring the token</returns>
        public AcquireTokenResult AcquireTokenSilently(bool updateTokenCache)
        {
            AcquireTokenResult tokenResult = null;

            using (AuditedBlock block = new AuditedBlock(new EWSOperation("Office365Settings.AcquireToken", true), false))
            {
                Office365Application app = this.BuildApplication();

                if (this.Certificate != null)
                {
                    // Acquire an access token using the custom client application (e.g. created in AAD manually)
                    string[] apiScopes = new string[] { ApiIdentifiers.ToApplicationScope(ApiIdentifiers.Permission.EwsAccessAsApp) };
                    tokenResult = app.AcquireTokenAsApplication(apiScopes, block.ConvertedOperation);
                }
                else if (this.HasTokenCacheData)
                {
                    // Acquire an access token using the provided settings from a previous interactive session
                    // The request is done silently so any subsequent calls to SendRequest() will not require user interaction
                    MemoryTokenCache cache = this.GetTokenCache(true);

                    string[] apiScopes = new string[] {"EWS.AccessAsUser.All"};
                    AcquireTokenOptions options = new AcquireTokenOptions();
                    tokenResult = app.AcquireToken(AcquireTokenMethod.Silent, cache, this.UserPrincipalName, apiScopes, options, CustomApplicationSettings.Default, block.ConvertedOperation);

                    if (tokenResult != null && tokenResult.HasAccessToken && updateTokenCache)
                    {
                        // Save the updated token cache data 
                        this.TokenCacheData = cache.GetCacheData();
                    }
                }
                else
                {
                    throw new EWSException("Unable to acquire the token");
                }
            }

            return tokenResult;
        }
#endregion

#region BuildApplication() method

        /// <summary>
        /// Builds a native application representing these settings
        /// </summary>
        /// <param name="name">Name of the application to build</param>
        /// <returns><see cref="Office365Application" /> object</returns>
        public Office365Application BuildApplication(string name = null)
        {
            if (this.Certificate != null)
            {
                return Office365Application.Build(this.ApplicationId, this.TenantId, this.Certificate, name);
            }
            else if (!this.ApplicationId.IsNullOrWhiteSpace())
            {
                return Office365Application.BuildCustom(this.ApplicationId, this.RedirectUri, this.TenantId);
            }
            else
            {
                Office365Application appDefault = Office365Application.Default;

                if (appDefault == null)
                    throw new EWSException("No default Office 365 application defined");

                return appDefault;
            }
        }
#endregion

#region SerialiseProperties() method

        /// <summary>
        /// Serialises type-specific properties to an XML writer
        /// </summary>
        /// <param name="writer">XML writer to serialise to</param>
        protected override void SerialiseProperties(XmlWriter writer)
        {
            if (this.UseStandardUrlDirect)
            {
                writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_USE_STANDARD_URL_DIRECT, this.UseStandardUrlDirect);
            }
        }
#endregion

#region SerialiseCredentials() method

        /// <summary>
        /// Serialises credentials to an XML writer
        /// </summary>
        /// <param name="writer">XML writer</param>
        protected override void SerialiseCredentials(XmlWriter writer)
        {
            writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_USE_MODERN_AUTHENTICATION, this.UseModernAuthentication, BooleanSerialisationMode.OneZero, OnlyWriteBooleanWhen.IsTrue);

            if (this.UseModernAuthentication)
            {
                // Write out modern authentication settings
                if (this.Certificate != null)
                {
                    writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_APPLICATION_ID, this.ApplicationId);
                    writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_TENANT_ID, this.TenantId);
                    string s = this.Certificate.Serialise(PassPhrases.Office365Settings);
                    writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_CERTIFICATE, s);
                }
                else if (!this.TokenCacheData.IsNullOrWhiteSpace())
                {
                    writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_APPLICATION_ID, this.ApplicationId);
                    writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_REDIRECT_URI, this.RedirectUri);
                    writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_TENANT_ID, this.TenantId);
                    writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_USER_PRINCIPAL_NAME, this.UserPrincipalName);
                    writer.WriteElementString(Office365Settings.Constants.ELEMENT_NAME_TOKEN_CACHE_DATA, this.TokenCacheData);
                }
            }
            else
            {
                // No modern authentication, so serialise basic credentials
                base.SerialiseCredentials(writer);
            }
        }
#endregion

#region Deserialise(xml) method

        /// <summary>
        /// Constructs an EwsSettings object from Xml.
        /// </summary>
        /// <param name="xml">XML string</param>
        /// <returns>EwsSettings object.</returns>
        public static Office365Settings Deserialise(string xml)
        {
            Guard.NotNullEmptyOrWhitespace("xml", xml);

            using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, true))
            {
                return Deserialise(reader);
            }
        }
#endregion

#region Deserialise(reader) method

        /// <summary>
        /// Constructs an EwsSettings object from an XML string.
        /// </summary>
        /// <param name="reader">XML reader</param>
        /// <returns><see cref="Office365Settings" /> object</returns>
        internal static Office365Settings Deserialise(XmlReader reader)
        {
            Guard.NotNull("reader", reader);

            Office365Settings settings = new Office365Settings() { UseModernAuthentication = false };
            settings.DeserialiseInstance(reader);
            return settings;
        }
#endregion

#region DeserialiseUnhandled() method

        /// <summary>
        /// Deserialises properties that are not known to the base class
        /// </summary>
        /// <param name="name">Name of the property as defined in the XML</param>
        /// <param name="value">Value of the property</param>
        /// <returns>A value indicating whether the property was handled</returns>
        protected override bool DeserialiseUnhandled(string name, string value)
        {
            bool handled = base.DeserialiseUnhandled(name, value);

            if (!handled)
            {
                handled = true;

                switch (name)
                {
                    // Things that relate to all forms of authentication
                    case Constants.ELEMENT_NAME_USE_STANDARD_URL_DIRECT: this.UseStandardUrlDirect = value.DeserialiseToBoolean(false); break;
                    case Constants.ELEMENT_NAME_USE_MODERN_AUTHENTICATION: this.UseModernAuthentication = value.DeserialiseToBoolean(false); break;
                    case Constants.ELEMENT_NAME_APPLICATION_ID: this.ApplicationId = value; break;
                    case Constants.ELEMENT_NAME_TENANT_ID: this.TenantId = value; break;
                    case Constants.ELEMENT_NAME_CERTIFICATE:
                        try
                        {
                            this.Certificate = CertificateInfo.Deserialise(value, PassPhrases.Office365Settings);
                            this.CertificateDecryptionFailure = (this.Certificate == null);
                        }
                        catch
                        {
                            this.CertificateDecryptionFailure = true; 
                        }
                        break;
                    case Constants.ELEMENT_NAME_REDIRECT_URI: this.RedirectUri = value; break;
                    case Constants.ELEMENT_NAME_USER_PRINCIPAL_NAME: this.UserPrincipalName = value; break;
                    case Constants.ELEMENT_NAME_TOKEN_CACHE_DATA:
                        // We use the _tokenCacheData field directly here to avoid updating the HasTokenCacheDataUpdated field since this is called from the deserialisation routines
                        _tokenCacheData = value; 
                        _isLegacyTokenCacheData = null;
                        _hasTokenCacheDataUpdated = false;
                        break;
                    default:
                        handled = false;
                        break;
                }
            }

            return handled;
        }
#endregion

#region IsValid() method

        /// <summary>
        /// Tests to see if the settings are valid.
        /// </summary>
        /// <returns>True if valid, false otherwise</returns>
        public override bool IsValid()
        {
            return IsValid(true);
        }
#endregion

#region IsValid(validateCertificateExpiry, acceptCertificateDecryptionFailur, certificateExpiryWindow) method

        /// <summary>
        /// Checks whether the settings are valid
        /// </summary>
        /// <param name="validateCertificateExpiry">Indicates whether to validate the expiry on the certificate in addition to basic checks</param>
        /// <param name="acceptCertificateDecryptionFailure">Indicates whether failure to deserialise a certificate from the saved XML should be regarded as successful</param>
        /// <param name="certificateExpiryWindow">If validateCertificateExpiry is true, this value can be used to cause certificates that have not yet actually expired to be regarded as invalid, e.g. regard a certificate as invalid if it expires in less than seven days</param>
        /// <param name="acceptTokenCache">Indicates whether to accept a valid token cache as valid credentials</param>
        /// <returns>A value indicating whether the settings are valid</returns>
        public bool IsValid(bool validateCertificateExpiry = true, bool acceptCertificateDecryptionFailure = false, TimeSpan? certificateExpiryWindow = null, bool acceptTokenCache = true)
        {
            bool valid = false;

            if (this.UseModernAuthentication)
            {
                if (!this.HasTokenCacheData)
                {
                    Guid guid;
                    valid = (Guid.TryParse(this.ApplicationId, out guid) && Guid.TryParse(this.TenantId, out guid));

                    if (valid)
                    {
                        if (this.Certificate != null)
                        {
                            if (validateCertificateExpiry)
                            {
                                DateTime notAfter = this.Certificate.NotAfter;

                                if (certificateExpiryWindow.HasValue)
                                    notAfter -= certificateExpiryWindow.Value;

                                valid = (notAfter > DateTime.UtcNow);
                            }
                        }
                        else if (acceptCertificateDecryptionFailure)
                        {
                            valid = this.CertificateDecryptionFailure;
                        }
                        else
                        {
                            valid = false;
                        }
                    }
                }
                else if (acceptTokenCache)
                {
                    valid = !this.UserPrincipalName.IsNullOrWhiteSpace();
                }
            }

            return valid;
        }
#endregion

#region Clone() method

        /// <summary>
        /// Clones this object
        /// </summary>
        /// <param name="tokenCachePropertiesOnly">Indicates whether to clone only token-cache related properties</param>
        /// <returns><see cref="Office365Settings" /> instance</returns>
        public Office365Settings Clone(bool tokenCachePropertiesOnly = false)
        {
            if (tokenCachePropertiesOnly && this.UseModernAuthentication && this.HasTokenCacheData)
            {
                return new Office365Settings()
                {
                    UseModernAuthentication = true,
                    UserPrincipalName = this.UserPrincipalName,
                    TokenCacheData = this.TokenCacheData
                };
            }
            else
            {
                return Deserialise(this.Serialise("Office365Settings"));
            }
        }
#endregion

#region CloneImplementation() method

        /// <summary>
        /// Clones the underlying implementation
        /// </summary>
        /// <returns><see cref="EWSSettingsBase" /> instance</returns>
        protected override EWSSettingsBase CloneImplementation()
        {
            return Clone(false);
        }
#endregion

#region GetTokenCache(throwIfNoCacheData) method

        /// <summary>
        /// Gets the token cache stored in the configuration, if available
        /// </summary>
        /// <param name="throwIfNoCacheData">Indicates whether to throw an exception if the cache data is null or empty</param>
        /// <returns>Token cache object or null</returns>
        public MemoryTokenCache GetTokenCache(bool throwIfNoCacheData)
        {
            if (!_tokenCacheData.IsNullOrWhiteSpace())
            {
                return new MemoryTokenCache(_tokenCacheData);
            }
            else if (throwIfNoCacheData)
            {
                throw new EWSException("No token cache data available");
            }
            else
            {
                return null;
            }
        }
#endregion

#region BuildServer(emailAddress[, credentials) method

/// <summary>
/// Builds an EWS server definition
/// </summary>
/// <param name="emailAddress">E-mail address</param>
/// <param name="credentials">Credentials to access the server with; this may be null, in which case <see cref="AcquireOAuthToken.Instance" /> will be used</param>
/// <returns>EWS server definition</returns>
public static EWSServer BuildServer(string emailAddress, ICredentials credentials = null)
{
    UserIdentity user = new RuntimeSupport.ActiveDirectory.UserIdentity(IdentityType.EmailAddress, emailAddress);
    ICredentials creds = (credentials != null) ? credentials : AcquireOAuthToken.Instance;
    return EWSServer.Build(Constants.OFFICE_365_STANDARD_EWS_URL, user, creds, EWSSettingsType.Office365);
}
#endregion

#region IsOffice365URL(...) method

        /// <summary>
        /// Indicates whether a URL is a known Office 365 URL
        /// </summary>
        /// <param name="url">URL to test</param>
        /// <param name="isAutodiscoverService">Indicates whether the URL is that of the autodiscover service</param>
        /// <returns>True if the URL is a known Office 365 URL, false otherwise</returns>
        public static bool IsOffice365URL(string url, bool isAutodiscoverService)
        {
            bool isOffice365URL = false;

            using (AuditedBlock block = new AuditedBlock(new EWSOperation("Office365Settings.IsOffice365URL", false), false))
            {
                try
                {
                    if (!url.IsNullOrWhiteSpace())
                    {
                        if (!isAutodiscoverService && url.Equals(Constants.OFFICE_365_STANDARD_EWS_URL, StringComparison.OrdinalIgnoreCase))
                        {
                            isOffice365URL = true;
                        }
                        else if (isAutodiscoverService && url.Equals(Constants.OFFICE_365_AUTODISCOVER_URL, StringComparison.OrdinalIgnoreCase))
                        {
                            isOffice365URL = true;
                        }
                        else
                        {
                            Uri uri = new Uri(url);

                            if (uri.Host != null)
                            {
                                if (!isAutodiscoverService && uri.Host.EndsWith("office365.com", StringComparison.OrdinalIgnoreCase))
                                {
                                    isOffice365URL = true;
                                }                                
                                else if (isAutodiscoverService && uri.Host.EndsWith("outlook.com", StringComparison.OrdinalIgnoreCase))
                                {
                                    isOffice365URL = true;
                                }
                                else
                                {
                                    isOffice365URL = IsOnMicrosoftDomain(uri.Host);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    block.WriteLine("The following exception was thrown converting URL '{0}' to a URI:", url);
                    block.WriteLine(ex.Message);
                    block.WriteLine(ex.StackTrace);
                }
                finally
                {
                    block.SetReturnValue(isOffice365URL);
                }
            }

            return isOffice365URL;
        }
#endregion

#region IsOnMicrosoftDomain(domainName) method

        /// <summary>
        /// Indicates whether a domain name belongs to the 'onmicrosoft.com' (reserved) domain
        /// </summary>
        /// <param name="domainName">Domain name</param>
        /// <returns>True if the domain name is Office 365, false otherwise</returns>
        public static bool IsOnMicrosoftDomain(string domainName)
        {
            bool isOnMicrosoftDomain = (!domainName.IsNullOrWhiteSpace() && domainName.EndsWith(".onmicrosoft.com", StringComparison.OrdinalIgnoreCase));
            return isOnMicrosoftDomain;
        }
#endregion

#region IsOffice365HostedDomanin(emailAddress[, onPremisesDomainName]) method

        /// <summary>
        /// Attempts to determine whether the domain for the specified e-mail address is hosted in Office 365
        /// </summary>
        /// <param name="emailAddress">E-mail address to check</param>
        /// <param name="onPremisesDomainName">Name of the on-premises domain to check for SCPs for hybrid deployments</param>
        /// <returns>True if the user's domain is considered to be hosted in Office 365; false otherwise</returns>
        public static bool IsOffice365HostedDomain(string emailAddress, string onPremisesDomainName = null)
        {
            bool isOffice365 = false;
            EWSOperation operation = new EWSOperation("Office365Settings.IsOffice365HostedDomain", true);

            using (AuditedBlock block = new AuditedBlock(operation, false))
            {
                try
                {
                    block.WriteLine("Determining if email address '{0}' hosted on an Office 365 domain", emailAddress);

                    MailAddress address = new MailAddress(emailAddress);

                    // 1) Check for an on-premises hybrid deployment by 
                    // 1a) Looking for SCPs in the domain; both on a 'domain' basis and a 'guid' basis (if available in AD)
                    // 1b) Querying the autodiscover service in 'internal' mode, where it will determine if the user has a local mailbox; if not, it will return the correct E-mail routing end-point to use
                    if (!isOffice365 && !onPremisesDomainName.IsNullOrWhiteSpace())
                    {
                        // Flag indicating whether we've determined the presence of a hybrid deployment
                        bool hasHybridDeploymentBeenDetermined = false;

                        block.WriteLine("Checking for hybrid configuration using SCPs in domain '{0}'...", onPremisesDomainName);
                        List<string> scpUrls = ActiveDirectoryUtilities.GetExchangeServiceConnectionPointURLs(onPremisesDomainName);

                        if (!scpUrls.IsNullOrEmpty())
                        {
                            string userAgent = Utilities.GetUserAgent();

                            foreach (string scpUrl in scpUrls)
                            {
                                try
                                {
                                    block.WriteLine("Querying the autodiscover service at '{0}'...", scpUrl);

                                    AutodiscoverService service = new AutodiscoverService(scpUrl, CredentialCache.DefaultCredentials, userAgent);
                                    List<UserSettingName> settingNames = new List<UserSettingName>();
                                    settingNames.Add(UserSettingName.InternalRpcClientServer);
                                    settingNames.Add(UserSettingName.InternalEwsUrl);
                                    settingNames.Add(UserSettingName.HotmailEditMessagesCommandText); // to force a RedirectTarget to be returned

                                    GetUserSettingsResponse settingsResponse = service.GetUserSettings(emailAddress, settingNames);

                                    if (settingsResponse == null)
                                        throw new NullReferenceException("The call to AutodiscoverService.GetUserSettings() returned null");

                                    if (settingsResponse.ErrorCode != Independentsoft.Exchange.Autodiscover.ErrorCode.NoError)
                                        throw new ExchangeWebServicesResponseException("The call to AutodiscoverService.GetUserSettings() returned '" + settingsResponse.ErrorMessage + "'");
                                    else if (settingsResponse.UserResponses == null || settingsResponse.UserResponses.Count == 0)
                                        throw new ExchangeWebServicesResponseException("The call to AutodiscoverService.GetUserSettings() did not return the expected data");

                                    UserResponse response = settingsResponse.UserResponses[0];

                                    if (response.ErrorCode == Independentsoft.Exchange.Autodiscover.ErrorCode.NoError)
                                    {
                                        // We need to check for a value on the InternalEwsUrl property (which is set only if a mailbox exists)
                                        UserSetting internalEWSUrlSetting = response.UserSettings[UserSettingName.InternalEwsUrl];

                                        if (internalEWSUrlSetting != null && !String.IsNullOrWhiteSpace(internalEWSUrlSetting.Value))
                                        {
                                            block.WriteLine("The mailbox can be accessed via EWS on internal URL '{0}' so is not hosted in the Cloud", internalEWSUrlSetting.Value);
                                            isOffice365 = false;
                                            hasHybridDeploymentBeenDetermined = true;
                                            break;
                                        }
                                        else
                                        {
                                            block.WriteLine("The response returned was 'NoError' but there was no internal EWS URL specified; this indicates the mailbox is off-premises");
                                        }
                                    }
                                    else if (response.ErrorCode == Independentsoft.Exchange.Autodiscover.ErrorCode.RedirectAddress)
                                    {
                                        string redirectTarget = response.RedirectTarget;

                                        if (!string.IsNullOrWhiteSpace(redirectTarget) && !redirectTarget.Equals(emailAddress, StringComparison.OrdinalIgnoreCase))
                                        {
                                            block.WriteLine("The query was redirected to email address '{0}'; this address will be tested instead", redirectTarget);

                                            // Recurse the struture using the redirect target e-mail address
                                            isOffice365 = IsOffice365HostedDomain(redirectTarget);
                                            hasHybridDeploymentBeenDetermined = true;

                                            break;
                                        }
                                        else
                                        {
                                            block.WriteLine("The response returned was 'RedirectAddress' but the same email address was specified; this indicates an invalid response");
                                        }
                                    }
                                    else
                                    {
                                        block.WriteLine("The response returned was: {0}", response.ErrorMessage);
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    if (ApplicationLog.RawDataLogging)
                                    {
                                        block.WriteLine("ERROR: The following exception was thrown querying the service at '{0}':", scpUrl);
                                        ApplicationLog.WriteFrameworkException(ex2, operation);
                                    }
                                    else if (ApplicationLog.VerboseLogging)
                                    {
                                        ApplicationLog.WriteLine(ReportLogLevel.Error, true, "{0}: An error occurred querying the autodiscover server at {1}: {2}",
                                                                 operation.MethodName, scpUrl, ex2.Message);
                                    }
                                }
                            }
                        }

                        // If we've determined the existence of a hybrid deployment then we should not perform any further checks
                        if (hasHybridDeploymentBeenDetermined)
                        {
                            return isOffice365;
                        }
                    }

                    // 2) Check for an autodiscover redirect, which is possible if the 'autodiscover' sub-domain off the e-mail address base domain is configured to point to outlook.com
                    if (!isOffice365)
                    {
                        String redirectUrl = EWSUtilities.GetAutodiscoverRedirectUrl(address.Host);

                        if (!redirectUrl.IsNullOrWhiteSpace())
                        {
                            isOffice365 = IsOffice365URL(redirectUrl, true);

                            if (isOffice365)
                            {
                                block.WriteLine("The autodiscover domain is redirected to '{0}', which is a recognised Office 365 URL; assuming the mailbox is hosted on Office 365", redirectUrl);
                            }
                        }
                    }

                    // 3) Is there any MX records pointing to Office 365 for the domain (or a subset if the domain name has more than two labels)?
                    if (!isOffice365)
                    {
                        MxRecordCollection mxRecords = Common.Dns.DnsClient.Default.LookupMxRecords(address.Host, true, false, true, true);

                        if (mxRecords != null)
                        {
                            foreach (MxRecord r in mxRecords)
                            {
                                isOffice365 = r.IsExchangeOnlineMailEndPoint();

                                if (isOffice365)
                                {
                                    block.WriteLine("MX record '{0}' points to an Exchange Online end point; assuming the mailbox is hosted on Office 365", r.Exchange);
                                    break;
                                }
                            }
                        }
                    }

                    // 4) The mail service itself can explicitly tell us where mail should be routed using a TXT record; we'll use their special 'evtalor.usemx.' subdomain.
                    if (!isOffice365)
                    {
                        string hostName = "evtalor.usemx." + address.Host;
                        TxtRecordCollection records = Common.Dns.DnsClient.Default.LookupTxtRecords(hostName, false, false, true, true);

                        if (records != null)
                        {
                            foreach (TxtRecord r in records)
                            {
                                isOffice365 = r.IsExchangeOnlineMailEndPoint();

                                if (isOffice365)
                                {
                                    block.WriteLine("TXT record '{0}' points to an Exchange Online end point; assuming the mailbox is hosted on Office 365", r.Text);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, operation);
                }
                finally
                {
                    block.SetReturnValue(isOffice365);
                }
            }

            return isOffice365;
        }
#endregion
    }
}
