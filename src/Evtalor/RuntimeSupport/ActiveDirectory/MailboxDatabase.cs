using System;
using System.DirectoryServices;
using System.Diagnostics;

using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    /// <summary>
    /// Represents an Exchange database.
    /// </summary>
    [DebuggerDisplay("MailboxDatabase: {" + nameof(Name) + "}")]
    public class MailboxDatabase : ADObjectBase
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="MailboxDatabase"/> class.
        /// </summary>
        /// <param name="entry">The directory entry to populate from.</param>
        private MailboxDatabase(DirectoryEntry entry)
            : base(entry, null)
        {
        }

        /// <summary>
        /// Gets the Exchange distinguished name or null.
        /// </summary>
        /// <remarks>
        /// e.g. '/o=ToyCo/ou=Exchange Administrative Group (FYDIBOHF23SPDLT)/cn=Configuration/cn=Servers/cn=test-Server/cn=Information Store/cn=Microsoft Private MDB'
        /// </remarks>
        [ActiveDirectoryField("legacyExchangeDN", "Legacy-Exchange-DN", ActiveDirectoryFieldFlags.AutoPopulate)]
        public string LegacyExchangeDistinguishedName { get; private set; }

        /// <summary>
        /// Gets the Exchange owning server or null.
        /// </summary>
        /// <remarks>
        /// e.g.: 'CN=test-Server,CN=Servers,CN=Exchange Administrative Group (FYDIBOHF23SPDLT),CN=Administrative Groups,CN=ToyCo,CN=Microsoft Exchange,CN=Services,CN=Configuration,DC=ToyCo,DC=local'
        /// </remarks>
        [ActiveDirectoryField("msExchOwningServer", "ms-Exch-Owning-Server", ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific)]
        public string OwningServer { get; private set; }

        /// <summary>
        /// Gets the mailbox database for a user, if any.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>The mailbox database, or null.</returns>
        public static MailboxDatabase GetUserMailboxDatabase(ADUser user)
        {
            MailboxDatabase database = null;

            // A null user, or a user with no home database, returns null without opening the
            // directory or writing an audit entry.
            if((null != user) && !String.IsNullOrEmpty(user.ExchangeHomeMDB))
            {
                using(AuditedBlock block = new AuditedBlock(new ActiveDirectoryOperation(nameof(MailboxDatabase) + "." + nameof(GetUserMailboxDatabase), traceErrorsInProduction: true)))
                {
                    block.WriteLine("Loading mailbox database for user '{0}' from distinguished name '{1}'...", user.DisplayOrCommonName, user.ExchangeHomeMDB);

                    // The entry is disposed as soon as the constructor returns, so the constructor
                    // must copy out every value it needs.
                    using(var entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName(user.ExchangeHomeMDB))
                    {
                        database = new MailboxDatabase(entry);
                    }

                    if(null != database)
                    {
                        block.WriteLine("Loaded database '{0}'", database.DisplayName);
                    }
                    else
                    {
                        block.WriteLine("Failed to load the database");
                    }
                }
            }

            return database;
        }

        /// <summary>
        /// Gets the server name for the mailbox database, or null if it cannot be calculated.
        /// </summary>
        /// <returns>The server name if available, null otherwise.</returns>
        public string GetServerName()
        {
            string serverName = null;

            // Null or empty legacy names return null.
            if(!String.IsNullOrEmpty(this.LegacyExchangeDistinguishedName))
            {
                const string SERVER_CN_PREFIX = "/cn=Servers/cn=";

                // The match ignores case. For
                // '/o=ToyCo/.../cn=Servers/cn=test-Server/cn=Information Store/...', index points
                // at "/cn=Servers/cn=".
                int index = this.LegacyExchangeDistinguishedName.IndexOf(SERVER_CN_PREFIX, StringComparison.OrdinalIgnoreCase);

                if(-1 != index)
                {
                    // Keeps everything after the prefix: 'test-Server/cn=Information
                    // Store/cn=Microsoft Private MDB'.
                    serverName = this.LegacyExchangeDistinguishedName.Substring(index + SERVER_CN_PREFIX.Length);

                    const string CN_PREFIX = "/cn=";

                    // Cuts at the next "/cn=", giving 'test-Server'. If there is no further
                    // segment, the whole remainder is returned.
                    index = serverName.IndexOf(CN_PREFIX, StringComparison.OrdinalIgnoreCase);

                    if(-1 != index)
                    {
                        serverName = serverName.Substring(0, index);
                    }
                }
            }

            return serverName;
        }
    }
}
