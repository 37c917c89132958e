using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.DirectoryServices;
using System.Security.Principal;
using System.Text;

using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;


namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    /// <summary>
    /// Represents an object in the Active Directory that has a globally unique identifier.
    /// </summary>
    public abstract class ADDomainObjectBase
        : ADObjectBase
    {
        #region RID Constants

        /// <summary>
        /// Defines the RID for the Administrator account.
        /// </summary>
        internal const uint RID_ADMINISTRATOR = 500;

        /// <summary>
        /// Defines the RID for the Guest account.
        /// </summary>
        internal const uint RID_GUEST = 501;

        /// <summary>
        /// Defines the RID for the Kerberos Distribution Center KEY account.
        /// </summary>
        internal const uint RID_KRBTGT = 502;


        /// <summary>
        /// Defines the RID for the DomainAdmins group.
        /// </summary>
        internal const uint RID_DOMAIN_ADMINS = 512;

        /// <summary>
        /// Defines the RID for the DomainUsers group.
        /// </summary>
        internal const uint RID_DOMAIN_USERS = 513;

        /// <summary>
        /// Defines the RID for the DomainGuests group.
        /// </summary>
        internal const uint RID_DOMAIN_GUESTS = 514;

        /// <summary>
        /// Defines the RID for the DomainComputers group.
        /// </summary>
        internal const uint RID_DOMAIN_COMPUTERS = 515;

        /// <summary>
        /// Defines the RID for the DomainControllers group.
        /// </summary>
        internal const uint RID_DOMAIN_CONTROLLERS = 516;


        /// <summary>
        /// Defines the RID for the Cert Publishers group.
        /// </summary>
        internal const uint RID_CERT_PUBLISHERS = 517;

        /// <summary>
        /// Defines the RID for the Schema Admins group.
        /// </summary>
        internal const uint RID_SCHEMA_ADMINS = 518;

        /// <summary>
        /// Defines the RID for the Enterprice Admins group.
        /// </summary>
        internal const uint RID_ENTERPRISE_ADMINS = 519;

        /// <summary>
        /// Defines the RID for the Group Policy Creator Owners group.
        /// </summary>
        internal const uint RID_GROUP_POLICY_CREATOR_OWNERS = 520;

        /// <summary>
        /// Defines the RID for the RAS and IAS Servers group.
        /// </summary>
        internal const uint RID_RAS_IAS_SERVERS = 553;

        #endregion =================================================== RID Constants


        #region Instance Variables ==========================================


        /// <summary>
        /// Defines the flags extracted from the userAccountControl attribute, if it was loaded.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UserAccountControlFlags mUserAccountControl;

        /// <summary>
        /// Defines the account type that the account is, if it is one of the well known accounts.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected WellKnownAccountType mAccountType;

        /// <summary>
        /// Defines the string representation of the objectSID in its 
        /// SDDL form (e.g. S-1-5-21-...).
        /// </summary>
        protected string mObjectSID;

        /// <summary>
        /// Defines the domain SID extracted from the objectSID attribute.
        /// </summary>
        protected string mDomainSID;

        /// <summary>
        /// Defines the RID extracted from the objectSID attribute.
        /// </summary>
        protected uint mRelativeId;


        #endregion ========================================= Instance Variables


        #region Constructors ================================================


        /// <summary>
        /// Initializes a new instance of the <see cref="ADDomainObjectBase"/> class.
        /// </summary>
        /// <param name="identifier">The sid or GUID of the object in the Active Directory.</param>
        /// <param name="domain">The <see cref="Domain"/> or 
        /// <see cref="Forest"/> that this object was loaded from or <c>null</c> to use the 
        /// default search configuration for the environment.</param>
        protected ADDomainObjectBase(Guid identifier, DomainInfo domain = null)
            : base(identifier, domain)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ADDomainObjectBase"/> class 
        /// that is populated with the properties from the supplied <see cref="DirectoryEntry"/>.
        /// </summary>
        /// <param name="entry">The <see cref="DirectoryEntry"/> of a document in 
        /// the Active Directory that has been bound it.</param>
        /// <param name="domain">The <see cref="Domain"/> or 
        /// <see cref="Forest"/> that this object was loaded from or <c>null</c> to use the 
        /// default search configuration for the environment.</param>
        protected internal ADDomainObjectBase(DirectoryEntry entry, DomainInfo domain = null)
            : base(entry, domain)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ADDomainObjectBase"/> class 
        /// that is populated with the properties from the supplied <see cref="SearchResult"/> 
        /// and the information about the loaded properties supplied.
        /// </summary>
        /// <param name="result">The <see cref="SearchResult"/> of a document in the 
        /// Active Directory that was returned from a search of entries.</param>
        /// <param name="loadedProperties">An array of <see cref="string"/> indicating the 
        /// names of the properties to load into the object instance.</param>
        /// <param name="domain">The <see cref="Domain"/> or 
        /// <see cref="Forest"/> that this object was loaded from or <c>null</c> to use the 
        /// default search configuration for the environment.</param>
        protected internal ADDomainObjectBase(SearchResult result, string[] loadedProperties, DomainInfo domain = null)
            : base(result, loadedProperties, domain)
        {
        }


        #endregion ============================================ Constructors


        /// <summary>
        /// Gets the value of sAMAccountName.
        /// </summary>
        /// <value>Contains the NetBIOS logon name that is used to support clients 
        /// and servers of earlier operating system versions. The data for 
        /// this attribute is the Security Accounts Manager account name. Data type is 
        /// Unicode String, single valued.</value>
        [ActiveDirectoryField("sAMAccountName", "SAM-Account-Name", ActiveDirectoryFieldFlags.AutoPopulate)]
        public string AccountName
        {
            get; protected set;
        }

        /// <summary>
        /// Gets the object's security identifier, which uniquely identifies the object 
        /// and provides specific information about the object.
        /// </summary>
        /// <value>A <see cref="string"/> containing the data for the objectSID 
        /// attribute after it has been converted into its SDDL string form.</value>
        [ActiveDirectoryField("objectSid", "Object-Sid", 
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.UseCustomSetHandler)]
        public string Sid
        {
            get
            {
                return mObjectSID;
            }
        }

        /// <summary>
        /// Gets the object's security identifier of the containing domain, which 
        /// uniquely identifies the object and provides specific information about 
        /// the object.
        /// </summary>
        /// <value>A <see cref="string"/> containing the objectSID attribute of 
        /// the domain.</value>
        public string DomainSid
        {
            get
            {
                return mDomainSID;
            }
        }

        /// <summary>
        /// Gets the object's relative identifier, which is the last portion of 
        /// the SID that comes after the SID of the domain.
        /// </summary>
        /// <value>A <see cref="uint"/> containing the RID of the object. The RID 
        /// is a portion of the SID that is unique and in this environment.</value>
        public uint Rid
        {
            get
            {
                return mRelativeId;
            }
        }

        /// <summary>
        /// Gets the type of account that the account represents.
        /// </summary>
        public WellKnownAccountType AccountType
        {
            get
            {
                return mAccountType;
            }
        }

        /// <summary>
        /// Gets the flags that represent the supported attributes for this user account.
        /// </summary>
        [ActiveDirectoryField("userAccountControl", "User-Account-Control", 
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.UseCustomSetHandler)]
        public UserAccountControlFlags UserAccountControl
        {
            get
            {
                return mUserAccountControl;
            }
        }

        /// <summary>
        /// Gets a string collection that can be populated with email addresses.
        /// </summary>
        [ActiveDirectoryField("proxyAddresses", "Proxy-Addresses", ActiveDirectoryFieldFlags.AutoPopulate 
            | ActiveDirectoryFieldFlags.UseCustomSetHandler | ActiveDirectoryFieldFlags.MultiValueProperty)]
        public ReadOnlyCollection<string> ProxyAddresses
        {
            get;
            private set;
        }

        /// <summary>
        /// Determines whether an individual control flag is set.
        /// </summary>
        /// <param name="flag">The <see cref="UserAccountControlFlags"/> containing the flag you want to check.</param>
        /// <returns>A boolean indicating whether the bit is set (true) or false if not.</returns>
        public bool IsUACFlagSet(UserAccountControlFlags flag)
        {
            bool result = false;

            // With no flags loaded, every check returns false, including a check for
            // UserAccountControlFlags.None. Otherwise all bits of the flag must be set, so passing
            // a combination of flags tests them all together.
            if (UserAccountControl != UserAccountControlFlags.None)
            {
                if ((UserAccountControl & flag) == flag)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the value of a property of the underlying object instance based on a 
        /// <see cref="ActiveDirectoryFieldAttribute"/>.
        /// </summary>
        /// <param name="field">The <see cref="ActiveDirectoryFieldAttribute"/> that determines the 
        /// field to populate in the ldapDisplayName.</param>
        /// <param name="value">The data to put in the object instance.</param>
        /// <returns>A boolean indicating whether the value was set.</returns>
        protected override bool SetPropertyValue(ActiveDirectoryFieldAttribute field, object value)
        {
            // The base class handles the ordinary fields first. Only fields it declines, that is
            // those marked UseCustomSetHandler, fall through to the name checks below.
            bool result = base.SetPropertyValue(field, value);
            if (result == false && field != null)
            {
                if (field.DisplayName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase))
                {
                    // A value that is not a boxed int leaves the flags unchanged, yet the field is
                    // still reported as handled so that no other setter is tried.
                    if (value is int)
                    {
                        mUserAccountControl = (UserAccountControlFlags)value;
                    }

                    result = true;
                }
                else if (field.DisplayName.Equals("objectSid", StringComparison.OrdinalIgnoreCase))
                {
                    byte[] sidBytes = value as byte[];
                    if (sidBytes != null && !sidBytes.IsNullOrEmpty())
                    {
                        // This constructor throws when the bytes do not form a valid SID, and that
                        // exception is not caught here.
                        SecurityIdentifier sid = new SecurityIdentifier(sidBytes, 0);
                        mObjectSID = sid.Value;

                        // AccountDomainSid can throw for some SIDs, so a failure here only leaves
                        // the domain SID unset and the RID processing below still goes ahead. The
                        // value is interned because many objects share the same domain SID.
                        try
                        {
                            if (sid.AccountDomainSid != null)
                            {
                                string accountDomainSid = sid.AccountDomainSid.Value;
                                if (accountDomainSid != null)
                                {
                                    mDomainSID = String.Intern(sid.AccountDomainSid.Value);
                                }
                            }
                        }
                        catch
                        {
                        }

                        // An account SID in a domain (S-1-5-21-x-y-z-RID) has a 
                        // binary length of 28 bytes. Its last portion is the 
                        // relative identifier or RID (well known RID values are 
                        // listed above).
                        if (sid.BinaryLength == 28)
                        {
                            // For example "S-1-5-21-1-2-3-512" gives the RID 512, which maps to
                            // DomainAdmins. SIDs of any other length keep the RID at 0 and the
                            // account type at its default value.
                            int lastDash = mObjectSID.LastIndexOf("-");
                            string rid = mObjectSID.Substring(lastDash + 1);

                            mRelativeId = Convert.ToUInt32(rid);
                            mAccountType = GetWellKnownAccountType(mRelativeId);
                        }
                    }

                    result = true;
                }
                else if (field.DisplayName.Equals("proxyAddresses", StringComparison.OrdinalIgnoreCase))
                {
                    // The multi-valued attribute is expected as a List<object>. Any other shape
                    // leaves ProxyAddresses null, although the field still counts as handled.
                    List<object> proxyAddresses = value as List<object>;
                    if (proxyAddresses != null)
                    {
                        // Items that are not strings become null entries in the list. The SMTP
                        // address methods below call StartsWith on each entry, so a null entry
                        // would throw there.
                        List<string> proxyAddressStrings = proxyAddresses.ConvertAll(valueInList => valueInList as string);
                        this.ProxyAddresses = proxyAddressStrings.AsReadOnly();
                    }

                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the primary email address for the specified 
        /// object as defined by the proxy addresses.
        /// </summary>
        /// <returns>A <see cref="string"/> containing the primary
        /// SMTP email address, or <c>null</c> if it does not have one.</returns>
        public virtual string GetPrimarySMTPAddress()
        {
            string result = null;

            if (this.ProxyAddresses != null)
            {
                // The primary e-mail address is returned 
                // with the proxyAddresses attribute in uppercase letters 
                // (e.g. "SMTP:primary@example.com"). 
                // All secondary e-mail addresses are returned with the proxyAddresses attribute 
                // in lowercase letters (e.g. "smtp:alias1@example.com and smtp:alias2@example.com").
                foreach (string proxyAddress in this.ProxyAddresses)
                {
                    // The match is case-sensitive, so only the uppercase "SMTP:" entry, which
                    // marks the primary address, is returned, and the first such entry wins. When
                    // ProxyAddresses is null or has no uppercase entry the method returns null.
                    if (proxyAddress.StartsWith("SMTP:", StringComparison.Ordinal))
                    {
                        result = proxyAddress.Substring("SMTP:".Length);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns all of SMTP email addresses for the specified 
        /// object as defined by the proxy addresses.
        /// </summary>
        /// <returns>A <see cref="List{string}"/> containing the primary
        /// SMTP email address and its zero or more secondary addresses, or
        /// <c>null</c> if it does not have any SMTP addresses.</returns>
        public List<string> GetSMTPAddresses()
        {
            List<string> result = null;

            if (this.ProxyAddresses != null)
            {
                // Whenever ProxyAddresses is loaded the result is a list, and it is empty rather
                // than null when there are no SMTP addresses. Null comes back only when the
                // attribute was never loaded.
                result = new List<string>();

                // The primary e-mail address is returned 
                // with the proxyAddresses attribute in uppercase letters 
                // (e.g. "SMTP:primary@example.com"). 
                // All secondary e-mail addresses are returned with the proxyAddresses attribute 
                // in lowercase letters (e.g. "smtp:alias1@example.com and smtp:alias2@example.com").
                foreach (string proxyAddress in this.ProxyAddresses)
                {
                    // The match ignores case, so the primary address and the secondary addresses
                    // are all returned, in the order they are stored.
                    if (proxyAddress.StartsWith("SMTP:", StringComparison.OrdinalIgnoreCase))
                    {
                        result.Add(proxyAddress.Substring("SMTP:".Length));
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Provides a factory method that creates and populates an instance of the 
        /// <see cref="ADDomainObjectBase"/> class from a supplied search result.
        /// </summary>
        /// <param name="result">The <see cref="SearchResult"/> of a document in the 
        /// Active Directory that was returned from a search of entries.</param>
        /// <param name="fullyPopulated">A boolean indicating whether the object should be 
        /// populated with as much information as possible.</param>
        /// <param name="loadedProperties">An array of <see cref="string"/> indicating the 
        /// names of the properties to load into the object instance.</param>
        /// <param name="auditedBlock">The <see cref="AuditedBlock"/> that is active in the caller's 
        /// thread.</param>
        /// <returns>The <see cref="ADDomainObjectBase"/> object that was populated from the 
        /// <see cref="SearchResult"/>.</returns>
        internal static ADDomainObjectBase GetObjectFromSearchResult(SearchResult result, bool fullyPopulated,
            string[] loadedProperties,
            AuditedBlock auditedBlock)
        {
            // This overload uses no filter and no progress tracker, and it logs to the block the
            // caller passes in.
            return GetObjectFromSearchResult(result, null, fullyPopulated, loadedProperties, null,
                auditedBlock);
        }

        /// <summary>
        /// Provides a factory method that creates and populates an instance of the 
        /// <see cref="ADDomainObjectBase"/> class from a supplied search result.
        /// </summary>
        /// <param name="result">The <see cref="SearchResult"/> of a document in the 
        /// Active Directory that was returned from a search of entries.</param>
        /// <param name="filterConfiguration">The <see cref="ADFilteringConfiguration"/> that determines 
        /// whether objects are filtered and which ones are excluded/included.</param>
        /// <param name="fullyPopulated">A boolean indicating whether the object should be 
        /// populated with as much information as possible.</param>
        /// <param name="loadedProperties">An array of <see cref="string"/> indicating the 
        /// names of the properties to load into the object instance.</param>
        /// <param name="progress">The <see cref="ProgressTracker"/> to use during the 
        /// creation of the object instances.</param>
        /// <param name="recordEntryExit">A boolean that indicates whether entry and exit operation 
        /// progress should be recorded.</param>
        /// <returns>The <see cref="ADDomainObjectBase"/> object that was populated from the 
        /// <see cref="SearchResult"/>.</returns>
        internal static ADDomainObjectBase GetObjectFromSearchResult(SearchResult result, ADFilteringConfiguration filterConfiguration,
            bool fullyPopulated, string[] loadedProperties, ProgressTracker progress, bool recordEntryExit)
        {
            // This overload opens its own audited block and passes recordEntryExit on to it.
            using (AuditedBlock auditedBlock = new AuditedBlock(new ActiveDirectoryOperation("ADDomainObjectBase.GetObjectFromSearchResult", recordEntryExit),
                        traceOperation: false, preventEntryExitLogging: false))
            {
                return GetObjectFromSearchResult(result, filterConfiguration, fullyPopulated, loadedProperties, progress, auditedBlock);
            }
        }

        /// <summary>
        /// Provides a factory method that creates and populates an instance of the 
        /// <see cref="ADDomainObjectBase"/> class from a supplied search result.
        /// </summary>
        /// <param name="result">The <see cref="SearchResult"/> of a document in the 
        /// Active Directory that was returned from a search of entries.</param>
        /// <param name="filterConfiguration">The <see cref="ADFilteringConfiguration"/> that determines 
        /// whether objects are filtered and which ones are excluded/included.</param>
        /// <param name="fullyPopulated">A boolean indicating whether the object should be 
        /// populated with as much information as possible.</param>
        /// <param name="loadedProperties">An array of <see cref="string"/> indicating the 
        /// names of the properties to load into the object instance.</param>
        /// <param name="progress">The <see cref="ProgressTracker"/> to use during the 
        /// creation of the object instances.</param>
        /// <param name="auditedBlock">The <see cref="AuditedBlock"/> that is active in the caller's 
        /// thread.</param>
        /// <returns>The <see cref="ADDomainObjectBase"/> object that was populated from the 
        /// <see cref="SearchResult"/>.</returns>
        private static ADDomainObjectBase GetObjectFromSearchResult(SearchResult result, ADFilteringConfiguration filterConfiguration,
            bool fullyPopulated, string[] loadedProperties, ProgressTracker progress,
            AuditedBlock auditedBlock)
        {
            ADDomainObjectBase adObject = null;

            // Order matters here. A computer object also implements "user", so the user branch has
            // to exclude computers explicitly, and the computer branch is checked last.
            string[] objectClasses = result.GetObjectClasses();
            bool isUser = objectClasses.ImplementsClass("user");
            bool isGroup = objectClasses.ImplementsClass("group");
            bool isDistributionList = objectClasses.ImplementsClass("msExchDynamicDistributionList");
            bool isComputer = objectClasses.ImplementsClass("computer");

            if (isUser && !isComputer)
            {
                ADUser user = ADUser.GetUserFromSearchResult(result, fullyPopulated, loadedProperties, true);
                // Progress is shared across threads, so the counter is incremented under a lock.
                // It counts every object that was built, including objects the filter later
                // excludes.
                if (progress != null)
                {
                    lock (progress)
                    {
                        progress.IncrementObjectsCompleted();
                    }
                }

                bool included = true;
                if (filterConfiguration != null)
                {
                    included = filterConfiguration.IsIncluded(user);
                }

                // An excluded object is logged and the method returns null for it, exactly as it
                // would for an unrecognised class.
                if (included)
                {
                    if (auditedBlock != null)
                    {
                        auditedBlock.WriteLine("Found user '{0}' ({1})", user.DisplayOrCommonName, user.DistinguishedName);
                    }

                    adObject = user;
                }
                else
                {
                    if (auditedBlock != null)
                    {
                        auditedBlock.WriteLine("Found user '{0}' ({1}) but they were excluded by the filter", 
                                user.DisplayOrCommonName, user.DistinguishedName);
                    }
                }
            }
            else if (isGroup || isDistributionList)
            {
                // A dynamic distribution list is handled as a group even when "group" is not among
                // its classes.
                ADGroup group = ADGroup.GetGroupFromSearchResult(result, fullyPopulated, loadedProperties, true);
                if (progress != null)
                {
                    lock (progress)
                    {
                        progress.IncrementObjectsCompleted();
                    }
                }

                bool included = true;
                if (filterConfiguration != null)
                {
                    included = filterConfiguration.IsIncluded(group);
                }

                if (included)
                {
                    if (auditedBlock != null)
                    {
                        auditedBlock.WriteLine("Found group '{0}' ({1})", group.DisplayOrCommonName, group.DistinguishedName);
                    }

                    adObject = group;
                }
                else
                {
                    if (auditedBlock != null)
                    {
                        auditedBlock.WriteLine("Found group '{0}' ({1}) but it was excluded by the filter", 
                                group.DisplayOrCommonName, group.DistinguishedName);
                    }
                }
            }
            else if (isComputer)
            {
                // Computers are never passed through the filter configuration, so every computer
                // found is returned.
                adObject = new ADComputer(result);
                if (progress != null)
                {
                    lock (progress)
                    {
                        progress.IncrementObjectsCompleted();
                    }
                }

                if (auditedBlock != null)
                {
                    auditedBlock.WriteLine("Found computer '{0}' ({1})", adObject.AccountName, adObject.DistinguishedName);
                }
            }
            else if (auditedBlock != null)
            {
                string loadedDisplayName = result.GetPropertyValue<string>("displayName");
                string loadedCommonName = result.GetPropertyValue<string>("cn");
                string loadedName = loadedDisplayName.OrIfNullOrWhiteSpace(loadedCommonName);
                string loadedDN = result.GetPropertyValue<string>("distinguishedName");

                StringBuilder classes = new StringBuilder();

                foreach (string value in objectClasses)
                {
                    classes.AppendIfNotEmpty(", ").Append(value);
                }

                auditedBlock.WriteLine("Loaded object '{0}' ({1}) is not of a recognised class: {2}",
                                loadedName, loadedDN, classes);
            }

            return adObject;
        }

        /// <summary>
        /// Gets the <see cref="WellKnownAccountType"/> of the specified well known account.
        /// </summary>
        /// <param name="relativeId">A <see cref="uint"/> containing the RID of the object.</param>
        /// <returns>A <see cref="WellKnownAccountType"/> that identifies what the account is.</returns>
        internal static WellKnownAccountType GetWellKnownAccountType(uint relativeId)
        {
            WellKnownAccountType type;
            // Only the domain-relative RIDs from 500 to 502, from 512 to 520 and 553 are mapped. Every
            // other value, including 0 for a SID whose RID was never parsed, maps to NotWellKnown.
            switch (relativeId)
            {
                case RID_ADMINISTRATOR:
                    type = WellKnownAccountType.Administrator;
                    break;

                case RID_CERT_PUBLISHERS:
                    type = WellKnownAccountType.CertPublishers;
                    break;

                case RID_DOMAIN_ADMINS:
                    type = WellKnownAccountType.DomainAdmins;
                    break;

                case RID_DOMAIN_COMPUTERS:
                    type = WellKnownAccountType.DomainComputers;
                    break;

                case RID_DOMAIN_CONTROLLERS:
                    type = WellKnownAccountType.DomainControllers;
                    break;

                case RID_DOMAIN_GUESTS:
                    type = WellKnownAccountType.DomainGuests;
                    break;

                case RID_DOMAIN_USERS:
                    type = WellKnownAccountType.DomainUsers;
                    break;

                case RID_ENTERPRISE_ADMINS:
                    type = WellKnownAccountType.EnterpriseAdmins;
                    break;

                case RID_GROUP_POLICY_CREATOR_OWNERS:
                    type = WellKnownAccountType.GpoCreatorOwners;
                    break;

                case RID_GUEST:
                    type = WellKnownAccountType.Guest;
                    break;

                case RID_KRBTGT:
                    type = WellKnownAccountType.KeyDistributionCenter;
                    break;

                case RID_RAS_IAS_SERVERS:
                    type = WellKnownAccountType.RasAndIasServers;
                    break;

                case RID_SCHEMA_ADMINS:
                    type = WellKnownAccountType.SchemaAdmins;
                    break;

                default:
                    type = WellKnownAccountType.NotWellKnown;
                    break;
            }

            return type;
        }
    }
}
