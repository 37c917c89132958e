using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using System.Text;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    /// <summary>
    /// Provides convenience methods relating to the loaded APIs.
    /// </summary>
    public static class EnumExtensions
    {      
        /// <summary>
        /// Gets the English name of the value.
        /// Should only be used for debugging and diagnostics: it may not be localised to the user's culture.
        /// </summary>
        /// <param name="value">The query mode.</param>
        /// <returns>The English name.</returns>
        public static string ToEnglishName(this ADSearchConfiguration.QueryMode value)
        {
            // Any value outside the four named members, including Unknown, falls through to
            // "<Unknown>".
            switch(value)
            {
                case ADSearchConfiguration.QueryMode.Custom:
                    return nameof(ADSearchConfiguration.QueryMode.Custom);

                case ADSearchConfiguration.QueryMode.GlobalCatalog:
                    return nameof(ADSearchConfiguration.QueryMode.GlobalCatalog);

                case ADSearchConfiguration.QueryMode.LDAP:
                    return nameof(ADSearchConfiguration.QueryMode.LDAP);

                case ADSearchConfiguration.QueryMode.QueryAllKnownDomains:
                    return nameof(ADSearchConfiguration.QueryMode.QueryAllKnownDomains);

                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// Gets the English name of the value.
        /// Should only be used for debugging and diagnostics: it may not be localised to the user's culture.
        /// </summary>
        /// <param name="value">The server roles.</param>
        /// <returns>The English name.</returns>
        public static string ToEnglishName(this ExchangeServerRoles value)
        {
            // Stays "<Unknown>" for zero, and also when no named role's bits are all present. For
            // example, a value of 8 matches no role.
            string combinedName = "<Unknown>";

            if(ExchangeServerRoles.Unknown != value)
            {
                // Names are added in the order of the calls below, not in numeric order. For
                // example, 6 (MailboxRole | ClientAccessRole) gives "ClientAccessRole |
                // MailboxRole".
                StringBuilder combinedBuilder = new StringBuilder();

                combinedBuilder.AddRoleIfSet(value, ExchangeServerRoles.ClientAccessRole, nameof(ExchangeServerRoles.ClientAccessRole));
                combinedBuilder.AddRoleIfSet(value, ExchangeServerRoles.EdgeTransportRole, nameof(ExchangeServerRoles.EdgeTransportRole));
                combinedBuilder.AddRoleIfSet(value, ExchangeServerRoles.FrontEndTransportRole, nameof(ExchangeServerRoles.FrontEndTransportRole));
                combinedBuilder.AddRoleIfSet(value, ExchangeServerRoles.HubTransportRole, nameof(ExchangeServerRoles.HubTransportRole));
                combinedBuilder.AddRoleIfSet(value, ExchangeServerRoles.MailboxRole, nameof(ExchangeServerRoles.MailboxRole));
                combinedBuilder.AddRoleIfSet(value, ExchangeServerRoles.UnifiedMessagingRole, nameof(ExchangeServerRoles.UnifiedMessagingRole));

                if(0 != combinedBuilder.Length)
                {
                    combinedName = combinedBuilder.ToString();
                }
            }

            return combinedName;
        }
        
        /// <summary>
        /// Adds the role name to the combined set, if the role is present.
        /// </summary>
        /// <param name="combinedName">The string builder containing the cumulative list of roles</param>
        /// <param name="value">The flags describing the current roles.</param>
        /// <param name="role">The specific flag to try adding the name of.</param>
        /// <param name="roleName">The name to add, if present.</param>
         private static void AddRoleIfSet(this StringBuilder combinedName, ExchangeServerRoles value, ExchangeServerRoles role, string roleName)
        {
            // HasFlag needs every bit of the role to be set. FrontEndTransportRole is 0x4001, so
            // it matches only when both 0x4000 and 1 are present.
            if(value.HasFlag(role))
            {
                // The separator goes only between names, so the result never starts or ends with "
                // | ".
                if(0 != combinedName.Length)
                {
                    combinedName.Append(" | ");
                }

                combinedName.Append(roleName);
            }
        }

        /// <summary>
        /// Gets the English name of the value.
        /// Should only be used for debugging and diagnostics: it may not be localised to the user's culture.
        /// </summary>
        /// <param name="value">The type of identity.</param>
        /// <returns>The English name.</returns>
        public static string ToEnglishName(this IdentityType value)
        {
            // Unknown and any undefined numeric value both give "<Unknown>".
            switch(value)
            {
                case IdentityType.MailProperty:
                    return nameof(IdentityType.MailProperty);

                case IdentityType.PrimarySMTPAddress:
                    return nameof(IdentityType.PrimarySMTPAddress);

                case IdentityType.SecondarySMTPAddress:
                    return nameof(IdentityType.SecondarySMTPAddress);

                case IdentityType.UserPrincipalName:
                    return nameof(IdentityType.UserPrincipalName);

                default:
                    return "<Unknown>";
            }
        }
    }
}
