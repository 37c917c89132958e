/*
 * Sorts Active Directory users by how their primary SMTP address is used and reads details back
 * from them. UpdateEmailUsage runs once per user with two dictionaries that the caller keeps
 * across all calls. An address sits in the single-use dictionary until a second distinct user
 * turns up with it, and from then on it sits in the multiple-use dictionary. The result is stored
 * in each user's Tag, which GetEmailAddressUsage reads back.
 */
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using System.Linq;
using System.Collections.Generic;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    public static partial class ADUserExtensions
    {
        internal static void UpdateEmailUsage(this ADUser user, Dictionary<string, ADUser> singleUseEmailAddresses,
                                              Dictionary<string, List<ADUser>> multipleUseEmailAddresses)
        {
            // Shared-address findings are written into this audited block.
            using (var auditedSection = new AuditedBlock(new DeploymentOperation(nameof(UpdateEmailUsage)), true, false, false))
            {
                var primarySmtpAddress = user.GetPrimarySMTPAddress();
                // A user with no primary address is tagged Unknown and added to neither
                // dictionary.
                if (string.IsNullOrEmpty(primarySmtpAddress))
                {
                    user.Tag = EmailAddressUsage.Unknown;
                    return;
                }
                if (multipleUseEmailAddresses.ContainsKey(primarySmtpAddress))
                {
                    multipleUseEmailAddresses[primarySmtpAddress].Add(user);
                    user.Tag = EmailAddressUsage.Shared;
                    auditedSection.WriteLine("User '{0}' ({1}) is using shared email address '{2}'", user.DisplayOrCommonName, user.DistinguishedName, primarySmtpAddress);
                }
                else if (singleUseEmailAddresses.ContainsKey(primarySmtpAddress))
                {
                    var otherUser = singleUseEmailAddresses[primarySmtpAddress];
                    // Meeting the same user again changes neither dictionary and does not set this
                    // user's tag.
                    if (ADUser.AreEqual(otherUser, user))
                    {
                        return;
                    }
                    // Removing the address before adding it to the multiple-use dictionary keeps
                    // it in only one dictionary. For example, after A and then B with x@, {x@: A}
                    // becomes {x@: [A, B]}. Both users are tagged Shared because A was tagged
                    // Individual earlier, and a third user is added by the first branch.
                    singleUseEmailAddresses.Remove(primarySmtpAddress);
                    var addEmailAddressUsers = new List<ADUser>();
                    addEmailAddressUsers.Add(otherUser);
                    addEmailAddressUsers.Add(user);
                    multipleUseEmailAddresses.Add(primarySmtpAddress, addEmailAddressUsers);
                    otherUser.Tag = EmailAddressUsage.Shared;
                    user.Tag = EmailAddressUsage.Shared;
                    auditedSection.WriteLine("Users '{0}' ({1}) and '{2}' ({3}) are using shared email address '{4}'", 
                            otherUser.DisplayOrCommonName, otherUser.DistinguishedName, user.DisplayOrCommonName, user.DistinguishedName, primarySmtpAddress);
                }
                else
                {
                    singleUseEmailAddresses.Add(primarySmtpAddress, user);
                    user.Tag = EmailAddressUsage.Individual;
                }
            }
        }

        internal static EmailAddressUsage GetEmailAddressUsage(this ADUser user)
        {
            // Any Tag that is not an EmailAddressUsage, including null before classification,
            // reads as Unknown.
            return (user.Tag is EmailAddressUsage tag) ? tag : EmailAddressUsage.Unknown;
        }

        internal static string BuildIdentifier(this ADUser user)
        {
            Guard.NotNull(nameof(user), user);

            return (SignRuntime.BuildIdentifier(user.UserPrincipalName));
        }

        internal static IEnumerable<string> GetEmailAddresses(this ADUser user, string exclude = null)
        {
            // Drops empty addresses and the excluded one, which is matched case-insensitively.
            // Distinct uses the default case-sensitive comparer, so addresses differing only in
            // case both stay. The query is lazy and runs again on each enumeration.
            var addresses = user.GetIdentities(false, true).Select(i => i.GetMailAddress()).
                                      Where(c => !string.IsNullOrEmpty(c)).Where(c => ((exclude == null) || !c.Equals(exclude, System.StringComparison.OrdinalIgnoreCase))).
                                      Distinct();
            return (addresses);
        }
    }
}
