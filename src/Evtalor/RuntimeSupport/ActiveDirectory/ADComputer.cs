using System;
using System.Collections;
using System.Diagnostics;
using System.DirectoryServices;
using System.Security.AccessControl;
using System.Security.Principal;

using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    /// <summary>
    /// Represents a computer account in Active Directory.
    /// </summary>
    [DebuggerDisplay("ADComputer: {FullDescription}")]
    public sealed class ADComputer : ADDomainObjectBase
    {
        /// <summary>
        /// The schema class name for a service connection point.
        /// </summary>
        private const string SCP_SCHEMA_CLASS_NAME = "serviceConnectionPoint";

        /// <summary>
        /// The error code reported when a directory object does not exist.
        /// </summary>
        private const int NO_SUCH_OBJECT_ERROR = unchecked((int)0x80072030);


        #region Constructors ================================================


        /// <summary>
        /// Initializes a new instance of the <see cref="ADComputer"/> class 
        /// that is populated with the properties from the supplied <see cref="SearchResult"/>.
        /// </summary>
        /// <param name="result">The <see cref="SearchResult"/> returned by a successful 
        /// search of entries in Active Directory.</param>
        internal ADComputer(SearchResult result)
            : base(result, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ADComputer"/> class 
        /// that is populated with the properties from the supplied <see cref="DirectoryEntry"/>.
        /// </summary>
        /// <param name="entry">The <see cref="DirectoryEntry"/> for an entry in Active Directory.</param>
        internal ADComputer(DirectoryEntry entry)
            : base(entry, null)
        {
        }


        #endregion ============================================ Constructors


        /// <summary>
        /// Gets the DNS host name that the computer (a domain controller) 
        /// uses to identify itself. It might differ from the "dnsHostName" 
        /// attribute, if the server is multihomed. Data type is String.
        /// </summary>
        /// <value>The DNS host name that the computer (a domain controller) 
        /// uses to identify itself. It might differ from the "dnsHostName" 
        /// attribute, if the server is multihomed. Data type is String.</value>
        [ActiveDirectoryField("dNSHostName", "DNS-Host-Name Attribute", ActiveDirectoryFieldFlags.AutoPopulate)]
        public string DNSHostName
        {
            get; private set;
        }

        /// <summary>
        /// Gets the name of an operating system (for example, Windows 2000 Professional). 
        /// Data type is Unicode String, single valued.
        /// </summary>
        /// <value>The name of an operating system (for example, Windows 2000 Professional). 
        /// Data type is Unicode String, single valued.</value>
        [ActiveDirectoryField("operatingSystem", "Operating-System", ActiveDirectoryFieldFlags.AutoPopulate)]
        public string OperatingSystem
        {
            get; private set;
        }

        /// <summary>
        /// Gets the version number string of the operating system (for example, 5.2 (3790)). 
        /// Data type is Unicode String, single valued.
        /// </summary>
        /// <value>The version number string of the operating system (for example, 5.2 (3790)). 
        /// Data type is Unicode String, single valued.</value>
        [ActiveDirectoryField("operatingSystemVersion", "Operating-System-Version", ActiveDirectoryFieldFlags.AutoPopulate)]
        public string OperatingSystemVersion
        {
            get; private set;
        }

        /// <summary>
        /// Gets operatingSystemServicePack. 
        /// </summary>
        /// <value>The operatingSystemServicePack. Data type is Unicode String, single valued.</value>
        [ActiveDirectoryField("operatingSystemServicePack", "Operating-System-Service-Pack", ActiveDirectoryFieldFlags.AutoPopulate)]
        public string OperatingSystemServicePack
        {
            get; private set;
        }


        /// <summary>
        /// Gets a string describing the computer that includes the 
        /// operating system.
        /// </summary>
        /// <remarks>
        /// This is the DNS host name or, failing that, the Display Name 
        /// or the Name (without a trailing dollar character), followed 
        /// by a space and the operating system name in brackets when 
        /// the operating system is known. If none of the names is 
        /// populated then this will be "&lt;Unknown&gt;".
        /// </remarks>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string FullDescription
        {
            get
            {
                // A null start is what sends an all-empty name set to the "<Unknown>" branch
                // rather than returning null.
                string full = null;

                // The names are tried in a fixed order, DNS host name, then Display Name, then
                // Name, and only the first non-empty one is used; a later name is never consulted
                // once an earlier one is present.
                if (!string.IsNullOrEmpty(DNSHostName))
                {
                    full = DNSHostName;
                }
                else if (!string.IsNullOrEmpty(DisplayName))
                {
                    full = DisplayName;
                }
                else if (!string.IsNullOrEmpty(Name))
                {
                    full = Name;
                }

                if (!string.IsNullOrEmpty(full))
                {
                    // A computer's sAMAccountName-style name ends with a single dollar sign, and
                    // only that one trailing character is removed. For example "WS01$" becomes
                    // "WS01", while "WS01$$" would become "WS01$". A host name without a dollar
                    // sign passes through unchanged.
                    if (full.EndsWith("$"))
                    {
                        full = full.Substring(0, full.Length - 1);
                    }

                    // The operating system is appended only when a name was found, so an unnamed
                    // computer is shown as "<Unknown>" even when its operating system is known.
                    // For example "ws01.example.com" with "Windows 10 Pro" becomes
                    // "ws01.example.com (Windows 10 Pro)".
                    if (!string.IsNullOrEmpty(OperatingSystem))
                    {
                        full = string.Format("{0} ({1})", full, OperatingSystem);
                    }
                }
                else
                {
                    full = "<Unknown>";
                }

                return full;
            }
        }


        /// <summary>
        /// Gets the <see cref="ADComputer"/> object representing the computer on which 
        /// this method currently executes, as long as it is joined to the domain that 
        /// this method used to query for an account matching the computer SAM account name.
        /// </summary>
        /// <returns>The <see cref="ADComputer"/> object representing the account for the 
        /// computer on which this method is being executed.</returns>
        public static ADComputer GetCurrentComputer()
        {
            ADComputer result = null;

            using (new AuditedBlock(new ActiveDirectoryOperation("ADComputer.GetCurrentComputer"),
                traceOperation: false, preventEntryExitLogging: false)
            )
            {
                // The local machine name is turned into a computer-typed filter here, and the
                // domain comes from the domain the current computer is joined to, so the lookup
                // only succeeds when the account lives in that domain.
                string filter = ActiveDirectoryUtilities.BuildFilterFromName(Environment.MachineName, 
                          DomainObjectDetails.ObjectType.Computer);
                string domainName = ActiveDirectoryUtilities.CurrentComputerDomainName;

                result = GetComputerFromFilter(filter, domainName);
            }

            return result;
        }

        /// <summary>
        /// Gets the <see cref="ADComputer"/> object representing the computer with the 
        /// specified name.
        /// </summary>
        /// <param name="name">The name of the computer to look for.</param>
        /// <returns>The <see cref="ADComputer"/> object representing the account for the 
        /// computer with the specified name.</returns>
        public static ADComputer GetComputerFromName(string name)
        {
            ADComputer result = null;

            using (AuditedBlock block = new AuditedBlock(new ActiveDirectoryOperation("ADComputer.GetComputerFromName"),
                traceOperation: false, preventEntryExitLogging: false
            ))
            {
                block.WriteLine("Querying Active Directory for computer '{0}'...", name);

                // A null result from GetObjectDetails means the name could not be resolved, and
                // the method then returns null without querying the directory at all.
                DomainObjectDetails details = DomainObjectDetails.GetObjectDetails(name, DomainObjectDetails.ObjectType.Computer);
                if (details != null)
                {
                    string filter = details.BuildFilterFromName();
                    result = GetComputerFromFilter(filter, details.DomainName);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the <see cref="ADComputer"/> object representing the computer with a 
        /// matching name.
        /// </summary>
        /// <param name="filter">The LDAP filter to use in the search.</param>
        /// <param name="domainName">The name of the domain to search in.</param>
        /// <returns>The <see cref="ADComputer"/> object representing the account for the 
        /// computer with the specified name.</returns>
        private static ADComputer GetComputerFromFilter(string filter, string domainName)
        {
            ADComputer result = null;

            using (AuditedBlock block = new AuditedBlock(new ActiveDirectoryOperation("ADComputer.GetComputerFromFilter"),
                traceOperation: false, preventEntryExitLogging: false
            ))
            {
                // With no domain name the search goes to the Global Catalog, and with a domain
                // name it goes to that domain over LDAP. The two branches load the computer
                // differently, so a change to one branch does not carry over to the other.
                if (domainName.IsNullOrWhiteSpace())
                {
                    block.WriteLine("Querying Global Catalog for the computer matching filter '{0}'...", filter);

                    ADSearchConfiguration config = ADSearchConfiguration.GlobalCatalog;

                    using (DirectoryEntry entry = ActiveDirectoryUtilities.BuildEntry(config.GetRootPath(domainName, block)))
                    {
                        // Only the distinguished name is requested from the Global Catalog. The
                        // full set of properties is then read by binding to that DN, because a
                        // Global Catalog result need not carry every attribute this class
                        // populates.
                        string[] propertiesToLoad = new string[] { "distinguishedName" };

                        using (DirectorySearcher searcher = new DirectorySearcher(entry, filter, propertiesToLoad, SearchScope.Subtree))
                        {
                            SearchResult searchResult = searcher.FindOneWithRetry(config);
                            if (searchResult != null)
                            {
                                // An empty DN on a match is logged and leaves the result null, so
                                // the caller gets the same null as for no match at all.
                                string distinguishedName = searchResult.GetPropertyValue<string>(propertiesToLoad[0]);
                                if (!distinguishedName.IsNullOrWhiteSpace())
                                {
                                    result = GetComputerFromDistinguishedName(distinguishedName);
                                }
                                else
                                {
                                    block.WriteLine("ERROR: A match was found by the filter by the Distinguished Name was empty");
                                }
                            }
                        }
                    }
                }
                else
                {
                    block.WriteLine("Querying Active Directory for the computer matching filter '{0}' in domain '{1}'...",
                              filter, domainName);

                    ADSearchConfiguration config = ADSearchConfiguration.LDAP;

                    using (DirectoryEntry entry = ActiveDirectoryUtilities.BuildEntry(config.GetRootPath(domainName, block)))
                    {
                        // In the domain-specific branch, the search result itself carries every
                        // property the class declares, so no second bind by DN is needed.
                        string[] propertiesToLoad = GetPropertiesToLoad();
                        using (DirectorySearcher searcher = new DirectorySearcher(entry, filter, propertiesToLoad))
                        {
                            SearchResult searchResult = searcher.FindOneWithRetry(config);
                            if (searchResult != null)
                            {
                                result = new ADComputer(searchResult);
                            }
                        }
                    }
                }

                if (result != null)
                {
                    block.WriteLine("Found computer '{0}'", result.FullDescription);
                }
                else
                {
                    block.WriteLine("Failed to locate the computer");
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the <see cref="ADComputer"/> object representing the computer with the 
        /// specified distinguished name.
        /// </summary>
        /// <param name="distinguishedName">The distinguished name of the computer to load.</param>
        /// <returns>The <see cref="ADComputer"/> object representing the account for the 
        /// computer with the specified name.</returns>
        public static ADComputer GetComputerFromDistinguishedName(string distinguishedName)
        {
            ADComputer result = null;

            using (AuditedBlock block = new AuditedBlock(new ActiveDirectoryOperation("ADComputer.GetComputerFromDistinguishedName"),
                traceOperation: false, preventEntryExitLogging: false
            ))
            {
                // A null or whitespace DN returns null without logging or querying anything.
                if (!distinguishedName.IsNullOrWhiteSpace())
                {
                    block.WriteLine("Loading computer from DN '{0}'", distinguishedName);

                    // The ADComputer is built while the entry is still open, because the entry is
                    // disposed when the using block ends and the properties must already have been
                    // read into the object by then.
                    using (DirectoryEntry entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName(distinguishedName))
                    {
                        result = new ADComputer(entry);
                    }

                    if (result != null)
                    {
                        block.WriteLine("Computer '{0}' was found", result.FullDescription);
                    }
                    else
                    {
                        block.WriteLine("Failed to locate the computer");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets an array of strings that indicates the names of the properties that 
        /// should be loaded by reflecting over the properties of this class instance.
        /// </summary>
        /// <returns>An array of <see cref="string"/> containing the names of the properties.</returns>
        internal static string[] GetPropertiesToLoad()
        {
            return typeof(ADComputer).GetPropertiesToLoad();
        }


        /// <summary>
        /// Finds or creates a service connection point object in the Active Directory on 
        /// behalf of the computer account represented by this <see cref="ADComputer"/> 
        /// instance.
        /// </summary>
        /// <param name="name">The name of the service connection point.</param>
        /// <param name="productIdentifier">The <see cref="System.Guid"/> that should be 
        /// included in the keywords on service connection point.</param>
        /// <param name="binding">The binding string to include on the SCP.</param>
        /// <param name="createIfMissing">A boolean indicating whether a new service 
        /// connection point should be created on the computer if it does not already exist. 
        /// If this is set to false and the computer account does not already have the 
        /// specified service connection point then it will not be created.</param>
        /// <returns>The <see cref="Guid"/> allocated to the service connection point 
        /// in the Active Directory. If the SCP was not found then an empty guid will 
        /// be returned.</returns>
        public Guid ManageServiceConnectionPoint(string name, Guid productIdentifier, string binding, bool createIfMissing)
        {
            Guid objectGuid = Guid.Empty;

            using (AuditedBlock block = new AuditedBlock(new ActiveDirectoryOperation("ADComputer.ManageServiceConnectionPoint"),
               traceOperation: false, preventEntryExitLogging: false))
            {
                using (DirectoryEntry entry = this.GetDirectoryEntry())
                {
                    // Child entries are looked up by relative name, so the SCP name must be
                    // prefixed with "CN=". For example a name of "MyService" is searched for as
                    // "CN=MyService".
                    string nameToLookFor = "CN=" + name;
                    DirectoryEntry scp = null;

                    bool createdNew = false;

                    // Find throws when no child with that name exists, so that exception is
                    // swallowed and scp stays null, which is then treated as "not found".
                    try
                    {
                        scp = entry.Children.Find(nameToLookFor);
                    }
                    catch (DirectoryServicesCOMException ex)
                    {
                        if (ex.ErrorCode != NO_SUCH_OBJECT_ERROR)
                        {
                            throw;
                        }
                    }

                    if (scp != null)
                    {
                        block.WriteLine("Found existing SCP '{0}'", scp.Name);
                    }
                    else if (createIfMissing)
                    {
                        block.WriteLine("Creating missing SCP '{0}'...", nameToLookFor);
                        // The new child exists only locally until CommitChanges is called further
                        // down. createdNew records that the entry is new, so the clearing step
                        // below skips it because it has no values to clear yet.
                        scp = entry.Children.Add(nameToLookFor, SCP_SCHEMA_CLASS_NAME);
                        createdNew = true;
                    }
                    else
                    {
                        block.WriteLine("WARNING: SCP '{0}' is missing", nameToLookFor);
                    }

                    if (scp != null)
                    {
                        try
                        {
                            block.WriteLine("Updating properties on the SCP...");

                            // An existing SCP has its three attributes cleared before they are
                            // rewritten. Without this step each call would append another keyword,
                            // binding and DNS name instead of replacing the old ones.
                            if (!createdNew)
                            {
                                scp.Properties["keywords"].Clear();
                                scp.Properties["serviceBindingInformation"].Clear();
                                scp.Properties["serviceDNSName"].Clear();
                            }


                            // The "D" format writes the GUID as 32 hex digits separated by hyphens,
                            // with no braces, and that text is the keyword stored on the SCP.
                            string productIdAsString = productIdentifier.ToString("D");

                            scp.Properties["keywords"].Add(productIdAsString);
                            scp.Properties["serviceBindingInformation"].Add(binding);
                            // DNSHostName can be null when that attribute was not populated on the
                            // computer account, and a null value is not written to serviceDNSName.
                            if (DNSHostName != null)
                            {
                                scp.Properties["serviceDNSName"].Add(DNSHostName);
                            }
                            // The attributes are committed first so that the entry exists in the
                            // directory before its security descriptor is changed below.
                            scp.CommitChanges();

                            block.WriteLine("The SCP was successfully updated with the following properties:");
                            // Each logged value reads index 0 (serviceDNSName reads Value, which is
                            // null when nothing was written), which assumes the commit left exactly
                            // the single value that was just added.
                            block.WriteLine("  - keywords: {0}", scp.Properties["keywords"][0]);
                            block.WriteLine("  - serviceBindingInformation: {0}", scp.Properties["serviceBindingInformation"][0]);
                            block.WriteLine("  - serviceDNSName: {0}", scp.Properties["serviceDNSName"].Value);

                            // The access rule depends on createIfMissing and not on createdNew, so an
                            // existing SCP also gets the rule added again on every call made with
                            // createIfMissing set to true.
                            if (createIfMissing)
                            {
                                block.WriteLine("Creating access rule on the SCP...");

                                // The computer account is given full control of its own SCP, using the
                                // domain and sAMAccountName of this account as the NTAccount.
                                ActiveDirectoryAccessRule rule = new ActiveDirectoryAccessRule(
                                    new NTAccount(DomainName, AccountName),
                                     ActiveDirectoryRights.GenericAll, AccessControlType.Allow);
                                scp.ObjectSecurity.AddAccessRule(rule);
                                scp.CommitChanges();

                                block.WriteLine("The SCP was successfully updated with a 'Full Permissions' rule for the computer");
                            }

                            // objectGUID is read back after the commit because the directory server
                            // assigns it. If the property is empty the method returns Guid.Empty,
                            // which callers cannot tell apart from "SCP not found".
                            byte[] guidBytes = scp.GetPropertyValue<byte[]>("objectGUID");
                            if (!guidBytes.IsNullOrEmpty())
                            {
                                objectGuid = new Guid(guidBytes);
                            }

                        }
                        finally
                        {
                            // The SCP was obtained from Find or Add rather than from the using
                            // statement, so it has to be disposed explicitly here.
                            scp.DisposeWithoutException();
                            scp = null;
                        }
                    }
                }
            }

            return objectGuid;
        }

        /// <summary>
        /// Deletes a service connection point object in the Active Directory 
        /// if the computer has one that matches the specified name.
        /// </summary>
        /// <param name="name">The name of the service connection point to delete.</param>
        public void DeleteServiceConnectionPoint(string name)
        {
            using (AuditedBlock block = new AuditedBlock(new ActiveDirectoryOperation("ADComputer.DeleteServiceConnectionPoint"),
                traceOperation: false, preventEntryExitLogging: false))
            {
                using (DirectoryEntry entry = this.GetDirectoryEntry())
                {
                    string nameToLookFor = "CN=" + name;
                    DirectoryEntry scp = null;

                    // A missing child makes Find throw, and that exception is swallowed. The
                    // method therefore does nothing and reports no error when there is no such
                    // SCP.
                    try
                    {
                        scp = entry.Children.Find(nameToLookFor);
                    }
                    catch (DirectoryServicesCOMException ex)
                    {
                        if (ex.ErrorCode != NO_SUCH_OBJECT_ERROR)
                        {
                            throw;
                        }
                    }

                    // The finally block disposes the SCP even when DeleteTree throws, but the
                    // exception itself is not caught and still reaches the caller.
                    try
                    {
                        if (scp != null)
                        {
                            block.WriteLine("Deleting SCP '{0}'...", scp.Name);
                            // DeleteTree removes the SCP together with any child objects beneath
                            // it, not just the single entry.
                            scp.DeleteTree();
                        }
                    }
                    finally
                    {
                        if (scp != null)
                        {
                            scp.DisposeWithoutException();
                            scp = null;
                        }
                    }
                }
            }
        }
    }
}
