/*
 * Reads the email accounts of one Outlook profile from the current user's registry, and holds
 * profiles in a collection that can be searched by name. GetAccounts opens the key formed by
 * joining the profile's KeyName with the 9375CFF0413111d3B88A00104B2A6676 subkey. It turns two
 * binary values into lists of 8-digit hex IDs and builds one OutlookAccount per account ID. It
 * then adds one entry per store ID not already present, and logs a summary of the default send
 * account and the principal Exchange account. GetDefaultSendAccount and both GetExchangeAccounts
 * overloads call GetAccounts again, so every call rereads the registry and writes a fresh log
 * block.
 */
using System.Collections;
using System.Collections.Generic;
using Evtalor.Outlook.Enumerations;
using Evtalor.Outlook.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Microsoft.Win32;
using System;

namespace Evtalor.Outlook
{
    /// <summary>
    /// Represents an Outlook profile, containing one or more email accounts
    /// that Outlook can be used to access.
    /// </summary>
    public class OutlookProfile
    {
        //============================================================
        // Private constants
        //============================================================

        private const string PATH_9375CFF0413111d3B88A00104B2A6676 = "9375CFF0413111d3B88A00104B2A6676";

        //============================================================
        // Constructor
        //============================================================

        internal OutlookProfile( OutlookSettings parent, string name, string keyName )
        {
            // KeyName is a relative path, and GetAccounts resolves it under the CurrentUser hive,
            // so the profile always describes the current user's settings.
            Parent = parent;
            Name = name;
            KeyName = keyName;
        }

        //============================================================
        // Public methods
        //============================================================

        public OutlookAccountCollection GetAccounts()
        {
            // Stays null unless the key exists and its account value is non-empty; callers in this
            // class treat a null result as "no accounts could be read".
            OutlookAccountCollection accounts = null;

            // The whole registry read sits inside the audited block, so the finally clause below
            // can write its summary into the same block before it is disposed.
            using (AuditedBlock logger = new AuditedBlock(
                new OutlookSettingsOperation("OutlookProfile.GetAccounts"), false, false, false))
            {
                try
                {
                    // The list of top-level profile accounts is stored in the "{ED475418-B0D6-11D2-8C3B-00104B2A6676}"
                    // value under the "9375CFF0413111d3B88A00104B2A6676" key
                    string accountsKeyPath = GetPath9375CFF0413111d3B88A00104B2A6676();
                    using (RegistryKeyEx key = RegistryKeyEx.OpenKey(Microsoft.Win32.RegistryHive.CurrentUser, accountsKeyPath, false))
                    {
                        // A missing key leaves accounts null, which the finally block reports as
                        // an error and the method returns as null.
                        if (key != null)
                        {
                            List<string> accountIDs = null;
                            List<string> storeIDs = null;

                            // The "{ED475418-B0D6-11D2-8C3B-00104B2A6676}" value is a list of 4-byte
                            // little-endian account IDs
                            byte[] accountsData = key.GetValue<byte[]>("{ED475418-B0D6-11D2-8C3B-00104B2A6676}", null);
                            // An absent or zero-length value leaves accountIDs null, which later
                            // skips building the collection entirely.
                            if (accountsData != null && accountsData.Length > 0)
                            {
                                accountIDs = new List<string>();
                                // Each step consumes one 4-byte group, so the number of IDs is the
                                // value's length divided by four.
                                for (int offset = 0; offset < accountsData.Length; offset += 4)
                                {
                                    // The format arguments are given in reverse order, so the
                                    // bytes 01 02 03 04 become the text "04030201". Each byte is
                                    // written as two lowercase hex digits, so every ID is exactly
                                    // 8 characters; this text is also the subkey name used below.
                                    string accountID = string.Format(
                                        "{3:x2}{2:x2}{1:x2}{0:x2}",
                                        accountsData[offset + 0],
                                        accountsData[offset + 1],
                                        accountsData[offset + 2],
                                        accountsData[offset + 3]);
                                    accountIDs.Add(accountID);
                                }
                            }

                            // Similarly, the "{ED475420-B0D6-11D2-8C3B-00104B2A6676}" contains the IDs of MAPI PST stores
                            byte[] storesData = key.GetValue<byte[]>("{ED475420-B0D6-11D2-8C3B-00104B2A6676}", null);
                            // A missing or empty store value only leaves storeIDs null; accounts
                            // are still built, just with no file-backed flags and no extra stores.
                            if (storesData != null && storesData.Length > 0)
                            {
                                storeIDs = new List<string>();
                                for (int offset = 0; offset < storesData.Length; offset += 4)
                                {
                                    // Formatted exactly like the account IDs, so the Contains
                                    // check and the FindByID lookup below compare strings of the
                                    // same shape.
                                    string storeID = string.Format(
                                        "{3:x2}{2:x2}{1:x2}{0:x2}",
                                        storesData[offset + 0],
                                        storesData[offset + 1],
                                        storesData[offset + 2],
                                        storesData[offset + 3]);
                                    storeIDs.Add(storeID);
                                }
                            }

                            // Accounts are built when the account list is present and non-empty; the
                            // store list may be missing or empty. If the account list is missing,
                            // accounts stays null and the finally block logs an error.
                            if (accountIDs != null)
                            {
                                // Capacity covers only the account IDs; stores added in the second
                                // loop may grow the collection past it.
                                accounts = new OutlookAccountCollection(accountIDs.Count);

                                // This value starts False and becomes True after the first
                                // Exchange account has been created. Each account receives the
                                // value as it stands at its own construction, so the first Exchange
                                // account is the principal one and accounts after it get True.
                                TripleState isPrincipalExchange = TripleState.False;
                                for (int index = 0; index < accountIDs.Count; index++)
                                {
                                    string accountID = accountIDs[index];
                                    // Position in the binary value decides the default send
                                    // account: only the first ID gets true, so the order of the
                                    // stored bytes matters.
                                    bool isDefaultSendAccount = (index == 0);
                                    // Contains is an ordinal string match, which works because
                                    // both lists were formatted identically; an account also
                                    // listed as a store is flagged as stored in a file.
                                    bool isStoredInFile = (storeIDs != null && storeIDs.Contains(accountID));
                                    // Each account's own settings are read from a subkey named by
                                    // its ID beneath the accounts key.
                                    string keyPath = RegistryKeyEx.Combine(accountsKeyPath, accountID);
                                    OutlookAccount account = new OutlookAccount(
                                        this, accountID, isDefaultSendAccount, isStoredInFile, isPrincipalExchange, keyPath);
                                    accounts.Add(account);

                                    // The flag is updated only after the account is constructed,
                                    // so the account that triggers the change still received the
                                    // earlier value.
                                    if (account.IsExchangeServer)
                                    {
                                        isPrincipalExchange = TripleState.True;
                                    }
                                }

                                // The null test sits in the loop condition, so a missing store
                                // list simply runs zero iterations.
                                for (int index = 0; storeIDs != null && index < storeIDs.Count; index++)
                                {
                                    string storeID = storeIDs[index];
                                    // Stores already present as accounts are skipped to avoid
                                    // duplicates. For example, accounts [a, b] and stores [b, c]
                                    // give b the stored-in-file flag and add only c here.
                                    if (accounts.FindByID(storeID) == null)
                                    {
                                        string keyPath = RegistryKeyEx.Combine(accountsKeyPath, storeID);
                                        // Store-only entries are never the default send account,
                                        // are always marked as stored in a file, and receive False
                                        // for the principal Exchange flag.
                                        OutlookAccount store = new OutlookAccount(this, storeID, false, true, TripleState.False, keyPath);
                                        accounts.AddStore(store);
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The finally block runs on both normal exit and exception. If an exception
                    // occurs after the collection was created, the partial collection is
                    // summarised before the exception leaves the method.
                    if (accounts != null)
                    {
                        logger.WriteLine("Found {0} account(s) in profile '{1}'", accounts.Count, Name);
                        OutlookAccount defaultSendAccount = accounts.DefaultSendAccount;
                        if (defaultSendAccount != null)
                        {
                            // A non-null Exchange profile section selects the Exchange-specific
                            // log lines; otherwise only class, service name and email address are
                            // logged.
                            if (defaultSendAccount.ExchangeProfileSection != null)
                            {
                                logger.WriteLine("The default send account is '{0}' on Exchange Server:", defaultSendAccount.Name);
                                logger.WriteLine("  Server Legacy Exchange DN: {0}", defaultSendAccount.ExchangeProfileSection.ServerLegacyDN);
                                logger.WriteLine("  Mailbox Legacy Exchange DN: {0}", defaultSendAccount.ExchangeProfileSection.MailboxLegacyDN);
                                Version exchangeVersion = defaultSendAccount.ExchangeProfileSection.ExchangeVersion;
                                if (exchangeVersion != null)
                                {
                                    // The supplied text is the description passed in for a version
                                    // the helper does not recognise.
                                    string exchangeServerDescription = exchangeVersion.GetExchangeServerDescription("Unknown Exchange Server");
                                    logger.WriteLine("  Exchange Version: {0} ({1})", exchangeVersion, exchangeServerDescription);
                                }
                                else
                                {
                                    logger.WriteLine("  Exchange version could not be detected from the profile");
                                }
                                logger.WriteLine("  Email Address: {0}", defaultSendAccount.ExchangeProfileSection.EmailAddress);
                                logger.WriteLine("  Email Address 2: {0}", defaultSendAccount.ExchangeProfileSection.EmailAddress2);
                            }
                            else
                            {
                                // Blank or missing values are logged as "<Unknown>" so every line
                                // has visible content.
                                string serviceName = defaultSendAccount.ServiceName.OrIfNullOrWhiteSpace("<Unknown>");
                                string emailAddress = defaultSendAccount.GetEmailAddress().OrIfNullOrWhiteSpace("<Unknown>");
                                logger.WriteLine("The default send account is '{0}':", defaultSendAccount.Name);
                                logger.WriteLine("  Class: {0}", EnumFormat.ToEnglishName(defaultSendAccount.Class));
                                logger.WriteLine("  Service Name: {0}", serviceName);
                                logger.WriteLine("  Email Address: {0}", emailAddress);
                            }
                            logger.WriteLine("  Default Signatures Configurable: {0}", defaultSendAccount.AreDefaultSignaturesConfigurable);
                        }

                        OutlookAccount principalExchangeAccount = accounts.PrincipalExchangeAccount;
                        if (principalExchangeAccount != null)
                        {
                            // Reference comparison: when the principal Exchange account is the
                            // same object as the default send account, its details were already
                            // logged above, so only a note is written.
                            if (principalExchangeAccount != defaultSendAccount)
                            {
                                logger.WriteLine("The principal Exchange account is '{0}':", principalExchangeAccount.Name);
                                logger.WriteLine("  Server Legacy Exchange DN: {0}", principalExchangeAccount.ExchangeProfileSection.ServerLegacyDN);
                                logger.WriteLine("  Mailbox Legacy Exchange DN: {0}", principalExchangeAccount.ExchangeProfileSection.MailboxLegacyDN);
                                Version exchangeVersion = principalExchangeAccount.ExchangeProfileSection.ExchangeVersion;
                                if (exchangeVersion != null)
                                {
                                    string exchangeServerDescription = exchangeVersion.GetExchangeServerDescription("Unknown Exchange Server");
                                    logger.WriteLine("  Exchange Version: {0} ({1})", exchangeVersion, exchangeServerDescription);
                                }
                                else
                                {
                                    logger.WriteLine("  Exchange version could not be detected from the profile");
                                }
                                logger.WriteLine("  Email Address: {0}", principalExchangeAccount.ExchangeProfileSection.EmailAddress);
                                logger.WriteLine("  Email Address 2: {0}", principalExchangeAccount.ExchangeProfileSection.EmailAddress2);
                                logger.WriteLine("  Default Signatures Configurable: {0}", principalExchangeAccount.AreDefaultSignaturesConfigurable);
                            }
                            else
                            {
                                logger.WriteLine("NOTE: The default send account is also the principal Exchange account");
                            }
                        }
                    }
                    else
                    {
                        logger.WriteLine("ERROR: Failed to load accounts for this profile");
                    }
                }
            }

            // Null here means the accounts key or the account list was missing; an empty registry
            // value is treated the same as an absent one.
            return accounts;
        }

        public OutlookAccount GetDefaultSendAccount()
        {
            // Each call rebuilds the full account collection from the registry, including the log
            // output, rather than reusing an earlier result.
            OutlookAccountCollection accounts = GetAccounts();
            OutlookAccount account = (accounts != null) ? accounts.DefaultSendAccount : null;
            return account;
        }

        public OutlookAccountCollection GetExchangeAccounts()
        {
            // Passing null with permission for an empty address returns every Exchange account
            // with no address filter.
            return this.GetExchangeAccounts(null, true);
        }

        public OutlookAccountCollection GetExchangeAccounts(string emailAddress)
        {
            // An address is required here; a null or whitespace value throws instead of matching
            // everything.
            return this.GetExchangeAccounts(emailAddress, false);
        }

        private OutlookAccountCollection GetExchangeAccounts(string emailAddress, bool allowEmptyEmailAddress)
        {
            bool useEmailAddress = !emailAddress.IsNullOrWhiteSpace();
            // The exception is ArgumentNullException even when the address is whitespace rather
            // than null.
            if (!allowEmptyEmailAddress && !useEmailAddress)
            {
                throw new ArgumentNullException("emailAddress");
            }

            // Stays null only when GetAccounts returned null; if no account matches, the result is
            // an empty collection, not null.
            OutlookAccountCollection exchangeAccounts = null;

            OutlookAccountCollection allAccounts = this.GetAccounts();
            if (allAccounts != null)
            {
                exchangeAccounts = new OutlookAccountCollection(allAccounts.Count);
                foreach (var account in allAccounts)
                {
                    // Exchange membership is decided by the presence of an Exchange profile
                    // section, not by the IsExchangeServer flag used in GetAccounts.
                    if (account.ExchangeProfileSection != null)
                    {
                        bool accept = true;
                        if (useEmailAddress)
                        {
                            string accountEmailAddress = account.ExchangeProfileSection.GetEmailAddress();
                            // emailAddress is known to be non-null at this point, so a null
                            // account address just fails the match. The comparison is ordinal and
                            // ignores case, so "A@x" matches "a@X".
                            accept = emailAddress.Equals(accountEmailAddress, StringComparison.OrdinalIgnoreCase);
                        }

                        if (accept)
                        {
                            exchangeAccounts.Add(account);
                        }
                    }
                }
            }

            return exchangeAccounts;
        }

        internal string GetPath9375CFF0413111d3B88A00104B2A6676()
        {
            // The result is still relative; GetAccounts opens it under the CurrentUser hive.
            string path = RegistryKeyEx.Combine(this.KeyName, PATH_9375CFF0413111d3B88A00104B2A6676);
            return path;
        }

        //============================================================
        // Public properties
        //============================================================

        /// <summary>
        /// Gets the Outlook settings object this profile object
        /// depends on to function.
        /// </summary>
        internal OutlookSettings Parent { get; private set; }

        /// <summary>
        /// The name of the profile.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the relative registry path to the profile's registry key.
        /// </summary>
        internal string KeyName { get; private set; }
    }

    /// <summary>
    /// Contains a collection of <see cref="OutlookProfile"/> objects.
    /// </summary>
    public class OutlookProfileCollection : IEnumerable<OutlookProfile>
    {
        // List of profiles
        private List<OutlookProfile> mProfiles;

        //============================================================
        // Constructor
        //============================================================

        /// <summary>
        /// Initialize a new instance of the <see cref="OutlookProfileCollection"/> class.
        /// </summary>
        internal OutlookProfileCollection()
        {
            // Starts empty; Add does not check for duplicates, so the same profile or name can
            // appear more than once.
            this.mProfiles = new List<OutlookProfile>();
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="OutlookProfileCollection"/> class.
        /// </summary>
        /// <param name="capacity">Initial capacity of the collection.</param>
        internal OutlookProfileCollection(int capacity)
        {
            this.mProfiles = new List<OutlookProfile>(capacity);
        }

        //============================================================
        // Public methods
        //============================================================

        /// <summary>
        /// Adds an Outlook profile to the collection.
        /// </summary>
        /// <param name="profile">OutlookProfile to add</param>
        internal void Add(OutlookProfile profile)
        {
            this.mProfiles.Add(profile);
        }

        /// <summary>
        /// Removes an existing Outlook profile from the collection.
        /// </summary>
        /// <param name="profile">Reference to profile object to remove.</param>
        internal void Remove(OutlookProfile profile)
        {
            // List.Remove deletes only the first occurrence, so a profile added twice leaves one
            // copy behind after a single call.
            if (this.mProfiles.Contains(profile))
            {
                this.mProfiles.Remove(profile);
            }
        }

        /// <summary>
        /// Finds a profile by name.
        /// </summary>
        /// <param name="name">Case-insensitive profile name.</param>
        /// <returns>The profile with a name that matches the given name or
        /// <c>null</c> if no profile exists with that name.</returns>
        public OutlookProfile FindByName(string name)
        {
            OutlookProfile profile = null;
            foreach (var x in this.mProfiles)
            {
                // Ordinal, case-insensitive match; the first profile in list order wins, so later
                // profiles with the same name cannot be reached through this method.
                if (string.Equals(x.Name, name, System.StringComparison.OrdinalIgnoreCase))
                {
                    profile = x;
                    break;
                }
            }
            return profile;
        }

        /// <summary>
        /// Explicitly removes a previously associated object from the
        /// collection of profile objects.
        /// </summary>
        /// <param name="name">Profile name.</param>
        internal void RemoveByName(string name)
        {
            // Because FindByName returns the first match, only that one profile is removed when
            // several share the name.
            OutlookProfile profile = this.FindByName(name);
            if (profile != null)
            {
                this.mProfiles.Remove(profile);
            }
        }

        /// <summary>
        /// Sorts the collection in alphabetical order by name.
        /// </summary>
        public void Sort()
        {
            // CompareTo is culture-sensitive and case-aware, unlike the ordinal case-insensitive
            // matching in FindByName. List.Sort is not stable, so profiles with equal names may
            // change relative order.
            this.mProfiles.Sort((x, y) => x.Name.CompareTo(y.Name));
        }

        //============================================================
        // Public properties
        //============================================================

        /// <summary>
        /// Gets the number of Outlook profile objects in the collection.
        /// </summary>
        public int Count
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.mProfiles.Count; }
        }

        /// <summary>
        /// Gets a <see cref="OutlookProfile"/> object that represents the sole Outlook
        /// profile in the current Outlook configuration, if present; otherwise, <c>null</c>.
        /// </summary>
        public OutlookProfile SoleProfile
        {
            get
            {
                // Returns null for zero profiles and also for two or more, so callers can use it
                // only when exactly one profile exists.
                return ((this.mProfiles != null) && (this.mProfiles.Count == 1)) ? this.mProfiles[0] : null;
            }
        }

        #region IEnumerable<OutlookProfile> Members

        /// <summary>
        /// The enumerator reads the internal list directly; calling Add, Remove or RemoveByName
        /// during a foreach makes the next step throw InvalidOperationException.
        /// </summary>
        public IEnumerator<OutlookProfile> GetEnumerator()
        {
            return this.mProfiles.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The non-generic form returns the same list enumerator, so both kinds of foreach see
        /// identical items in the same order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.mProfiles.GetEnumerator();
        }

        #endregion
    }
}
