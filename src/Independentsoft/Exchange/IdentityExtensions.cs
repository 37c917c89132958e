/*
 * Converts an Exchange Identity into a UserIdentity, preferring the primary SMTP address and
 * falling back to the principal name. Null is returned for a null identity, or when both values
 * are null, empty or whitespace.
 */
using System;
using Independentsoft.Exchange;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;

namespace Independentsoft.Exchange
{
    internal static class IdentityExtensions
    {
        public static UserIdentity ToUserIdenity(this Identity identity)
        {
            UserIdentity retVal = null;

            if (identity != null)
            {
                if (!identity.PrimarySmtpAddress.IsNullOrWhiteSpace())
                {
                    retVal = new UserIdentity(IdentityType.SmtpAddress, identity.PrimarySmtpAddress);
                }
                else if (!identity.PrincipalName.IsNullOrWhiteSpace())
                {
                    retVal = new UserIdentity(IdentityType.PrincipalName, identity.PrincipalName);
                }
            }

            return retVal;
        }
    }
}
