/*
 * Holds one deployment's choice of which signature and stationery templates to install for
 * Outlook, OWA and mobile, and converts it between bracketed text strings, template collections
 * and XML. Unpack parses a settings string and a template id list against the templates in the
 * store, recording problems in Errors, while GetSettings and GetOutlookTemplatesList build strings
 * of the same bracketed shape. Each int setting holds a store template id, 0 for none or -1 for do
 * not change, and DetermineInstallFlags turns these into install flags per template and usage.
 * UpdateSettings and UpdateTemplateLists remap ids through a collection's ImportLookup, and
 * Serialise writes everything as XML.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using Evtalor.Common;
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using Evtalor.EmailSignatureManager.Shared.Operations;
    using Evtalor.RuntimeSupport;
    using Evtalor.RuntimeSupport.Enumerations;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Xml;

    public partial class DeploymentData
    {
        /// <summary>
        /// Setting names used in the bracketed settings strings, the two reserved template id
        /// values, and the XML element names written by Serialise.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Names on the left of '=' in a settings entry such as DEFAULT_SIGNATURE=12; Unpack
            /// and UpdateSettings accept only these seven names, and GetSettings writes them.
            /// </summary>
            internal const string FIELD_DEFAULT_SIGNATURE = "DEFAULT_SIGNATURE";
            internal const string FIELD_REPLYFORWARD_SIGNATURE = "REPLYFORWARD_SIGNATURE";
            internal const string FIELD_REMOVE_OTHER_SIGNATURES = "REMOVE_OTHER_SIGNATURES";
            internal const string FIELD_INSTALL_READ_ONLY = "INSTALL_READ_ONLY";
            internal const string FIELD_DEFAULT_STATIONERY = "DEFAULT_STATIONERY";
            internal const string FIELD_OWA_DEFAULT_SIGNATURE = "OWA_DEFAULT_SIGNATURE";
            internal const string FIELD_MOBILE_SIGNATURE = "MOBILE_SIGNATURE";

            /// <summary>
            /// A template id setting holds a store id above 0 or one of these two values; Unpack
            /// and UpdateSettings look up only ids greater than 0, so 0 and -1 pass through
            /// unchanged.
            /// </summary>
            public const int TEMPLATE_ID_NONE = 0;         // No signature/stationery
            public const int TEMPLATE_ID_DO_NOT_CHANGE = -1;  // Do not change the signature/stationery

            /// <summary>
            /// Element and attribute names used by Serialise, listed in the order it writes them
            /// under the DeploymentData root.
            /// </summary>
            internal const string XML_ELEMENT_NAME_ROOT = "DeploymentData";
            internal const string XML_ATTRIBUTE_NAME_LIMITED = "Limited";
            internal const string XML_ELEMENT_NAME_DEFAULT_SIGNATURE = "DefaultSignature";
            internal const string XML_ELEMENT_NAME_REPLY_FORWARD_SIGNATURE = "ReplyForwardSignature";
            internal const string XML_ELEMENT_NAME_REMOVE_OTHER_SIGNATURES = "RemoveOtherSignatures";
            internal const string XML_ELEMENT_NAME_INSTALL_READ_ONLY = "InstallReadOnly";
            internal const string XML_ELEMENT_NAME_DEFAULT_STATIONERY = "DefaultStationery";
            internal const string XML_ELEMENT_NAME_OWA_DEFAULT_SIGNATURE = "OWADefaultSignature";
            internal const string XML_ELEMENT_NAME_MOBILE_SIGNATURE = "MobileSignature";
            internal const string XML_ELEMENT_NAME_OUTLOOK_SIGNATURES = "OutlookSignatures";
            internal const string XML_ELEMENT_NAME_SOURCE = "Source";
            internal const string XML_ELEMENT_NAME_SOURCE_ID = "SourceId";
            internal const string XML_ELEMENT_NAME_SOURCE_NAME = "SourceName";
            internal const string XML_ELEMENT_NAME_SOURCE_RULE_BASED = "SourceRuleBased";

            internal const string XML_ELEMENT_NAME_COMBINED_DEPLOYMENTS = "CombinedDeployments";
            internal const string XML_ELEMENT_NAME_COMBINED_DEPLOYMENT_NAME = "Name";


            /// <summary>
            /// Returns true only for the seven FIELD_ names; Unpack records any other name as an
            /// unrecognised setting, and UpdateSettings drops it from its output.
            /// </summary>
            internal static bool IsValidSettingName(string name)
            {
                switch (name)
                {
                    case FIELD_DEFAULT_SIGNATURE:
                    case FIELD_INSTALL_READ_ONLY:
                    case FIELD_REPLYFORWARD_SIGNATURE:
                    case FIELD_REMOVE_OTHER_SIGNATURES:
                    case FIELD_DEFAULT_STATIONERY:
                    case FIELD_OWA_DEFAULT_SIGNATURE:
                    case FIELD_MOBILE_SIGNATURE:
                        return true;
                }
                return false;
            }

            /// <summary>
            /// True for the five settings whose value is a template id. REMOVE_OTHER_SIGNATURES and
            /// INSTALL_READ_ONLY hold enum values instead, so they are never looked up in the store
            /// or remapped through an import lookup.
            /// </summary>
            internal static bool IsTemplateIdentifierSettingName(string name)
            {
                return (name == FIELD_DEFAULT_SIGNATURE || name == FIELD_REPLYFORWARD_SIGNATURE ||
                    name == FIELD_DEFAULT_STATIONERY || name == FIELD_OWA_DEFAULT_SIGNATURE || name == FIELD_MOBILE_SIGNATURE);
            }
        }

        /// <summary>
        /// Selects the branch taken in DetermineInstallFlags. Outlook uses the default,
        /// reply/forward and stationery settings plus the Outlook list, while OWA and Mobile each
        /// use only their own default signature setting.
        /// </summary>
        public enum TemplateUsage
        {
            Outlook = 0,
            OWA = 1,
            Mobile = 2,
        }

        /// <summary>
        /// Every template this deployment refers to; Unpack, SetTemplates and FromResult rebuild
        /// it, and RemoveTemplate removes from it.
        /// </summary>
        private TemplateCollection mAllTemplates;
        /// <summary>
        /// Signatures listed for Outlook, and the source of GetOutlookTemplatesList; when Unpack or
        /// SetTemplates builds it, each entry is also in mAllTemplates.
        /// </summary>
        private TemplateCollection mOutlookSignatures;
        /// <summary>
        /// Null until an Unpack call finds a problem; it then holds the messages collected during
        /// that call.
        /// </summary>
        private ReadOnlyCollection<string> mErrors;
        /// <summary>
        /// Created lazily by AddCombinedDeploymentName, so it stays null while no name has been
        /// added.
        /// </summary>
        private List<string> mCombinedDeployments;

        /// <summary>
        /// Starts with the five template id settings at -1 (do not change) and an unknown source,
        /// so any setting absent from a later Unpack keeps that value.
        /// </summary>
        public DeploymentData()
        {
            SetAllToDoNotChange();
            this.Source = DeploymentDataSource.Unknown;
            this.SourceId = null;
            this.SourceName = null;
            this.SourceRuleBased = false;
        }

        /// <summary>
        /// Copies the settings and source of basis but takes its templates from the templates
        /// argument, not from basis. The default constructor runs first, then the copies, then
        /// SetTemplates rebuilds both collections from templates.
        /// </summary>
        internal DeploymentData(DeploymentData basis, IEnumerable<Template> templates)
            : this()  // Call default constructor which calls SetAllToDoNotChange
        {
            this.DefaultSignature = basis.DefaultSignature;
            this.ReplyForwardSignature = basis.ReplyForwardSignature;
            this.OWADefaultSignature = basis.OWADefaultSignature;
            this.MobileSignature = basis.MobileSignature;
            this.RemoveOtherSignatures = basis.RemoveOtherSignatures;
            this.InstallReadOnly = basis.InstallReadOnly;
            this.DefaultStationery = basis.DefaultStationery;
            this.Source = basis.Source;
            this.SourceId = basis.SourceId;
            this.SourceName = basis.SourceName;
            this.SourceRuleBased = basis.SourceRuleBased;
            SetTemplates(templates);

            // Names are added one by one into a list owned by this instance, so later changes to
            // either object's CombinedDeployments list do not affect the other.
            if (basis.HasCombinedDeployments)
                foreach (string combinedPackageName in basis.CombinedDeployments)
                    AddCombinedDeploymentName(combinedPackageName);
        }

        /// <summary>
        /// Builds data with a known origin and every setting at its do-not-change default;
        /// templates and settings are filled in later, for example by Unpack.
        /// </summary>
        internal DeploymentData(DeploymentDataSource source, string sourceId, string sourceName, bool sourceRuleBased = false)
            : this()  // Call default constructor which calls SetAllToDoNotChange
        {
            this.Source = source;
            this.SourceId = sourceId;
            this.SourceName = sourceName;
            this.SourceRuleBased = sourceRuleBased;
        }

        /// <summary>
        /// Each int setting pairs with a Clear helper (true at 0) and a DoNotChange helper (true at
        /// -1); any positive value is a template id, so DefaultSignature = 12 makes both helpers
        /// false.
        /// </summary>
        public int DefaultSignature { get; set; }
        public bool ClearDefaultSignature { get { return (this.DefaultSignature == Constants.TEMPLATE_ID_NONE); } }
        public bool DoNotChangeDefaultSignature { get { return (this.DefaultSignature == Constants.TEMPLATE_ID_DO_NOT_CHANGE); } }

        public int ReplyForwardSignature { get; set; }
        public bool ClearReplyForwardSignature { get { return (this.ReplyForwardSignature == Constants.TEMPLATE_ID_NONE); } }
        public bool DoNotChangeReplyForwardSignature { get { return (this.ReplyForwardSignature == Constants.TEMPLATE_ID_DO_NOT_CHANGE); } }

        public RemoveOtherSignaturesMode RemoveOtherSignatures { get; set; }

        public InstallReadOnlyMode InstallReadOnly { get; set; }

        public int DefaultStationery { get; set; }
        public bool ClearDefaultStationery { get { return (this.DefaultStationery == Constants.TEMPLATE_ID_NONE); } }
        public bool DoNotChangeDefaultStationery { get { return (this.DefaultStationery == Constants.TEMPLATE_ID_DO_NOT_CHANGE); } }

        public int OWADefaultSignature { get; set; }
        public bool ClearOWADefaultSignature { get { return (this.OWADefaultSignature == Constants.TEMPLATE_ID_NONE); } }
        public bool DoNotChangeOWADefaultSignature { get { return (this.OWADefaultSignature == Constants.TEMPLATE_ID_DO_NOT_CHANGE); } }

        public int MobileSignature { get; set; }
        public bool ClearMobileSignature { get { return (this.MobileSignature == Constants.TEMPLATE_ID_NONE); } }
        public bool DoNotChangeMobileSignature { get { return (this.MobileSignature == Constants.TEMPLATE_ID_DO_NOT_CHANGE); } }

        /// <summary>
        /// True if something (installation or template) has been "excluded" from the regular Deployment perspective
        /// </summary>
        public bool IsExcluded { get { return (this.Source == DeploymentDataSource.Excluded); } }

        /// <summary>
        /// The setters are private; FromResult replaces Templates, while SetTemplates and Unpack
        /// rebuild both collections.
        /// </summary>
        public TemplateCollection Templates { get { return mAllTemplates; } private set { mAllTemplates = value; } }
        public TemplateCollection OutlookSignatures { get { return mOutlookSignatures; } private set { mOutlookSignatures = value; } }

        /// <summary>
        /// Null before any Unpack has run and after an Unpack that found no problems.
        /// </summary>
        public ReadOnlyCollection<string> Errors { get { return mErrors; } }

        // The following properties help identify where the data came from.

        /// <summary>
        /// Identifies the type and source of the deployment software.
        /// </summary>
        public DeploymentDataSource Source { get; private set; }

        /// <summary>
        /// The primary ID of the Deployment Package, User or Group that was found as the deployment software source.
        /// </summary>
        public string SourceId { get; private set; }

        /// <summary>
        /// The Deployment Package or Display Name of the User or Group that was found as the deployment software source.
        /// </summary>
        public string SourceName { get; private set; }

        /// <summary>
        /// If the type is DeploymentDataSource.ActiveDirectory this flag gives further detail on how the
        /// deployment software was identified.  If True the software was deduced from the users
        /// directory property or department information.  If False it was allocated based on being
        /// a member of a specific group or user list.
        /// </summary>
        public bool SourceRuleBased { get; private set; }

        /// <summary>
        /// Gets the internal combined deployment list (to allow disposition and the correct template id bootstrapping)
        /// </summary>
        public List<string> CombinedDeployments
        {
            // Returns the live internal list, which is null while no combined deployment name has
            // been added.
            get { return mCombinedDeployments; }
        }

        /// <summary>
        /// Parses the settings string and the Outlook template id list, checking each referenced id
        /// against topLevelTemplates. Returns true when nothing was wrong; otherwise returns false
        /// with the messages in Errors. Settings not named in the string keep their current values.
        /// </summary>
        internal bool Unpack(ICollection<TopLevelTemplate> topLevelTemplates, string settingsToApply, string outlookSignatures)
        {
            // Collected locally and only published to mErrors after the audit block closes.
            List<string> errors = new List<string>();

            using (AuditedBlock audit = new AuditedBlock(new SignSharedOperation("Models.DeploymentData.Unpack")))
            {
                // Logs the raw inputs before parsing, so the audit shows them even when entries
                // are later rejected.
                audit.WriteLine("Source: {0} ({1}, {2})", Source.ToEnglishName(), SourceName, SourceId);
                audit.WriteLine("  => Templates in Store: {0}", topLevelTemplates.Count);
                audit.WriteLine("  => Settings to Apply: {0}", settingsToApply);
                audit.WriteLine("  => Templates to Deploy: {0}", outlookSignatures);

                // Both collections are replaced, so templates from any earlier Unpack or
                // SetTemplates call are discarded.
                mAllTemplates = new TemplateCollection();
                mOutlookSignatures = new TemplateCollection();

                // First handle the settings.  When we encounter a template Id (non-negative)
                // we need to check they exist.
                string[] settings = SignUtilities.SplitDataString(settingsToApply);

                if (settings != null)
                {
                    foreach (string setting in settings)
                    {
                        // Splits at the first '='; for DEFAULT_SIGNATURE=12 the name is
                        // DEFAULT_SIGNATURE and the value text is 12.
                        int equalPosition = setting.IndexOf("=");
                        string settingName = setting.Substring(0, equalPosition);
                        string settingValueSerialised = setting.Substring(equalPosition + 1);

                        if (Constants.IsValidSettingName(settingName))
                        {
                            int settingValue;
                            // A non-numeric value records an error and leaves the setting
                            // unchanged.
                            if (int.TryParse(settingValueSerialised, out settingValue))
                            {
                                // All but the "remove other" setting might be template ids;
                                // verify the id (if not 0 or -1) exists in the Store correctly.
                                bool isTemplateIdentifierSetting = Constants.IsTemplateIdentifierSettingName(settingName);

                                // Only positive ids are looked up; 0 (none) and -1 (do not change)
                                // are stored as given. For DEFAULT_SIGNATURE=12 with no template
                                // 12 in the store, an error is recorded and DefaultSignature
                                // becomes -1.
                                if (settingValue > 0 && isTemplateIdentifierSetting)
                                {
                                    TopLevelTemplate template = topLevelTemplates.FirstOrDefault(c => c.Id.Equals(settingValue));

                                    // A template named by a setting goes into the full collection
                                    // but not into the Outlook list; only the second string fills
                                    // that list.
                                    if (template != null)
                                        mAllTemplates.AddIfNotPresent(template, false);
                                    else
                                    {
                                        errors.Add(string.Format("Template #{0} was not found for setting '{1}'; the setting will be set to 'DO NOT CHANGE'", settingValue, settingName));
                                        settingValue = Constants.TEMPLATE_ID_DO_NOT_CHANGE;
                                    }
                                }

                                switch (settingName)
                                {
                                    case Constants.FIELD_DEFAULT_SIGNATURE:
                                        this.DefaultSignature = settingValue;
                                        break;
                                    case Constants.FIELD_REPLYFORWARD_SIGNATURE:
                                        this.ReplyForwardSignature = settingValue;
                                        break;
                                    case Constants.FIELD_REMOVE_OTHER_SIGNATURES:
                                        // The parsed integer is cast straight to the enum, so any
                                        // number is stored as given.
                                        this.RemoveOtherSignatures = (RemoveOtherSignaturesMode)settingValue;
                                        break;
                                    case Constants.FIELD_INSTALL_READ_ONLY:
                                        this.InstallReadOnly = (InstallReadOnlyMode)settingValue;
                                        break;
                                    case Constants.FIELD_DEFAULT_STATIONERY:
                                        this.DefaultStationery = settingValue;
                                        break;
                                    case Constants.FIELD_OWA_DEFAULT_SIGNATURE:
                                        this.OWADefaultSignature = settingValue;
                                        break;
                                    case Constants.FIELD_MOBILE_SIGNATURE:
                                        this.MobileSignature = settingValue;
                                        break;
                                }
                            }
                            else
                                errors.Add("Setting '" + settingName + "' has an invalid value '" + settingValueSerialised + "'");
                        }
                        else
                            errors.Add("Unrecognised setting '" + settingName + "' (with value '" + settingValueSerialised + "')");
                    }
                }

                // Handle the template list.  Again check that each identifier is valid.
                string[] templateList = SignUtilities.SplitDataString(outlookSignatures);

                if (templateList != null)
                {
                    // Each entry should be a bare template id. A valid one is added to both
                    // collections, so a template that is in the list and also named by a setting
                    // is stored once.
                    foreach (string templateName in templateList)
                    {
                        int templateId;

                        if (int.TryParse(templateName, out templateId))
                        {
                            TopLevelTemplate template = topLevelTemplates.FirstOrDefault(c => c.Id.Equals(templateId));

                            // If the template existed in the datastore previously may be null here
                            if (template != null)
                            {
                                mAllTemplates.AddIfNotPresent(template, false);
                                mOutlookSignatures.AddIfNotPresent(template, false);
                            }
                            else
                                errors.Add(string.Format("Template #{0} in the deployment list was not found", templateId));
                        }
                        else
                            errors.Add("Invalid template Id '" + templateName + "' found in the deployment list");
                    }
                }

                // Sets the audit result text before the using block disposes the AuditedBlock.
                if (errors.Count == 0)
                    audit.SetMethodResult("Data unpacked with no errors detected");
                else
                    audit.SetMethodResult("Data unpacked but with {0} error(s) detected", errors.Count);
            }

            // A clean unpack clears any errors left by a previous call.
            if (errors.Count == 0)
            {
                mErrors = null;
                return true;
            }
            else
            {
                mErrors = errors.AsReadOnly();
                return false;
            }
        }

        /// <summary>
        /// Converts the mobile result into Deployment Data.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public static DeploymentData FromResult(LookupMobileDeviceSignatureResult result)
        {
            Guard.NotNull("result", result);

            DeploymentData data = new DeploymentData();  // Note that constructor sets all to DO NOT CHANGE.

            UserDeployment.DeploymentInformation info = result.Info;

            if (info != null)
            {
                data.Source = info.DeploymentDataSource;
                data.SourceId = info.DeploymentDataSourceId;
                data.SourceName = info.DeploymentDataSourceName;
                data.SourceRuleBased = info.DeploymentDataSourceRuleBased;
            }

            // A signature of any other type makes the cast yield null, leaving MobileSignature at
            // -1 and no templates.
            Signature signature = result.Signature as Signature;

            if (signature != null)
            {
                data.Templates = new TemplateCollection();
                data.Templates.Add(signature);
                data.MobileSignature = signature.Id;
            }

            return data;
        }


        /// <summary>
        /// Combines the settings into install flags for one template. For an Outlook signature with
        /// id 5, being in the Outlook list gives Install, DefaultSignature = 5 adds
        /// InstallAsDefault, and ReplyForwardSignature = 5 also adds InstallAsReplyForward. OWA and
        /// Mobile give Install plus InstallAsDefault only for their own default id, else None. A
        /// stationery gets flags only for Outlook and only as the default stationery; anything else
        /// returns None.
        /// </summary>
        internal TemplateInstallFlags DetermineInstallFlags(Template template, TemplateUsage usage)
        {
            TemplateInstallFlags flags = TemplateInstallFlags.None;
            if (template.Type == TemplateType.Signature)
            {
                if (usage == TemplateUsage.Outlook)
                {
                    // mOutlookSignatures must be non-null here, as it is after Unpack,
                    // SetTemplates or the copy constructor.
                    if (mOutlookSignatures.Contains(template))
                        flags |= TemplateInstallFlags.Install;

                    if (this.DefaultSignature == template.Id)
                        flags |= TemplateInstallFlags.Install | TemplateInstallFlags.InstallAsDefault;

                    if (this.ReplyForwardSignature == template.Id)
                        flags |= TemplateInstallFlags.Install | TemplateInstallFlags.InstallAsReplyForward;
                }
                else if (usage == TemplateUsage.OWA)
                {
                    // Assignment rather than |= means only the OWA setting decides; a signature
                    // not chosen for OWA gets None.
                    if (this.OWADefaultSignature == template.Id)
                        flags = TemplateInstallFlags.Install | TemplateInstallFlags.InstallAsDefault;
                    else
                        flags = TemplateInstallFlags.None;    // Remove from OWA if not defined for OWA
                }
                else if (usage == TemplateUsage.Mobile)
                {
                    if (this.MobileSignature == template.Id)
                        flags = TemplateInstallFlags.Install | TemplateInstallFlags.InstallAsDefault;
                    else
                        flags = TemplateInstallFlags.None;    // Remove from Mobile if not defined for Mobile
                }
            }
            else if (template.Type == TemplateType.Stationery)
            {
                if (usage == TemplateUsage.Outlook)
                {
                    if (this.DefaultStationery == template.Id)
                        flags = TemplateInstallFlags.Install | TemplateInstallFlags.InstallAsDefault;
                }
            }

            return flags;
        }

        /// <summary>
        /// Clears and refills both collections from templates, reusing existing collection objects,
        /// so references already taken from Templates or OutlookSignatures see the new contents.
        /// Every template goes into the full collection and each Signature-type template into the
        /// Outlook list; given one stationery and two signatures, the Outlook list holds the two
        /// signatures.
        /// </summary>
        public void SetTemplates(IEnumerable<Template> templates)
        {
            if (mAllTemplates != null)
                mAllTemplates.Clear();
            else
                mAllTemplates = new TemplateCollection();

            if (mOutlookSignatures != null)
                mOutlookSignatures.Clear();
            else
                mOutlookSignatures = new TemplateCollection();

            foreach (Template template in templates)
            {
                mAllTemplates.AddIfNotPresent(template, false);

                if (template.Type == TemplateType.Signature)
                    mOutlookSignatures.AddIfNotPresent(template, false);
            }
        }

        private void AddCombinedDeploymentName(string name)
        {
            if (mCombinedDeployments == null)
                mCombinedDeployments = new List<string>();

            mCombinedDeployments.Add(name);
        }


        /// <summary>
        /// Writes the Outlook list in the collection's order as &lt;id&gt; entries, keeping only
        /// the first template with id 0; ordered ids 0, 4, 0, 7 give &lt;0&gt;&lt;4&gt;&lt;7&gt;.
        /// Returns an empty string when the Outlook list is null.
        /// </summary>
        internal string GetOutlookTemplatesList()
        {
            StringBuilder templates = new StringBuilder();

            if (mOutlookSignatures != null)
            {
                IList<Template> orderedList = mOutlookSignatures.GetOrderedList();
                // Becomes true at the first id 0 template, so every later id 0 entry is skipped.
                bool isFirst = false;

                foreach (Template template in orderedList)
                {
                    bool isAllowed = true;

                    if (template.Id == 0)
                    {
                        // NO SIGNATURE is shown first
                        isAllowed = !isFirst;
                        isFirst = true;
                    }

                    if (isAllowed)
                    {
                        templates.Append("<");
                        templates.Append(template.Id);
                        templates.Append(">");
                    }
                }
            }

            return templates.ToString();
        }

        /// <summary>
        /// Rebuilds the Outlook list from an id list, taking templates only from mAllTemplates,
        /// which must already exist. An id of 0 adds every template in mAllTemplates with id 0; any
        /// other id adds that template if present and is otherwise ignored.
        /// </summary>
        private void PopulateOutlookTemplates(string list)
        {
            Guard.NotNullEmptyOrWhitespace("list", list);
            Guard.NotNullWithCustomMessage(mAllTemplates, "All templates collection is empty");

            mOutlookSignatures = new TemplateCollection(mAllTemplates.Count);

            string[] templateList = SignUtilities.SplitDataString(list);

            if (templateList != null)
            {
                foreach (string item in templateList)
                {
                    // Convert.ToInt32 throws FormatException on non-numeric text, unlike the
                    // TryParse used in Unpack.
                    int id = Convert.ToInt32(item);

                    if (id == 0)
                    {
                        foreach (Template mTemplate in mAllTemplates.Where(c => c.Id == 0))
                        {
                            mOutlookSignatures.AddIfNotPresent(mTemplate, false);
                        }
                    }
                    else
                    {
                        Template template = mAllTemplates.GetById(id);

                        if (template != null)
                            mOutlookSignatures.AddIfNotPresent(template, false);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every setting as a &lt;NAME=value&gt; entry in a fixed order. With the template
        /// ids at -1 and both modes at UseGlobalSetting, the result is
        /// &lt;DEFAULT_SIGNATURE=-1&gt;&lt;REPLYFORWARD_SIGNATURE=-1&gt;&lt;DEFAULT_STATIONERY=-1&gt;&lt;OWA_DEFAULT_SIGNATURE=-1&gt;&lt;MOBILE_SIGNATURE=-1&gt;.
        /// </summary>
        internal string GetSettings()
        {
            StringBuilder settings = new StringBuilder();

            settings.Append("<");
            settings.Append(Constants.FIELD_DEFAULT_SIGNATURE);
            settings.Append("=");
            settings.Append(this.DefaultSignature);
            settings.Append(">");

            settings.Append("<");
            settings.Append(Constants.FIELD_REPLYFORWARD_SIGNATURE);
            settings.Append("=");
            settings.Append(this.ReplyForwardSignature);
            settings.Append(">");

            // The two mode settings are left out while they use the global setting; Unpack then
            // leaves the matching property as it was.
            if (this.RemoveOtherSignatures != RemoveOtherSignaturesMode.UseGlobalSetting)
            {
                settings.Append("<");
                settings.Append(Constants.FIELD_REMOVE_OTHER_SIGNATURES);
                settings.Append("=");
                settings.Append(Convert.ToInt32(this.RemoveOtherSignatures));
                settings.Append(">");
            }

            if (this.InstallReadOnly != InstallReadOnlyMode.UseGlobalSetting)
            {
                settings.Append("<");
                settings.Append(Constants.FIELD_INSTALL_READ_ONLY);
                settings.Append("=");
                settings.Append(Convert.ToInt32(this.InstallReadOnly));
                settings.Append(">");
            }

            settings.Append("<");
            settings.Append(Constants.FIELD_DEFAULT_STATIONERY);
            settings.Append("=");
            settings.Append(this.DefaultStationery);
            settings.Append(">");

            settings.Append("<");
            settings.Append(Constants.FIELD_OWA_DEFAULT_SIGNATURE);
            settings.Append("=");
            settings.Append(this.OWADefaultSignature);
            settings.Append(">");

            settings.Append("<");
            settings.Append(Constants.FIELD_MOBILE_SIGNATURE);
            settings.Append("=");
            settings.Append(this.MobileSignature);
            settings.Append(">");

            return settings.ToString();
        }

        /// <summary>
        /// Updates the settings string with template ids determined from the Collection ImportLookup.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="templates">The templates.</param>
        /// <returns></returns>
        internal static string UpdateSettings(string settings, TemplateCollection templates)
        {
            string[] settingList = SignUtilities.SplitDataString(settings);

            if (settingList != null)
            {
                StringBuilder updatedSettings = new StringBuilder();

                foreach (string setting in settingList)
                {
                    int equalPosition = setting.IndexOf("=");
                    string settingName = setting.Substring(0, equalPosition);
                    string settingValueSerialised = setting.Substring(equalPosition + 1);

                    // Unrecognised names are dropped from the output; enum settings and the values
                    // 0 or -1 are copied unchanged.
                    if (Constants.IsValidSettingName(settingName))
                    {
                        int originalTemplateId;

                        if (Constants.IsTemplateIdentifierSettingName(settingName) &&
                            int.TryParse(settingValueSerialised, out originalTemplateId) &&
                            originalTemplateId > 0)
                        {
                            // Template id setting apparently - need to lookup from the Store

                            Template template;

                            if (templates.ImportLookup != null && templates.ImportLookup.TryGetValue(originalTemplateId, out template))
                            {
                                // Found in our lookup, update SettingValue with the Store Id
                                settingValueSerialised = Convert.ToString(template.Id);
                            }
                            else
                            {
                                // If we could not find the original Id, make the setting not change the value in Outlook
                                settingValueSerialised = Convert.ToString(Constants.TEMPLATE_ID_DO_NOT_CHANGE);
                            }
                        }

                        updatedSettings.Append("<");
                        updatedSettings.Append(settingName);
                        updatedSettings.Append("=");
                        updatedSettings.Append(settingValueSerialised);
                        updatedSettings.Append(">");
                    }
                }

                return updatedSettings.ToString();
            }

            return null;
        }

        /// <summary>
        /// Maps each id in the list through templates.ImportLookup and writes the results sorted as
        /// &lt;id&gt; entries; with 3 mapped to 20 and 9 to 11, the list 3, 9 becomes
        /// &lt;11&gt;&lt;20&gt;. Non-numeric or unmapped ids are dropped, a null ImportLookup drops
        /// them all, and a null split result returns null.
        /// </summary>
        internal static string UpdateTemplateLists(string templateList, TemplateCollection templates)
        {
            string updatedList = null;

            string[] templateItems = SignUtilities.SplitDataString(templateList);

            if (templateItems != null)
            {
                List<int> ids = new List<int>(templateItems.Length);

                if (templates.ImportLookup != null)
                    foreach (string item in templateItems)
                    {
                        int originalTemplateId;
                        Template template;

                        if (int.TryParse(item, out originalTemplateId) && templates.ImportLookup.TryGetValue(originalTemplateId, out template))
                            ids.Add(template.Id);
                    }

                // Sorting makes the output order independent of both the input order and the new
                // id values.
                ids.Sort();

                StringBuilder updated = new StringBuilder();

                foreach (int id in ids)
                {
                    updated.Append("<");
                    updated.Append(id);
                    updated.Append(">");
                }

                updatedList = updated.ToString();
            }

            return updatedList;
        }

        /// <summary>
        /// Resets the five template id settings to -1 and the remove-others mode to
        /// UseGlobalSetting; templates, source fields and errors are left untouched.
        /// </summary>
        public void SetAllToDoNotChange()
        {
            this.DefaultSignature = Constants.TEMPLATE_ID_DO_NOT_CHANGE;
            this.ReplyForwardSignature = Constants.TEMPLATE_ID_DO_NOT_CHANGE;
            this.RemoveOtherSignatures = RemoveOtherSignaturesMode.UseGlobalSetting;
            this.DefaultStationery = Constants.TEMPLATE_ID_DO_NOT_CHANGE;
            this.OWADefaultSignature = Constants.TEMPLATE_ID_DO_NOT_CHANGE;
            this.MobileSignature = Constants.TEMPLATE_ID_DO_NOT_CHANGE;
        }

        /// <summary>
        /// Removes the template from all the lists.
        /// </summary>
        /// <param name="template">The template.</param>
        internal void RemoveTemplate(Template template)
        {
            if (template != null)
            {
                mAllTemplates.InternalRemove(template);
                mOutlookSignatures.InternalRemove(template);

                // Update any settings that might now be invalid
                if (this.DefaultSignature == template.Id)
                    this.DefaultSignature = Constants.TEMPLATE_ID_DO_NOT_CHANGE;

                if (this.DefaultStationery == template.Id)
                    this.DefaultStationery = Constants.TEMPLATE_ID_DO_NOT_CHANGE;

                if (this.ReplyForwardSignature == template.Id)
                    this.ReplyForwardSignature = Constants.TEMPLATE_ID_DO_NOT_CHANGE;

                if (this.OWADefaultSignature == template.Id)
                    this.OWADefaultSignature = Constants.TEMPLATE_ID_DO_NOT_CHANGE;

                if (this.MobileSignature == template.Id)
                    this.MobileSignature = Constants.TEMPLATE_ID_DO_NOT_CHANGE;
            }
        }


        /// <summary>
        /// Writes one DeploymentData element holding the settings, the templates from mAllTemplates
        /// if any, the Outlook list from GetOutlookTemplatesList, the source fields and, when
        /// present, a CombinedDeployments element with one Name child per entry. The limited flag
        /// is written as an attribute and also passed to the template collection.
        /// </summary>
        public void Serialise(XmlWriter writer, bool limited)
        {
            Guard.NotNull("writer", writer);

            writer.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
            writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_LIMITED, limited);

            writer.WriteElementString(Constants.XML_ELEMENT_NAME_DEFAULT_SIGNATURE, DefaultSignature);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_REPLY_FORWARD_SIGNATURE, ReplyForwardSignature);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_REMOVE_OTHER_SIGNATURES, RemoveOtherSignatures, null);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_INSTALL_READ_ONLY, InstallReadOnly, null);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_DEFAULT_STATIONERY, DefaultStationery);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_OWA_DEFAULT_SIGNATURE, OWADefaultSignature);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_MOBILE_SIGNATURE, MobileSignature);

            if (mAllTemplates != null)
                mAllTemplates.Serialise(writer, limited);

            // Uses the same <id> text as GetOutlookTemplatesList returns elsewhere, so its rule of
            // keeping only the first id 0 entry also applies here.
            string outlookSignatures = GetOutlookTemplatesList();
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_OUTLOOK_SIGNATURES, outlookSignatures, true);

            // Source
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_SOURCE, Source, null);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_SOURCE_ID, SourceId);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_SOURCE_NAME, SourceName);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_SOURCE_RULE_BASED, SourceRuleBased, BooleanSerialisationMode.Attribute, OnlyWriteBooleanWhen.True);

            // Combined Package Names
            if (this.HasCombinedDeployments)
            {
                writer.WriteStartElement(Constants.XML_ELEMENT_NAME_COMBINED_DEPLOYMENTS);

                foreach (string combinedPackageName in this.CombinedDeployments)
                    writer.WriteElementString(Constants.XML_ELEMENT_NAME_COMBINED_DEPLOYMENT_NAME, combinedPackageName);

                writer.WriteEndElement();  // </CombinedDeployments>
            }

            writer.WriteEndElement();  // </DeploymentData>
        }


        /// <summary>
        /// Builds data that leaves every template setting at do-not-change. With an exclusion it is
        /// marked Excluded, so IsExcluded is true, and carries the exclusion's id and name; without
        /// one it is a user-sourced removal for the current user.
        /// </summary>
        internal static DeploymentData BuildRemoveInstalledSignatures(DeploymentExclusion exclusion = null)
        {
            DeploymentData data = new DeploymentData();
            data.SetAllToDoNotChange();

            if (exclusion != null)
            {
                data.Source = DeploymentDataSource.Excluded;
                data.SourceId = exclusion.Id;
                data.SourceName = exclusion.Name;
            }
            else
            {
                data.Source = DeploymentDataSource.User;
                data.SourceId = SignUtilities.GetCurrentUserName();
                data.SourceName = "Remove Install Signatures";
            }

            return data;
        }
    }
}
