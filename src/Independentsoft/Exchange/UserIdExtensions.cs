/*
 * Helper operations on Exchange UserId values: copying one with chosen identifiers removed,
 * building a readable name, comparing two ids, writing one into the member columns of a CSV row,
 * and printing it to an audited block. A copy keeps at least one of SID and SMTP address whenever
 * the source has one. The report line reuses the display-name fallback order. The CSV writer fills
 * the member field names registered by the export column setup.
 */
using System;
using System.Collections.Generic;
using Evtalor.ThirdParty.ClassLibraries.Csv;
using Evtalor.RuntimeSupport;
using Evtalor.Common;

// ###################### EXTRA SERVICE FUNCTIONALITY ###################### 
namespace Independentsoft.Exchange
{
    public static class UserIdExtensions
    {
        /// <summary>
        /// Returns a new UserId copied from basis, leaving out the fields whose flags are set.
        /// Standard users copy only their StandardUser and external identity. Asking to remove both
        /// the SMTP address and the SID is rejected with an ArgumentException.
        /// </summary>
        public static UserId Duplicate(this UserId basis, bool removePrimarySmtpAddress = false, bool removeSecurityIdentifier = false, bool removeDisplayName = false)
        {
            Guard.NotNull("basis", basis);

            if (removePrimarySmtpAddress)
            {
                if (removeSecurityIdentifier)
                {
                    throw new ArgumentException("'removePrimarySmtpAddress' and 'removeSecurityIdentifier' are both true");
                }
            }

            UserId retVal = null;

            // An InvalidUserId is returned as the same instance rather than copied, so the remove
            // flags have no effect on it.
            if (basis is Evtalor.ExchangeWebServices.Folders.SerialisablePermission.InvalidUserId)
            {
                retVal = basis;
            }
            else
            {
                // A field is removed only if the other identifier is present. Example:
                // removePrimarySmtpAddress true with an empty Sid becomes false, so the address is
                // kept and the copy still identifies someone.
                removePrimarySmtpAddress &= !string.IsNullOrWhiteSpace(basis.Sid);
                removeSecurityIdentifier &= !string.IsNullOrWhiteSpace(basis.PrimarySmtpAddress);

                retVal = new UserId()
                {
                    StandardUser = basis.StandardUser,
                    ExternalUserIdentity = basis.ExternalUserIdentity
                };

                // Only StandardUser.Other copies the name, address and SID. Default and Anonymous
                // copies carry none of them.
                if (retVal.StandardUser == StandardUser.Other)
                {
                    if (!removeDisplayName)
                    {
                        retVal.DisplayName = basis.DisplayName;
                    }

                    if (!removePrimarySmtpAddress)
                    {
                        retVal.PrimarySmtpAddress = basis.PrimarySmtpAddress;
                    }

                    if (!removeSecurityIdentifier)
                    {
                        retVal.Sid = basis.Sid;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Picks a readable name in a fixed order. Standard users give the words Default or
        /// Anonymous. Next comes the display name, with the SMTP address in brackets when
        /// includeEmailAddress is set. Then the SMTP address alone, then the external identity
        /// marked External, and finally &lt;Unknown&gt; for null or for an id with none of these.
        /// </summary>
        public static string GetDisplayName(this UserId id, bool includeEmailAddress = false)
        {
            string retVal = "<Unknown>";

            if (id != null)
            {
                if (id.StandardUser == StandardUser.Default)
                {
                    retVal = "Default";
                }
                else if (id.StandardUser == StandardUser.Anonymous)
                {
                    retVal = "Anonymous";
                }
                else if (!id.DisplayName.IsNullOrWhiteSpace())
                {
                    // External users never get an address appended. Example: a display name with
                    // includeEmailAddress true and no address gives the name followed by the
                    // placeholder text in brackets.
                    if (!includeEmailAddress || id.IsExternalUserIdentity)
                    {
                        retVal = id.DisplayName;
                    }
                    else if (!id.PrimarySmtpAddress.IsNullOrWhiteSpace())
                    {
                        retVal = id.DisplayName + " (" + id.PrimarySmtpAddress + ")";
                    }
                    else
                    {
                        retVal = id.DisplayName + " (<Unkonwn email address>)";
                    }
                }
                else if (!id.PrimarySmtpAddress.IsNullOrWhiteSpace())
                {
                    retVal = id.PrimarySmtpAddress;
                }
                else if (!id.ExternalUserIdentity.IsNullOrWhiteSpace())
                {
                    retVal = id.ExternalUserIdentity + " (External)";
                }
            }

            return retVal;
        }

        /// <summary>
        /// Two ids are equal when both are null, when they are the same instance, or when both are
        /// the same non-Other standard user. They are also equal when SID, SMTP address or external
        /// identity is set on both and matches case-insensitively. A null field never matches, so
        /// ids with no identifier in common compare unequal.
        /// </summary>
        public static bool IsEqualTo(this UserId me, UserId other)
        {
            bool retVal = false;

            if (me == null && other == null)
            {
                retVal = true;
            }
            else if (me == null || other == null)
            {
                // One is null, one isn't
            }
            else if (me == other)   // really, really unlikely - somebody would actually have had to 
            {                       // search out this code logic and write an explicit check for it
                retVal = true;
            }
            else if (me.StandardUser != StandardUser.Other && other.StandardUser != StandardUser.Other && me.StandardUser == other.StandardUser)
            {
                retVal = true; // Same standard user
            }
            else if (me.Sid != null && other.Sid != null && string.Equals(me.Sid, other.Sid, StringComparison.OrdinalIgnoreCase))
            {
                retVal = true; // same Sid, compared without regard to case, to support different SID presentations
            }
            else if (me.PrimarySmtpAddress != null && other.PrimarySmtpAddress != null && string.Equals(me.PrimarySmtpAddress, other.PrimarySmtpAddress, StringComparison.OrdinalIgnoreCase))
            {
                retVal = true;
            }
            else if (me.ExternalUserIdentity != null && other.ExternalUserIdentity != null && string.Equals(me.ExternalUserIdentity, other.ExternalUserIdentity, StringComparison.OrdinalIgnoreCase))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Copies each entry in order into a new list sized to the input, applying the same remove
        /// flags to every entry. The input list is left unchanged.
        /// </summary>
        static internal IList<UserId> Duplicate(this IList<UserId> basis, bool removePrimarySmtpAddress, bool removeSecurityIdentifier)
        {
            List<UserId> buffer = new List<UserId>(basis.Count);

            foreach (var u in basis)
            {
                UserId adjusted = u.Duplicate(removePrimarySmtpAddress, removeSecurityIdentifier);

                buffer.Add(adjusted);
            }

            return buffer;
        }

        // ###################### EXPORTING TO CSV ###################### 

        static internal void Write(this UserId id, CsvWriter writer)
        {
            // Anonymous and Default write fixed markers into the SID column instead of a real SID
            // and return early, so no address is written for them.
            if (id.StandardUser == StandardUser.Anonymous)
            {
                writer.SetFieldValue("MemberDisplayName", "Anonymous");
                writer.SetFieldValue("MemberSID", "StandardUser.Anonymous");

                return;
            }

            if (id.StandardUser == StandardUser.Default)
            {
                writer.SetFieldValue("MemberDisplayName", "Default");
                writer.SetFieldValue("MemberSID", "StandardUser.Default");

                return;
            }

            // External users get a marker in the SID column, with their external identity in its
            // own column.
            if (id.IsExternalUserIdentity)
            {
                writer.SetFieldValue("MemberDisplayName", id.DisplayName);
                writer.SetFieldValue("MemberSID", "External.User");
                writer.SetFieldValue("ExternalIdentifier", id.ExternalUserIdentity);

                return;
            }

            // For ordinary users, the address and SID cells are set only when the values are
            // non-blank, so blank values leave those cells unset.
            writer.SetFieldValue("MemberDisplayName", id.DisplayName);

            if (!id.PrimarySmtpAddress.IsNullOrWhiteSpace())
            {
                writer.SetFieldValue("MemberPrimarySMTPAddress", id.PrimarySmtpAddress);
            }

            if (!id.Sid.IsNullOrWhiteSpace())
            {
                writer.SetFieldValue("MemberSID", id.Sid);
            }
        }

        // ###################### REPORT ###################### 

        static internal void ReportTo(this UserId id, AuditedBlock auditedBlock, int indentLevel)
        {
            // Uses the same fallback order as GetDisplayName, with the email address included.
            string displayName = id.GetDisplayName(true);

            // indentLevel counts spaces, so each line is prefixed by that many spaces and then a
            // dash.
            string indent = new string(' ', indentLevel);

            auditedBlock.WriteLine("{0}- {1}", indent, displayName);
        }
    }
}
