/*
 * Loads ApplicationSettings from name/value pairs, whether they come from Settings table rows or
 * from the child elements of a serialised XML element, through one shared Populate over a
 * case-insensitive dictionary. Each setting replaces the current value only when it is present
 * (and, for flags, numbers and dates, when it parses), so defaults survive missing entries. The
 * obsolete fields are filled for Upgrade to read. The file also caches the parsed EWS environment,
 * builds an EWS user from servers cached on a deployment record, and parses Client Access Service
 * addresses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.ExchangeWebServices;

namespace Evtalor.EmailSignatureManager.Shared
{
 public partial class ApplicationSettings
 {
  /// <summary>
  /// Reads the Settings table (one row per setting: Setting, Value) in the forms Save writes, plus the obsolete
  /// settings that Upgrade still migrates. A setting that is not there keeps its default.
  /// </summary>
  private void Populate(IDataReader reader)
  {
   Guard.NotNull("reader", reader);

   // Names match case-insensitively, and a duplicate row overwrites the earlier one, so the last
   // row read wins.
   var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
   while (reader.Read())
   {
    // Rows with a blank name are skipped. A null Value is still stored, so Text returns null for
    // it and the current value is kept for text settings.
    string name = reader.GetFieldValue<string>("Setting", null);
    if (!String.IsNullOrWhiteSpace(name))
    {
     values[name] = reader.GetFieldValue<string>("Value", null);
    }
   }

   Populate(values);
  }

  /// <summary>
  /// Reads settings written by <see cref="Serialise"/> (as a signatures response carries them to the PC): the elements
  /// have the Settings table's names, but the client settings usage is written by its name.
  /// </summary>
  internal static ApplicationSettings Deserialise(XmlElement element)
  {
   // Element names are the keys, and a repeated element overwrites the earlier one.
   var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
   foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
   {
    values[child.Name] = child.InnerText;
   }

   // Starting from the defaults means any element that is missing keeps its default value.
   ApplicationSettings settings = BuildDefault();
   settings.Populate(values);
   // This is read by its name after Populate, so when present it replaces the numeric
   // "GlobalClientSettingsUsage" value that Populate read; the current value is passed as the
   // fallback.
   values.TryGetValue(Constants.SETTING_NAME_CLIENT_SETTINGS_USAGE, out string usage);
   settings.ClientSettingsUsage = usage.DeserialiseCaseInsensitive(settings.ClientSettingsUsage);
   // Populate already clears IsChanged, but the assignment above comes after it, so the flag is
   // cleared again here.
   settings.IsChanged = false;
   return settings;
  }

  private void Populate(Dictionary<string, string> values)
  {
   // Text returns null for an absent name, while Flag, Number and When fall back to the value
   // passed in when the text is absent or does not parse.
   string Text(string name) => values.TryGetValue(name, out string value) ? value : null;
   bool Flag(string name, bool current) => Text(name).DeserialiseToBoolean(current);
   // For example, "15" gives 15, while "abc" or a missing entry keeps current. Enum settings are
   // cast from whatever integer is read.
   int Number(string name, int current) => Int32.TryParse(Text(name), out int number) ? number : current;
   // Stored dates are read as UTC.
   DateTime When(string name, DateTime current) => SerialisationUtilities.DeserialiseDateTime(Text(name), DateTimeKind.Utc, current);

   #region Current settings
   // The ?? keeps the current value only when the entry is missing or null; an empty string that
   // is present replaces it.
   LicenseXml = Text("LicenseXml") ?? LicenseXml;
   EWSEnvironment = Text("EWSEnvironment") ?? EWSEnvironment;
   DirectDatabaseMode = Flag("DirectDatabaseMode", DirectDatabaseMode);
   MakeSignaturesReadOnly = Flag("MakeSignaturesReadOnly", MakeSignaturesReadOnly);
   OnlyWriteModifiedTemplates = Flag("OnlyWriteModifiedTemplates", OnlyWriteModifiedTemplates);
   ForceDefaultSignatures = Flag("ForceDefaultSignatures", ForceDefaultSignatures);
   CopyImagesToLocalDrive = Flag("CopyImagesToLocalDrive", CopyImagesToLocalDrive);
   AddVmlToHtmlSignatures = Flag("AddVmlToHtmlSignatures", AddVmlToHtmlSignatures);
   SetDefaultSignaturesOnAllProfiles = Flag("SetDefaultSignaturesOnAllProfiles", SetDefaultSignaturesOnAllProfiles);
   SetDefaultSignaturesOnAllAccounts = Flag("SetDefaultSignaturesOnAllAccounts", SetDefaultSignaturesOnAllAccounts);
   RemoveOtherSignatures = Flag("RemoveOtherSignatures", RemoveOtherSignatures);
   RemoveOtherStationery = Flag("RemoveOtherStationery", RemoveOtherStationery);
   IgnoreDisabledUsers = Flag("IgnoreDisabledUsers", IgnoreDisabledUsers);
   IgnoreUsersWithoutEmailAddress = Flag("IgnoreUsersWithoutEmailAddress", IgnoreUsersWithoutEmailAddress);
   IncludeNestedGroups = Flag("IncludeNestedGroups", IncludeNestedGroups);
   NormaliseWhitespace = Flag("NormaliseWhitespace", NormaliseWhitespace);
   TrimFieldValues = Flag("TrimFieldValues", TrimFieldValues);
   // The usage is stored as its integer value under "GlobalClientSettingsUsage".
   ClientSettingsUsage = (GlobalClientSettingsUsage)Number("GlobalClientSettingsUsage", (int)ClientSettingsUsage);
   ClientSettings = Text("GlobalClientSettings") ?? ClientSettings;
   SetSendPictures = Flag("SetSendPictures", SetSendPictures);
   SendPicturesFromTheInternet = Flag("SendPicturesFromTheInternet", SendPicturesFromTheInternet);
   DeleteSendPicturesFromTheInternet = Flag("DeleteSendPicturesFromTheInternet", DeleteSendPicturesFromTheInternet);
   CombineDeploymentConfiguration = Flag("CombineDeploymentConfiguration", CombineDeploymentConfiguration);
   InjectSignatures = Flag("InjectSignatures", InjectSignatures);
   SignatureInjectionLogging = Flag("SignatureInjectionLogging", SignatureInjectionLogging);
   ConvertMobileEmailsToHtml = Flag("ConvertMobileEmailsToHtml", ConvertMobileEmailsToHtml);
   // The stored name differs from the property name: SendOnBehalf is read from
   // "SendOnBehalfConfiguration".
   SendOnBehalf = Text("SendOnBehalfConfiguration") ?? SendOnBehalf;
   SaveSignaturesAsASCII = Flag("SaveSignaturesAsASCII", SaveSignaturesAsASCII);
   AgentUpdateInterval = Number("AgentUpdateInterval", AgentUpdateInterval);
   AgentExitAfterUpdate = Flag("AgentExitAfterUpdate", AgentExitAfterUpdate);
   AgentHideTrayIcon = Flag("AgentHideTrayIcon", AgentHideTrayIcon);
   AgentHideExitMenuItem = Flag("AgentHideExitMenuItem", AgentHideExitMenuItem);
   AgentSuppressAuthenticationErrorPopup = Flag("AgentSuppressAuthenticationErrorPopup", AgentSuppressAuthenticationErrorPopup);
   AgentAutodiscoverEachCycle = Flag("AgentAutodiscoverEachCycle", AgentAutodiscoverEachCycle);
   ServiceInterval = Number("ServiceInterval", ServiceInterval);
   WriteSignaturesFolder = Text("WriteSignaturesFolder") ?? WriteSignaturesFolder;
   EnableAccessControl = Flag("EnableAccessControl", EnableAccessControl);
   ADSearchConfiguration = Text("ADSearchConfiguration") ?? ADSearchConfiguration;
   LastServiceWorkUtc = When("LastServiceWorkUtc", LastServiceWorkUtc);
   LastServiceResult = (TemplatesWorkResult)Number("LastServiceResult", (int)LastServiceResult);
   LastServiceComputer = Text("LastServiceComputer") ?? LastServiceComputer;
   LastDeploymentConfigurationChangeUtc = When("LastDeploymentConfigurationChangeUtc", LastDeploymentConfigurationChangeUtc);
   #endregion

   #region Version: CurrentVersion, else the legacy SettingsVersion (blanked once CurrentVersion is written)
   // For example, a blank CurrentVersion with SettingsVersion "3.2" gives 3.2. If neither value
   // parses, SettingsVersion keeps its current value.
   string version = Text("CurrentVersion");
   if (String.IsNullOrWhiteSpace(version))
   {
    version = Text("SettingsVersion");
   }
   if (Version.TryParse(version, out Version parsed))
   {
    SettingsVersion = parsed;
   }
   #endregion

   #region Obsolete settings read by Upgrade
   // Obsolete text settings are assigned directly, so a missing one becomes null, unlike the flags
   // here, which fall back to their current value.
   Obsolete_DeploymentServiceInstalledComputer = Text("DeploymentServiceInstalledComputer");
   Obsolete_ESMServiceInstalledComputer = Text("ESMServiceInstalledComputer");
   Obsolete_FixedAutodiscoverUrl = Text("FixedAutodiscoverUrl");
   Obsolete_FixedEwsUrl = Text("FixedEwsUrl");
   Obsolete_QueryInternalNonMailboxEnabledUsers = Flag("QueryInternalNonMailboxEnabledUsers", Obsolete_QueryInternalNonMailboxEnabledUsers);
   Obsolete_UseFirstGoodEwsUrlFound = Flag("UseFirstGoodEwsUrlFound", Obsolete_UseFirstGoodEwsUrlFound);
   Obsolete_TryOutlookProviderFirst = Flag("TryOutlookProviderFirst", Obsolete_TryOutlookProviderFirst);
   Obsolete_UseCustomEWSCredentials = Flag("UseCustomEWSCredentials", Obsolete_UseCustomEWSCredentials);
   Obsolete_CustomEWSUserName = Text("CustomEWSUserName");
   Obsolete_CustomEWSPassword = Text("CustomEWSPassword");
   Obsolete_AllMailboxesOffPremises = Flag("AllMailboxesOffPremises", Obsolete_AllMailboxesOffPremises);
   Obsolete_AutodiscoverSettings = Text("AutodiscoverSettings");
   Obsolete_Office365Support = (Office365Support)Number("Office365Support", (int)Obsolete_Office365Support);
   Obsolete_Office365UserName = Text("Office365UserName");
   Obsolete_Office365Password = Text("Office365Password");
   Obsolete_UseFixedOffice365URL = Flag("UseFixedOffice365URL", Obsolete_UseFixedOffice365URL);
   Obsolete_SignatureGenerationAndInjectionLogging = Flag("SignatureGenerationAndInjectionLogging", Obsolete_SignatureGenerationAndInjectionLogging);
   Obsolete_GenerateMobileSignatures = Flag("GenerateMobileSignatures", Obsolete_GenerateMobileSignatures);
   Obsolete_DeploySignaturesToAllProfiles = Flag("DeploySignaturesToAllProfiles", Obsolete_DeploySignaturesToAllProfiles);
   Obsolete_DeploySignaturesToAllAccounts = Flag("DeploySignaturesToAllAccounts", Obsolete_DeploySignaturesToAllAccounts);
   Obsolete_ProcessForEncryptedEmails = Flag("ProcessForEncryptedEmails", Obsolete_ProcessForEncryptedEmails);
   #endregion

   // Freshly loaded settings are unchanged.
   IsChanged = false;
  }

  /// <summary>
  /// The EWS environment held (serialised) in <see cref="EWSEnvironment"/>, parsed once and cached until the text changes.
  /// </summary>
  /// <param name="returnDefaultIfNotDefined">Give an empty environment when none is stored (else null).</param>
  /// <param name="refresh">Parse the stored text again instead of using the cached environment.</param>
  public EWSEnvironment GetEWSEnvironment(bool returnDefaultIfNotDefined = false, bool refresh = false)
  {
   // The text is parsed again only when nothing is cached or refresh is true, so
   // returnDefaultIfNotDefined only affects the parse that fills the cache.
   if (mCachedEnvironment == null || refresh)
   {
    mCachedEnvironment = Evtalor.ExchangeWebServices.EWSEnvironment.Deserialise(EWSEnvironment, returnDefaultIfNotDefined);
   }
   return mCachedEnvironment;
  }

  /// <summary>
  /// The EWS user with the servers cached in the user's deployment record (when there is one).
  /// </summary>
  public EWSUser GetEWSUser(Evtalor.RuntimeSupport.ActiveDirectory.ADUser directoryUser, Models.UserDeployment deployment)
  {
   // Without usable deployment data, no servers and DateTime.MinValue are passed on.
   EWSServerCollection cachedServers = null;
   DateTime whenCachedUtc = DateTime.MinValue;
   if (deployment != null && !String.IsNullOrWhiteSpace(deployment.EWSData))
   {
    cachedServers = EWSServerCollection.Deserialise(deployment.EWSData);
    whenCachedUtc = deployment.EWSDataStoredUtc;
   }
   return GetEWSUser(directoryUser, cachedServers, whenCachedUtc);
  }

  /// <summary>
  /// Parses Client Access Service details written as "[cas://]host[:port]"; the port defaults to 5757.
  /// </summary>
  public static bool TryGetClientAccessServiceDetails(string candidate, out string host, out int port)
  {
   host = null;
   // The default port is set before any checks, and host stays null on every false return.
   port = 5757;
   if (String.IsNullOrWhiteSpace(candidate))
   {
    return false;
   }

   string text = candidate.Trim();
   if (text.StartsWith("cas://", StringComparison.OrdinalIgnoreCase))
   {
    text = text.Substring("cas://".Length);
   }
   // Trailing slashes are dropped so that "host:6000/" still parses its port.
   text = text.TrimEnd('/');

   int colon = text.LastIndexOf(':');
   if (colon >= 0)
   {
    if (!Int32.TryParse(text.Substring(colon + 1), out port) || port <= 0 || port > 65535)
    {
     return false;
    }
    text = text.Substring(0, colon);
   }

   host = text;
   return true;
  }
 }
}
