/*
 * Represents an Exchange server found in Active Directory or in the local registry. It derives
 * Version and Product from the directory serial number, or takes them straight from registry
 * values. Directory lookups run inside AuditedBlock scopes, which log every step. The LDAP, Global
 * Catalog and all-known-domains search modes all search under the configuration naming context.
 * The Global Catalog path fetches only distinguished names and then reloads the chosen object in
 * full by its DN. The static registry path tries the newest registry layout first and builds a
 * server from the role subkeys it finds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
  [System.Diagnostics.DebuggerDisplay("ExchangeServer: {Product} ({Version})")]
  public class ExchangeServer : ADObjectBase
  {
    /// <summary>
    /// Parsing runs after the base constructor, so the serial number is parsed into Version and
    /// Product from whatever value SerialNumber holds by then.
    /// </summary>
    internal ExchangeServer(SearchResult result)
      : base(result)
    {
      this.SetVersionFromSerialNumber();
    }

    internal ExchangeServer(DirectoryEntry entry)
      : base(entry)
    {
      this.SetVersionFromSerialNumber();
    }

    /// <summary>
    /// Used only for servers read from the local registry. There is no directory object behind
    /// them, so the object GUID is Guid.Empty and Version comes straight from the registry value.
    /// </summary>
    private ExchangeServer(Version version, ExchangeServerRoles roles, DomainInfo domain)
      : base(Guid.Empty, domain)
    {
      this.SetVersion(version);
      this.Roles = roles;
    }

    /// <summary>
    /// Raw text from which ParseSerialNumber derives Version; see SERIAL_NUMBER_REGEX for the
    /// layout it must match.
    /// </summary>
    [ActiveDirectoryField("serialnumber", "Serial-Number", ActiveDirectoryFieldFlags.AutoPopulate)]
    public string SerialNumber
    {
      get;
      private set;
    }

    public Version Version
    {
      get;
      private set;
    }

    public ExchangeServerProduct Product
    {
      get;
      private set;
    }

    [ActiveDirectoryField("msExchCurrentServerRoles", "ms-Exch-Current-ServerRoles",
      ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.UseCustomSetHandler | ActiveDirectoryFieldFlags.ExchangeSpecific)]
    public ExchangeServerRoles Roles
    {
      get;
      private set;
    }

    [ActiveDirectoryField("networkAddress", "Network-Address",
      (ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.UseCustomSetHandler | ActiveDirectoryFieldFlags.MultiValueProperty))]
    public ReadOnlyCollection<string> NetworkAddress
    {
      get;
      private set;
    }

    public string TcpIpAddress
    {
      get;
      private set;
    }

    /// <summary>
    /// Gives the base class the first try. Only when it does not set the value are networkAddress
    /// and msExchCurrentServerRoles handled here. Both of those branches report true even when the
    /// value has an unexpected type, so the base class never treats them as unhandled.
    /// </summary>
    protected override bool SetPropertyValue(ActiveDirectoryFieldAttribute field, object value)
    {
      bool setValue = base.SetPropertyValue(field, value);

      if (setValue == false)
      {
        if (field != null)
        {
          if (field.DisplayName.Equals("networkAddress", StringComparison.OrdinalIgnoreCase))
          {
            // A non-enumerable value leaves NetworkAddress and TcpIpAddress unchanged.
            if (value is System.Collections.IEnumerable enumerable)
            {
              List<string> addresses = new List<string>();

              foreach (object addr in enumerable)
              {
                string address = Convert.ToString(addr);
                addresses.Add(address);
                // The match is case-insensitive. If several entries carry the prefix, the last one
                // wins for TcpIpAddress, and every entry is still kept in NetworkAddress.
                if (address.StartsWith(NETWORK_ADDRESS_TCP_IP, StringComparison.OrdinalIgnoreCase))
                {
                  // Skips the prefix plus one separator character, so "ncacn_ip_tcp:mail01" yields
                  // "mail01".
                  this.TcpIpAddress = address.Substring(NETWORK_ADDRESS_TCP_IP.Length + 1);
                }
              }

              this.NetworkAddress = addresses.AsReadOnly();
            }

            setValue = true;
          }
          else if (field.DisplayName.Equals("msExchCurrentServerRoles", StringComparison.OrdinalIgnoreCase))
          {
            // A role mask is cast only when it arrives boxed as an int; any other type, including
            // null, is recorded as Unknown.
            if (value is int)
            {
              this.Roles = (ExchangeServerRoles)value;
            }
            else
            {
              this.Roles = ExchangeServerRoles.Unknown;
            }
            setValue = true;
          }
        }
      }

      return setValue;
    }

    private void SetVersionFromSerialNumber()
    {
      Version version = ParseSerialNumber(this.SerialNumber);
      this.SetVersion(version);
    }

    /// <summary>
    /// Product is always derived from the same Version, so the two properties never disagree.
    /// </summary>
    private void SetVersion(Version version)
    {
      this.Version = version;
      this.Product = version.GetExchangeServerProduct();
    }

    /// <summary>
    /// The fallback text is passed to the formatting helper for the case where the version does not
    /// map to a known product.
    /// </summary>
    public string GetDescription()
    {
      return this.Version.GetExchangeServerDescription("Unknown Exchange Server");
    }

    /// <summary>
    /// Resolves the name to a computer account, builds an LDAP filter on the msExchExchangeServer
    /// category, and searches in the domain reported for that account. The domainName argument is
    /// used only when that account reports no domain. Returns null when the computer is not found
    /// or no server matches.
    /// </summary>
    public static ExchangeServer GetExchangeServer(string serverName, ADSearchConfiguration config = null, string domainName = null)
    {
      if (serverName.IsNullOrWhiteSpace() == true)
      {
        throw new ArgumentNullException("serverName");
      }

      ExchangeServer server = null;

      using (AuditedBlock auditedBlock = new AuditedBlock(new ActiveDirectoryOperation("ExchangeServer.GetExchangeServer"), false))
      {
        string cfgStr = "<not set>", domainStr = "<not set>";

        if (config != null)
        {
          cfgStr = config.Mode.ToEnglishName();
        }
        if (domainName != null)
        {
          domainStr = domainName;
        }

        auditedBlock.WriteLine("Locate server '{0}'; config = {1}, domain = {2}", serverName, cfgStr, domainStr);

        DomainObjectDetails details = DomainObjectDetails.GetObjectDetails(serverName, DomainObjectDetails.ObjectType.Computer);

        if (details != null)
        {
          // Computer account names end in "$"; the Exchange server object's name attribute does
          // not, so the suffix is trimmed before it is used in the filter.
          string accountName = details.ObjectName.RemoveTrailing("$", false);

          // The name is escaped because it comes from outside the code and is placed directly
          // inside the filter text.
          string filter = "(&(objectCategory=msExchExchangeServer)(name=" + EscapeLdapFilterValue(accountName) + "))";

          string dnsDomain = details.DomainName.OrIfNullOrWhiteSpace(domainName);

          server = GetExchangeServerFromFilter(filter, config, dnsDomain);
        }
      }

      return server;
    }

    /// <summary>
    /// Escapes the LDAP filter special characters as backslash plus two hex digits.
    /// </summary>
    private static string EscapeLdapFilterValue(string value)
    {
      if (value == null)
      {
        return null;
      }

      // The backslash is replaced first; otherwise the backslashes added by the later replacements
      // would be escaped a second time.
      return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
    }

    /// <summary>
    /// Dispatches on the search mode; a null config means LDAP. Any exception is handed to the
    /// audited block and the method returns null, so callers only ever see a server or null.
    /// </summary>
    private static ExchangeServer GetExchangeServerFromFilter(
      string filter,
      ADSearchConfiguration config,
      string domainName)
    {
      ExchangeServer server = null;

      ActiveDirectoryOperation opDetails = new ActiveDirectoryOperation("ExchangeServer.GetExchangeServerFromFilter");

      using (var auditedBlock = new AuditedBlock(opDetails))
      {

        try
        {
          ADSearchConfiguration configSettings = (config != null) ? config : ADSearchConfiguration.LDAP;

          if (configSettings.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
          {
            auditedBlock.WriteLine("Querying all known domains...", filter);

            var domains = ActiveDirectoryUtilities.GetKnownDomains(false);

            if (domains != null)
            {
              ADSearchConfiguration innerConfig = ADSearchConfiguration.LDAP;
              // Domains that resolve to the same configuration root would give the same result, so
              // each root is searched at most once. The loop stops at the first domain that yields
              // a server.
              var foundRoots = new List<string>();

              foreach (var domain in domains)
              {
                try
                {
                  string searchRootPath = innerConfig.GetRootPath(domain, ADSearchConfiguration.ConvertDomainNameMode.ConvertToConfigurationNamingContext, auditedBlock);

                  if ((searchRootPath != null) && (!foundRoots.Contains(searchRootPath)))
                  {
                    server = GetExchangeServerFromFilter(filter, searchRootPath, auditedBlock);
                    if (server != null)
                    {
                      break;
                    }
                    else
                    {
                      foundRoots.Add(searchRootPath);
                    }
                  }
                }
                catch (Exception innerEx)
                {
                  // A failing domain is logged and skipped, so one unreachable domain does not end
                  // the search of the others.
                  ApplicationLog.WriteFrameworkException(innerEx, opDetails);
                }
              }
            }
          }
          else if (configSettings.Mode == ADSearchConfiguration.QueryMode.GlobalCatalog)
          {
            auditedBlock.WriteLine("Querying Global Catalog for the server matching filter '{0}'...", filter);

            using (var entry = ActiveDirectoryUtilities.BuildEntry(configSettings.GetRootPath(domainName, ADSearchConfiguration.ConvertDomainNameMode.ConvertToConfigurationNamingContext, auditedBlock)))
            {
              // Only the DN is fetched here; the full object is loaded later by its DN.
              string[] properties = new string[] { "distinguishedName" };

              using (var searcher = new DirectorySearcher(entry, filter, properties, SearchScope.Subtree))
              {
                string dn = null;

                using (var results = searcher.FindAllWithRetry(0, config))
                {
                  if (results.IsNullOrEmpty() == false)
                  {
                    // With several matches, the preferred one is the first whose DN domain equals
                    // the requested domain, resolved, or the current user's domain when none was
                    // given. For example, if matches sit in corp.example and lab.example and
                    // corp.example was asked for, the corp.example DN is chosen.
                    if (results.Count != 1)
                    {
                      if (domainName.IsNullOrWhiteSpace())
                      {
                        domainName = ActiveDirectoryUtilities.CurrentUserDomainName;
                      }
                      else
                      {
                        domainName = ActiveDirectoryUtilities.GetResolvedDomainName(domainName, false);
                      }

                      auditedBlock.WriteLine("WARNING: There are {0} objects that match the filter; looking for best match...", results.Count);

                      foreach (SearchResult result in results)
                      {
                        string itemDn = result.GetPropertyValue<string>(properties[0]);

                        auditedBlock.WriteLine("  => {0}", itemDn);

                        if (dn == null)
                        {
                          string itemDomainNme = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(itemDn);

                          if (domainName.Equals(itemDomainNme, StringComparison.OrdinalIgnoreCase))
                          {
                            dn = itemDn;
                          }
                        }
                      }

                      if (dn == null)
                      {
                        auditedBlock.WriteLine("WARNING: No suitable match found; using first returned match");
                      }
                    }

                    // Covers both a single match and several matches with no domain match; in
                    // either case the first result is used.
                    if (dn == null)
                    {
                      dn = results[0].GetPropertyValue<string>(properties[0]);
                    }
                  }
                }

                if (!String.IsNullOrWhiteSpace(dn))
                {
                  // false means the by-DN load writes no separate entry and exit records, so it
                  // nests quietly inside this operation's log.
                  server = GetExchangeServerFromDistinguishedName(dn, false);
                }
                else
                {
                  auditedBlock.WriteLine("No server was found matching the filter");
                }
              }
            }
          }
          else
          {
            // Plain LDAP: one search under the configuration root of the given domain, or the
            // default domain.
            string searchRootPath = configSettings.GetRootPath(domainName, ADSearchConfiguration.ConvertDomainNameMode.ConvertToConfigurationNamingContext, auditedBlock);

            server = GetExchangeServerFromFilter(filter, searchRootPath, auditedBlock);
          }
        }
        catch (Exception ex)
        {
          auditedBlock.HandleFrameworkException(ex);
        }
      }

      return server;
    }

    /// <summary>
    /// Takes the first match found under the root. With a null property list, all attributes are
    /// loaded, so the new server is fully populated.
    /// </summary>
    private static ExchangeServer GetExchangeServerFromFilter(
      string filter,
      string searchRootPath,
      AuditedBlock auditedBlock)
    {
      ExchangeServer server = null;
      auditedBlock.WriteLine("Querying Active Directory for Exchange Server matching filter '{0}' in root path '{1}'...", filter, searchRootPath);

      using (var entry = ActiveDirectoryUtilities.BuildEntry(searchRootPath))
      {
        using (var searcher = new DirectorySearcher(entry, filter, null, SearchScope.Subtree))
        {
          SearchResult result = searcher.FindOneWithRetry();

          if (result != null)
          {
            server = new ExchangeServer(result);
          }
        }

        if (server != null)
        {
          ReportFoundServer(server, auditedBlock, true);
        }
        else
        {
          auditedBlock.WriteLine("Failed to locate the server");
        }
      }

      return server;
    }

    public static ExchangeServer GetExchangeServerFromDistinguishedName(string distinguishedName)
    {
      return GetExchangeServerFromDistinguishedName(distinguishedName, true);
    }

    /// <summary>
    /// A blank DN logs nothing further and returns null.
    /// </summary>
    private static ExchangeServer GetExchangeServerFromDistinguishedName(string distinguishedName, bool recordEntryExit)
    {
      ExchangeServer server = null;

      using (AuditedBlock auditedBlock = new AuditedBlock(new ActiveDirectoryOperation("ExchangeServer.GetExchangeServerFromDistinguishedName", recordEntryExit), false))
      {
        if (!distinguishedName.IsNullOrWhiteSpace())
        {
          auditedBlock.WriteLine("Loading Exchange Server from DN '{0}'...", distinguishedName);

          using (var entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName(distinguishedName))
          {
            server = new ExchangeServer(entry);
          }

          if (server != null)
          {
            ReportFoundServer(server, auditedBlock, false);
          }
          else
          {
            auditedBlock.WriteLine("Failed to load the server");
          }
        }
      }
      return server;
    }

    /// <summary>
    /// Tries the newest registry layout first, then the older ones, and keeps the first key that
    /// yields a server, so a machine with several layouts reports the newest one.
    /// </summary>
    public static ExchangeServer GetFromLocalRegistry()
    {
      using (AuditedBlock auditedBlock = new AuditedBlock(new ActiveDirectoryOperation("ExchangeServer.GetFromLocalRegistry"), false))
      {
        ExchangeServer server = null;

        if (server == null)
        {
          using (RegistryKeyEx key = GetRegistryKey(ExchangeServerProduct.ExchangeServer2013))
          {
            server = GetExchangeServer(key);
          }
        }

        if (server == null)
        {
          using (RegistryKeyEx key = GetRegistryKey(ExchangeServerProduct.ExchangeServer2010))
          {
            server = GetExchangeServer(key);
          }
        }

        if (server == null)
        {
          using (RegistryKeyEx key = GetRegistryKey(ExchangeServerProduct.ExchangeServer2007))
          {
            server = GetExchangeServer(key);
          }
        }

        if (server != null)
        {
          if (server.Version != null)
          {
            string description = server.GetDescription();
            auditedBlock.WriteLine("Found local {0} (v{1})", description, server.Version);
          }
          else
          {
            auditedBlock.WriteLine("Found local server (unknown version)");
          }
        }

        return server;
      }
    }

    /// <summary>
    /// The 2016 and 2019 products share the 2013 registry root. Any other product gets null, which
    /// GetExchangeServer treats as "not installed".
    /// </summary>
    private static RegistryKeyEx GetRegistryKey(ExchangeServerProduct product)
    {
      switch (product)
      {
        case ExchangeServerProduct.ExchangeServer2007:
          return RegistryKeyEx.OpenKey(OpenRegistryKeyOption.ReadOnly, RegistryHive.LocalMachine, Constants.EXCHANGE_SERVER_2007_ROOT_REGISTRY_KEY_NAME);

        case ExchangeServerProduct.ExchangeServer2010:
          return RegistryKeyEx.OpenKey(OpenRegistryKeyOption.ReadOnly, RegistryHive.LocalMachine, Constants.EXCHANGE_SERVER_2010_ROOT_REGISTRY_KEY_NAME);

        case ExchangeServerProduct.ExchangeServer2013:
        case ExchangeServerProduct.ExchangeServer2016:
        case ExchangeServerProduct.ExchangeServer2019:
          return RegistryKeyEx.OpenKey(OpenRegistryKeyOption.ReadOnly, RegistryHive.LocalMachine, Constants.EXCHANGE_SERVER_2013_ROOT_REGISTRY_KEY_NAME);
      }
      return null;
    }

    /// <summary>
    /// Builds a server only if at least one recognised role subkey has a ConfiguredVersion value.
    /// Roles are combined from every recognised subkey, while the version comes from the first one
    /// that has a value. A malformed version string throws, is logged, and yields null.
    /// </summary>
    private static ExchangeServer GetExchangeServer(RegistryKeyEx key)
    {
      ExchangeServer server = null;

      if (key != null)
      {
        try
        {
          Version version = null;
          ExchangeServerRoles roles = ExchangeServerRoles.Unknown;
          ReadOnlyCollection<string> subKeys = key.EnumerateSubKeys();

          if (subKeys != null)
          {
            foreach (string subKey in subKeys)
            {
              ExchangeServerRoles role = GetRoleFromSubKeyName(subKey);

              if (role != ExchangeServerRoles.Unknown)
              {
                roles |= role;

                if (version == null)
                {
                  using (var innerKey = key.OpenSubKey(subKey, false))
                  {
                    string configVer = innerKey.GetValue<string>("ConfiguredVersion", null);

                    if (configVer != null)
                    {
                      version = new Version(configVer);
                    }
                  }
                }
              }
            }
          }

          if (version != null)
          {
            // The domain is the local computer's domain, marked as already resolved, because the
            // server is this machine.
            DomainInfo domain = new DomainInfo(ActiveDirectoryUtilities.CurrentComputerDomainName, true);
            server = new ExchangeServer(version, roles, domain);
          }
        }
        catch (Exception ex)
        {
          ApplicationLog.WriteFrameworkException(ex);
        }
      }
      return server;
    }

    /// <summary>
    /// Matches subkey names to role flags, ignoring case. Unrecognised or blank names return
    /// Unknown, so the caller skips them.
    /// </summary>
    private static ExchangeServerRoles GetRoleFromSubKeyName(string name)
    {
      ExchangeServerRoles role = ExchangeServerRoles.Unknown;

      if (!name.IsNullOrWhiteSpace())
      {
        if (name.Equals("ClientAccessRole", StringComparison.OrdinalIgnoreCase))
        {
          role = ExchangeServerRoles.ClientAccessRole;
        }
        else if (name.Equals("EdgeTransportRole", StringComparison.OrdinalIgnoreCase))
        {
          role = ExchangeServerRoles.EdgeTransportRole;
        }
        else if (name.Equals("FrontEndTransportRole", StringComparison.OrdinalIgnoreCase))
        {
          role = ExchangeServerRoles.FrontEndTransportRole;
        }
        else if (name.Equals("HubTransportRole", StringComparison.OrdinalIgnoreCase))
        {
          role = ExchangeServerRoles.HubTransportRole;
        }
        else if (name.Equals("MailboxRole", StringComparison.OrdinalIgnoreCase))
        {
          role = ExchangeServerRoles.MailboxRole;
        }
        else if (name.Equals("UnifiedMessagingRole", StringComparison.OrdinalIgnoreCase))
        {
          role = ExchangeServerRoles.UnifiedMessagingRole;
        }
      }

      return role;
    }

    /// <summary>
    /// Always searches over LDAP in the configuration naming context of the given domain, or the
    /// current user's domain when none is given. Returns null when the search returns no collection
    /// or an exception occurs, and an empty list when the search succeeds but finds nothing.
    /// </summary>
    public static List<ExchangeServer> GetExchangeServers(string domainName = null)
    {
      List<ExchangeServer> list = null;

      using (AuditedBlock auditedBlock = new AuditedBlock(new ActiveDirectoryOperation("ExchangeServer.GetExchangeServers"), false))
      {
        try
        {
          if (!domainName.IsNullOrWhiteSpace())
          {
            auditedBlock.WriteLine("Querying Active Directory for all Exchange Servers in domain '{0}'...", domainName);
          }
          else
          {
            auditedBlock.WriteLine("Querying Active Directory for all Exchange Servers in the current user's domain...");
          }

          ADSearchConfiguration searchConfig = ADSearchConfiguration.LDAP;

          using (var entry = ActiveDirectoryUtilities.BuildEntry(searchConfig.GetRootPath(domainName, ADSearchConfiguration.ConvertDomainNameMode.ConvertToConfigurationNamingContext, auditedBlock)))
          {
            string filter = "(objectCategory=msExchExchangeServer)";

            using (var searcher = new DirectorySearcher(entry, filter, null, SearchScope.Subtree))
            {
              using (SearchResultCollection results = searcher.FindAllWithRetry(0, searchConfig))
              {
                if (results != null)
                {
                  list = new List<ExchangeServer>();

                  foreach (SearchResult result in results)
                  {
                    ExchangeServer server = new ExchangeServer(result);
                    list.Add(server);
                    ReportFoundServer(server, auditedBlock, true);
                  }
                }
              }
            }
          }

          if (list != null)
          {
            auditedBlock.WriteLine("Found {0} server(s)", list.Count);
          }
          else
          {
            auditedBlock.WriteLine("Failed to find any servers");
          }
        }
        catch (Exception ex)
        {
          auditedBlock.HandleFrameworkException(ex);
        }
      }

      return list;
    }

    /// <summary>
    /// Returns null when the text does not match or a conversion fails. A null serial number makes
    /// Regex.Match throw, which is caught, so it also returns null. For example, "Version 15.1
    /// (Build 30845.2)" gives major 15, minor 1, build "30845", which is trimmed to 845, and
    /// revision 2, so 15.1.845.2.
    /// </summary>
    internal static Version ParseSerialNumber(string serialNumber)
    {
      Version version = null;

      try
      {
        Match match = sSerialNumberParser.Match(serialNumber);

        if (match.Success == true)
        {
          string build = match.Groups["build"].Value;
          // A five-digit build has its first digit dropped, so only the last four digits are kept;
          // builds of other lengths are used as they are.
          if (build.Length == 5)
          {
            build = build.Substring(1, 4);
          }

          int major = Convert.ToInt32(match.Groups["major"].Value);
          int minor = Convert.ToInt32(match.Groups["minor"].Value);
          int bld = Convert.ToInt32(build);
          int revision = Convert.ToInt32(match.Groups["revision"].Value);

          version = new Version(major, minor, bld, revision);
        }
      }
      catch
      {
      }
      return version;
    }

    /// <summary>
    /// Writes nothing if either argument is null. The address shown falls back to the display or
    /// common name when no TCP/IP address was found.
    /// </summary>
    private static void ReportFoundServer(ExchangeServer server, AuditedBlock auditedBlock, bool reportDN)
    {
      if ((server != null) && (auditedBlock != null))
      {
        string addr = server.TcpIpAddress.OrIfNullOrWhiteSpace(server.DisplayOrCommonName);

        if (server.Version != null)
        {
          string ver = server.Version.GetExchangeServerDescription("Unknown Exchange Server");

          if (reportDN)
          {
            auditedBlock.WriteLine("Found Exchange Server '{0}' ({1}, {2})", addr, ver, server.DistinguishedName);
          }
          else
          {
            auditedBlock.WriteLine("Found Exchange Server '{0}' ({1})", addr, ver);
          }
        }
        else
        {
          if (reportDN)
          {
            auditedBlock.WriteLine("Found Exchange Server '{0}' (Unknown Version, {1})", addr, server.DistinguishedName);
          }
          else
          {
            auditedBlock.WriteLine("Found Exchange Server '{0}' (Unknown Version)", addr);
          }
        }
      }
    }

    /// <summary>
    /// Registry roots checked under HKEY_LOCAL_MACHINE; the v15 root serves every product from 2013
    /// onward.
    /// </summary>
    private static class Constants
    {
      internal const string EXCHANGE_SERVER_2013_ROOT_REGISTRY_KEY_NAME = "Software\\Microsoft\\ExchangeServer\\v15";
      internal const string EXCHANGE_SERVER_2010_ROOT_REGISTRY_KEY_NAME = "Software\\Microsoft\\ExchangeServer\\v14";
      internal const string EXCHANGE_SERVER_2007_ROOT_REGISTRY_KEY_NAME = "Software\\Microsoft\\Exchange\\v8.0";
    }

    /// <summary>
    /// Expects letters, a major number made of digits 1 to 9, a dot and the minor number, then a
    /// parenthesised part of letters, a build number, a dot, a revision and any trailing text. The
    /// pattern is anchored only at the start.
    /// </summary>
    private const string SERIAL_NUMBER_REGEX = @"^[A-Z]+[ ]*(?<major>[1-9]+)\.(?<minor>[0-9]+)[ ]*\([A-Z]+[ ]*(?<build>[0-9]*)\.(?<revision>[0-9]*).*\)";
    /// <summary>
    /// networkAddress entries that begin with this protocol prefix carry the TCP/IP host used for
    /// TcpIpAddress.
    /// </summary>
    private const string NETWORK_ADDRESS_TCP_IP = "ncacn_ip_tcp";

    /// <summary>
    /// Built once and shared by every parse; it is case-insensitive, so the letter prefixes match
    /// in any case.
    /// </summary>
    private static readonly Regex sSerialNumberParser = new Regex(SERIAL_NUMBER_REGEX, RegexOptions.IgnoreCase | RegexOptions.Compiled);
  }
}
