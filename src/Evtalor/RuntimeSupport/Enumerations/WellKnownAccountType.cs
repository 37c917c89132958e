namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>Defines the type of an Active Directory domain object (or user account) which has a unique, well known RID.</summary>
    public enum WellKnownAccountType
        : int
    {
        // Uncertain cases so far:
        // Enterprise Read-only Domain Controllers has no defined RID, but this capability is not important so this is not supported.

        /// <summary>The Administrator account.</summary>
        Administrator = 1,

        /// <summary>The Guest account.</summary>
        Guest,

        /// <summary>The krbtgt account.</summary>
        krbtgt,

        /// <summary>The Domain Admins group.</summary>
        DomainAdmins,

        /// <summary>The Domain Users group.</summary>
        DomainUsers,

        /// <summary>The Domain Guests group.</summary>
        DomainGuests,

        /// <summary>The Domain Computers group.</summary>
        DomainComputers,

        /// <summary>The Domain Controllers group.</summary>
        DomainControllers,

        /// <summary>The Cert Publishers group.</summary>
        CertPublishers,

        /// <summary>The Schema Admins group.</summary>
        SchemaAdmins,

        /// <summary>The Enterprise Admins group.</summary>
        EnterpriseAdmins,

        /// <summary>The Group Policy Creator Owners group.</summary>
        GroupPolicyCreatorOwners,

        /// <summary>The RAS and IAS servers group.</summary>
        RASAndIASServers,

        /// <summary>A non-specific account or group which does not have a well known RID.</summary>
        Normal,

        /// <summary>The type is unknown.</summary>
        Unknown = 0,

        // Other names callers use for the same accounts.
        KeyDistributionCenter = krbtgt,
        GpoCreatorOwners = GroupPolicyCreatorOwners,
        RasAndIasServers = RASAndIASServers,
        NotWellKnown = Normal,

        /// <summary>A group local to a computer (not a domain account).</summary>
        LocalComputerGroup
    }
}
