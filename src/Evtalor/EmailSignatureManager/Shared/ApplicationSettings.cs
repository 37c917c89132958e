/*
 * Holds one in-memory copy of the global deployment settings and tracks in IsChanged whether any
 * setter actually altered a value, so Save writes the selected scopes to the store only when
 * needed. A private ApplicationSettingAttribute tags properties. Reflection over those tags drives
 * BuildDefault, which copies preserved values into fresh defaults, and
 * HasDeploymentConfigurationChanged, which compares two instances. Upgrade moves an older settings
 * version forward through a chain of version thresholds, migrating obsolete values into their
 * replacements, and then stamps the current version. Static helpers read service addresses and
 * ports from the registry, report Windows service state, and publish or delete the client access
 * service connection point in Active Directory.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Xml;

using Microsoft.Win32;

using SmartAssembly.Attributes;

using Evtalor.Cryptography;

using Evtalor.Common;

using Evtalor.DataAccessShared;

using Evtalor.ExchangeWebServices;

using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

using Evtalor.Licensing;

using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;

namespace Evtalor.EmailSignatureManager.Shared
{
 [DoNotObfuscateType]
 [DoNotPruneType]
 public partial class ApplicationSettings
 {
  #region Constants
  /// <summary>
  /// Names shared by the store, the XML export and the registry lookups. Save, Upgrade and
  /// RemoveAllObsoleteSettings pass the same text as string literals rather than through these
  /// constants, so renaming a key means changing both the constant and every literal.
  /// </summary>
  public static class Constants
  {
   internal const string CLASS_NAME = "Evtalor.EmailSignatureManager.Shared.ApplicationSettings";
   /// <summary>
   /// Registry value names read under the two service keys. The IP address name is used by
   /// GetServiceIPAddress and GetClientAccessServiceIPAddress, and the port name by the two port
   /// getters.
   /// </summary>
   public const string VALUE_NAME_IP_ADDRESS = "IP Address";
   public const string VALUE_NAME_PORT = "Port";
   public const string VALUE_NAME_AGENT_LISTENING_PORT = "Listening Port";
   public const string VALUE_NAME_AGENT_LISTENING_PORT_RANGE = "Listening Port Range";
   public const string DEFAULT_FILE_NAME = "settings.xml";
   /// <summary>
   /// Root element written by Serialise, which carries the Limited flag and the settings version as
   /// attributes.
   /// </summary>
   internal const string XML_ELEMENT_NAME_ROOT = "ApplicationSettings";
   internal const string XML_ATTRIBUTE_NAME_LIMITED = "Limited";

   #region Version Information
   /// <summary>
   /// Attribute on the exported root element that holds SettingsVersion.
   /// </summary>
   internal const string XML_ATTRIBUTE_NAME_VERSION = "Version";
   /// <summary>
   /// Thresholds tested by Upgrade. Each one marks the version below which a migration step must
   /// still run. Adding a step means adding a constant here and a matching if-block near the end of
   /// Upgrade, placed after the blocks whose results it depends on.
   /// </summary>
   internal static readonly Version SETTINGS_VERSION_400 = new Version(4, 0, 0);
   internal static readonly Version SETTINGS_VERSION_450 = new Version(4, 5, 0);
   internal static readonly Version SETTINGS_VERSION_500 = new Version(5, 0, 0);
   internal static readonly Version SETTINGS_VERSION_510 = new Version(5, 1, 0);
   internal static readonly Version SETTINGS_VERSION_511 = new Version(5, 1, 1);
   internal static readonly Version SETTINGS_VERSION_550 = new Version(5, 5, 0);
   internal static readonly Version SETTINGS_VERSION_600 = new Version(6, 0, 0);
   internal static readonly Version SETTINGS_VERSION_700 = new Version(7, 0, 0);
   internal static readonly Version SETTINGS_VERSION_701 = new Version(7, 0, 1);
   internal static readonly Version SETTINGS_VERSION_710 = new Version(7, 1, 0);
   internal static readonly Version SETTINGS_VERSION_720 = new Version(7, 2, 0);
   internal static readonly Version SETTINGS_VERSION_721 = new Version(7, 2, 1);
   internal static readonly Version SETTINGS_VERSION_732 = new Version(7, 3, 2);
   internal static readonly Version SETTINGS_VERSION_800 = new Version(8, 0, 0);
   internal static readonly Version SETTINGS_VERSION_810 = new Version(8, 1, 0);
   internal static readonly Version SETTINGS_VERSION_831 = new Version(8, 3, 1);
   internal static readonly Version SETTINGS_VERSION_840 = new Version(8, 4, 0);
   internal static readonly Version SETTINGS_VERSION_900 = new Version(9, 0, 0);
   internal static readonly Version SETTINGS_VERSION_960 = new Version(9, 6, 0);
   internal static readonly Version SETTINGS_VERSION_963 = new Version(9, 6, 3);
   internal static readonly Version SETTINGS_VERSION_1000 = new Version(10, 0, 0);
   internal static readonly Version SETTINGS_VERSION_1100 = new Version(11, 0, 0);
   /// <summary>
   /// Every new or upgraded instance is stamped with this version. IsUpgradeRequired,
   /// IsNewerVersion, IsAtPreviousMajorVersion and IsAtNextMajorVersion all compare against it, so
   /// raising it makes every stored settings set below it report that an upgrade is needed.
   /// </summary>
   public static readonly Version SETTINGS_CURRENT_VERSION = SETTINGS_VERSION_1100;
   #endregion

   #region Assembly Settings
   /// <summary>
   /// Key names for the license XML and the serialised EWS environment. Serialise uses the EWS name
   /// as an element name, and Save writes both under the same text.
   /// </summary>
   internal const string SETTING_NAME_LICENSE_XML = "LicenseXml";
   internal const string SETTING_NAME_EWS_ENVIRONMENT = "EWSEnvironment";
   #endregion

   #region ISignApplication Settings
   /// <summary>
   /// Keys for the deployment options. Serialise uses these constants as XML element names. Save
   /// writes the same text as literals, except for SendOnBehalf, which is saved under
   /// SendOnBehalfConfiguration.
   /// </summary>
   internal const string SETTING_NAME_DIRECT_DATABASE_MODE = "DirectDatabaseMode";
   internal const string SETTING_NAME_MAKE_SIGNATURES_READ_ONLY = "MakeSignaturesReadOnly";
   internal const string SETTING_NAME_ONLY_WRITE_MODIFIED_TEMPLATES = "OnlyWriteModifiedTemplates";
   internal const string SETTING_NAME_FORCE_DEFAULT_SIGNATURES = "ForceDefaultSignatures";
   internal const string SETTING_NAME_COPY_IMAGES_TO_LOCAL_DRIVE = "CopyImagesToLocalDrive";
   internal const string SETTING_NAME_ADD_VML_TO_HTML_SIGNATURES = "AddVmlToHtmlSignatures";
   internal const string SETTING_NAME_SET_DEFAULT_SIGNATURES_ON_ALL_PROFILES = "SetDefaultSignaturesOnAllProfiles";
   internal const string SETTING_NAME_SET_DEFAULT_SIGNATURES_ON_ALL_ACCOUNTS = "SetDefaultSignaturesOnAllAccounts";
   internal const string SETTING_NAME_REMOVE_OTHER_SIGNATURES = "RemoveOtherSignatures";
   internal const string SETTING_NAME_REMOVE_OTHER_STATIONERY = "RemoveOtherStationery";
   internal const string SETTING_NAME_IGNORE_DISABLED_USERS = "IgnoreDisabledUsers";
   internal const string SETTING_NAME_IGNORE_USERS_WITHOUT_EMAIL_ADDRESS = "IgnoreUsersWithoutEmailAddress";
   internal const string SETTING_NAME_INCLUDE_NESTED_GROUPS = "IncludeNestedGroups";
   internal const string SETTING_NAME_NORMALISE_WHITESPACE = "NormaliseWhitespace";
   internal const string SETTING_NAME_TRIM_FIELD_VALUES = "TrimFieldValues";
   /// <summary>
   /// Serialise writes the mailbox access flag under this name and also under the older name below,
   /// and only when the flag is true. A reader that knows either element name therefore sees the
   /// value.
   /// </summary>
   internal const string SETTING_NAME_MAILBOX_ACCESS_NOT_SUPPORTED = "MailboxAccessNotSupported";
   internal const string OLD_SETTING_NAME_IMPERSONATION_NOT_SUPPORTED = "ImpersonationNotSupported";
   /// <summary>
   /// Key names for the client settings. The matching properties carry the shorter names
   /// ClientSettingsUsage and ClientSettings in their attributes. In this class those attribute
   /// names only appear in the log lines of CopyProperties and HasDeploymentConfigurationChanged.
   /// </summary>
   internal const string SETTING_NAME_CLIENT_SETTINGS_USAGE = "GlobalClientSettingsUsage";
   internal const string SETTING_NAME_CLIENT_SETTINGS = "GlobalClientSettings";
   internal const string SETTING_NAME_SET_SEND_PICTURES = "SetSendPictures";
   internal const string SETTING_NAME_SEND_PICTURES_FROM_THE_INTERNET = "SendPicturesFromTheInternet";
   internal const string SETTING_NAME_COMBINE_DEPLOYMENT_CONFIGURATION = "CombineDeploymentConfiguration";
   /// <summary>
   /// These three keys are saved together under the LastServiceWork scope and are exported only
   /// when Serialise is not limited.
   /// </summary>
   internal const string SETTING_NAME_LAST_SERVICE_WORK_UTC = "LastServiceWorkUtc";
   internal const string SETTING_NAME_LAST_SERVICE_RESULT = "LastServiceResult";
   internal const string SETTING_NAME_LAST_SERVICE_COMPUTER = "LastServiceComputer";
   internal const string SETTING_NAME_INJECT_SIGNATURES = "InjectSignatures";
   internal const string SETTING_NAME_SIGNATURE_INJECTION_LOGGING = "SignatureInjectionLogging";
   internal const string SETTING_NAME_CONVERT_MOBILE_EMAILS_HTML = "ConvertMobileEmailsToHtml";
   internal const string SETTING_NAME_AD_SEARCH_CONFIGURATION = "ADSearchConfiguration";
   internal const string SETTING_NAME_SEND_ON_BEHALF = "SendOnBehalfConfiguration";
   internal const string SETTING_NAME_SAVE_SIGNATURES_AS_ASCII = "SaveSignaturesAsASCII";
   internal const string SETTING_NAME_SERVICE_INTERVAL = "ServiceInterval";
   internal const string SETTING_NAME_WRITE_SIGNATURES_FOLDER = "WriteSignaturesFolder";
   internal const string SETTING_NAME_AGENT_UPDATE_INTERVAL = "AgentUpdateInterval";
   internal const string SETTING_NAME_AGENT_EXIT_AFTER_UPDATE = "AgentExitAfterUpdate";
   internal const string SETTING_NAME_AGENT_HIDE_TRAY_ICON = "AgentHideTrayIcon";
   internal const string SETTING_NAME_AGENT_SUPPRESS_AUTHENTICATION_ERROR_POPUP = "AgentSuppressAuthenticationErrorPopup";
   internal const string SETTING_NAME_AGENT_AUTODISCOVER_EACH_CYCLE = "AgentAutodiscoverEachCycle";
   internal const string SETTING_NAME_ENABLE_ACCESS_CONTROL = "EnableAccessControl";
   internal const string SETTING_NAME_LAST_DEPLOYMENT_CONFIGURATION_CHANGE_UTC = "LastDeploymentConfigurationChangeUtc";
   /// <summary>
   /// Save writes the version under CurrentVersion. At the same time it writes an empty string to
   /// the legacy SettingsVersion key, which RemoveAllObsoleteSettings also leaves present but
   /// blank.
   /// </summary>
   internal const string SETTING_NAME_CURRENT_VERSION = "CurrentVersion";
   internal const string LEGACY_SETTING_NAME_SETTINGS_VERSION = "SettingsVersion";
   #endregion

   #region Obsolete Settings
   /// <summary>
   /// Names of settings that are no longer used. Upgrade deletes them from the store and
   /// RemoveAllObsoleteSettings removes them from a setting collection; both use the same text as
   /// literals.
   /// </summary>
   internal const string OBSOLETE_SETTING_NAME_DEPLOYMENT_SERVICE_INSTALLED_COMPUTER = "DeploymentServiceInstalledComputer";
   internal const string OBSOLETE_SETTING_NAME_ESM_SERVICE_INSTALLED_COMPUTER = "ESMServiceInstalledComputer";
   internal const string OBSOLETE_SETTING_NAME_FIXED_AUTODISCOVER_URL = "FixedAutodiscoverUrl";
   internal const string OBSOLETE_SETTING_NAME_FIXED_EWS_URL = "FixedEwsUrl";
   internal const string OBSOLETE_SETTING_NAME_QUERY_INTERNAL_NON_MAILBOX_ENABLED_USERS = "QueryInternalNonMailboxEnabledUsers";
   internal const string OBSOLETE_SETTING_NAME_USE_FIRST_GOOD_EWS_URL_FOUND = "UseFirstGoodEwsUrlFound";
   internal const string OBSOLETE_SETTING_NAME_TRY_OUTLOOK_PROVIDER_FIRST = "TryOutlookProviderFirst";
   internal const string OBSOLETE_SETTING_NAME_USE_CUSTOM_EWS_CREDENTIALS = "UseCustomEWSCredentials";
   internal const string OBSOLETE_SETTING_NAME_CUSTOM_EWS_USER_NAME = "CustomEWSUserName";
   internal const string OBSOLETE_SETTING_NAME_CUSTOM_EWS_PASSWORD = "CustomEWSPassword";
   internal const string OBSOLETE_SETTING_NAME_ALL_MAILBOXES_OFF_PREMISES = "AllMailboxesOffPremises";
   internal const string OBSOLETE_SETTING_NAME_AUTODISCOVER_SETTINGS = "AutodiscoverSettings";
   internal const string OBSOLETE_SETTING_NAME_OFFICE_365_SUPPORT = "Office365Support";
   internal const string OBSOLETE_SETTING_NAME_OFFICE_365_USER_NAME = "Office365UserName";
   internal const string OBSOLETE_SETTING_NAME_OFFICE_365_PASSWORD = "Office365Password";
   internal const string OBSOLETE_SETTING_NAME_USE_FIXED_OFFICE_365_URL = "UseFixedOffice365URL";
   internal const string OBSOLETE_SETTING_NAME_SIGNATURE_GENERATION_AND_INJECTION_LOGGING = "SignatureGenerationAndInjectionLogging";
   internal const string OBSOLETE_SETTING_NAME_GENERATE_MOBILE_SIGNATURES = "GenerateMobileSignatures";
   internal const string OBSOLETE_SETTING_NAME_DEPLOY_SIGNATURES_TO_ALL_PROFILES = "DeploySignaturesToAllProfiles";
   internal const string OBSOLETE_SETTING_NAME_DEPLOY_SIGNATURES_TO_ALL_ACCOUNTS = "DeploySignaturesToAllAccounts";
   internal const string OBSOLETE_SETTING_NAME_USE_STATUS_FILES = "UseStatusFiles";
   internal const string OBSOLETE_SETTING_NAME_DATABASE_VERSION = "DatabaseVersion";
   internal const string OBSOLETE_SETTING_NAME_LICENSE_DATA = "LicenseData";
   internal const string OBSOLETE_SETTING_NAME_RESTRICT_USER_GROUPS = "RestrictUserGroups";
   internal const string OBSOLETE_SETTING_NAME_SUPPORT_WORD_2000 = "SupportWord2000";
   internal const string OBSOLETE_SETTING_NAME_USE_EWS_FOR_EXCHANGE_2007_AND_HIGHER = "UseEWSForExchange2007AndHigher";
   internal const string OBSOLETE_SETTING_NAME_USE_EWS_FOR_EXCHANGE_2010_AND_HIGHER = "UseEWSForExchange2010AndHigher";
   internal const string OBSOLETE_SETTING_NAME_OWA_ACCESS_METHOD = "OWAAccessMethod";
   internal const string OBSOLETE_SETTING_NAME_USE_WEBDAV_FOR_EXCHANGE_2003 = "UseWebDAVForExchange2003";
   internal const string OBSOLETE_SETTING_NAME_USE_WEBDAV_INTERFACE = "UseWebDAVInterface";
   internal const string OBSOLETE_SETTING_NAME_CUSTOM_EWS_URL_USAGE = "CustomEwsUrlUsage";
   internal const string OBSOLETE_SETTING_NAME_CUSTOM_EWS_URL = "CustomEwsUrl";
   internal const string OBSOLETE_SETTING_NAME_DISABLE_EWS_URL_AUTO_DETECTION = "DisableEwsUrlAutoDetection";
   internal const string OBSOLETE_SETTING_NAME_LAST_SERVICE_DEPLOYMENT_UTC = "LastServiceDeploymentUtc";
   internal const string OBSOLETE_SETTING_NAME_LAST_SERVICE_DEPLOYMENT_RESULT = "LastServiceDeploymentResult";
   internal const string OBSOLETE_SETTING_NAME_LAST_SERVICE_DEPLOYMENT_COMPUTER = "LastServiceDeploymentComputer";
   internal const string OBSOLETE_SETTING_NAME_LAST_SERVICE_GENERATION_UTC = "LastServiceGenerationUtc";
   internal const string OBSOLETE_SETTING_NAME_LAST_SERVICE_GENERATION_RESULT = "LastServiceGenerationResult";
   internal const string OBSOLETE_SETTING_NAME_LAST_SERVICE_GENERATION_COMPUTER = "LastServiceGenerationComputer";
   internal const string OBSOLETE_SETTING_NAME_WEBDAV_USE_SLL_CONNECTION = "WebDAVUseSSLConnection";
   internal const string OBSOLETE_SETTING_NAME_WEBDEV_AUTHENTICATION_METHOD = "WebDAVAuthenticationMethod";
   internal const string OBSOLETE_SETTING_NAME_WEBDEV_USER_NAME = "WebDAVUserName";
   internal const string OBSOLETE_SETTING_NAME_WEBDEV_PASSWORD = "WebDAVPassword";
   internal const string OBSOLETE_SETTING_NAME_WEBDEV_USE_USER_NAME_ONLY = "WebDAVUseUserNameOnly";
   internal const string OBSOLETE_SETTING_NAME_WEBDEV_USE_FULLY_QUALIFIED_HOST_NAME = "WebDAVUseFullyQualifiedHostName";
   internal const string OBSOLETE_SETTING_NAME_WEBDEV_USE_SPECIFIC_HOST_NAME = "WebDAVUseSpecificHostName";
   internal const string OBSOLETE_SETTING_NAME_WEBDEV_SPECIFIC_HOST_NAME = "WebDAVSpecificHostName";
   internal const string OBSOLETE_SETTING_NAME_WEBDEV_USE_SPECIFIC_PORT_NUMBER = "WebDAVUseSpecificPortNumber";
   internal const string OBSOLETE_SETTING_NAME_WEBDEV_SPECIFIC_PORT_NUMBER = "WebDAVSpecificPortNumber";
   internal const string OBSOLETE_SETTING_NAME_USE_SSL_CONNECTION = "UseSSLConnection";
   internal const string OBSOLETE_SETTING_NAME_USE_OWA_LOGON = "UseOWALogon";
   internal const string OBSOLETE_SETTING_NAME_OWA_LOGON = "OWALogon";
   internal const string OBSOLETE_SETTING_NAME_OWA_PASSWORD = "OWAPassword";
   internal const string OBSOLETE_SETTING_NAME_USE_FBA_LOGON = "UseFBALogon";
   internal const string OBSOLETE_SETTING_NAME_FBA_LOGON = "FBALogon";
   internal const string OBSOLETE_SETTING_NAME_FBA_PASSWORD = "FBAPassword";
   internal const string OBSOLETE_SETTING_NAME_USE_USER_NAME_ONLY = "UseUserNameOnly";
   internal const string OBSOLETE_SETTING_NAME_USE_FULLY_QUALIFIED_HOST_NAME = "UseFullyQualifiedHostName";
   internal const string OBSOLETE_SETTING_NAME_USE_SPECIFIC_HOST_NAME = "UseSpecificHostName";
   internal const string OBSOLETE_SETTING_NAME_SPECIFIC_HOST_NAME = "SpecificHostName";
   internal const string OBSOLETE_SETTING_NAME_USE_SPECIFIC_PORT_NUMBER = "UseSpecificPortNumber";
   internal const string OBSOLETE_SETTING_NAME_SPECIFIC_PORT_NUMBER = "SpecificPortNumber";
   internal const string OBSOLETE_SETTING_NAME_USE_ADAM = "UseADAM";
   internal const string OBSOLETE_SETTING_NAME_ADAM_SERVER = "ADAMServer";
   internal const string OBSOLETE_SETTING_NAME_ADAM_PORT = "ADAMPort";
   internal const string OBSOLETE_SETTING_NAME_ADAM_ROOT = "ADAMRoot";
   internal const string OBSOLETE_SETTING_NAME_ADAM_WHERE = "ADAMWhere";
   internal const string OBSOLETE_SETTING_NAME_OWA_SIGNATURE_MAX_LENGTH = "OWASignatureMaxLength";
   internal const string OBSOLETE_SETTING_NAME_USE_MAPI_FOR_EXCHANGE_2010 = "UseMAPIForExchange2010";
   internal const string OBSOLETE_SETTING_NAME_USE_SAFE_MODE_FOR_ACCESS_DATABASES = "UseSafeModeForAccessDatabases";
   internal const string OBSOLETE_SETTING_NAME_REQUIRE_MAILBOX_ENABLED = "RequireMailboxEnabled";
   internal const string OBSOLETE_SETTING_NAME_REQUIRE_DEFAULT_PROFILE = "RequireDefaultProfile";
   internal const string OBSOLETE_SETTING_NAME_BLACKBERRY_DATABASE_SETTINGS = "BlackberryDatabaseSettings";
   internal const string OBSOLETE_SETTING_NAME_ALL_OUTLOOK_CLIENTS_2016_OR_LATER = "AllOutlookClients2016OrAbove";
   internal const string OBSOLETE_SETTING_NAME_PROCESS_FOR_ENCRYPTED_EMAILS = "ProcessForEncryptedEmails";
   internal const string OBSOLETE_SETTING_NAME_ENABLE_RTF_EDITOR = "EnableRTFEditor";
   internal const string OBSOLETE_SETTING_NAME_SEND_BY_EMAIL_CONFIGURATION = "SendByEmailConfiguration";
   internal const string OBSOLETE_SETTING_NAME_OFFICE_365_INTEGRATION = "Office365Integration";
   internal const string OBSOLETE_SETTING_NAME_LAST_CHECK_CLOUD_ENABLED_RESULT = "LastCheckCloudEnabledResult";
   internal const string OBSOLETE_SETTING_NAME_LAST_FILE_UPLOAD_RESULT = "LastFileUploadResult";
   internal const string OBSOLETE_SETTING_NAME_ACCEPTED_DOMAINS = "AcceptedDomains";
   internal const string OBSOLETE_SETTING_NAME_TECHNICAL_CONTACTS = "TechnicalContacts";
   internal const string VALUE_NAME_REMOVE_ROAMING_SIGNATURES = "Remove Roaming Signatures";
   #endregion
  }
  #endregion

  #region Fields
  #region Assembly Settings
  /// <summary>
  /// Backing fields are hidden from debugger views, so inspect the properties instead. The
  /// constructor assigns none of them, so fields with initialisers hold the defaults that a fresh
  /// instance and BuildDefault start from, for example MakeSignaturesReadOnly and
  /// IgnoreDisabledUsers both start as true.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string mLicenseXml;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string mEWSEnvironment;

  /// <summary>
  /// Null means the value has not been derived yet. The MailboxAccessNotSupported getter fills it
  /// from the parsed EWS environment on first read, and the EWSEnvironment setter clears it again
  /// whenever the serialised text changes.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool? mMailboxAccessNotSupported;
  #endregion

  #region ISignApplication Settings
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mDirectDatabaseMode;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mMakeSignaturesReadOnly = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mOnlyWriteModifiedTemplates;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mForceDefaultSignatures = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mCopyImagesToLocalDrive = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mAddVmlToHtmlSignatures = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mSetDefaultSignaturesOnAllProfiles;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mSetDefaultSignaturesOnAllAccounts;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mRemoveOtherSignatures;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mRemoveOtherStationery;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mIgnoreDisabledUsers = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mIgnoreUsersWithoutEmailAddress = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mIncludeNestedGroups = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mNormaliseWhitespace = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mTrimFieldValues = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private GlobalClientSettingsUsage mClientSettingsUsage;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string mClientSettings;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mSetSendPictures = true;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mSendPicturesFromTheInternet = true;

  /// <summary>
  /// Save and Serialise do not write this value, and its setter does not raise IsChanged, so it
  /// lasts only as long as the instance.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mDeleteSendPicturesFromTheInternet;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mCombineDeploymentConfiguration;

  /// <summary>
  /// MinValue stands for no recorded service run.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private DateTime mLastServiceWorkUtc = DateTime.MinValue;

  /// <summary>
  /// Stays Unknown until a service run is recorded. Save stores it as its integer value.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private TemplatesWorkResult mLastServiceResult = TemplatesWorkResult.Unknown;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string mLastServiceComputer;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mInjectSignatures;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mSignatureInjectionLogging;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mConvertMobileEmailsToHtml;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string mADSearchConfiguration;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string mSendOnBehalf;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mSaveSignaturesAsASCII;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string mWriteSignaturesFolder;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mAgentExitAfterUpdate;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mAgentHideTrayIcon;

  /// <summary>
  /// Backs AgentHideExitMenuItem. Save and Serialise do not write it, and its setter does not raise
  /// IsChanged.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mAgentHideExitInSystemTray;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mAgentSuppressAuthenticationErrorPopup;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mEnableAccessControl;

  /// <summary>
  /// The constructor sets this to the current version. Populate, Upgrade and CopyProperties may
  /// replace it afterwards.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private Version mSettingsVersion;
  #endregion

  #region Obsolete Settings
  /// <summary>
  /// Both intervals default to 240. For settings older than 7.0.0, Upgrade may replace
  /// ServiceInterval with a value derived from the legacy service registry data.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int mServiceInterval = 240;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int mAgentUpdateInterval = 240;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool mAgentAutodiscoverEachCycle = true;
  #endregion
   
  #region Private Fields
  /// <summary>
  /// Parsed environment cache. The EWSEnvironment setter sets it to null whenever the serialised
  /// text changes, so the next lookup works from the new text instead of a stale object.
  /// </summary>
  private EWSEnvironment mCachedEnvironment;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private DateTime mLastDeploymentConfigurationChangeUtc = DateTime.MinValue;

  /// <summary>
  /// Legacy password values are held as ProtectedString rather than plain strings. They are read
  /// only through the obsolete password properties when Upgrade builds an environment from legacy
  /// settings.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ProtectedString mCustomEWSPassword = ProtectedString.Empty;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ProtectedString mOffice365Password = ProtectedString.Empty;
  #endregion
  #endregion

  #region Construction
  /// <summary>
  /// Private, so instances come only from the reader constructor or from BuildDefault.
  /// SetToCurrentVersion goes through the SettingsVersion setter, which raises IsChanged, so the
  /// flag is cleared straight after. The obsolete auto-properties assigned next do not touch
  /// IsChanged, so their order does not matter.
  /// </summary>
  private ApplicationSettings()
  {
   SetToCurrentVersion();
   IsChanged = false;
   Obsolete_Office365Support = Office365Support.NotInUse;
   Obsolete_ProcessForEncryptedEmails = true;
  }
  /// <summary>
  /// Starts from the defaults of the private constructor and then lets Populate overwrite them from
  /// the reader. Any setting the reader does not supply keeps its field default, and the version
  /// stays current unless the reader provides one.
  /// </summary>
  internal ApplicationSettings(IDataReader reader)
   : this()
  {
   Populate(reader);
  }
  /// <summary>
  /// Runs once, before the type is first used, and sets the static EWSEnvironment.OnPremisesOnly
  /// flag to true for the whole process.
  /// </summary>
  static ApplicationSettings()
  {
   Evtalor.ExchangeWebServices.EWSEnvironment.OnPremisesOnly = true;
  }
  #endregion

  #region Internal and Public Properties
  #region Assembly Settings
  /// <summary>
  /// Attribute arguments are, in order: the name, whether the setting is defined through the UI,
  /// whether BuildDefault preserves it, and whether a difference counts as a deployment
  /// configuration change. Every tracked setter raises IsChanged only when the new value differs
  /// from the old one. Assigning the same value therefore keeps an unchanged instance clean, and
  /// Save can then return early.
  /// </summary>
  [ApplicationSetting(Constants.SETTING_NAME_LICENSE_XML, true, true, true)]
  public string LicenseXml
  {
   [DebuggerStepThrough]
   get
   {
    return mLicenseXml;
   }
   set
   {
    if (value != mLicenseXml)
    {
     mLicenseXml = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_EWS_ENVIRONMENT, true, true, true)]
  public string EWSEnvironment
  {
   [DebuggerStepThrough]
   get
   {
    return mEWSEnvironment;
   }
   set
   {
    if (value != mEWSEnvironment)
    {
     // Both derived values are dropped when the text changes. The next read of
     // MailboxAccessNotSupported then parses the new environment instead of reporting the old
     // flag.
     mEWSEnvironment = value;
     mCachedEnvironment = null;
     // Delete previous mailbox access support and reset
     mMailboxAccessNotSupported = null;
     IsChanged = true;
    }
   }
  }

  public bool MailboxAccessNotSupported
  {
   get
   {
    // Obtain the setting from the current EWS Environment
    if (mMailboxAccessNotSupported == null)
    {
     EWSEnvironment environment = GetEWSEnvironment(false, false);
     if (environment != null)
     {
      mMailboxAccessNotSupported = environment.NoMailboxAccess;
     }
    }
    return mMailboxAccessNotSupported.GetValueOrDefault();
   }

   private set
   {
    mMailboxAccessNotSupported = value;
   }
  }
  #endregion

  // ----------------------------------------

  #region ISignApplication Settings
  [ApplicationSetting(Constants.SETTING_NAME_DIRECT_DATABASE_MODE, true, true, true)]
  public bool DirectDatabaseMode
  {
   [DebuggerStepThrough]
   get
   {
    return mDirectDatabaseMode;
   }
   set
   {
    if (value != mDirectDatabaseMode)
    {
     mDirectDatabaseMode = value;
     IsChanged = true;
    }
   }
  }

  /// <summary>
  /// This option and the ones that follow are not preserved: BuildDefault leaves them at their
  /// field defaults. A change to any of them still makes HasDeploymentConfigurationChanged report
  /// true.
  /// </summary>
  [ApplicationSetting(Constants.SETTING_NAME_MAKE_SIGNATURES_READ_ONLY, true, false, true)]
  public bool MakeSignaturesReadOnly
  {
   [DebuggerStepThrough]
   get
   {
    return mMakeSignaturesReadOnly;
   }
   set
   {
    if (value != mMakeSignaturesReadOnly)
    {
     mMakeSignaturesReadOnly = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_ONLY_WRITE_MODIFIED_TEMPLATES, true, false, true)]
  public bool OnlyWriteModifiedTemplates
  {
   [DebuggerStepThrough]
   get
   {
    return mOnlyWriteModifiedTemplates;
   }
   set
   {
    if (value != mOnlyWriteModifiedTemplates)
    {
     mOnlyWriteModifiedTemplates = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_FORCE_DEFAULT_SIGNATURES, true, false, true)]
  public bool ForceDefaultSignatures
  {
   [DebuggerStepThrough]
   get
   {
    return mForceDefaultSignatures;
   }
   set
   {
    if (value != mForceDefaultSignatures)
    {
     mForceDefaultSignatures = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_COPY_IMAGES_TO_LOCAL_DRIVE, true, false, true)]
  public bool CopyImagesToLocalDrive
  {
   [DebuggerStepThrough]
   get
   {
    return mCopyImagesToLocalDrive;
   }
   set
   {
    if (value != mCopyImagesToLocalDrive)
    {
     mCopyImagesToLocalDrive = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_ADD_VML_TO_HTML_SIGNATURES, true, false, true)]
  public bool AddVmlToHtmlSignatures
  {
   [DebuggerStepThrough]
   get
   {
    return mAddVmlToHtmlSignatures;
   }
   set
   {
    if (value != mAddVmlToHtmlSignatures)
    {
     mAddVmlToHtmlSignatures = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_SET_DEFAULT_SIGNATURES_ON_ALL_PROFILES, true, false, true)]
  public bool SetDefaultSignaturesOnAllProfiles
  {
   [DebuggerStepThrough]
   get
   {
    return mSetDefaultSignaturesOnAllProfiles;
   }
   set
   {
    if (value != mSetDefaultSignaturesOnAllProfiles)
    {
     mSetDefaultSignaturesOnAllProfiles = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_SET_DEFAULT_SIGNATURES_ON_ALL_ACCOUNTS, true, false, true)]
  public bool SetDefaultSignaturesOnAllAccounts
  {
   [DebuggerStepThrough]
   get
   {
    return mSetDefaultSignaturesOnAllAccounts;
   }
   set
   {
    if (value != mSetDefaultSignaturesOnAllAccounts)
    {
     mSetDefaultSignaturesOnAllAccounts = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_REMOVE_OTHER_SIGNATURES, true, false, true)]
  public bool RemoveOtherSignatures
  {
   [DebuggerStepThrough]
   get
   {
    return mRemoveOtherSignatures;
   }
   set
   {
    if (value != mRemoveOtherSignatures)
    {
     mRemoveOtherSignatures = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_REMOVE_OTHER_STATIONERY, true, false, true)]
  public bool RemoveOtherStationery
  {
   [DebuggerStepThrough]
   get
   {
    return mRemoveOtherStationery;
   }
   set
   {
    if (value != mRemoveOtherStationery)
    {
     mRemoveOtherStationery = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_IGNORE_DISABLED_USERS, true, false, true)]
  public bool IgnoreDisabledUsers
  {
   [DebuggerStepThrough]
   get
   {
    return mIgnoreDisabledUsers;
   }
   set
   {
    if (value != mIgnoreDisabledUsers)
    {
     mIgnoreDisabledUsers = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_IGNORE_USERS_WITHOUT_EMAIL_ADDRESS, true, false, true)]
  public bool IgnoreUsersWithoutEmailAddress
  {
   [DebuggerStepThrough]
   get
   {
    return mIgnoreUsersWithoutEmailAddress;
   }
   set
   {
    if (value != mIgnoreUsersWithoutEmailAddress)
    {
     mIgnoreUsersWithoutEmailAddress = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_INCLUDE_NESTED_GROUPS, true, false, true)]
  public bool IncludeNestedGroups
  {
   [DebuggerStepThrough]
   get
   {
    return mIncludeNestedGroups;
   }
   set
   {
    if (value != mIncludeNestedGroups)
    {
     mIncludeNestedGroups = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_NORMALISE_WHITESPACE, true, false, true)]
  public bool NormaliseWhitespace
  {
   [DebuggerStepThrough]
   get
   {
    return mNormaliseWhitespace;
   }
   set
   {
    if (value != mNormaliseWhitespace)
    {
     mNormaliseWhitespace = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_TRIM_FIELD_VALUES, true, false, true)]
  public bool TrimFieldValues
  {
   [DebuggerStepThrough]
   get
   {
    return mTrimFieldValues;
   }
   set
   {
    if (value != mTrimFieldValues)
    {
     mTrimFieldValues = value;
     IsChanged = true;
    }
   }
  }

  /// <summary>
  /// Preserved and compared. The store key Save writes is GlobalClientSettingsUsage, not the name
  /// given here.
  /// </summary>
  [ApplicationSetting("ClientSettingsUsage", true, true, true)]
  public GlobalClientSettingsUsage ClientSettingsUsage
  {
   [DebuggerStepThrough]
   get
   {
    return mClientSettingsUsage;
   }
   set
   {
    if (value != mClientSettingsUsage)
    {
     mClientSettingsUsage = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting("ClientSettings", true, true, true)]
  public string ClientSettings
  {
   [DebuggerStepThrough]
   get
   {
    return mClientSettings;
   }
   set
   {
    if (value != mClientSettings)
    {
     mClientSettings = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_SET_SEND_PICTURES, true, false, true)]
  public bool SetSendPictures
  {
   [DebuggerStepThrough]
   get
   {
    return mSetSendPictures;
   }
   set
   {
    if (value != mSetSendPictures)
    {
     mSetSendPictures = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_SEND_PICTURES_FROM_THE_INTERNET, true, false, true)]
  public bool SendPicturesFromTheInternet
  {
   [DebuggerStepThrough]
   get
   {
    return mSendPicturesFromTheInternet;
   }
   set
   {
    if (value != mSendPicturesFromTheInternet)
    {
     mSendPicturesFromTheInternet = value;
     IsChanged = true;
    }
   }
  }

  /// <summary>
  /// All attribute flags are false, so BuildDefault does not copy this value and
  /// HasDeploymentConfigurationChanged does not compare it. Its setter skips IsChanged.
  /// </summary>
  [ApplicationSetting("DeleteSendPicturesFromTheInternet", false, false, false)]
  public bool DeleteSendPicturesFromTheInternet
  {
   get
   {
    return mDeleteSendPicturesFromTheInternet;
   }
   set
   {
    mDeleteSendPicturesFromTheInternet = value;
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_COMBINE_DEPLOYMENT_CONFIGURATION, true, false, true)]
  public bool CombineDeploymentConfiguration
  {
   [DebuggerStepThrough]
   get
   {
    return mCombineDeploymentConfiguration;
   }
   set
   {
    if (value != mCombineDeploymentConfiguration)
    {
     mCombineDeploymentConfiguration = value;
     IsChanged = true;
    }
   }
  }

  /// <summary>
  /// The three last-service values are preserved but are neither UI settings nor deployment
  /// changes. A new service run therefore never makes two instances count as differently
  /// configured.
  /// </summary>
  [ApplicationSetting(Constants.SETTING_NAME_LAST_SERVICE_WORK_UTC, false, true, false)]
  public DateTime LastServiceWorkUtc
  {
   [DebuggerStepThrough]
   get
   {
    return mLastServiceWorkUtc;
   }
   set
   {
    if (value != mLastServiceWorkUtc)
    {
     mLastServiceWorkUtc = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_LAST_SERVICE_RESULT, false, true, false)]
  public TemplatesWorkResult LastServiceResult
  {
   [DebuggerStepThrough]
   get
   {
    return mLastServiceResult;
   }
   set
   {
    if (value != mLastServiceResult)
    {
     mLastServiceResult = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_LAST_SERVICE_COMPUTER, false, true, false)]
  public string LastServiceComputer
  {
   [DebuggerStepThrough]
   get
   {
    return mLastServiceComputer;
   }
   set
   {
    if (value != mLastServiceComputer)
    {
     mLastServiceComputer = value;
     IsChanged = true;
    }
   }
  }

  /// <summary>
  /// Preserved and compared. Upgrade seeds this setting from GenerateMobileSignatures for settings
  /// older than 7.0.0.
  /// </summary>
  [ApplicationSetting(Constants.SETTING_NAME_INJECT_SIGNATURES, true, true, true)]
  public bool InjectSignatures
  {
   [DebuggerStepThrough]
   get
   {
    return mInjectSignatures;
   }
   set
   {
    if (value != mInjectSignatures)
    {
     mInjectSignatures = value;
     IsChanged = true;
    }
   }
  }

  /// <summary>
  /// Defined through the UI but neither preserved nor compared, so toggling logging alone is not a
  /// deployment configuration change.
  /// </summary>
  [ApplicationSetting(Constants.SETTING_NAME_SIGNATURE_INJECTION_LOGGING, true, false, false)]
  public bool SignatureInjectionLogging
  {
   [DebuggerStepThrough]
   get
   {
    return mSignatureInjectionLogging;
   }
   set
   {
    if (value != mSignatureInjectionLogging)
    {
     mSignatureInjectionLogging = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_CONVERT_MOBILE_EMAILS_HTML, true, true, true)]
  public bool ConvertMobileEmailsToHtml
  {
   [DebuggerStepThrough]
   get
   {
    return mConvertMobileEmailsToHtml;
   }
   set
   {
    if (value != mConvertMobileEmailsToHtml)
    {
     mConvertMobileEmailsToHtml = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_AD_SEARCH_CONFIGURATION, true, true, true)]
  public string ADSearchConfiguration
  {
   [DebuggerStepThrough]
   get
   {
    return mADSearchConfiguration;
   }
   set
   {
    if (value != mADSearchConfiguration)
    {
     mADSearchConfiguration = value;
     IsChanged = true;
    }
   }
  }

  /// <summary>
  /// Saved to the store under SendOnBehalfConfiguration rather than the attribute name. Serialise
  /// writes it only when the export is not limited.
  /// </summary>
  [ApplicationSetting("SendOnBehalf", true, true, true)]
  public string SendOnBehalf
  {
   [DebuggerStepThrough]
   get
   {
    return mSendOnBehalf;
   }
   set
   {
    if (value != mSendOnBehalf)
    {
     mSendOnBehalf = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_SAVE_SIGNATURES_AS_ASCII, true, false, true)]
  public bool SaveSignaturesAsASCII
  {
   [DebuggerStepThrough]
   get
   {
    return mSaveSignaturesAsASCII;
   }
   set
   {
    if (value != mSaveSignaturesAsASCII)
    {
     mSaveSignaturesAsASCII = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_WRITE_SIGNATURES_FOLDER, true, false, true)]
  public string WriteSignaturesFolder
  {
   [DebuggerStepThrough]
   get
   {
    return mWriteSignaturesFolder;
   }
   set
   {
    if (value != mWriteSignaturesFolder)
    {
     mWriteSignaturesFolder = value;
     IsChanged = true;
    }
   }
  }

  // ------------------------------------------------

  [ApplicationSetting(Constants.SETTING_NAME_SERVICE_INTERVAL, true, false, false)]
  public int ServiceInterval
  {
   // Neither preserved nor compared. Save still writes it with the general settings, and Serialise
   // exports it even when limited.
   [DebuggerStepThrough]
   get
   {
    return mServiceInterval;
   }
   set
   {
    if (value != mServiceInterval)
    {
     mServiceInterval = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_AGENT_UPDATE_INTERVAL, true, false, true)]
  public int AgentUpdateInterval
  {
   // Unlike ServiceInterval, this interval is marked as a deployment change, so editing it makes
   // HasDeploymentConfigurationChanged report true.
   [DebuggerStepThrough]
   get
   {
    return mAgentUpdateInterval;
   }
   set
   {
    if (value != mAgentUpdateInterval)
    {
     mAgentUpdateInterval = value;
     IsChanged = true;
    } 
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_AGENT_EXIT_AFTER_UPDATE, true, false, true)]
  public bool AgentExitAfterUpdate
  {
   [DebuggerStepThrough]
   get
   {
    return mAgentExitAfterUpdate;
   }
   set
   {
    if (value != mAgentExitAfterUpdate)
    {
     mAgentExitAfterUpdate = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_AGENT_HIDE_TRAY_ICON, true, false, true)]
  public bool AgentHideTrayIcon
  {
   [DebuggerStepThrough]
   get
   {
    return mAgentHideTrayIcon;
   }
   set
   {
    if (value != mAgentHideTrayIcon)
    {
     mAgentHideTrayIcon = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting("AgentHideExitMenuItem", false, false, false)]
  public bool AgentHideExitMenuItem
  {
   // All attribute flags are false, and the setter does not raise IsChanged. Save and Serialise do
   // not write the value.
   get
   {
    return mAgentHideExitInSystemTray;
   }
   set
   {
    mAgentHideExitInSystemTray = value;
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_AGENT_SUPPRESS_AUTHENTICATION_ERROR_POPUP, true, false, true)]
  public bool AgentSuppressAuthenticationErrorPopup
  {
   [DebuggerStepThrough]
   get
   {
    return mAgentSuppressAuthenticationErrorPopup;
   }
   set
   {
    if (value != mAgentSuppressAuthenticationErrorPopup)
    {
     mAgentSuppressAuthenticationErrorPopup = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.SETTING_NAME_AGENT_AUTODISCOVER_EACH_CYCLE, true, false, true)]
  public bool AgentAutodiscoverEachCycle
  {
   [DebuggerStepThrough]
   get
   {
    return mAgentAutodiscoverEachCycle;
   }
   set
   {
    if (value != mAgentAutodiscoverEachCycle)
    {
     mAgentAutodiscoverEachCycle = value;
     IsChanged = true;
    }
   }
  }

  /// <summary>
  /// Preserved but not compared. Save writes it with the general settings, while Serialise exports
  /// it only when the export is not limited.
  /// </summary>
  [ApplicationSetting(Constants.SETTING_NAME_ENABLE_ACCESS_CONTROL, true, true, false)]
  public bool EnableAccessControl
  {
   [DebuggerStepThrough]
   get
   {
    return mEnableAccessControl;
   }
   set
   {
    if (value != mEnableAccessControl)
    {
     mEnableAccessControl = value;
     IsChanged = true;
    }
   }
  }

  public DateTime LastDeploymentConfigurationChangeUtc
  {
   // Has no attribute, so BuildDefault does not copy it and HasDeploymentConfigurationChanged does
   // not compare it. Upgrade stamps it with the current UTC time, and Save skips it while it is
   // still MinValue.
   [DebuggerStepThrough]
   get
   {
    return mLastDeploymentConfigurationChangeUtc;
   }
   internal set
   {
    if (value != mLastDeploymentConfigurationChangeUtc)
    {
     mLastDeploymentConfigurationChangeUtc = value;
     IsChanged = true;
    }
   }
  }

  [ApplicationSetting(Constants.LEGACY_SETTING_NAME_SETTINGS_VERSION, false, true, false)]
  public Version SettingsVersion
  {
   // Preserved, so BuildDefault(current) carries the version of current into the new instance,
   // replacing the current version set by the constructor.
   [DebuggerStepThrough]
   get
   {
    return mSettingsVersion;
   }
   internal set
   {
    if (value != mSettingsVersion)
    {
     mSettingsVersion = value;
     IsChanged = true;
    }
   }
  }

  public bool IsUpgradeRequired
  {
   get
   {
    // Version comparison checks major, then minor, then build. For example, 9.6.3 and 10.0.0 are
    // both below 11.0.0, so both report that an upgrade is required.
    return (SettingsVersion < Constants.SETTINGS_CURRENT_VERSION);
   }
  }

  public bool IsNewerVersion
  {
   get
   {
    // True when the stored settings carry a later version than SETTINGS_CURRENT_VERSION, for
    // example 11.1.0 against 11.0.0.
    return (SettingsVersion > Constants.SETTINGS_CURRENT_VERSION);
   }
  }

  public bool IsEmpty
  {
   get
   {
    // Any version with a major part of 0 or 1 counts as empty. For example, 1.5.0 is empty and
    // 4.0.0 is not.
    return (SettingsVersion.Major <= 1);
   }
  }

  /// <summary>
  /// Raised by the tracked setters. Cleared by the constructor, by a successful Save and by
  /// BuildRemoveInstalledSignatures.
  /// </summary>
  public bool IsChanged { get; protected set; }
  /// <summary>
  /// Set only by SetDeploymentProperties, and never saved or exported.
  /// </summary>
  public bool PreserveGeneratedSignatures { get; protected set; }
  #endregion
  #endregion

  #region Obsolete Properties
  /// <summary>
  /// The obsolete properties act only as input to Upgrade. For settings at exactly 5.0.0, this
  /// value is copied into Obsolete_ESMServiceInstalledComputer before its store key is deleted.
  /// </summary>
  [Obsolete("Has been renamed to 'ESMServiceInstalledComputer'")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string Obsolete_DeploymentServiceInstalledComputer { get; set; }

  [Obsolete("The service is now installed as part of the main installation")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string Obsolete_ESMServiceInstalledComputer { get; private set; }

  // -------------------------------

  [Obsolete("Replaced by the 'AutodiscoverSettings' property in v6.0")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string Obsolete_FixedAutodiscoverUrl { get; set; }

  /// <summary>
  /// For settings older than 6.0.0, Upgrade packs this value and the three that follow, together
  /// with the fixed autodiscover URL, into one LegacyAutoDetectionSettings string held in
  /// Obsolete_AutodiscoverSettings.
  /// </summary>
  [Obsolete("Replaced by the 'AutodiscoverSettings' property in v6.0")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string Obsolete_FixedEwsUrl { get; set; }

  [Obsolete("Replaced by the 'AutodiscoverSettings' property in v6.0")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_QueryInternalNonMailboxEnabledUsers { get; set; }

  [Obsolete("Replaced by the 'AutodiscoverSettings' property in v6.0")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_UseFirstGoodEwsUrlFound { get; set; }

  [Obsolete("Replaced by the 'AutodiscoverSettings' property in v6.0")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_TryOutlookProviderFirst { get; set; }

  // -------------------------------

  [Obsolete("All Exchange Web Services configuration is now made using the EWSEnvironment and EWSSettingsBase classes")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_UseCustomEWSCredentials { get; set; }

  /// <summary>
  /// The credential and Office 365 values here feed GetEWSEnvironmentFromLegecySettings, which
  /// Upgrade calls for settings older than 7.0.0.
  /// </summary>
  [Obsolete("All Exchange Web Services configuration is now made using the EWSEnvironment and EWSSettingsBase classes")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string Obsolete_CustomEWSUserName { get; set; }

  [Obsolete("All Exchange Web Services configuration is now made using the EWSEnvironment and EWSSettingsBase classes")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string Obsolete_CustomEWSPassword
  {
   // Exposes the ProtectedString as plain text for the legacy environment build. The setter
   // replaces the wrapper only when the text differs and, unlike the tracked settings, does not
   // raise IsChanged.
   get
   {
    return mCustomEWSPassword.ToString();
   }
   set
   {
    if (value != Obsolete_CustomEWSPassword)
    {
     mCustomEWSPassword = new ProtectedString(value);
    }
   }
  }

  [Obsolete("All Exchange Web Services configuration is now made using the EWSEnvironment and EWSSettingsBase classes")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_AllMailboxesOffPremises { get; set; }

  [Obsolete("All Exchange Web Services configuration is now made using the EWSEnvironment and EWSSettingsBase classes")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string Obsolete_AutodiscoverSettings { get; set; }

  /// <summary>
  /// The constructor starts this at NotInUse, so with no stored value the legacy environment build
  /// adds no Office 365 settings in its default branch.
  /// </summary>
  [Obsolete("All Exchange Web Services configuration is now made using the EWSEnvironment and EWSSettingsBase classes")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private Office365Support Obsolete_Office365Support { get; set; }

  [Obsolete("All Exchange Web Services configuration is now made using the EWSEnvironment and EWSSettingsBase classes")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string Obsolete_Office365UserName { get; set; }

  [Obsolete("All Exchange Web Services configuration is now made using the EWSEnvironment and EWSSettingsBase classes")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private string Obsolete_Office365Password
  {
   get
   {
    return mOffice365Password.ToString();
   }
   set
   {
    if (value != Obsolete_Office365Password)
    {
     mOffice365Password = new ProtectedString(value);
    }
   }
  }

  [Obsolete("All Exchange Web Services configuration is now made using the EWSEnvironment and EWSSettingsBase classes")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_UseFixedOffice365URL { get; set; }

  // ----------------------------------------

  [Obsolete("Replaced by the 'SignatureInjectionLogging' property")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_SignatureGenerationAndInjectionLogging { get; set; }

  /// <summary>
  /// For settings older than 7.0.0, Upgrade copies this value into InjectSignatures. It copies the
  /// logging flag and the two DeploySignaturesTo values into their replacements in the same way.
  /// </summary>
  [Obsolete("Replaced by the 'InjectionSignatures' property")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_GenerateMobileSignatures { get; set; }

  [Obsolete("Replaced by the 'SetDefaultSignaturesOnAllProfiles' property")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_DeploySignaturesToAllProfiles { get; set; }

  [Obsolete("Replaced by the 'SetDefaultSignaturesOnAllProfiles' property")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_DeploySignaturesToAllAccounts { get; set; }

  /// <summary>
  /// The constructor starts this at true. For settings older than 8.3.1, Upgrade copies it into
  /// AddVmlToHtmlSignatures, and Serialise still writes AddVmlToHtmlSignatures under this old
  /// element name.
  /// </summary>
  [Obsolete("Replaced by the 'AddVmlToHtmlSignatures' property")]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool Obsolete_ProcessForEncryptedEmails { get; set; }
  #endregion

  #region Public Methods
  public EWSUser GetEWSUser(ADUser directoryUser)
  {
   // Passes no cached servers and MinValue as the cache time, so the user is built without server
   // cache data.
   return GetEWSUser(directoryUser, null, DateTime.MinValue);
  }

  private EWSUser GetEWSUser(
   ADUser directoryUser,
   EWSServerCollection cachedServers,
   DateTime whenCachedUtc)
  {
   // Throws NullReferenceException with its own message when the environment cannot be loaded,
   // rather than passing a null environment on to EWSUser.
   EWSEnvironment environment = GetEWSEnvironment(false, false);
   if (environment == null)
   {
    throw new NullReferenceException("Failed to load the EWS Environment");
   }
   return new EWSUser(directoryUser, environment, cachedServers, whenCachedUtc);
  }

  /// <summary>
  /// Returns an <see cref="EWSEnvironment"/> configured with the legacy settings.
  /// </summary>
  /// <returns>Returns the environment. This method will never return <c>null</c>.</returns>
  private EWSEnvironment GetEWSEnvironmentFromLegecySettings()
  {
   // Builds an environment from the legacy flags in priority order. First, Office 365 used
   // exclusively wins outright. Otherwise, custom credentials choose hosted settings when all
   // mailboxes are off premises and on-premises settings when they are not. Otherwise, on-premises
   // defaults are used, with Office 365 settings added unless support is NotInUse. The
   // autodiscover string written by the 6.0.0 step of Upgrade is copied into whichever hosted or
   // on-premises settings are built.
   EWSEnvironment environment = new EWSEnvironment();
   LegacyAutoDetectionSettings autodiscover = LegacyAutoDetectionSettings.Deserialise(Obsolete_AutodiscoverSettings);
   // In the exclusive Office 365 branch the autodiscover string is parsed but never applied.
   if (Obsolete_Office365Support == Office365Support.UseExclusively)
   {
    environment.Office365Settings = Office365Settings.BuildForBasicAuthentication(
     Obsolete_Office365UserName, Obsolete_Office365Password, Obsolete_UseFixedOffice365URL);
   }
   else
   {
    if (Obsolete_UseCustomEWSCredentials)
    {
     if (Obsolete_AllMailboxesOffPremises)
     {
      HostedSettings hostedSettings = new HostedSettings();
      autodiscover.CopyTo(hostedSettings);
      hostedSettings.SetCredentials(Obsolete_CustomEWSUserName, Obsolete_CustomEWSPassword);
      environment.HostedSettings = hostedSettings;
     }
     else
     {
      OnPremisesSettings onPremisesSettings = new OnPremisesSettings();
      autodiscover.CopyTo(onPremisesSettings);
      onPremisesSettings.SetCredentials(Obsolete_CustomEWSUserName, Obsolete_CustomEWSPassword);
      environment.OnPremisesSettings = onPremisesSettings;
     }
    }
    else
    {
     // Default configuration

     OnPremisesSettings onPremisesSettings = new OnPremisesSettings();
     autodiscover.CopyTo(onPremisesSettings);
     environment.OnPremisesSettings = onPremisesSettings;

     // For example, with custom credentials off and Office 365 support neither NotInUse nor
     // UseExclusively, the environment gets basic-authentication Office 365 settings alongside the
     // on-premises ones.
     if (Obsolete_Office365Support != Office365Support.NotInUse)
     {
      environment.Office365Settings = Office365Settings.BuildForBasicAuthentication(
       Obsolete_Office365UserName, Obsolete_Office365Password, Obsolete_UseFixedOffice365URL);
     }
    }
   }
   return environment;
  }

  public static IPAddress GetServiceIPAddress()
  {
   // Starts at loopback. A missing key, a blank value or an unparseable value leaves it there,
   // because every exception is swallowed. For example, a stored value of "abc" makes
   // IPAddress.Parse throw, and the method returns loopback.
   IPAddress iPAddress = IPAddress.Loopback;
   try
   {
    using (RegistryKeyEx keyEx = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine,
     "SOFTWARE\\Evtalor\\Email Signature Manager Service", false))
    {
     if (keyEx != null)
     {
      string sIP = keyEx.GetValue<string>(Constants.VALUE_NAME_IP_ADDRESS, null);
      if (!String.IsNullOrWhiteSpace(sIP))
      {
       iPAddress = IPAddress.Parse(sIP);
      }
     }
    }
   }
   catch
   {
    // Ignore
   }
   return iPAddress;
  }

  public static int GetServiceIPPort()
  {
   // Uses 5656 when the key or value is missing, when the stored value is zero or negative, or
   // when the read throws. Only a positive registry value replaces it; for example, 0 gives 5656
   // and 6000 gives 6000.
   int port = 5656;
   try
   {
    using (RegistryKeyEx keyEx = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine,
     "SOFTWARE\\Evtalor\\Email Signature Manager Service", false))
    {
     if (keyEx != null)
     {
      int tryPort = keyEx.GetValue<int>(Constants.VALUE_NAME_PORT, 0);
      if (tryPort > 0)
      {
       port = tryPort;
      }
     }
    }
   }
   catch
   {
    // Ignore
   }
   return port;
  }

  public static IPAddress GetClientAccessServiceIPAddress()
  {
   // Unlike the deployment service lookup, the default here is null, so callers receive null
   // whenever no usable address is stored.
   IPAddress iPAddress = null;
   try
   {
    using (RegistryKeyEx keyEx = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine,
     "SOFTWARE\\Evtalor\\Email Signature Manager Client Access Service", false))
    {
     if (keyEx != null)
     {
      string sIP = keyEx.GetValue<string>(Constants.VALUE_NAME_IP_ADDRESS, null);
      if (!String.IsNullOrWhiteSpace(sIP))
      {
       iPAddress = IPAddress.Parse(sIP);
      }
     }
    }
   }
   catch
   {
    // Ignore
   }
   return iPAddress;
  }

  public static int GetClientAccessServiceIPPort()
  {
   // Follows the same rule as GetServiceIPPort with a default of 5757.
   // ManageClientAccessServiceSCP compares the returned port with this same number to decide
   // whether the link needs an explicit port.
   int port = 5757;
   try
   {
    using (RegistryKeyEx keyEx = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine,
     "SOFTWARE\\Evtalor\\Email Signature Manager Client Access Service", false))
    {
     if (keyEx != null)
     {
      int tryPort = keyEx.GetValue<int>(Constants.VALUE_NAME_PORT, 0);
      if (tryPort > 0)
      {
       port = tryPort;
      }
     }
    }
   }
   catch
   {
    // Ignore
   }
   return port;
  }

  // ----------------------------------------

  public static bool IsServiceInstalled()
  {
   // Any exception is handed to ApplicationLog.WriteFrameworkException and the method returns
   // false.
   bool result = false;
   try
   {
    result = IsServiceInstalled("EVTALORESMS");
   }
   catch (Exception exception)
   {
    ApplicationLog.WriteFrameworkException(exception);
   }
   return result;
  }

  public static SimplifiedServiceStatus GetServiceStatus()
  {
   // Passing null means installation has not been checked beforehand, so the status lookup always
   // runs.
   return GetServiceStatus(null, false);
  }

  public static SimplifiedServiceStatus GetServiceStatus(bool? isServiceInstalled, bool silent)
  {
   SimplifiedServiceStatus result = SimplifiedServiceStatus.NotInstalled;
   try
   {
    // A caller that already knows the service is absent passes false to skip the lookup and get
    // NotInstalled. Null or true performs the lookup. An exception is handed to
    // ApplicationLog.WriteFrameworkException and the result stays NotInstalled.
    if ((!(isServiceInstalled.HasValue)) || (isServiceInstalled.Value))
    {
     result = GetSimplifiedServiceStatus("EVTALORESMS", silent);
    }
   }
   catch (Exception exception)
   {
    ApplicationLog.WriteFrameworkException(exception);
   }
   return result;
  }

  public static bool IsClientAccessServiceInstalled()
  {
   bool result = false;
   try
   {
    // Same pattern as IsServiceInstalled, applied to the client access service's Windows service
    // name.
    result = IsServiceInstalled("EVTALORESMCAS");
   }
   catch (Exception exception)
   {
    ApplicationLog.WriteFrameworkException(exception);
   }
   return result;
  }

  public static SimplifiedServiceStatus GetClientAccessServiceStatus()
  {
   return GetClientAccessServiceStatus(null, false);
  }

  public static SimplifiedServiceStatus GetClientAccessServiceStatus(bool? isServiceInstalled, bool silent)
  {
   SimplifiedServiceStatus result = SimplifiedServiceStatus.NotInstalled;
   try
   {
    if ((!(isServiceInstalled.HasValue)) || (isServiceInstalled.Value))
    {
     result = GetSimplifiedServiceStatus("EVTALORESMCAS", silent);
    }
   }
   catch (Exception exception)
   {
    ApplicationLog.WriteFrameworkException(exception);
   }
   return result;
  }

  // ----------------------------------------

  private static bool IsServiceInstalled(string name)
  {
   // A null overview counts as not installed. The overview is requested with silent set to false.
   ServiceManager.ServiceOverview serviceOverview = ServiceManager.GetServiceOverview(name, false);
   return ((serviceOverview != null) && (serviceOverview.IsInstalled));
  }

  private static SimplifiedServiceStatus GetSimplifiedServiceStatus(string name, bool silent)
  {
   // The silent flag is passed through to ServiceManager.GetServiceOverview.
   return GetSimplifiedServiceStatus(ServiceManager.GetServiceOverview(name, silent));
  }

  private static SimplifiedServiceStatus GetSimplifiedServiceStatus(ServiceManager.ServiceOverview overview)
  {
   // Maps an overview to one of five states. A missing overview, or one not installed, gives
   // NotInstalled. An installed service whose start mode or status is unknown stays Installed. A
   // Disabled start mode wins over any status. Running, StartPending and ContinuePending map to
   // Running. Every other status, paused or stopping included, maps to Stopped.
   SimplifiedServiceStatus result = SimplifiedServiceStatus.NotInstalled;
   if (overview != null)
   {
    if (overview.IsInstalled)
    {
     result = SimplifiedServiceStatus.Installed;
     if (overview.StartMode != null)
     {
      if (overview.Status != null)
      {
       if (overview.StartMode == System.ServiceProcess.ServiceStartMode.Disabled)
       {
        result = SimplifiedServiceStatus.Disabled;
       }
       else if ((overview.Status == System.ServiceProcess.ServiceControllerStatus.Running) ||
        (overview.Status == System.ServiceProcess.ServiceControllerStatus.StartPending) ||
        (overview.Status == System.ServiceProcess.ServiceControllerStatus.ContinuePending))
       {
        result = SimplifiedServiceStatus.Running;
       }
       else
       {
        result = SimplifiedServiceStatus.Stopped;
       }
      }
     }
    }
   }
   return result;
  }

  // ----------------------------------------

  public static Guid ManageClientAccessServiceSCP(bool canCreate, bool rethrowException)
  {
   // Guid.Empty is both the starting value and the failure value that callers receive.
   Guid result = Guid.Empty;
   SignSharedOperation operation = new SignSharedOperation(
    "ApplicationSettings.CreateOrUpdateClientAccessServiceSCP");
   using (AuditedBlock block = new AuditedBlock(operation))
   {
    try
    {
     ADComputer computer = ADComputer.GetCurrentComputer();
     string hostname = computer.DNSHostName;
     int port = GetClientAccessServiceIPPort();
     string link = null;
     if (port != 5757)
     {
      link = String.Format("{0}{1}:{2}", "cas://", hostname, port);
     }
     else
     {
      link = String.Format("{0}{1}", "cas://", hostname);
     }
     result = computer.ManageServiceConnectionPoint(
      "Email Signature Manager Client Access Service",
      ApplicationConstants.EmailSignatureManager.CLIENT_ACCESS_SERVICE_SCP_GUID, link, canCreate);
     // canCreate is passed straight through. A non-empty Guid is treated as success and an empty
     // one only produces a warning, not an exception.
     if (result != Guid.Empty)
     {
      block.WriteLine("The SCP for the CAS was successfully created/updated");
     }
     else
     {
      block.WriteLine("WARNING: Failed to create the SCP for the CAS; instances of the Agent " +
       "running on the domain may no be able to connect to the CAS");
     }
    }
    catch (Exception exception)
    {
     block.WriteLine("WARNING: The following exception was thrown managing the SCP for the service:");
     ApplicationLog.WriteFrameworkException(exception, operation);
     // On an exception the result stays Guid.Empty. The exception is rethrown only when requested,
     // and the finally block records the return value on both paths.
     if (rethrowException)
     {
      throw;
     }
    }
    finally
    {
     block.SetReturnValue(result);
    }
   }
   return result;
  }

  public static bool DeleteClientAccessServiceSCP(bool rethrowException)
  {
   // Deletes the connection point by its service name. The result becomes true only if that call
   // returns without throwing. Failures are handed to ApplicationLog.WriteFrameworkException and
   // rethrown only on request.
   bool result = false;
   SignSharedOperation operation = new SignSharedOperation(
    "ApplicationSettings.DeleteClientAccessServiceSCP");
   using (AuditedBlock block = new AuditedBlock(operation))
   {
    try
    {
     ADComputer computer = ADComputer.GetCurrentComputer();
     computer.DeleteServiceConnectionPoint("Email Signature Manager Client Access Service");
     block.WriteLine("The SCP for the CAS was deleted");
     result = true;
    }
    catch (Exception exception)
    {
     block.WriteLine("WARNING: The following exception was thrown deleting the SCP for the CAS:");
     ApplicationLog.WriteFrameworkException(exception, operation);
     if (rethrowException)
     {
      throw;
     }
    }
    finally
    {
     block.SetReturnValue(result);
    }
   }
   return result;
  }

  // ----------------------------------------

  internal void Upgrade(Store store)
  {
   // The steps are independent if-tests, not else-ifs, so every step whose threshold lies above
   // the stored version runs, oldest first. For example, 8.1.0 runs the 8.3.1, 9.6.0 and 9.6.3
   // steps, and 5.0.0 runs every step. The order matters because the 6.0.0 step builds the
   // autodiscover string that the 7.0.0 step reads.
   if (SettingsVersion < Constants.SETTINGS_VERSION_510)
   {
    // Only settings at exactly 5.0.0 carry the installed-computer value across before its key is
    // deleted.
    if (SettingsVersion == Constants.SETTINGS_VERSION_500)
    {
     Obsolete_ESMServiceInstalledComputer = Obsolete_DeploymentServiceInstalledComputer;
     store.DeleteApplicationSetting("DeploymentServiceInstalledComputer");
    }
    // ---------------------------------
    store.DeleteApplicationSetting("UseEWSForExchange2007AndHigher");
    store.DeleteApplicationSetting("DatabaseVersion");
    store.DeleteApplicationSetting("CustomEwsUrl");
    store.DeleteApplicationSetting("CustomEwsUrlUsage");
    store.DeleteApplicationSetting("DisableEwsUrlAutoDetection");
   }
   if (SettingsVersion < Constants.SETTINGS_VERSION_600)
   {
    #region Autodiscover
    // Packs the separate legacy autodiscover values into one serialised string for
    // GetEWSEnvironmentFromLegecySettings to read later in this method.
    LegacyAutoDetectionSettings autodiscover = new LegacyAutoDetectionSettings();
    autodiscover.AutodiscoverUrl = Obsolete_FixedAutodiscoverUrl;
    autodiscover.FixedEwsUrl = Obsolete_FixedEwsUrl;
    autodiscover.TestOutlookProviderFirst = Obsolete_TryOutlookProviderFirst;
    autodiscover.UseFirstGoodEwsUrl = Obsolete_UseFirstGoodEwsUrlFound;
    autodiscover.QueryInternalForNonMailboxEnabledUsers = Obsolete_QueryInternalNonMailboxEnabledUsers;
    Obsolete_AutodiscoverSettings = autodiscover.Serialise();
    #endregion
    #region Store obsoletion
    store.DeleteApplicationSetting("ADAMPort");
    store.DeleteApplicationSetting("ADAMRoot");
    store.DeleteApplicationSetting("ADAMServer");
    store.DeleteApplicationSetting("ADAMWhere");
    store.DeleteApplicationSetting("CustomEwsUrl");
    store.DeleteApplicationSetting("CustomEwsUrlUsage");
    store.DeleteApplicationSetting("DeploymentServiceInstalledComputer");
    store.DeleteApplicationSetting("DisableEwsUrlAutoDetection");
    store.DeleteApplicationSetting("FBALogon");
    store.DeleteApplicationSetting("FBAPassword");
    store.DeleteApplicationSetting("LicenseData");
    store.DeleteApplicationSetting("OWAAccessMethod");
    store.DeleteApplicationSetting("OWALogon");
    store.DeleteApplicationSetting("OWAPassword");
    store.DeleteApplicationSetting("RestrictUserGroups");
    store.DeleteApplicationSetting("SpecificHostName");
    store.DeleteApplicationSetting("SpecificPortNumber");
    store.DeleteApplicationSetting("SupportWord2000");
    store.DeleteApplicationSetting("UseADAM");
    store.DeleteApplicationSetting("UseEWSForExchange2010AndHigher");
    store.DeleteApplicationSetting("UseFBALogon");
    store.DeleteApplicationSetting("UseFullyQualifiedHostName");
    store.DeleteApplicationSetting("UseOWALogon");
    store.DeleteApplicationSetting("UseSpecificHostName");
    store.DeleteApplicationSetting("UseSpecificPortNumber");
    store.DeleteApplicationSetting("UseSSLConnection");
    store.DeleteApplicationSetting("UseUserNameOnly");
    store.DeleteApplicationSetting("UseWebDAVInterface");
    store.DeleteApplicationSetting("WebDAVUseSSLConnection");
    store.DeleteApplicationSetting("WebDAVAuthenticationMethod");
    store.DeleteApplicationSetting("WebDAVPassword");
    store.DeleteApplicationSetting("WebDAVSpecificHostName");
    store.DeleteApplicationSetting("WebDAVSpecificPortNumber");
    store.DeleteApplicationSetting("WebDAVUseFullyQualifiedHostName");
    store.DeleteApplicationSetting("WebDAVUseSpecificHostName");
    store.DeleteApplicationSetting("WebDAVUseSpecificPortNumber");
    store.DeleteApplicationSetting("WebDAVUseUserNameOnly");
    store.DeleteApplicationSetting("WebDAVUserName");
    store.DeleteApplicationSetting("OWASignatureMaxLength");
    store.DeleteApplicationSetting("UseMAPIForExchange2010");
    store.DeleteApplicationSetting("FixedAutodiscoverUrl");
    store.DeleteApplicationSetting("FixedEwsUrl");
    store.DeleteApplicationSetting("UseFirstGoodEwsUrlFound");
    store.DeleteApplicationSetting("TryOutlookProviderFirst");
    store.DeleteApplicationSetting("QueryInternalNonMailboxEnabledUsers");
    #endregion
   }
   if (SettingsVersion < Constants.SETTINGS_VERSION_700)
   {
    // The legacy service settings are read only when the service is installed. A positive legacy
    // interval is multiplied by 60, so 4 becomes 240, and the legacy registry entry is deleted
    // whether or not an interval was found.
    if (IsServiceInstalled())
    {
     ServiceSettings serviceSettings = ServiceSettings.LoadLegacyFromRegistry(false);
     if ((serviceSettings != null) && (serviceSettings.Interval > 0))
     {
      ServiceInterval = (serviceSettings.Interval * 60);
     }
     ServiceSettings.DeleteLegacyFromRegistry();
    }
    EWSEnvironment environment = GetEWSEnvironmentFromLegecySettings();
    // Assigning the serialised text goes through the EWSEnvironment setter, which also clears the
    // cached environment and the derived mailbox access flag.
    EWSEnvironment = environment.Serialise(true);
    InjectSignatures = Obsolete_GenerateMobileSignatures;
    SignatureInjectionLogging = Obsolete_SignatureGenerationAndInjectionLogging;
    SetDefaultSignaturesOnAllProfiles = Obsolete_DeploySignaturesToAllProfiles;
    SetDefaultSignaturesOnAllAccounts = Obsolete_DeploySignaturesToAllAccounts;
    #region Store deletion
    store.DeleteApplicationSetting("UseWebDAVInterface");
    store.DeleteApplicationSetting("UseWebDAVForExchange2003");
    store.DeleteApplicationSetting("UseEWSForExchange2007AndHigher");
    store.DeleteApplicationSetting("UseEWSForExchange2010AndHigher");
    store.DeleteApplicationSetting("UseMAPIForExchange2010");
    store.DeleteApplicationSetting("AutodiscoverSettings");
    store.DeleteApplicationSetting("Office365Support");
    store.DeleteApplicationSetting("Office365UserName");
    store.DeleteApplicationSetting("Office365Password");
    store.DeleteApplicationSetting("UseFixedOffice365URL");
    store.DeleteApplicationSetting("UseCustomEWSCredentials");
    store.DeleteApplicationSetting("CustomEWSUserName");
    store.DeleteApplicationSetting("CustomEWSPassword");
    store.DeleteApplicationSetting("AllMailboxesOffPremises");
    store.DeleteApplicationSetting("FixedAutodiscoverUrl");
    store.DeleteApplicationSetting("FixedEwsUrl");
    store.DeleteApplicationSetting("UseFirstGoodEwsUrlFound");
    store.DeleteApplicationSetting("TryOutlookProviderFirst");
    store.DeleteApplicationSetting("QueryInternalNonMailboxEnabledUsers");
    store.DeleteApplicationSetting("UseSafeModeForAccessDatabases");
    store.DeleteApplicationSetting("GenerateMobileSignatures");
    store.DeleteApplicationSetting("SignatureGenerationAndInjectionLogging");
    store.DeleteApplicationSetting("RequireMailboxEnabled");
    store.DeleteApplicationSetting("RequireDefaultProfile");
    store.DeleteApplicationSetting("DeploySignaturesToAllProfiles");
    store.DeleteApplicationSetting("DeploySignaturesToAllAccounts");
    store.DeleteApplicationSetting("ESMServiceInstalledComputer");
    #endregion
   }
   if (SettingsVersion < Constants.SETTINGS_VERSION_800)
   {
    #region Store deletion
    store.DeleteApplicationSetting("BlackberryDatabaseSettings");
    store.DeleteApplicationSetting("AllOutlookClients2016OrAbove");
    #endregion
   }
   if (SettingsVersion < Constants.SETTINGS_VERSION_831)
   {
    // For example, a stored ProcessForEncryptedEmails of false turns AddVmlToHtmlSignatures off,
    // while the constructor's true applies when the old key was never stored.
    AddVmlToHtmlSignatures = Obsolete_ProcessForEncryptedEmails;
    store.DeleteApplicationSetting("ProcessForEncryptedEmails");
   }
   if (SettingsVersion < Constants.SETTINGS_VERSION_960)
   {
    store.DeleteApplicationSetting("SendByEmailConfiguration");
   }
   if (SettingsVersion < Constants.SETTINGS_VERSION_963)
   {
    store.DeleteApplicationSetting("Office365Integration");
    store.DeleteApplicationSetting("LastCheckCloudEnabledResult");
    store.DeleteApplicationSetting("LastFileUploadResult");
    store.DeleteApplicationSetting("AcceptedDomains");
    store.DeleteApplicationSetting("TechnicalContacts");
    store.DeleteApplicationSetting("SendByEmailConfiguration");
   }
   // Both assignments go through tracked setters, so a completed upgrade always leaves IsChanged
   // true and a following Save writes the result.
   LastDeploymentConfigurationChangeUtc = DateTime.UtcNow;
   SettingsVersion = Constants.SETTINGS_CURRENT_VERSION;
  }

  public void SetDeploymentProperties(ISignApplication application)
  {
   // A null application resets the flag to false instead of keeping the earlier value.
   if (application != null)
   {
    PreserveGeneratedSignatures = application.PreserveGeneratedSignatures;
    return;
   }
   PreserveGeneratedSignatures = false;
  }

  public bool LoadApplicationLicence(ILicensedApplication application)
  {
   // The handler is attached around the license fetch so that a stored LicenseXml can supply the
   // license, and it is detached afterwards. The return value is the manager's ValidLicense after
   // the fetch.
   ApplicationLicenseManager.CustomLicenseFetch += ApplicationLicenseManager_CustomLicenseFetch;
   ApplicationLicenseManager.Initialise(application);
   ApplicationLicenseManager.ObtainLicenseAndActivation(true);
   ApplicationLicenseManager.CustomLicenseFetch -= ApplicationLicenseManager_CustomLicenseFetch;
   return ApplicationLicenseManager.ValidLicense;
  }

  private void ApplicationLicenseManager_CustomLicenseFetch(object sender, CustomLicenseFetchEventArgs e)
  {
   // A blank LicenseXml leaves the event unhandled, so the license manager obtains the license by
   // its own means.
   if (!String.IsNullOrWhiteSpace(LicenseXml))
   {
    e.License = License.DeserialiseFromString(LicenseXml);
    e.WasHandled = true;
   }
  }

  // ----------------------------------------

  internal bool Save(
   DataChangeManager manager,
   SaveApplicationSettingsScope scope,
   bool forceSaveVersion)
  {
   // An unchanged instance returns true without writing or committing anything.
   if (!IsChanged)
   {
    return true;
   }
   // Each scope flag selects one group of keys, and flags can be combined. Only the groups named
   // in the scope are written; the rest of the store keeps its values.
   if (scope.HasFlag(SaveApplicationSettingsScope.GeneralSettings))
   {
    #region Signature modification options
    manager.SaveApplicationSetting("DirectDatabaseMode", DirectDatabaseMode);
    manager.SaveApplicationSetting("MakeSignaturesReadOnly", MakeSignaturesReadOnly);
    manager.SaveApplicationSetting("OnlyWriteModifiedTemplates", OnlyWriteModifiedTemplates);
    manager.SaveApplicationSetting("ForceDefaultSignatures", ForceDefaultSignatures);
    manager.SaveApplicationSetting("CopyImagesToLocalDrive", CopyImagesToLocalDrive);
    manager.SaveApplicationSetting("AddVmlToHtmlSignatures", AddVmlToHtmlSignatures);
    manager.SaveApplicationSetting("SetDefaultSignaturesOnAllProfiles", SetDefaultSignaturesOnAllProfiles);
    manager.SaveApplicationSetting("SetDefaultSignaturesOnAllAccounts", SetDefaultSignaturesOnAllAccounts);
    manager.SaveApplicationSetting("RemoveOtherSignatures", RemoveOtherSignatures);
    manager.SaveApplicationSetting("RemoveOtherStationery", RemoveOtherStationery);
    manager.SaveApplicationSetting("IgnoreDisabledUsers", IgnoreDisabledUsers);
    manager.SaveApplicationSetting("IgnoreUsersWithoutEmailAddress", IgnoreUsersWithoutEmailAddress);
    manager.SaveApplicationSetting("IncludeNestedGroups", IncludeNestedGroups);
    manager.SaveApplicationSetting("NormaliseWhitespace", NormaliseWhitespace);
    manager.SaveApplicationSetting("TrimFieldValues", TrimFieldValues);
    manager.SaveApplicationSetting("GlobalClientSettingsUsage", ClientSettingsUsage);
    manager.SaveApplicationSetting("GlobalClientSettings", ClientSettings);
    manager.SaveApplicationSetting("SetSendPictures", SetSendPictures);
    manager.SaveApplicationSetting("SendPicturesFromTheInternet", SendPicturesFromTheInternet);
    manager.SaveApplicationSetting("CombineDeploymentConfiguration", CombineDeploymentConfiguration);
    manager.SaveApplicationSetting("InjectSignatures", InjectSignatures);
    manager.SaveApplicationSetting("SignatureInjectionLogging", SignatureInjectionLogging);
    manager.SaveApplicationSetting("ConvertMobileEmailsToHtml", ConvertMobileEmailsToHtml);
    manager.SaveApplicationSetting("SendOnBehalfConfiguration", SendOnBehalf);
    manager.SaveApplicationSetting("SaveSignaturesAsASCII", SaveSignaturesAsASCII);
    manager.SaveApplicationSetting("AgentUpdateInterval", AgentUpdateInterval);
    manager.SaveApplicationSetting("AgentExitAfterUpdate", AgentExitAfterUpdate);
    manager.SaveApplicationSetting("AgentHideTrayIcon", AgentHideTrayIcon);
    manager.SaveApplicationSetting("AgentSuppressAuthenticationErrorPopup", AgentSuppressAuthenticationErrorPopup);
    manager.SaveApplicationSetting("AgentAutodiscoverEachCycle", AgentAutodiscoverEachCycle);
    manager.SaveApplicationSetting("ServiceInterval", ServiceInterval);
    manager.SaveApplicationSetting("WriteSignaturesFolder", WriteSignaturesFolder);
    manager.SaveApplicationSetting("EnableAccessControl", EnableAccessControl);
    #endregion
   }
   if (scope.HasFlag(SaveApplicationSettingsScope.EWSEnvironment))
   {
    manager.SaveApplicationSetting("EWSEnvironment", EWSEnvironment);
   }
   if (scope.HasFlag(SaveApplicationSettingsScope.ADSearchConfiguration))
   {
    manager.SaveApplicationSetting("ADSearchConfiguration", ADSearchConfiguration);
   }
   if (scope.HasFlag(SaveApplicationSettingsScope.LastServiceWork))
   {
    manager.SaveApplicationSetting("LastServiceWorkUtc", LastServiceWorkUtc);
    // The enum is stored as its integer value.
    manager.SaveApplicationSetting("LastServiceResult", Convert.ToInt32(LastServiceResult));
    manager.SaveApplicationSetting("LastServiceComputer", LastServiceComputer);
   }
   if (scope.HasFlag(SaveApplicationSettingsScope.LastDeploymentConfigurationChange))
   {
    // MinValue means no change has been recorded yet, so nothing is written for it.
    if (LastDeploymentConfigurationChangeUtc != DateTime.MinValue)
    {
     manager.SaveApplicationSetting("LastDeploymentConfigurationChangeUtc", LastDeploymentConfigurationChangeUtc);
    }
   }
   if (scope.HasFlag(SaveApplicationSettingsScope.LicenseData))
   {
    manager.SaveApplicationSetting("LicenseXml", LicenseXml);
   }
   // The version is written only for the full scope or when forced, and the legacy version key is
   // blanked at the same time.
   if ((scope == SaveApplicationSettingsScope.All) || (forceSaveVersion))
   {
    manager.SaveApplicationSetting("CurrentVersion", SettingsVersion);
    manager.SaveApplicationSetting("SettingsVersion", String.Empty);
   }
   // IsChanged is cleared only when the commit succeeds, so a failed save leaves the instance
   // marked as changed and a later Save tries again.
   bool succeeded = manager.CommitChanges(false, true);
   if (succeeded)
   {
    IsChanged = false;
   }
   return succeeded;
  }

  public void Serialise(XmlWriter writer, bool limited)
  {
   // The writer must not be null. The root element is opened here and closed at the end of the
   // method.
   Guard.NotNull("writer", writer, null);
   writer.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
   writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_LIMITED, limited);
   writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_VERSION, SettingsVersion);
   writer.WriteElementString("DirectDatabaseMode", DirectDatabaseMode);
   writer.WriteElementString("GlobalClientSettingsUsage", ClientSettingsUsage);
   writer.WriteElementString("GlobalClientSettings", ClientSettings, true);
   writer.WriteElementString("MakeSignaturesReadOnly", MakeSignaturesReadOnly);
   writer.WriteElementString("OnlyWriteModifiedTemplates", OnlyWriteModifiedTemplates);
   writer.WriteElementString(Constants.SETTING_NAME_COPY_IMAGES_TO_LOCAL_DRIVE, CopyImagesToLocalDrive);
   writer.WriteElementString(Constants.SETTING_NAME_ADD_VML_TO_HTML_SIGNATURES, AddVmlToHtmlSignatures);
   writer.WriteElementString(Constants.SETTING_NAME_SET_DEFAULT_SIGNATURES_ON_ALL_PROFILES, SetDefaultSignaturesOnAllProfiles);
   writer.WriteElementString(Constants.SETTING_NAME_SET_DEFAULT_SIGNATURES_ON_ALL_ACCOUNTS, SetDefaultSignaturesOnAllAccounts);
   writer.WriteElementString(Constants.SETTING_NAME_FORCE_DEFAULT_SIGNATURES, ForceDefaultSignatures);
   writer.WriteElementString(Constants.SETTING_NAME_REMOVE_OTHER_SIGNATURES, RemoveOtherSignatures);
   writer.WriteElementString(Constants.SETTING_NAME_REMOVE_OTHER_STATIONERY, RemoveOtherStationery);
   writer.WriteElementString(Constants.SETTING_NAME_SAVE_SIGNATURES_AS_ASCII, SaveSignaturesAsASCII);
   writer.WriteElementString(Constants.SETTING_NAME_SET_SEND_PICTURES, SetSendPictures);
   writer.WriteElementString(Constants.SETTING_NAME_SEND_PICTURES_FROM_THE_INTERNET, SendPicturesFromTheInternet);
   writer.WriteElementString(Constants.SETTING_NAME_COMBINE_DEPLOYMENT_CONFIGURATION, CombineDeploymentConfiguration);
   writer.WriteElementString(Constants.SETTING_NAME_SERVICE_INTERVAL, ServiceInterval);
   writer.WriteElementString(Constants.SETTING_NAME_WRITE_SIGNATURES_FOLDER, WriteSignaturesFolder, true);
   writer.WriteElementString(Constants.SETTING_NAME_AGENT_UPDATE_INTERVAL, AgentUpdateInterval);
   writer.WriteElementString(Constants.SETTING_NAME_AGENT_EXIT_AFTER_UPDATE, AgentExitAfterUpdate);
   writer.WriteElementString(Constants.SETTING_NAME_AGENT_HIDE_TRAY_ICON, AgentHideTrayIcon);
   writer.WriteElementString(Constants.SETTING_NAME_AGENT_SUPPRESS_AUTHENTICATION_ERROR_POPUP, AgentSuppressAuthenticationErrorPopup);
   writer.WriteElementString(Constants.SETTING_NAME_AGENT_AUTODISCOVER_EACH_CYCLE, AgentAutodiscoverEachCycle);
   writer.WriteElementString(Constants.SETTING_NAME_LAST_DEPLOYMENT_CONFIGURATION_CHANGE_UTC, LastDeploymentConfigurationChangeUtc);
   writer.WriteElementString(Constants.SETTING_NAME_INJECT_SIGNATURES, InjectSignatures);
   writer.WriteElementString(Constants.SETTING_NAME_SIGNATURE_INJECTION_LOGGING, SignatureInjectionLogging);
   writer.WriteElementString(Constants.SETTING_NAME_CONVERT_MOBILE_EMAILS_HTML, ConvertMobileEmailsToHtml);
   writer.WriteElementString(Constants.SETTING_NAME_IGNORE_DISABLED_USERS, IgnoreDisabledUsers);
   writer.WriteElementString(Constants.SETTING_NAME_IGNORE_USERS_WITHOUT_EMAIL_ADDRESS, IgnoreUsersWithoutEmailAddress);
   writer.WriteElementString(Constants.SETTING_NAME_INCLUDE_NESTED_GROUPS, IncludeNestedGroups);
   writer.WriteElementString(Constants.SETTING_NAME_NORMALISE_WHITESPACE, NormaliseWhitespace);
   writer.WriteElementString(Constants.SETTING_NAME_TRIM_FIELD_VALUES, TrimFieldValues);
   // Written only when true, under both the current and the old element name. Reading the property
   // may trigger an environment load.
   writer.WriteElementString(Constants.SETTING_NAME_MAILBOX_ACCESS_NOT_SUPPORTED, MailboxAccessNotSupported,
    default(BooleanSerialisationMode), OnlyWriteBooleanWhen.TrueOnly);
   writer.WriteElementString(Constants.OLD_SETTING_NAME_IMPERSONATION_NOT_SUPPORTED, MailboxAccessNotSupported,
    default(BooleanSerialisationMode), OnlyWriteBooleanWhen.TrueOnly);
   // A limited export leaves out the service run results, the EWS environment, send-on-behalf, the
   // AD search configuration and access control.
   if (!limited)
   {
    writer.WriteElementString(Constants.SETTING_NAME_LAST_SERVICE_WORK_UTC, LastServiceWorkUtc);
    writer.WriteElementString(Constants.SETTING_NAME_LAST_SERVICE_RESULT, LastServiceResult);
    writer.WriteElementString(Constants.SETTING_NAME_LAST_SERVICE_COMPUTER, LastServiceComputer);
    writer.WriteElementString(Constants.SETTING_NAME_EWS_ENVIRONMENT, EWSEnvironment);
    writer.WriteElementString(Constants.SETTING_NAME_SEND_ON_BEHALF, SendOnBehalf);
    writer.WriteElementString(Constants.SETTING_NAME_AD_SEARCH_CONFIGURATION, ADSearchConfiguration);
    writer.WriteElementString(Constants.SETTING_NAME_ENABLE_ACCESS_CONTROL, EnableAccessControl);
   }
   // AddVmlToHtmlSignatures is also written under the obsolete element name, mirroring the value
   // that Upgrade copies from that old setting.
   writer.WriteElementString(Constants.OBSOLETE_SETTING_NAME_PROCESS_FOR_ENCRYPTED_EMAILS, AddVmlToHtmlSignatures);
   writer.WriteEndElement();
  }
  #endregion

  #region Static Methods
  public static ApplicationSettings BuildDefault(ApplicationSettings current = null)
  {
   // The new instance has field defaults, the current version and IsChanged false, before any
   // preserved values are copied in.
   ApplicationSettings result = new ApplicationSettings();
   if (current != null)
   {
    result.CopyProperties(current);
   }
   return result;
  }

  private void CopyProperties(ApplicationSettings current)
  {
   Guard.NotNull("current", current, null);
   SignSharedOperation operation = new SignSharedOperation(
    "ApplicationSettings.CopyProperties");
   using (AuditedBlock block = new AuditedBlock(operation, true))
   {
    try
    {
     // Walks every instance property, public or not, and copies each one whose attribute marks it
     // preserved and that has a setter. CanWrite is true for private and internal setters as well,
     // so SettingsVersion, EWSEnvironment and the last-service values are copied through their
     // setters. Copying a different value raises IsChanged on the new instance, and copying
     // EWSEnvironment also clears its cached environment.
     foreach (PropertyInfo propertyInfo in typeof(ApplicationSettings)
      .GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
     {
      foreach (object attributeObject in propertyInfo.GetCustomAttributes(
       typeof(ApplicationSettingAttribute), false))
      {
       ApplicationSettingAttribute attribute = attributeObject as
        ApplicationSettingAttribute;
       if (attribute != null)
       {
        block.WriteLine("Found application setting '{0}'; IsPreserved = {1}, CanWrite = {2}",
         attribute.Name, attribute.IsPreserved, propertyInfo.CanWrite);
        if ((attribute.IsPreserved) && (propertyInfo.CanWrite))
        {
         object value = propertyInfo.GetValue(current, null);
         string sValue = ((value == null) ? "<null>" : Convert.ToString(value));
         block.WriteLine(" => Preserving Value: {0}", sValue);
         propertyInfo.SetValue(this, value, null);
        }
       }
      }
     }
    }
    catch (Exception exception)
    {
     // An exception ends the loop after being logged. Properties already copied keep their new
     // values and the rest keep their defaults.
     ApplicationLog.WriteFrameworkException(exception, operation);
    }
   }
  }

  internal static ApplicationSettings BuildRemoveInstalledSignatures()
  {
   // The setters below raise IsChanged, so the flag is reset at the end and the instance counts as
   // unchanged.
   ApplicationSettings result = BuildDefault(null);
   result.SetDefaultSignaturesOnAllProfiles = true;
   result.SetDefaultSignaturesOnAllAccounts = true;
   result.ForceDefaultSignatures = true;
   result.RemoveOtherSignatures = false;
   result.RemoveOtherStationery = false;
   result.SetSendPictures = false;
   result.IsChanged = false;
   return result;
  }

  public static bool HasDeploymentConfigurationChanged(
   ApplicationSettings one, ApplicationSettings two)
  {
   // Compares one and two on every property marked CausesDeploymentConfigurationChange and stops
   // at the first difference.
   bool versionOneChanged = false;
   SignSharedOperation operation = new SignSharedOperation(
    "ApplicationSettings.HasDeploymentConfigurationChanged");
   using (AuditedBlock block = new AuditedBlock(operation, true))
   {
    try
    {
     foreach (PropertyInfo propertyInfo in typeof(ApplicationSettings)
      .GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
     {
      foreach (object attributeObject in propertyInfo.GetCustomAttributes(
       typeof(ApplicationSettingAttribute), false))
      {
       ApplicationSettingAttribute attribute = attributeObject as
        ApplicationSettingAttribute;
       if (attribute != null)
       {
        block.WriteLine("Found application setting '{0}'; CausesDeploymentConfigurationChange = {1}",
         attribute.Name, attribute.CausesDeploymentConfigurationChange);
        if (attribute.CausesDeploymentConfigurationChange)
        {
         object valueCurrent = propertyInfo.GetValue(one, null);
         object valueCandidate = propertyInfo.GetValue(two, null);
         string sCurrent = ((valueCurrent == null) ? "<null>" : Convert.ToString(valueCurrent));
         string sCandidate = ((valueCandidate == null) ? "<null>" : Convert.ToString(valueCandidate));
         block.WriteLine(" => Value One: {0}", sCurrent);
         block.WriteLine(" => Value Two: {0}", sCandidate);
         bool hasChanged = false;
         // Null-aware comparison: both null means unchanged, exactly one null means changed, and
         // otherwise Equals decides, so strings compare by value. For example, null against an
         // empty string counts as a change.
         if ((valueCurrent != null) && (valueCandidate != null))
         {
          hasChanged = (!(valueCurrent.Equals(valueCandidate)));
         }
         else if ((valueCurrent != null) && (valueCandidate == null))
         {
          hasChanged = true;
         }
         else if ((valueCurrent == null) && (valueCandidate != null))
         {
          hasChanged = true;
         }
         block.WriteLine(" => HasChanged: {0}", hasChanged);
         if (hasChanged)
         {
          versionOneChanged = true;
          // The break only leaves the attribute loop. The outer loop checks the flag straight
          // after and stops as well.
          break;
         }
        }
       }
      }
      if (versionOneChanged)
      {
       break;
      }
     }
    }
    catch (Exception exception)
    {
     // An exception is logged and the result keeps its value at that point, which is false unless
     // a difference had already been found.
     ApplicationLog.WriteFrameworkException(exception, operation);
    }
    finally
    {
     block.SetReturnValue(versionOneChanged);
    }
   }
   return versionOneChanged;
  }

  internal static void RemoveAllObsoleteSettings(SettingCollection settings,
   bool removeUseStatusFiles = false)
  {
   // Removes every obsolete name from the collection, using the same literal names that Upgrade
   // deletes from the store.
   settings.Remove("ADAMPort");
   settings.Remove("ADAMRoot");
   settings.Remove("ADAMServer");
   settings.Remove("ADAMWhere");
   settings.Remove("AllMailboxesOffPremises");
   settings.Remove("AllOutlookClients2016OrAbove");
   settings.Remove("AutodiscoverSettings");
   settings.Remove("CustomEWSPassword");
   settings.Remove("CustomEwsUrl");
   settings.Remove("CustomEwsUrlUsage");
   settings.Remove("CustomEWSUserName");
   settings.Remove("DatabaseVersion");
   settings.Remove("DeploymentServiceInstalledComputer");
   settings.Remove("DisableEwsUrlAutoDetection");
   settings.Remove("ESMServiceInstalledComputer");
   settings.Remove("FBALogon");
   settings.Remove("FBAPassword");
   settings.Remove("FixedAutodiscoverUrl");
   settings.Remove("FixedEwsUrl");
   settings.Remove("LastServiceDeploymentComputer");
   settings.Remove("LastServiceDeploymentResult");
   settings.Remove("LastServiceDeploymentUtc");
   settings.Remove("LastServiceGenerationComputer");
   settings.Remove("LastServiceGenerationResult");
   settings.Remove("LastServiceGenerationUtc");
   settings.Remove("LicenseData");
   settings.Remove("Office365Password");
   settings.Remove("Office365Support");
   settings.Remove("Office365UserName");
   settings.Remove("OWAAccessMethod");
   settings.Remove("OWALogon");
   settings.Remove("OWAPassword");
   settings.Remove("OWASignatureMaxLength");
   settings.Remove("QueryInternalNonMailboxEnabledUsers");
   settings.Remove("RestrictUserGroups");
   settings.Remove("SendByEmailConfiguration");
   settings.Remove("SignatureGenerationAndInjectionLogging");
   settings.Remove("SpecificHostName");
   settings.Remove("SpecificPortNumber");
   settings.Remove("SupportWord2000");
   settings.Remove("TryOutlookProviderFirst");
   settings.Remove("UseADAM");
   settings.Remove("UseCustomEWSCredentials");
   settings.Remove("UseEWSForExchange2007AndHigher");
   settings.Remove("UseEWSForExchange2010AndHigher");
   settings.Remove("UseFBALogon");
   settings.Remove("UseFirstGoodEwsUrlFound");
   settings.Remove("UseFixedOffice365URL");
   settings.Remove("UseFullyQualifiedHostName");
   settings.Remove("UseMAPIForExchange2010");
   settings.Remove("UseOWALogon");
   settings.Remove("UseSafeModeForAccessDatabases");
   settings.Remove("UseSpecificHostName");
   settings.Remove("UseSpecificPortNumber");
   settings.Remove("UseSSLConnection");
   settings.Remove("UseUserNameOnly");
   settings.Remove("UseWebDAVForExchange2003");
   settings.Remove("UseWebDAVInterface");
   settings.Remove("WebDAVUseSSLConnection");
   settings.Remove("WebDAVAuthenticationMethod");
   settings.Remove("WebDAVPassword");
   settings.Remove("WebDAVSpecificHostName");
   settings.Remove("WebDAVSpecificPortNumber");
   settings.Remove("WebDAVUseFullyQualifiedHostName");
   settings.Remove("WebDAVUseSpecificHostName");
   settings.Remove("WebDAVUseSpecificPortNumber");
   settings.Remove("WebDAVUseUserNameOnly");
   settings.Remove("WebDAVUserName");
   // UseStatusFiles is removed only when the caller asks for it.
   if (removeUseStatusFiles)
   {
    settings.Remove("UseStatusFiles");
   }
   // Removing and then adding leaves the legacy version key present with an empty value, the same
   // value that Save writes.
   settings.Remove(Constants.LEGACY_SETTING_NAME_SETTINGS_VERSION);
   settings.Add(Constants.LEGACY_SETTING_NAME_SETTINGS_VERSION, String.Empty);
  }

  public bool IsAtPreviousMajorVersion()
  {
   bool result = false;
   if (SettingsVersion != null)
   {
    // Compares only the major part. For example, 10.9.0 is a previous major version, while 11.5.0
    // is not. A null version gives false.
    result = (SettingsVersion.Major < Constants.SETTINGS_CURRENT_VERSION.Major);
   }
   return result;
  }

  public bool IsAtNextMajorVersion()
  {
   bool result = false;
   if (SettingsVersion != null)
   {
    // True only when the major part is above the current one, for example 12.0.0. A later minor
    // version such as 11.1.0 gives false.
    result = (SettingsVersion.Major > Constants.SETTINGS_CURRENT_VERSION.Major);
   }
   return result;
  }

  internal void SetToCurrentVersion()
  {
   // Goes through the tracked setter, so IsChanged is raised whenever the version actually moves.
   SettingsVersion = Constants.SETTINGS_CURRENT_VERSION;
  }

  internal bool GetResolvedOnlyWriteModifiedSignatures(DeploymentData data)
  {
   bool result = false;
   using (AuditedBlock block = new AuditedBlock(new SignSharedOperation(
    "ApplicationSettings.GetResolvedOnlyWriteModifiedSignatures"), true))
   {
    // The per-deployment InstallReadOnly mode overrides the global setting.
    // OnlyWriteModifiedSignatures forces true, while AlwaysWriteInstalledSignatures and
    // InstallSignaturesReadOnly force false. Null data, NotSpecified and any other mode keep the
    // global value. For example, a global false with OnlyWriteModifiedSignatures resolves to true.
    result = OnlyWriteModifiedTemplates;
    if ((data != null) && (data.InstallReadOnly != InstallReadOnlyMode.UseGlobalSetting))
    {
     if (data.InstallReadOnly == InstallReadOnlyMode.OnlyWriteModifiedSignatures)
     {
      result = true;
     }
     else if ((data.InstallReadOnly == InstallReadOnlyMode.AlwaysWriteInstalledSignatures) ||
      (data.InstallReadOnly == InstallReadOnlyMode.InstallSignaturesReadOnly))
     {
      result = false;
     }
    }
    string dataSetting = ((data == null) ? "<Not Supplied>" :
     EnumFormat.ToEnglishName(data.InstallReadOnly));
    block.WriteLine(
     "Global Setting = {0}, Data Setting = {1}, Resolved Setting = {2}",
     OnlyWriteModifiedTemplates, dataSetting, result);
   }
   return result;
  }

  internal bool GetResolvedMakeSignaturesReadOnly(DeploymentData data)
  {
   bool result = false;
   using (AuditedBlock block = new AuditedBlock(new SignSharedOperation(
    "ApplicationSettings.GetResolvedMakeSignaturesReadOnly"), true))
   {
    // Same override scheme for the read-only flag. InstallSignaturesReadOnly forces true, while
    // the other two explicit modes force false. For example, a global true with
    // AlwaysWriteInstalledSignatures resolves to false.
    result = MakeSignaturesReadOnly;
    if ((data != null) && (data.InstallReadOnly != InstallReadOnlyMode.UseGlobalSetting))
    {
     if (data.InstallReadOnly == InstallReadOnlyMode.InstallSignaturesReadOnly)
     {
      result = true;
     }
     else if ((data.InstallReadOnly == InstallReadOnlyMode.AlwaysWriteInstalledSignatures) ||
      (data.InstallReadOnly == InstallReadOnlyMode.OnlyWriteModifiedSignatures))
     {
      result = false;
     }
    }
    string dataSetting = ((data == null) ? "<Not Supplied>" :
     EnumFormat.ToEnglishName(data.InstallReadOnly));
    block.WriteLine(
     "Global Setting = {0}, Data Setting = {1}, Resolved Setting = {2}",
     MakeSignaturesReadOnly, dataSetting, result);
   }
   return result;
  }

  internal bool GetResolvedOnlyDeployModifiedOWASignatures(DeploymentData data)
  {
   bool result = false;
   using (AuditedBlock block = new AuditedBlock(new SignSharedOperation(
    "ApplicationSettings.GetResolvedOnlyDeployModifiedOWASignatures"), true))
   {
    // Resolves exactly like GetResolvedOnlyWriteModifiedSignatures, from the same global setting
    // and the same deployment mode. Only the log label differs.
    result = OnlyWriteModifiedTemplates;
    if ((data != null) && (data.InstallReadOnly != InstallReadOnlyMode.UseGlobalSetting))
    {
     if (data.InstallReadOnly == InstallReadOnlyMode.OnlyWriteModifiedSignatures)
     {
      result = true;
     }
     else if ((data.InstallReadOnly == InstallReadOnlyMode.AlwaysWriteInstalledSignatures) ||
      (data.InstallReadOnly == InstallReadOnlyMode.InstallSignaturesReadOnly))
     {
      result = false;
     }
    }
    string dataSetting = ((data == null) ? "<Not Supplied>" :
     EnumFormat.ToEnglishName(data.InstallReadOnly));
    block.WriteLine(
     "Global Setting = {0}, Data Setting = {1}, Resolved Setting = {2}",
     OnlyWriteModifiedTemplates, dataSetting, result);
   }
   return result;
  }

  public static bool IsValidClientAccessServiceDetails(string candidate)
  {
   // Valid only when the candidate parses and yields a non-blank host. The parsed port is not
   // checked here.
   bool result = TryGetClientAccessServiceDetails(candidate,
    out string host, out int port);
   return ((result) && (!String.IsNullOrWhiteSpace(host)));
  }
  #endregion

  #region Nested Types
  /// <summary>
  /// Marks a property as a persisted setting. CopyProperties reads IsPreserved and
  /// HasDeploymentConfigurationChanged reads CausesDeploymentConfigurationChange, both through
  /// reflection; neither reads IsDefinedThroughUI.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  private class ApplicationSettingAttribute : Attribute
  {
   internal ApplicationSettingAttribute(
    string name,
    bool isDefinedThroughUI,
    bool isPreserved,
    bool causesDeploymentConfigurationChange)
   {
    Name = name;
    IsDefinedThroughUI = isDefinedThroughUI;
    IsPreserved = isPreserved;
    CausesDeploymentConfigurationChange = causesDeploymentConfigurationChange;
   }

   public string Name { get; private set; }
   public bool IsDefinedThroughUI { get; private set; }
   public bool IsPreserved { get; private set; }
   public bool CausesDeploymentConfigurationChange { get; private set; }
  }
  #endregion
 }
}
