/*
 * Turns stored settings for one mail web-service endpoint into a ready Service and back. Instances
 * come from the Build methods or from Deserialise, and both finish with ValidateSourceType, which
 * may rewrite SourceType from the stored URLs. GetServiceAndMailbox then combines the resolved
 * URL, resolved version, credentials and Identity into a Service and an optional Mailbox. After a
 * call, UpdateVersionFrom, HasRedirected and UpdateIdentityFrom feed response and impersonation
 * data back into the same object. A static domain-name cache, shared by all instances, serves
 * credentials that carry a "{domain}" placeholder.
 */
using Independentsoft.Exchange;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.MSAL;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Evtalor.Cryptography;


namespace Evtalor.ExchangeWebServices {
    public class EWSServer {

        /// <summary>
        /// Static cache shared by every instance and thread, mapping lower-cased server URL to the
        /// domain name found for its host; it is only touched inside the lock in GetDomainNameFor
        /// and is never cleared, so an entry lasts for the life of the process.
        /// </summary>
        private static readonly Dictionary<string, string> sDomainNameLookup = new Dictionary<string, string>();
        /// <summary>
        /// Process-wide setting, not per server; it stays ReadInboxOnly until some caller assigns
        /// another member.
        /// </summary>
        public static TestConnectivityMechanism DefaultTestConnectivityMechanism { get; set; } = TestConnectivityMechanism.ReadInboxOnly;

        #region EWSServer - Constructors

        /// <summary>
        /// Starts with every URL, version, credential and identity null; the Build methods and
        /// Deserialise fill the internal setters afterwards and then run ValidateSourceType, the
        /// only other place SourceType can change.
        /// </summary>
        internal EWSServer(EWSSettingsType sourceType) {
            this.SourceType = sourceType;
            this.AutodiscoverUrl = null;
            this.InternalUrl = null;
            this.ExternalUrl = null;
            this.GenericUrl = null;
            this.MailboxVersion = null;
            this.CASVersion = null;
            this.GenericVersion = null;
            this.Credentials = null;
            this.Identity = null;
        }
        #endregion
        #region EWSServer - Properties

        /// <summary>
        /// Private setter: after construction only ValidateSourceType rewrites it.
        /// </summary>
        public EWSSettingsType SourceType { get; private set; }
        public string AutodiscoverUrl { get; internal set; }
        public string InternalUrl { get; internal set; }
        public string ExternalUrl { get; internal set; }
        public string GenericUrl { get; internal set; }

        /// <summary>
        /// The first URL that is not null, empty or whitespace wins, in the order InternalUrl,
        /// ExternalUrl, GenericUrl; for example, with InternalUrl blank and both others set,
        /// ExternalUrl is used. GenericUrl is returned as is, so the result can still be null or
        /// blank when nothing is set.
        /// </summary>
        public string ResolvedUrl => (!this.InternalUrl.IsNullOrWhiteSpace()) ? this.InternalUrl
                                   : (!this.ExternalUrl.IsNullOrWhiteSpace()) ? this.ExternalUrl :
                                                                               this.GenericUrl;

        /// <summary>
        /// True when either the declared type says so or Office365Settings.IsOffice365URL
        /// recognises the resolved URL, so a server whose type ValidateSourceType has not yet
        /// corrected can still report true.
        /// </summary>
        public bool IsOffice365 => (this.SourceType == EWSSettingsType.Office365) || Office365Settings.IsOffice365URL(this.ResolvedUrl, false);

        public string MailboxVersion { get; internal set; }
        public string CASVersion { get; internal set; }
        public string GenericVersion { get; internal set; }

        /// <summary>
        /// Same precedence pattern as ResolvedUrl: MailboxVersion, then CASVersion, then
        /// GenericVersion, with blank values skipped. GetRequestServerVersion parses this string,
        /// so whichever value wins must be valid major.minor version text.
        /// </summary>
        public string ResolvedVersion => (!this.MailboxVersion.IsNullOrWhiteSpace()) ? this.MailboxVersion
                                       : (!this.CASVersion.IsNullOrWhiteSpace()) ? this.CASVersion :
                                                                                   this.GenericVersion;

        public ICredentials Credentials { get; internal set; }
        /// <summary>
        /// Reference comparison against the shared default-credentials object, so it is true only
        /// when that exact object was stored, as Deserialise and Build(ADUser) do; a
        /// NetworkCredential holding the current user's name does not count.
        /// </summary>
        public bool UsingDefaultCredentials => (this.Credentials == CredentialCache.DefaultCredentials);
        public UserIdentity Identity { get; internal set; }

        /// <summary>
        /// A server counts as real once any version string is known or it is treated as Office365.
        /// </summary>
        internal bool IsRealServer => (!this.ResolvedVersion.IsNullOrWhiteSpace() || this.IsOffice365);

        #endregion
        #region EWSServer - Services

        /// <summary>
        /// Convenience overload that falls back to RequestServerVersion.Exchange2007_SP1 when no
        /// version is stored, and logs through its own audit block.
        /// </summary>
        public void GetServiceAndMailbox(bool useImpersonation, out Service service, out Mailbox mailbox) {
            this.GetServiceAndMailbox(useImpersonation, RequestServerVersion.Exchange2007_SP1, out service, out mailbox);
        }

        public void GetServiceAndMailbox(bool useImpersonation, RequestServerVersion defaultVersion, out Service service, out Mailbox mailbox) {
            // Every connection attempt made through the public overloads is reported inside an
            // audited operation; the private overload writes its details and errors to this block.
            using (AuditedBlock reportTo = new AuditedBlock(new EWSOperation("EWSServer.GetServiceAndMailbox"))) {
                this.GetServiceAndMailbox(useImpersonation, defaultVersion, out service, out mailbox, reportTo);
            }
        }

        /// <summary>
        /// Builds the Service in stages: choose authentication from the type of Credentials, fix
        /// the request version, optionally set impersonation and the anchor header, then derive a
        /// Mailbox from Identity. When ResolvedUrl is blank no exception is thrown; both outputs
        /// stay null and only an error line is logged, so callers must check service for null.
        /// reportTo may be null, which silences all reporting.
        /// </summary>
        private void GetServiceAndMailbox(bool useImpersonation, RequestServerVersion defaultVersion, out Service service, out Mailbox mailbox, AuditedBlock reportTo) {
            // Outputs are cleared first, so every early exit, including the blank-URL case and
            // each thrown exception, leaves them null.
            service = null;
            mailbox = null;

            // Under the on-premises-only environment flag, any other source type, including
            // Unknown, is rejected before any connection or token work is done.
            if (EWSEnvironment.OnPremisesOnly && this.SourceType != EWSSettingsType.OnPremises) {
                reportTo?.WriteLine("ERROR: This application only supports On-Premises Exchange Server; server type = {0}", this.SourceType.Serialise());
                throw new EWSException("This application only supports On-Premises Exchange Server");
            }

            string url = this.ResolvedUrl;
            if (!url.IsNullOrWhiteSpace()) {
                string userAgent = Utilities.GetUserAgent();

                // AcquireOAuthToken works as a marker rather than real credentials: it means a
                // token is fetched silently for this source type and URL each time a service is
                // built.
                if (this.Credentials is AcquireOAuthToken) {
                    // Get OAuth token for this server...
                    AcquireTokenResult tokenResult = MsalUtilities.AcquireOAuthTokenSilently(this.SourceType, url);
                    // A null result and a result without an access token both end in the exception
                    // below, which carries the token exception when there is one.
                    if (tokenResult != null && tokenResult.HasAccessToken) {
                        service = new Service(url: url, credentials: null, userAgent: userAgent);
                        service.OAuthToken = new OAuthToken(tokenResult.AccessToken);
                    } else {
                        // In effect, this object is invalid...
                        throw new EWSException("Unable to acquire the OAuth token to connect to Exchange Web Services", tokenResult?.Exception);
                    }
                } else if (this.Credentials is AcquireTokenResult tokenResult) {
                    // The caller has already acquired an access token for this server/URL; they may have switched the mail box to use via impersonation...
                    service = new Service(url: url, credentials: null, userAgent);
                    // No silent acquisition happens here: the supplied token is used as is, so its
                    // expiry is the caller's concern.
                    service.OAuthToken = new OAuthToken(tokenResult.AccessToken);
                } else {
                    // Probably NTLM authentication...
                    ICredentials credentials = this.GetCredentialsFor(url);
                    // GetCredentialsFor may swap a "{domain}" placeholder for the server's real
                    // domain; all other credentials, including the default credentials and null,
                    // pass through unchanged.
                    service = new Service(url: url, credentials: credentials, userAgent: userAgent);
                }

                if (this.SourceType == EWSSettingsType.Office365) {
                    // Office365 servers always get the fixed Exchange2016 request version,
                    // ignoring any stored version and defaultVersion.
                    service.RequestServerVersion = RequestServerVersion.Exchange2016;
                } else {
                    // GenericVersion is not available from Autodiscovery...
                    service.RequestServerVersion = this.GetRequestServerVersion(defaultVersion);
                }

                // Impersonation needs Identity; the identity conversion receives reportTo, so its
                // own problems are logged in the same audit block.
                if (useImpersonation) {
                    // Impersonate the selected user...
                    Identity identity = this.Identity.ToIdentity(reportTo);
                    if (identity == null) {
                        throw new NullReferenceException("Unable to determine the impersonation identity for connecting to Exchange Web Services");
                    }

                    service.ExchangeImpersonation = identity;

                    // The anchor mailbox header carries the primary SMTP address when present,
                    // else the plain SMTP address; an identity known only by SID or principal name
                    // gets no header.
                    if (!identity.PrimarySmtpAddress.IsNullOrEmpty()) {
                        // Always use the primary SMTP address if it is available...
                        service.Headers.Add("X-AnchorMailbox", identity.PrimarySmtpAddress);
                    } else if (!identity.SmtpAddress.IsNullOrEmpty()) {
                        service.Headers.Add("X-AnchorMailbox", identity.SmtpAddress);
                    }
                }

                // The Mailbox is set whenever Identity yields a mail address, whether or not
                // impersonation was requested; otherwise mailbox stays null.
                if (this.Identity != null) {
                    // Provide a Mailbox for use by the caller...
                    string mailAddress = this.Identity.GetMailAddress();
                    if (!mailAddress.IsNullOrWhiteSpace()) {
                        mailbox = new Mailbox(mailAddress);
                    }
                }

                // Reporting reads back from the built service rather than from this object, so the
                // log shows what will actually be sent. The impersonation is described by the
                // first non-blank of primary SMTP address, principal name, SID and SMTP address.
                if (reportTo != null) {
                    reportTo.WriteLine("EWS Server Details:");
                    reportTo.WriteLine("  URL: {0}", service.Url);
                    service.ReportCredentialsTo(reportTo, "  ");
                    if (service.ExchangeImpersonation != null) {
                        if (!service.ExchangeImpersonation.PrimarySmtpAddress.IsNullOrWhiteSpace()) {
                            reportTo.WriteLine("  Impersonating: {0} (Primary SMTP Address)", service.ExchangeImpersonation.PrimarySmtpAddress);
                        } else if (!service.ExchangeImpersonation.PrincipalName.IsNullOrWhiteSpace()) {
                            reportTo.WriteLine("  Impersonating: {0} (Principal Name)", service.ExchangeImpersonation.PrincipalName);
                        } else if (!service.ExchangeImpersonation.Sid.IsNullOrWhiteSpace()) {
                            reportTo.WriteLine("  Impersonating: {0} (Sid)", service.ExchangeImpersonation.Sid);
                        } else if (!service.ExchangeImpersonation.SmtpAddress.IsNullOrWhiteSpace()) {
                            reportTo.WriteLine("  Impersonating: {0} (SMTP Address)", service.ExchangeImpersonation.SmtpAddress);
                        }
                    }
                    if (mailbox != null) {
                        reportTo.WriteLine("  Mailbox: {0}", mailbox.EmailAddress);
                    }
                    string requestVersion = EnumUtil.ParseRequestServerVersion(service.RequestServerVersion);
                    reportTo.WriteLine("  Server Request Version: {0}", requestVersion);
                }
            } else {
                reportTo?.WriteLine("ERROR: No URL available for this server");
            }
        }

        /// <summary>
        /// Always impersonates, so Identity must be set, and the Mailbox output is discarded. With
        /// withLogging false, the null audit block suppresses every report line, but exceptions
        /// from the on-premises check, token acquisition or identity conversion still propagate. A
        /// blank URL returns null.
        /// </summary>
        public Service GetServiceForImpersonation(RequestServerVersion defaultVersion = RequestServerVersion.Exchange2007_SP1, bool withLogging = true) {
            // Returns a service for the current server that is configured to impersonate the current identity...
            if (withLogging) {
                using (AuditedBlock audit = new AuditedBlock(new EWSOperation("EWSServer.GetServiceForImpersonation"))) {
                    this.GetServiceAndMailbox(true, defaultVersion, out Service service, out Mailbox _, audit);
                    return service;
                }
            } else {
                this.GetServiceAndMailbox(true, defaultVersion, out Service service, out Mailbox _, null);
                return service;
            }
        }

        #endregion
        #region EWSSettings - Serialise and Deserialise

        /// <summary>
        /// XML element and attribute names of the stored settings; Deserialise matches incoming
        /// names against these exact strings, so changing any of them stops settings already saved
        /// from being read back.
        /// </summary>
        private class Constants {
            internal const string XML_ELEMENT_NAME_ROOT = "EWSServer";
            internal const string XML_ATTRIBUTE_NAME_SOURCE_TYPE = "SourceType";
            internal const string XML_ELEMENT_NAME_AUTODISCOVER_URL = "AutodiscoverUrl";
            internal const string XML_ELEMENT_NAME_INTERNAL_URL = "InternalUrl";
            internal const string XML_ELEMENT_NAME_EXTERNAL_URL = "ExternalUrl";
            internal const string XML_ELEMENT_NAME_GENERIC_URL = "GenericUrl";
            internal const string XML_ELEMENT_NAME_MAILBOX_VERSION = "MailboxVersion";
            internal const string XML_ELEMENT_NAME_CAS_VERSION = "CasVersion";
            internal const string XML_ELEMENT_NAME_GENERIC_VERSION = "GenericVersion";
            internal const string XML_ELEMENT_NAME_IDENTITY = "Identity";
            internal const string XML_ELEMENT_NAME_CREDENTIALS = "Credentials";
            internal const string XML_ATTRIBUTE_NAME_USE_DEFAULT_CREDENTIALS = "UseDefaultCredentials";
            internal const string XML_ELEMENT_NAME_USER_NAME = "UserName";
            internal const string XML_ELEMENT_NAME_DOMAIN = "Domain";
            internal const string XML_ELEMENT_NAME_PASSWORD = "Password";
            internal const string XML_ELEMENT_NAME_ACQUIRE_OAUTH_TOKEN = "AcqureOAuthToken";
            /// <summary>
            /// Only read, never written: SerialiseTo emits the ACQUIRE_OAUTH_TOKEN element instead.
            /// </summary>
            internal const string OBSOLETE_XML_ELEMENT_NAME_OAUTH_USER_PRINCIPAL_NAME = "OAuthUserPrincipalName";
        }

        /// <summary>
        /// Credentials are left out by default, so the default output carries no user name or
        /// password; pass false to include them for a later Deserialise.
        /// </summary>
        public string Serialise(bool omitCredentials = true, bool omitDeclaration = false) {
            StringBuilder builder = new StringBuilder();
            // The writer is disposed before the builder is read, which flushes any buffered output
            // into the StringBuilder.
            using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(builder, false, Encoding.Unicode, omitDeclaration)) {
                this.SerialiseTo(writer, Constants.XML_ELEMENT_NAME_ROOT, omitCredentials);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes a single element named by the caller, so the same layout can be nested inside a
        /// larger document. The root attribute carries SourceType, each optional URL and version is
        /// written with omitEmptyValues set, and Identity uses its own serialiser. Deserialise
        /// accepts these children in any order, except that it needs the credential children after
        /// the Credentials start tag.
        /// </summary>
        internal void SerialiseTo(XmlWriter writer, string elementName, bool omitCredentials) {
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_SOURCE_TYPE, this.SourceType);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_AUTODISCOVER_URL, this.AutodiscoverUrl, omitIfNullOrEmpty: true);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_INTERNAL_URL, this.InternalUrl, omitIfNullOrEmpty: true);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_EXTERNAL_URL, this.ExternalUrl, omitIfNullOrEmpty: true);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_GENERIC_URL, this.GenericUrl, omitIfNullOrEmpty: true);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_MAILBOX_VERSION, this.MailboxVersion, omitIfNullOrEmpty: true);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_CAS_VERSION, this.CASVersion, omitIfNullOrEmpty: true);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_GENERIC_VERSION, this.GenericVersion, omitIfNullOrEmpty: true);
            this.Identity?.Serialise(writer, Constants.XML_ELEMENT_NAME_IDENTITY);
            if (!omitCredentials) {
                // The OAuth marker becomes a boolean element, which Deserialise turns back into
                // AcquireOAuthToken.Instance; no token itself is stored.
                if (this.Credentials is AcquireOAuthToken) {
                    writer.WriteElementString(Constants.XML_ELEMENT_NAME_ACQUIRE_OAUTH_TOKEN, true);
                } else {
                    writer.WriteStartElement(Constants.XML_ELEMENT_NAME_CREDENTIALS);
                    // The attribute alone records default credentials. User name, domain and
                    // password are written only for a NetworkCredential that has a user name, so a
                    // password without a user name is not written.
                    writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_USE_DEFAULT_CREDENTIALS, this.UsingDefaultCredentials);
                    if (!this.UsingDefaultCredentials) {
                        if (this.Credentials is NetworkCredential netCredentials) {
                            if (!netCredentials.UserName.IsNullOrWhiteSpace()) {
                                writer.WriteElementString(Constants.XML_ELEMENT_NAME_USER_NAME, netCredentials.UserName);
                                if (!netCredentials.Domain.IsNullOrWhiteSpace()) {
                                    writer.WriteElementString(Constants.XML_ELEMENT_NAME_DOMAIN, netCredentials.Domain);
                                }
                                if (!netCredentials.Password.IsNullOrWhiteSpace()) {
                                    // Only the LegacyEncryption form of the password reaches the
                                    // XML; Deserialise applies the matching DecryptPassword, so
                                    // both sides must keep using the same pair.
                                    string encryptedPassword = LegacyEncryption.EncryptPassword(netCredentials.Password);
                                    writer.WriteElementString(Constants.XML_ELEMENT_NAME_PASSWORD, encryptedPassword);
                                }
                            }
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Rejects null, empty or whitespace input through Guard before creating a reader, then
        /// hands the reader to the streaming overload.
        /// </summary>
        public static EWSServer Deserialise(string xml) {
            Guard.NotNullEmptyOrWhitespace(nameof(xml), xml);
            EWSServer server = null;

            using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml)) {
                server = EWSServer.Deserialise(reader);
            }
            return server;
        }

        /// <summary>
        /// Expects the reader to be positioned on the server element, because SourceType is read
        /// from its attributes before moving. The loop then walks every descendant node and stops
        /// at the first node shallower than the first child, normally the closing server tag.
        /// Elements with no matching case are stepped into, not skipped, so their children are
        /// visited too. Credentials are gathered in a local and assigned at the end, followed by
        /// ValidateSourceType.
        /// </summary>
        internal static EWSServer Deserialise(XmlReader reader) {
            Guard.NotNull(nameof(reader), reader);

            // Attributes take precedence when present...
            EWSSettingsType sourceType = EWSSettingsType.Unknown;
            string sourceTypeValue = reader.GetAttribute(Constants.XML_ATTRIBUTE_NAME_SOURCE_TYPE);
            if (!sourceTypeValue.IsNullOrWhiteSpace()) {
                // A missing, blank or unrecognised attribute leaves the type Unknown, which
                // ValidateSourceType may later turn into a concrete type from the URLs.
                sourceType = sourceTypeValue.Deserialise(EWSSettingsType.Unknown);
            }
            EWSServer server = new EWSServer(sourceType);
            ICredentials credentials = null;

            bool read = reader.Read();
            // Depth of the first node after the start tag; for example, for a server element at
            // depth 0, children sit at depth 1, and the closing tag back at depth 0 ends the loop.
            int ewsRootDepth = reader.Depth;
            while (read && reader.Depth >= ewsRootDepth) {
                bool skipRead = false;
                if (reader.NodeType == XmlNodeType.Element) {
                    // ReadElementContentAsString already moves the reader past the element's end
                    // tag, so another Read here would skip the following sibling; skipRead
                    // prevents that.
                    skipRead = true;
                    switch (reader.Name) {
                        case Constants.XML_ELEMENT_NAME_AUTODISCOVER_URL:
                            server.AutodiscoverUrl = reader.ReadElementContentAsString();
                            break;
                        case Constants.XML_ELEMENT_NAME_INTERNAL_URL:
                            server.InternalUrl = reader.ReadElementContentAsString();
                            break;
                        case Constants.XML_ELEMENT_NAME_EXTERNAL_URL:
                            server.ExternalUrl = reader.ReadElementContentAsString();
                            break;
                        case Constants.XML_ELEMENT_NAME_GENERIC_URL:
                            server.GenericUrl = reader.ReadElementContentAsString();
                            break;
                        case Constants.XML_ELEMENT_NAME_MAILBOX_VERSION:
                            server.MailboxVersion = reader.ReadElementContentAsString();
                            break;
                        case Constants.XML_ELEMENT_NAME_CAS_VERSION:
                            server.CASVersion = reader.ReadElementContentAsString();
                            break;
                        case Constants.XML_ELEMENT_NAME_GENERIC_VERSION:
                            server.GenericVersion = reader.ReadElementContentAsString();
                            break;
                        case Constants.XML_ELEMENT_NAME_IDENTITY:
                            // UserIdentity.Deserialise reads the nested Identity element from the
                            // current position, and skipRead stays true, so it must leave the
                            // reader on the next node.
                            server.Identity = UserIdentity.Deserialise(reader);
                            break;
                        case Constants.XML_ELEMENT_NAME_CREDENTIALS:
                            // The Credentials element only creates the container; skipRead is
                            // reset so the next Read steps into its children. The UserName, Domain
                            // and Password cases then fill the NetworkCredential. With default
                            // credentials those children are ignored, and if they appear before
                            // Credentials they are lost because credentials is still null.
                            if (reader.GetAttribute(Constants.XML_ATTRIBUTE_NAME_USE_DEFAULT_CREDENTIALS).DeserialiseToBoolean()) {
                                credentials = CredentialCache.DefaultCredentials;
                            } else {
                                credentials = new NetworkCredential();
                            }
                            skipRead = false;
                            break;
                        case Constants.XML_ELEMENT_NAME_USER_NAME:
                            string userName = reader.ReadElementContentAsString();
                            if (credentials is NetworkCredential netCreds1) {
                                netCreds1.UserName = userName;
                            }
                            break;
                        case Constants.XML_ELEMENT_NAME_DOMAIN:
                            string domain = reader.ReadElementContentAsString();
                            if (credentials is NetworkCredential netCreds2) {
                                netCreds2.Domain = domain;
                            }
                            break;
                        case Constants.XML_ELEMENT_NAME_PASSWORD:
                            string encryptedPassword = reader.ReadElementContentAsString();
                            if (credentials is NetworkCredential netCreds) {
                                netCreds.Password = LegacyEncryption.DecryptPassword(encryptedPassword);
                            }
                            break;
                        case Constants.XML_ELEMENT_NAME_ACQUIRE_OAUTH_TOKEN:
                            // Only a true value switches to OAuth; a false value leaves whatever
                            // credentials were already read.
                            if (reader.ReadElementContentAsString().DeserialiseToBoolean()) {
                                credentials = AcquireOAuthToken.Instance;
                            }
                            break;
                        case Constants.OBSOLETE_XML_ELEMENT_NAME_OAUTH_USER_PRINCIPAL_NAME:
                            // OBSOLETE: Has been replaced by 'AcqureOAuthToken' above...
                            string _ = reader.ReadElementContentAsString();
                            // Presence alone selects OAuth; the stored principal name is read and
                            // discarded.
                            credentials = AcquireOAuthToken.Instance;
                            break;
                        default:
                            skipRead = false;
                            break;
                    }
                }
                if (!skipRead) {
                    read = reader.Read();
                }
            }
            server.Credentials = credentials;
            // Runs last so the type is checked against the URLs just read; it logs any change in
            // its own audit block.
            server.ValidateSourceType();

            return server;
        }

        #endregion

        #region EWSServer - Internal Services

        /// <summary>
        /// Adjusts SourceType in up to three checks, and each later check is skipped once one has
        /// changed the type. First, an Office365 resolved URL forces Office365, or returns at once
        /// if the type is already Office365. Second, with only ExternalUrl set and a type that is
        /// neither Office365 nor Hosted, the type becomes Hosted, or Office365 if that URL is
        /// recognised. Third, an InternalUrl with an Unknown type becomes OnPremises. A server with
        /// only GenericUrl stays Unknown unless its URL is Office365. Exceptions are logged, never
        /// rethrown.
        /// </summary>
        internal void ValidateSourceType() {
            // Some serialised instances may not have specified a source type...
            // Make sure we have set it correctly based on SourceType, InternalUrl and ExternalUrl...
            using (AuditedBlock audit = new AuditedBlock(new EWSOperation("EWSServer.ValidateSourceType"))) {
                try {
                    bool revised = false;
                    EWSSettingsType sourceType = this.SourceType;
                    if (!revised && !this.ResolvedUrl.IsNullOrWhiteSpace()) {
                        // An existing URL will override the current server type...
                        bool office365 = Office365Settings.IsOffice365URL(this.ResolvedUrl, false);
                        if (office365 && this.SourceType != EWSSettingsType.Office365) {
                            sourceType = EWSSettingsType.Office365;
                            revised = true;
                        } else if (office365 && this.SourceType == EWSSettingsType.Office365) {
                            return;
                        }
                    }

                    if (!revised && this.InternalUrl.IsNullOrWhiteSpace() && !this.ExternalUrl.IsNullOrWhiteSpace()) {
                        if ((this.SourceType != EWSSettingsType.Office365) && (this.SourceType != EWSSettingsType.Hosted)) {
                            // Looks like a HOSTED server, but see if ExternalUrl indicates it is OFFICE365...
                            sourceType = (Office365Settings.IsOffice365URL(this.ExternalUrl, false)) ? EWSSettingsType.Office365 : EWSSettingsType.Hosted;
                            revised = true;
                        }
                    }
                    if (!revised && !this.InternalUrl.IsNullOrWhiteSpace() && this.SourceType == EWSSettingsType.Unknown) {
                        // Looks like an ONPREMISES server...
                        sourceType = EWSSettingsType.OnPremises;
                        revised = true;
                    }

                    // The change is logged before the property is updated, so the message can show
                    // both the old and the new type.
                    if (revised) {
                        // Let the caller know that we have revised the server type...
                        audit.WriteLine("NOTE: Changing the source type of EWS server '{0}' from {1} to {2}", this.ResolvedUrl, this.SourceType.ToEnglishName(), sourceType.ToEnglishName());
                        this.SourceType = sourceType;
                    }
                } catch (Exception ex) {
                    audit.WriteLine("The following exception was thrown validating the source type of this server:");
                    audit.WriteLine(ex.Message);
                    audit.WriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Fills GenericVersion from the response's version info only when it is still blank, so
        /// stored values win. Major and minor are combined through Version; for example, 15 and 1
        /// give "15.1". Because GenericVersion is last in ResolvedVersion, it only affects requests
        /// when no mailbox or CAS version is known. A failing Version constructor, such as for
        /// negative parts, is logged and swallowed.
        /// </summary>
        internal void UpdateVersionFrom(Response response, AuditedBlock reportTo) {
            // ExchangeVersion is only available for on-premises servers...
            // Treat any failure as non-fatal, as appropriate solutions are available...
            if (this.GenericVersion.IsNullOrWhiteSpace() && response != null && response.ServerVersionInfo != null) {
                try {
                    Version serverVersion = new Version(response.ServerVersionInfo.MajorVersion, response.ServerVersionInfo.MinorVersion);
                    this.GenericVersion = serverVersion.ToString();
                    reportTo?.WriteLine("NOTE: The 'GenericVersion' property has been updated to v{0} using the server version information returned with the response", this.GenericVersion);
                } catch (Exception ex) {
                    if (reportTo != null) {
                        reportTo.WriteLine("WARNING: Unable to update this object from the server version information returned with the response:");
                        ApplicationLog.WriteFrameworkException(ex, reportTo.Operation);
                    } else {
                        ApplicationLog.WriteFrameworkException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Parses ResolvedVersion with the Version constructor, which needs at least major and
        /// minor parts; text it cannot parse throws out of this method and out of
        /// GetServiceAndMailbox. When no version string is stored, a null Version is passed with
        /// defaultVersion to the conversion extension.
        /// </summary>
        private RequestServerVersion GetRequestServerVersion(RequestServerVersion defaultVersion) {
            // http://msdn.microsoft.com/en-us/library/exchange/bb891718.aspx
            // http://www.codeproject.com/Articles/529092/Quick-Note-on-Exchange-Web-Services-SOAP-Message

            // Build the connection to the server, convert the major.minor version value to an enumerator...
            Version serverVersion = null;

            // Prefer MailboxVersion, as we need to ensure that non-moved mailboxes are not contacted with a later version (we found this causes problems with 2010 servers)
            string url = this.ResolvedVersion;
            if (!url.IsNullOrWhiteSpace()) {
                serverVersion = new Version(url);
            }

            return serverVersion.ToRequestServerVersion(defaultVersion);
        }

        /// <summary>
        /// Reports whether the impersonation on a used service now names a different mailbox than
        /// Identity. For a SID identity, any primary SMTP address on the service counts as a
        /// redirect. For other identities, the service's primary SMTP address is compared to
        /// Identity.Identity ignoring case, and no address means no redirect. Returns false when
        /// service, its impersonation or Identity is null.
        /// </summary>
        internal bool HasRedirected(Service service) {
            bool redirect = false;
            if (service != null && service.ExchangeImpersonation != null && this.Identity != null) {
                // We might have been redirected...
                bool hasPrimarySmtpAddress = !service.ExchangeImpersonation.PrimarySmtpAddress.IsNullOrWhiteSpace();
                if (Identity.Type == IdentityType.Sid) {
                    redirect = hasPrimarySmtpAddress;
                } else if (hasPrimarySmtpAddress) {
                    redirect = !service.ExchangeImpersonation.PrimarySmtpAddress.Equals(Identity.Identity, StringComparison.OrdinalIgnoreCase);
                }
            }
            return redirect;
        }

        /// <summary>
        /// Replaces Identity with one built from the service's impersonation; nothing changes when
        /// the service or its impersonation is null, so calling it before a service is built does
        /// nothing.
        /// </summary>
        internal void UpdateIdentityFrom(Service service) {
            if (service != null && service.ExchangeImpersonation != null) {
                // This update solves some problems with archive mailboxes in O365 hosted service...
                this.Identity = service.ExchangeImpersonation.ToUserIdenity();
            }
        }

        /// <summary>
        /// Stale means Identity matches none of the supplied identities by UserIdentity.Equals. A
        /// null collection counts as not stale, while an empty collection always makes the server
        /// stale.
        /// </summary>
        public bool IsStale(ICollection<UserIdentity> identities) {
            // This call ensures this object is in-line with the current AD configuration...
            return identities != null && !identities.Any(c => { return (c.Equals(this.Identity)); });
        }

        /// <summary>
        /// Returns the stored credentials unless they are a NetworkCredential whose domain is the
        /// "{domain}" placeholder in any letter case. In that case a new NetworkCredential is
        /// returned with the same user name and password and the looked-up domain; the stored
        /// object is never modified. If the lookup gives nothing, the placeholder credentials are
        /// returned as they are.
        /// </summary>
        private ICredentials GetCredentialsFor(string url) {
            ICredentials credentials = this.Credentials;
            if (credentials is NetworkCredential netCredentials) {
                if (netCredentials.Domain != null && netCredentials.Domain.Equals("{domain}", StringComparison.OrdinalIgnoreCase)) {
                    string serverDomainName = EWSServer.GetDomainNameFor(url);
                    if (!serverDomainName.IsNullOrWhiteSpace()) {
                        credentials = new NetworkCredential(netCredentials.UserName, netCredentials.Password, serverDomainName);
                    }
                }
            }
            return credentials;
        }

        /// <summary>
        /// Resolves the URL's host to a directory computer and takes the domain from its
        /// distinguished name. The lookup runs inside the lock, so concurrent callers wait for each
        /// other, and a result is cached even if it is null. Any failure, such as a relative URL or
        /// an unknown host, is swallowed before the cache is written, so the same URL is tried
        /// again on the next call.
        /// </summary>
        private static string GetDomainNameFor(string url) {
            string domainName = null;
            if (!url.IsNullOrWhiteSpace()) {
                try {
                    lock (sDomainNameLookup) {
                        // Cache the domain name of each server, keyed on the lower-case URL...
                        string key = url.ToLowerInvariant();
                        if (sDomainNameLookup.TryGetValue(key, out string cachedDomainName)) {
                            domainName = cachedDomainName;
                        } else {
                            Uri uri = new Uri(url);
                            domainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(ADComputer.GetComputerFromName(uri.Host).DistinguishedName);
                            sDomainNameLookup[key] = domainName;
                        }
                    }
                } catch {
                    // The domain name could not be resolved; the caller keeps the original credentials...
                }
            }
            return domainName;
        }

        #endregion
        #region EWSServer - Static Builders

        /// <summary>
        /// Shorthand for the full builder with no version and no autodiscover URL.
        /// </summary>
        internal static EWSServer Build(string serverUrl, UserIdentity identity, ICredentials credentials, EWSSettingsType sourceType) {
            return EWSServer.Build(serverUrl, version: null, autodiscoverUrl: null, identity: identity, credentials, sourceType);
        }

        /// <summary>
        /// Returns null, not an exception, for a blank serverUrl. The URL is stored only as
        /// GenericUrl, so it is what ResolvedUrl yields, and an optional version becomes
        /// GenericVersion in its ToString form. ValidateSourceType then runs; with internal and
        /// external URLs blank, only its Office365 check can change the type.
        /// </summary>
        internal static EWSServer Build(string serverUrl, Version version, string autodiscoverUrl, UserIdentity identity, ICredentials credentials, EWSSettingsType sourceType) {
            EWSServer server = null;
            if (!serverUrl.IsNullOrWhiteSpace()) {
                server = new EWSServer(sourceType);
                server.Credentials = credentials;
                server.AutodiscoverUrl = autodiscoverUrl;
                server.GenericUrl = serverUrl;
                if (version != null) {
                    server.GenericVersion = version.ToString();
                }
                server.Identity = identity;
                server.ValidateSourceType(); // Just in-case serverUrl was actually an Office365 URL...
            }
            return server;
        }

        /// <summary>
        /// Falls back to the default credentials only for on-premises servers when none are given;
        /// other types keep null credentials. The user's identities (the directory gives no SID
        /// identity) are searched by type in the order primary SMTP address, SMTP address,
        /// SID, and the first match wins; with no match, Identity stays null. Guard rejects a blank
        /// URL or null user first, so this builder throws where the others return null.
        /// </summary>
        internal static EWSServer Build(string serverUrl, ADUser user, ICredentials credentials, EWSSettingsType sourceType) {
            Guard.NotNullEmptyOrWhitespace(nameof(serverUrl), serverUrl);
            Guard.NotNull(nameof(user), user);
            bool onPremises = (sourceType == EWSSettingsType.OnPremises);
            if (credentials == null) {
                if (onPremises) {
                    credentials = CredentialCache.DefaultCredentials;
                }
            }
            UserIdentity identity = null;
            List<UserIdentity> identities = user.GetIdentities(includeUserPrincipalName: false, includePrimarySMTPAddress: true, includeSecondarySMTPAddresses: false, includeMailProperty: true);
            if (identities != null) {
                if (identity == null) {
                    identity = identities.Find((c) => { return (c.Type == IdentityType.PrimarySmtpAddress); });
                }
                if (identity == null) {
                    identity = identities.Find((c) => { return (c.Type == IdentityType.SmtpAddress); });
                }
                if (identity == null) {
                    identity = identities.Find((c) => { return (c.Type == IdentityType.Sid); });
                }
            }
            return EWSServer.Build(serverUrl, identity, credentials, sourceType);
        }

        #endregion
        #region EWSServer.TestConnectivityResult - Nested Class

        /// <summary>
        /// Outcome of a connectivity test: the message constructor means success, the exception
        /// constructor means failure. The exception constructor reads ex.Message, so it needs a
        /// non-null exception.
        /// </summary>
        public class TestConnectivityResult {

            internal TestConnectivityResult(string message) {
                // Success...
                this.Success = true;
                this.Message = message;
                this.ThrownException = null;
            }

            internal TestConnectivityResult(Exception ex) {
                this.Success = false;
                this.Message = ex.Message;
                this.ThrownException = ex;
            }

            public bool Success { get; private set; }
            public string Message { get; private set; }
            public Exception ThrownException { get; private set; }
        }

        /// <summary>
        /// Explicit numbers keep each member's value fixed if members are reordered or new ones are
        /// added.
        /// </summary>
        public enum TestConnectivityMechanism {
            ReadInboxWithOWA = 0,
            ReadInboxOnly = 1,
            ReadOutOfOffice = 2,
            ReadPublicFolders = 3,
        }

        #endregion
    }
}
