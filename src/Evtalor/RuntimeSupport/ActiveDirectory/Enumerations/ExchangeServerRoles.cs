using System;

namespace Evtalor.RuntimeSupport.ActiveDirectory.Enumerations
{
    /// <summary>
    /// Encapsulates the roles that an Exchange server may be configured to provide.
    /// </summary>
    [Flags]
    public enum ExchangeServerRoles
    {
        /// <summary>
        /// Indicates no roles.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Indicates the Mailbox role.
        /// </summary>
        MailboxRole = 2,

        /// <summary>
        /// Indicates the Client Access role.
        /// </summary>
        ClientAccessRole = 4,

        /// <summary>
        /// Indicates the Unified Messaging role.
        /// </summary>
        UnifiedMessagingRole = 16,

        /// <summary>
        /// Indicates the Hub Transport role.
        /// </summary>
        HubTransportRole = 32,

        /// <summary>
        /// Indicates the Edge Transport role.
        /// </summary>
        EdgeTransportRole = 64,

        /// <summary>
        /// Indicates the Front-End Transport role.
        /// </summary>
        FrontEndTransportRole = 0x00004001
    }
}
