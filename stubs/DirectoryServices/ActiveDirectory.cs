// Stand-in for System.DirectoryServices.ActiveDirectory (the members part 022 calls): Domain, Forest, GlobalCatalog,
// DirectoryContext, trusts and replication neighbours, read from the domain controller the stand-in's setting names
// (DirectoryServer.cs). The current user's and the computer's domain are the controller's domain; a domain is found by
// its DNS or NetBIOS name; trusts are the trustedDomain objects of the domain (forest trusts those marked
// forest-transitive); the stand-in knows one controller, so its global catalog has no replication neighbours. The
// computer's site is the one whose subnet object (CN=Subnets,CN=Sites in the configuration) holds one of its IPv4 addresses.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Novell.Directory.Ldap;

namespace System.DirectoryServices.ActiveDirectory
{
    public enum DirectoryContextType
    {
        Domain = 0,
    }

    public enum TrustDirection
    {
        Inbound = 1,
        Outbound = 2,
        Bidirectional = 3,
    }

    public enum TrustType
    {
        TreeRoot = 0,
        ParentChild = 1,
        CrossLink = 2,
        External = 3,
        Forest = 4,
        Kerberos = 5,
        Unknown = 6,
    }

    public enum ForestMode
    {
        Unknown = -1,
        Windows2000Forest = 0,
        Windows2003InterimForest = 1,
        Windows2003Forest = 2,
        Windows2008Forest = 3,
        Windows2008R2Forest = 4,
        Windows8Forest = 5,
        Windows2012R2Forest = 6,
        Windows2016Forest = 7,
    }

    public class ActiveDirectoryObjectNotFoundException : Exception
    {
        public ActiveDirectoryObjectNotFoundException(string message)
            : base(message)
        {
        }
    }

    public class DirectoryContext
    {
        /// <summary>
        /// Here contextType is dropped and the class has no ContextType; the real DirectoryContext
        /// keeps it, and the real enum also has Forest, DirectoryServer, ConfigurationSet and
        /// ApplicationPartition, which this one lacks.
        /// </summary>
        public DirectoryContext(DirectoryContextType contextType, string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class TrustRelationshipInformation
    {
        internal TrustRelationshipInformation(string source, Dictionary<string, List<object>> trust)
        {
            int attributes = DirectoryServer.First(trust, "trustAttributes") as int? ?? 0;
            SourceName = source;
            TargetName = DirectoryServer.First(trust, "trustPartner") as string;
            TrustDirection = (TrustDirection)(DirectoryServer.First(trust, "trustDirection") as int? ?? 0);
            // Only ParentChild, Forest, Kerberos or External come out here, while the real class
            // can also report TreeRoot, CrossLink and Unknown.
            TrustType = (attributes & 0x20) != 0 ? TrustType.ParentChild : (attributes & 0x8) != 0 ? TrustType.Forest
                : DirectoryServer.First(trust, "trustType") as int? == 3 ? TrustType.Kerberos : TrustType.External;
        }

        public string SourceName { get; }

        public string TargetName { get; }

        public TrustType TrustType { get; }

        public TrustDirection TrustDirection { get; }
    }

    public class TrustRelationshipInformationCollection : ReadOnlyCollectionBase
    {
        internal TrustRelationshipInformationCollection(string domain, bool forestTrusts)
        {
            using (DirectoryServer server = DirectoryServer.Open(AdsPath.Parse("LDAP://" + domain)))
            {
                string[] attributes = { "trustPartner", "trustDirection", "trustType", "trustAttributes" };
                foreach (var trust in server.Search(server.Resolve(AdsPath.Parse("LDAP://" + domain)), LdapConnection.SCOPE_SUB, "(objectClass=trustedDomain)", attributes, 0, null))
                {
                    bool forest = ((DirectoryServer.First(trust.Value, "trustAttributes") as int? ?? 0) & 0x8) != 0;
                    if (forest == forestTrusts)
                        InnerList.Add(new TrustRelationshipInformation(domain, trust.Value));
                }
            }
        }
    }

    public class ReplicationNeighbor
    {
        public string PartitionName { get; }

        public string SourceServer { get; }
    }

    public class ReplicationNeighborCollection : ReadOnlyCollectionBase
    {
    }

    public class Domain : IDisposable
    {
        private Domain(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Domain GetCurrentDomain() => GetDomain(new DirectoryContext(DirectoryContextType.Domain, null));

        public static Domain GetComputerDomain() => GetCurrentDomain();

        public static Domain GetDomain(DirectoryContext context)
        {
            string[] controller = DirectoryServer.DomainController();
            if (context.Name == null)
            {
                using (DirectoryServer server = DirectoryServer.Open(AdsPath.Parse("LDAP://")))
                    return new Domain(DirectoryServer.DnsName(server.Resolve(AdsPath.Parse("LDAP://"))));
            }
            if (DirectoryServer.DomainNames(controller).TryGetValue(context.Name, out string dns))
                return new Domain(dns);
            throw new ActiveDirectoryObjectNotFoundException("The specified domain does not exist or cannot be contacted.");
        }

        public TrustRelationshipInformationCollection GetAllTrustRelationships() => new TrustRelationshipInformationCollection(Name, false);

        public void Dispose()
        {
        }
    }

    public class Forest : IDisposable
    {
        private Forest(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public ForestMode ForestMode
        {
            get
            {
                using (DirectoryServer server = DirectoryServer.Open(AdsPath.Parse("LDAP://" + Name)))
                {
                    string configuration = server.RootDse("configurationNamingContext");
                    return (ForestMode)(DirectoryServer.First(server.Read("CN=Partitions," + configuration, "msDS-Behavior-Version"), "msDS-Behavior-Version") as int? ?? 0);
                }
            }
        }

        public static Forest GetCurrentForest()
        {
            using (DirectoryServer server = DirectoryServer.Open(AdsPath.Parse("LDAP://RootDSE")))
                return new Forest(DirectoryServer.DnsName(server.RootDse("rootDomainNamingContext")));
        }

        public TrustRelationshipInformationCollection GetAllTrustRelationships() => new TrustRelationshipInformationCollection(Name, true);

        /// <summary>
        /// The first controller from the setting is returned without checking that it is a global
        /// catalog, while the real method searches for one and throws
        /// ActiveDirectoryObjectNotFoundException when none is found.
        /// </summary>
        public GlobalCatalog FindGlobalCatalog() => new GlobalCatalog(DirectoryServer.DomainController()[0], Domain.GetCurrentDomain());

        public void Dispose()
        {
        }
    }

    public class ActiveDirectorySite
    {
        private ActiveDirectorySite(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static ActiveDirectorySite GetComputerSite()
        {
            var addresses = NetworkInterface.GetAllNetworkInterfaces().SelectMany(card => card.GetIPProperties().UnicastAddresses)
                .Where(unicast => unicast.Address.AddressFamily == AddressFamily.InterNetwork).Select(unicast => unicast.Address.GetAddressBytes()).ToList();
            using (DirectoryServer server = DirectoryServer.Open(AdsPath.Parse("LDAP://")))
            {
                string configuration = server.RootDse("configurationNamingContext");
                foreach (var subnet in server.Search("CN=Subnets,CN=Sites," + configuration, LdapConnection.SCOPE_ONE, "(objectClass=subnet)", new[] { "cn", "siteObject" }, 0, null))
                {
                    string[] network = ((string)DirectoryServer.First(subnet.Value, "cn")).Split('/');
                    byte[] prefix = IPAddress.Parse(network[0]).GetAddressBytes();
                    int bits = int.Parse(network[1]);
                    bool Holds(byte[] address) => prefix.Length == address.Length &&
                        Enumerable.Range(0, bits).All(bit => ((prefix[bit / 8] ^ address[bit / 8]) & (0x80 >> (bit % 8))) == 0);
                    if (addresses.Any(Holds) && DirectoryServer.First(subnet.Value, "siteObject") is string site)
                        return new ActiveDirectorySite(site.Substring(3, site.IndexOf(',') - 3));
                }
            }
            throw new ActiveDirectoryObjectNotFoundException("The computer is not in a site.");
        }
    }

    public class GlobalCatalog : IDisposable
    {
        internal GlobalCatalog(string name, Domain domain)
        {
            Name = name;
            Domain = domain;
        }

        public string Name { get; }

        public Domain Domain { get; }

        /// <summary>The operating system version of the computer object with this host name, if the directory holds it.</summary>
        public string OSVersion
        {
            get
            {
                using (DirectoryServer server = DirectoryServer.Open(AdsPath.Parse("LDAP://")))
                {
                    var found = server.Search(server.Resolve(AdsPath.Parse("LDAP://")), LdapConnection.SCOPE_SUB, "(&(objectClass=computer)(dNSHostName=" + Name + "))", new[] { "operatingSystemVersion" }, 1, null);
                    return found.Count > 0 ? DirectoryServer.First(found[0].Value, "operatingSystemVersion") as string : null;
                }
            }
        }

        public ReplicationNeighborCollection GetAllReplicationNeighbors() => new ReplicationNeighborCollection();

        public void Dispose()
        {
        }
    }
}
