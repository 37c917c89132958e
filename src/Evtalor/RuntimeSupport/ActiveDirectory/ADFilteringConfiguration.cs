using System;
using System.Xml;
using System.Text;
using Microsoft.Win32;
using System.Collections.Generic;
using System.DirectoryServices;
using Evtalor.Common;
using Evtalor.RuntimeSupport.Enumerations;
using System.Diagnostics.CodeAnalysis;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    public class ADFilteringConfiguration
    {
        #region Enumerations

        public enum FilterMode
        {
            [SerialisableEnum("All")]
            All = 0,
            [SerialisableEnum("Inclusive")]
            IncludeSpecified = 1,
            [SerialisableEnum("Exclusive")]
            [Obsolete("Not supported; reserved for future use")]
            ExcludeSpecified = 2
        } //end of enumeration FilterMode

        #endregion
        #region Private Constants

        private const String ELEMENT_NAME_CONFIGURATION = "Configuration";
        private const String ELEMENT_NAME_FILTER_MODE = "FilterMode";
        private const String ELEMENT_NAME_DOMAINS = "Domains";
        private const String ELEMENT_NAME_DOMAIN = "Domain";
        private const String ELEMENT_NAME_EXCLUDE_DISABLED_ACCOUNTS = "ExcludeDisabledAccounts";
        private const String ELEMENT_NAME_EXCLUDE_HIDDEN_ACCOUNTS = "ExcludeHiddenAccounts";

        private const String KEY_NAME_FILTERING_CONFIGURATION = "Filtering Configuration";

        private const String VALUE_NAME_FILTER_MODE = "Filter Mode";
        private const String VALUE_NAME_DOMAIN_LIST = "Domain List";
        private const String VALUE_NAME_EXCLUDE_DISABLED_ACCOUNTS = "Exclude Disabled Accounts";
        private const String VALUE_NAME_EXCLUDE_HIDDEN_ACCOUNTS = "Exclude Hidden Accounts";
        #endregion
        #region Static Properties

        private static List<ADUser> sFixedUserList = null;

        #endregion
        #region Private Properties

        private List<String> mDomains = new List<String>();
        private List<Wildcard> mDomainWildcards = null;
        private object mDomainWildcardsLock = new object();

        #endregion
        #region Constructor / Destructor

        public ADFilteringConfiguration() : base()
        {
            this.Mode = FilterMode.All;
            this.ExcludeDisabledAccounts = true;
            this.ExcludeHiddenAccounts = true;
            this.IsReadOnly = false;

            return;
        }

        /// <summary>
        /// Loads from a registry key. Missing exclude values read as false here, unlike the
        /// constructor defaults of true.
        /// </summary>
        private ADFilteringConfiguration(RegistryKeyEx key, Boolean isReadOnly) : this()
        {
            this.IsReadOnly = isReadOnly;
            String str = key.GetValue<String>(VALUE_NAME_DOMAIN_LIST, null);
            if (!str.IsNullOrWhiteSpace())
            {
                // The list is comma separated. Empty entries are dropped, so "a.com,,b.org" gives
                // two domains. Entries are not trimmed, and duplicates are not removed here.
                String[] domains = str.Split(StringSplitConstants.Comma, StringSplitOptions.RemoveEmptyEntries);
                if ((domains != null) && (domains.Length > 0))
                {
                    mDomains.AddRange(domains);
                } //end if domains has been defined

            } //end if domain list has been defined

            // An explicit mode value wins. Without one, the mode is inferred as IncludeSpecified
            // when domains are present, otherwise All. An unparsable mode value falls back to All.
            String modeStr = key.GetValue<String>(VALUE_NAME_FILTER_MODE, null);
            if (!modeStr.IsNullOrEmpty())
            {
                this.Mode = modeStr.Deserialise<FilterMode>(FilterMode.All);
            } //end if there is a defined mode
            else if (this.HasDomains)
            {
                this.Mode = FilterMode.IncludeSpecified;
            } //end if there are specified domains
            else
            {
                this.Mode = FilterMode.All;
            } //end if there aren't any specified domains

            String excludeDisabledAccountsStr = key.GetValue<String>(VALUE_NAME_EXCLUDE_DISABLED_ACCOUNTS, null);
            this.ExcludeDisabledAccounts = AppCommandLineArguments.ConvertArgToBoolean(excludeDisabledAccountsStr, false);

            String excludeHiddenAccountsStr = key.GetValue<String>(VALUE_NAME_EXCLUDE_HIDDEN_ACCOUNTS, null);
            this.ExcludeHiddenAccounts = AppCommandLineArguments.ConvertArgToBoolean(excludeHiddenAccountsStr, false);
        } //end of constructor
        #endregion
        #region Public Properties

        public FilterMode Mode { get; set; }

        public Int32 DomainCount
        {
            get
            {
                // The domain list may be null, in which case the count reads as zero.
                if (mDomains != null)
                {
                    return mDomains.Count;
                }
                else
                {
                    return 0;
                } //end if there is an initialised collection
            }
        } //end of property DomainCount

        public Boolean HasDomains
        {
            get
            {
                return (this.DomainCount > 0);
            }
        } //end of property HasDomains

        public Boolean ExcludeDisabledAccounts { get; set; }

        public Boolean ExcludeHiddenAccounts { get; set; }

        public Boolean ApplyToGroups { get; set; }

        public Boolean LimitToUniversalSecurityGroups { get; set; }

        public Boolean IsReadOnly { get; private set; }
        #endregion
        #region Methods

        /// <summary>
        /// Returns a copy, so changes to the returned array do not affect the configuration. It
        /// returns null only if the list was never created.
        /// </summary>
        public String[] GetDomains()
        {
            if (mDomains != null)
            {
                return mDomains.ToArray();
            } //end if the collection is initialised
            else
            {
                return null;
            } //end if the collection is not initialised
        } //end of method GetDomains

        /// <summary>
        /// Decides inclusion in two stages. The type-specific checks may settle the answer.
        /// Anything left undecided is settled by its SMTP addresses and the domain filter.
        /// </summary>
        public Boolean IsIncluded(ADDomainObjectBase obj)
        {
            TripleState result = TripleState.Undefined;

            Boolean isUser = (obj is ADUser);
            Boolean isGroup = (obj is ADGroup);
            if (isUser)
            {
                ADUser u = (ADUser)obj;
                // For users the order matters: disabled beats hidden, and both beat the fixed
                // list. A disabled user is excluded even when it is in the fixed list.
                if (ExcludeDisabledAccounts && u.IsDisabled)
                {
                    result = TripleState.False;
                } //end if disabled accounts are to be excluded and the account is disabled
                else if (ExcludeHiddenAccounts && u.HideFromAddressLists)
                {
                    result = TripleState.False;
                } //end if hidden users are to be excluded and the account is hidden
                else if (sFixedUserList != null)
                {
                    ADUser sfu = sFixedUserList.Find(candidate => (ADUser.AreEqual(u, candidate)));
                    if (sfu != null)
                    {
                        result = TripleState.True;
                    }
                    else
                    {
                        result = TripleState.False;
                    } //end if this user is / is not in the fixed user list
                } //end if there is an initialised fixed user list
            } //end if this is a user
            else if (isGroup)
            {
                ADGroup grp = (ADGroup)obj;
                // When LimitToUniversalSecurityGroups is set, any group whose GroupType is not
                // exactly this value is excluded before ApplyToGroups is considered.
                if (LimitToUniversalSecurityGroups && grp.GroupType != 0x80000008u)
                {
                    result = TripleState.False;
                } //end if limited to USGs and this is not a USG
                else if (!ApplyToGroups)
                {
                    result = TripleState.True;
                } //end if not applying to groups
            } //end if this is a group
            else
            {
                // Objects that are neither users nor groups are always included.
                result = TripleState.True;
            } //end if this is not a user or a group

            if (result == TripleState.Undefined)
            {
                // Starts from excluded, so an object with no SMTP address at all is excluded, even
                // in All mode.
                result = TripleState.False;

                List<String> smtps = obj.GetSMTPAddresses();
                String primarySMTP = obj.GetPrimarySMTPAddress();
                if (smtps != null)
                {
                    // Merges the primary address into the list if absent, so it is tested
                    // alongside the others. A blank primary address is ignored.
                    if ((!primarySMTP.IsNullOrWhiteSpace()) && (!smtps.Contains(primarySMTP)))
                    {
                        smtps.Add(primarySMTP);
                    } //end if the primary smtp is defined and not in the smtp collection
                }
                else
                {
                    smtps = new List<String>(1);
                    if (!primarySMTP.IsNullOrWhiteSpace())
                    {
                        smtps.Add(primarySMTP);
                    } //end if the primary smtp is defined
                } //end if the collection is initialised

                if (smtps.Count > 0)
                {
                    if (this.Mode == FilterMode.All)
                    {
                        result = TripleState.True;
                    } //end if all email addresses are to be included
                    else if (this.HasDomains)
                    {
                        List<Wildcard> domainWildcards = this.GetWildcards();
                        Boolean isDomainFound = false;
                        foreach (String smtp in smtps)
                        {
                            Int32 atPos = smtp.IndexOf("@");
                            String domainPart = smtp.Substring(atPos + 1);
                            foreach (Wildcard wc in domainWildcards)
                            {
                                if (wc.IsMatch(domainPart))
                                {
                                    isDomainFound = true;
                                    // Leaves only the wildcard loop. One matching address anywhere
                                    // in the list is enough to set isDomainFound.
                                    break;
                                } //end if this wildcard pattern matches the domain part of the smtp address
                            }
                        } //end of loop through each smtp address associated with this object

                        if (Mode == FilterMode.IncludeSpecified)
                        {
                            result = isDomainFound ? TripleState.True : TripleState.False;
                        } //end if in 'include specified domains' mode
                        else if (Mode == FilterMode.ExcludeSpecified)
                        {
                            result = isDomainFound ? TripleState.False : TripleState.True;
                        } //end if in 'exclude specified domains' mode
                    } //end if there are specified domains
                } //end if the smtp collection contains at least one smtp address

            } //end if a tentative decision hasn't been made yet

            return (result == TripleState.True);
        } //end of method IsIncluded

        [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
        private List<Wildcard> GetWildcards()
        {
            List<Wildcard> wildcards = null;

            lock (mDomainWildcardsLock)
            {
                if ((mDomainWildcards == null) && (this.HasDomains))
                {
                    mDomainWildcards = new List<Wildcard>(mDomains.Count);
                    foreach (String s in mDomains)
                    {
                        Wildcard wc = new Wildcard(s);
                        mDomainWildcards.Add(wc);
                    } //end of loop through each domain
                } //end if the collection hasn't yet been created

                if (mDomainWildcards != null)
                {
                    wildcards = new List<Wildcard>(mDomainWildcards);
                } //end if the collection has been initialised
            }

            return wildcards;
        } //end of method GetWildcards

        /// <summary>
        /// A null, empty or whitespace string yields a configuration with the constructor defaults
        /// rather than null, so callers always get an object back.
        /// </summary>
        public static ADFilteringConfiguration Deserialise(String xml)
        {
            ADFilteringConfiguration config = null;

            if (!xml.IsNullOrWhiteSpace())
            {
                using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, true))
                {
                    config = Deserialise(reader);
                } //end using
            } //end if the xml is not null
            else
            {
                config = new ADFilteringConfiguration();
            } //end if the xml is null

            return config;
        } //end of method Deserialise

        /// <summary>
        /// Reads child elements until the reader climbs above the depth of the first node read. A
        /// Domains wrapper element falls through to the default case and is stepped over, so its
        /// Domain children are read at the next level. Elements with unknown names are skipped the
        /// same way.
        /// </summary>
        public static ADFilteringConfiguration Deserialise(XmlReader reader)
        {
            Guard.NotNull(nameof(reader), reader);

            ADFilteringConfiguration config = new ADFilteringConfiguration();

            Boolean status = reader.Read();
            Int32 depth = reader.Depth;
            while (status && (reader.Depth >= depth))
            {
                Boolean continueStatus = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // ReadElementContentAsString already moves the reader past the element, so no
                    // further Read is made for handled elements. An extra Read here would skip the
                    // next sibling.
                    continueStatus = true;
                    String elementName = reader.Name;
                    switch (elementName)
                    {
                        case ELEMENT_NAME_FILTER_MODE:
                            {
                                String filterModeStr = reader.ReadElementContentAsString();
                                config.Mode = filterModeStr.Deserialise<FilterMode>(FilterMode.All);
                                break;
                            } //end of case ELEMENT_NAME_FILTER_MODE
                        case ELEMENT_NAME_DOMAIN:
                            {
                                String domain = reader.ReadElementContentAsString();
                                // Routed through AddDomain, so a Domain element repeated in the
                                // XML is stored only once.
                                config.AddDomain(domain);
                                break;
                            } //end of case ELEMENT_NAME_DOMAIN
                        case ELEMENT_NAME_EXCLUDE_DISABLED_ACCOUNTS:
                            {
                                String excludeDisabledAccountsStr = reader.ReadElementContentAsString();
                                // An unparsable value keeps the current setting, which starts as
                                // the constructor default of true.
                                config.ExcludeDisabledAccounts = excludeDisabledAccountsStr.DeserialiseToBoolean(config.ExcludeDisabledAccounts);
                                break;
                            } //end of case ELEMENT_NAME_EXCLUDE_DISABLED_ACCOUNTS
                        case ELEMENT_NAME_EXCLUDE_HIDDEN_ACCOUNTS:
                            {
                                String excludeHiddenAccountsStr = reader.ReadElementContentAsString();
                                config.ExcludeHiddenAccounts = excludeHiddenAccountsStr.DeserialiseToBoolean(config.ExcludeHiddenAccounts);
                                break;
                            } //end of case ELEMENT_NAME_EXCLUDE_HIDDEN_ACCOUNTS
                        default:
                            {
                                continueStatus = false;
                                break;
                            } //end of default case
                    } //end of switch on the element name
                } //end if this is an element

                if (!continueStatus)
                {
                    status = reader.Read();
                } //end if the status needs to be updated

            } //end of loop until we get to the end of this element

            return config;
        } //end of method Deserialise

        public String Serialise()
        {
            StringBuilder buffer = new StringBuilder();

            using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(buffer, indent: false))
            {
                this.Serialise(writer, ELEMENT_NAME_CONFIGURATION);
            } //end using

            return buffer.ToString();
        } //end of method Serialise

        public void Serialise(XmlWriter writer, String elementName)
        {
            writer.WriteStartElement(elementName);

            // Written before the domains. Because the loader accepts elements in any order, this
            // order only matters for readers of the XML.
            writer.WriteElementString(ELEMENT_NAME_FILTER_MODE, this.Mode);

            if (this.HasDomains)
            {
                // This sorts the stored list in place. It changes the order later returned by
                // GetDomains and written by SaveToRegistry.
                mDomains.Sort();
                writer.WriteStartElement(ELEMENT_NAME_DOMAINS);
                foreach (String s in mDomains)
                {
                    writer.WriteElementString(ELEMENT_NAME_DOMAIN, s);
                } //end of loop through each domain
                writer.WriteEndElement();
            } //end if there are domains

            writer.WriteElementString(ELEMENT_NAME_EXCLUDE_DISABLED_ACCOUNTS, this.ExcludeDisabledAccounts);
            writer.WriteElementString(ELEMENT_NAME_EXCLUDE_HIDDEN_ACCOUNTS, this.ExcludeHiddenAccounts);

            writer.WriteEndElement();

            return;
        } //end of method Serialise

        public void AddDomain(String domain)
        {
            if (mDomains == null)
            {
                mDomains = new List<String>();
            } //end if the collection has not yet been created

            // Duplicates are ignored. The comparison is the default ordinal string equality, so
            // "A.com" and "a.com" are both kept.
            if (!mDomains.Contains(domain))
            {
                mDomains.Add(domain);
                // Keeps an already built wildcard cache in step with mDomains. If the cache is not
                // built yet, it is created from the full list on first use.
                if (mDomainWildcards != null)
                {
                    Wildcard wc = new Wildcard(domain);
                    mDomainWildcards.Add(wc);
                } //end if we need to update the wildcards
            } //end if the domain doesn't already exist

            return;
        } //end of method AddDomain

        public void ClearDomains()
        {
            if (mDomains != null)
            {
                mDomains.Clear();
            } //end if the domain list has been initialised

            // The cache is emptied rather than set to null. Domains added afterwards are appended
            // to it by AddDomain.
            if (mDomainWildcards != null)
            {
                mDomainWildcards.Clear();
            } //end if the domain wildcard list has been initialised

            return;
        } //end of method ClearDomains

        /// <summary>
        /// Writes under a child key of parentKey. It returns false and logs the error if any write
        /// fails, in which case some values may already have been written.
        /// </summary>
        public Boolean SaveToRegistry(RegistryKeyEx parentKey)
        {
            Boolean result = false;

            #region Save the values to the child key of the parent key

            try
            {
                using (RegistryKeyEx key = parentKey.CreateSubKey(KEY_NAME_FILTERING_CONFIGURATION))
                {
                    key.SetValue(VALUE_NAME_FILTER_MODE, this.Mode);

                    if (this.HasDomains)
                    {
                        StringBuilder buffer = new StringBuilder();
                        foreach (String domain in mDomains)
                        {
                            // Joins the domains with commas, for example "a.com,*.b.org", in the
                            // form the registry constructor splits apart again.
                            buffer.AppendIfNotEmpty(",", false).Append(domain);
                        } //end of loop through each domain
                        String str = buffer.ToString();
                        key.SetValue(VALUE_NAME_DOMAIN_LIST, str, false);
                    } //end if there are domains defined
                    else
                    {
                        // The domain list value is removed when there are no domains, so a reload
                        // does not pick up stale entries.
                        key.DeleteValue(VALUE_NAME_DOMAIN_LIST);
                    } //end if there are no domains defined

                    key.SetValue(VALUE_NAME_EXCLUDE_DISABLED_ACCOUNTS, this.ExcludeDisabledAccounts);
                    key.SetValue(VALUE_NAME_EXCLUDE_HIDDEN_ACCOUNTS, this.ExcludeHiddenAccounts);
                } //end using

                result = true;
            } //end of try block
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex);
            } //end of catch block

            #endregion

            return result;
        } //end of method SaveToRegistry

        /// <summary>
        /// Looks in the local machine hive first and falls back to the current user hive. It
        /// returns null when neither key exists or when an error is logged. A configuration read
        /// from the current user hive is never read-only.
        /// </summary>
        public static ADFilteringConfiguration LoadFromRegistry(String parentKeyName, Boolean localMachineIsReadOnly = true)
        {
            ADFilteringConfiguration config = null;

            #region Attempt to retrieve the details from the specified child of the classes registry key - local machine version

            try
            {
                String keyName = RegistryKeyEx.Combine(parentKeyName, KEY_NAME_FILTERING_CONFIGURATION);

                if (config == null)
                {
                    using (RegistryKeyEx key = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, keyName, false))
                    {
                        if (key != null)
                        {
                            config = new ADFilteringConfiguration(key, localMachineIsReadOnly);
                        } //end if the child key exists
                    } //end using
                } //end if no config has yet been loaded

                #region Attempt to retrieve the details from the specified child of the classes registry key - current user version

                if (config == null)
                {
                    using (RegistryKeyEx key = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, keyName, false))
                    {
                        if (key != null)
                        {
                            config = new ADFilteringConfiguration(key, false);
                        } //end if the child key exists
                    } //end using
                } //end if the config has not been loaded

                #endregion
            } //end of try block
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex);
            } //end of catch block

            #endregion

            return config;
        } //end of method LoadFromRegistry

        public static void DeleteFromRegistry(RegistryKeyEx key)
        {
            try
            {
                key.DeleteSubKey(KEY_NAME_FILTERING_CONFIGURATION, false);
            } //end of try block
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex);
            } //end of catch block

            return;
        } //end of method DeleteFromRegistry

        /// <summary>
        /// Replaces the process-wide fixed list with the first size users, in alphabetical order,
        /// that pass the filter. A size of zero or less leaves no list, which removes the
        /// restriction from IsIncluded.
        /// </summary>
        public static void InitialiseFixedUserList(ADFilteringConfiguration currentFilterConfig, ADSearchConfiguration searchConfig, Int32 size)
        {
            // Cleared before the size check, so a call with size zero or less still discards the
            // previous list.
            ClearFixedUserList();

            if (size <= 0)
            {
                return;
            } //end if no change to the list is required

            ActiveDirectoryOperation op = new ActiveDirectoryOperation("ADFilteringConfiguration.InitialiseFixedUserList");
            using (AuditedBlock ab = new AuditedBlock(op))
            {
                try
                {
                    ab.WriteLine("Initialising the fixed user list...");

                    if (currentFilterConfig == null)
                    {
                        // Used when no configuration is passed. This default differs from the
                        // constructor: hidden accounts are kept, disabled ones are excluded.
                        currentFilterConfig = new ADFilteringConfiguration()
                        {
                            Mode = FilterMode.All,
                            ExcludeDisabledAccounts = true,
                            ExcludeHiddenAccounts = false
                        };
                    } //end if no filter config has been provided

                    if (searchConfig == null)
                    {
                        searchConfig = ADSearchConfiguration.GlobalCatalog;
                    } //end if no search configuration has been provided

                    ADUserCollection users = ADUser.GetUsers(searchConfig, null, currentFilterConfig);
                    if (users != null)
                    {
                        users.SortAlphabetically();

                        // The size is capped at the number of users found. For example, with size
                        // 500 and 320 users, all 320 are kept and none are reported as excluded.
                        if (size > users.Count)
                        {
                            size = users.Count;
                        } //end if there are fewer users than the size

                        sFixedUserList = users.GetRange(0, size);

                        // Counts the users dropped by the cap. For example, with 1,200 users and
                        // size 500, 700 are reported as excluded.
                        Int32 discardedUserCount = (users.Count - sFixedUserList.Count);
                        if (discardedUserCount == 0)
                        {
                            ab.WriteLine("The fixed user list has been initialised to {0:#,##0} users", sFixedUserList.Count);
                        }
                        else
                        {
                            ab.WriteLine("The fixed user list has been initialised to {0:#,##0} users; {1:#,##0} users were excluded", sFixedUserList.Count, discardedUserCount);
                        } //end if no users were excluded
                    } //end if a collection of filtered users was found
                } //end of try block
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, op);
                } //end of catch block
            } //end using

            return;
        } //end of method InitialiseFixedUserList

        public static void ClearFixedUserList()
        {
            // Clears the list and sets it to null, so IsIncluded goes back to deciding users by
            // the domain filter.
            if (sFixedUserList != null)
            {
                sFixedUserList.Clear();
                sFixedUserList = null;
            } //end if the userlist has been initialised
        } //end of method ClearFixedUserList

        #endregion
    } //end of class ADFilteringConfiguration
} //end of namespace Evtalor.RuntimeSupport.ActiveDirectory
