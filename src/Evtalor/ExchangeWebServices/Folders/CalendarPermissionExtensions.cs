/*
 * Converts, copies, levels and compares calendar folder permissions held as CalendarPermission
 * objects. A permission carries eight rights fields (create items, create subfolders, delete,
 * edit, folder contact, folder owner, folder visible, read access) plus a Level and a UserId.
 * SetToLevel writes the rights for a named level and CalculateLevel derives the level back from
 * the rights; for every level SetToLevel handles, the two round-trip. ToPermission maps a
 * permission onto the library's Permission type, while Duplicate and ToSerialisablePermission both
 * go through one private copier that can strip parts of the UserId and force a Custom level. The
 * collection helpers find a shared level, look up an entry by user and decide whether a permission
 * may be applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Independentsoft.Exchange;
using Evtalor.Common;

namespace Evtalor.ExchangeWebServices.Folders
{
    public static class CalendarPermissionExtensions
    {
        /// <summary>
        /// Builds the library's Permission field by field rather than through CopyPropertiesTo,
        /// because the target is a different type whose read-access and level enums have to be
        /// mapped by hand. The removal flags and setLevelToCustom act as they do in Duplicate.
        /// Example: a FreeBusyTimeOnly permission with ReadItems TimeOnly comes out with Level None
        /// and ReadItems None, so no free/busy detail reaches the result.
        /// </summary>
        public static Independentsoft.Exchange.Permission ToPermission(this CalendarPermission basis, bool removePrimarySmtpAddress, bool removeSecurityIdentifier, bool setLevelToCustom, bool removeDisplayName)
        {
            var result = new Independentsoft.Exchange.Permission();

            result.CanCreateItems = basis.CanCreateItems;
            result.CanCreateSubFolders = basis.CanCreateSubFolders;
            result.DeleteItems = basis.DeleteItems;
            result.EditItems = basis.EditItems;
            result.IsFolderContact = basis.IsFolderContact;
            result.IsFolderOwner = basis.IsFolderOwner;
            result.IsFolderVisible = basis.IsFolderVisible;
            // The three removal flags are only passed on to the UserId's Duplicate; this method
            // does nothing else with them.
            result.UserId = basis.UserId.Duplicate(removePrimarySmtpAddress, removeSecurityIdentifier, removeDisplayName);

            // Only FullDetails maps across; any other read access, including TimeOnly and
            // TimeAndSubjectAndLocation, becomes None.
            switch (basis.ReadItems)
            {
                case CalendarPermissionReadAccess.FullDetails:
                    result.ReadItems = PermissionReadAccess.FullDetails;
                    break;
                default:
                    result.ReadItems = PermissionReadAccess.None;
                    break;
            }

            // With setLevelToCustom the mapped rights are still copied, but the level is reported
            // as Custom whatever basis.Level holds.
            if (setLevelToCustom)
            {
                result.Level = PermissionLevel.Custom;
            }
            else
            {
                switch (basis.Level)
                {
                    case CalendarPermissionLevel.PublishingEditor:
                        result.Level = PermissionLevel.PublishingEditor;
                        break;
                    case CalendarPermissionLevel.PublishingAuthor:
                        result.Level = PermissionLevel.PublishingAuthor;
                        break;
                    case CalendarPermissionLevel.Editor:
                        result.Level = PermissionLevel.Editor;
                        break;
                    case CalendarPermissionLevel.Reviewer:
                        result.Level = PermissionLevel.Reviewer;
                        break;
                    case CalendarPermissionLevel.NonEditingAuthor:
                        result.Level = PermissionLevel.NonEditingAuthor;
                        break;
                    case CalendarPermissionLevel.Author:
                        result.Level = PermissionLevel.Author;
                        break;
                    case CalendarPermissionLevel.Owner:
                        result.Level = PermissionLevel.Owner;
                        break;
                    case CalendarPermissionLevel.Contributor:
                        result.Level = PermissionLevel.Contributor;
                        break;
                    case CalendarPermissionLevel.Custom:
                        result.Level = PermissionLevel.Custom;
                        break;
                    // Both free/busy levels, like any level not listed here, are written as None
                    // in the result.
                    case CalendarPermissionLevel.FreeBusyTimeOnly:
                    case CalendarPermissionLevel.FreeBusyTimeAndSubjectAndLocation:
                        result.Level = PermissionLevel.None;
                        break;
                    default:
                        result.Level = PermissionLevel.None;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a copy of an existing CalendarPermission.
        /// </summary>
        /// <param name="removePrimarySmtpAddress">If set, the primary SMTP of the UserID property is removed (only if PrimarySmtpAddress is set and DisplayName is also set).</param>
        /// <param name="removeSecurityIdentifier">If set, the security identifier of the UserID property is removed (only if SecurityIdentifier is set and DisplayName is also set).</param>
        /// <param name="removeDisplayName">If set, the display name of the UserID property is removed (only if DisplayName is set.)</param>
        public static CalendarPermission Duplicate(this CalendarPermission basis, bool removePrimarySmtpAddress, bool removeSecurityIdentifier, bool setLevelToCustom, bool removeDisplayName)
        {
            // A new CalendarPermission receives the copy, so basis itself is not written to;
            // setLevelToCustom, which the summary does not cover, replaces the copied Level with
            // Custom.
            var result = new CalendarPermission();

            basis.CopyPropertiesTo(result, removePrimarySmtpAddress, removeSecurityIdentifier, setLevelToCustom, removeDisplayName);

            return result;
        }

        public static SerialisablePermission ToSerialisablePermission(this CalendarPermission basis)
        {
            var result = new SerialisablePermission();

            // All four flags are false, so the serialisable copy keeps the UserId parts and the
            // original Level.
            basis.CopyPropertiesTo(result, false, false, false, false);

            return result;
        }

        /// <summary>
        /// Copies all properties of the source to the destination.
        /// </summary>
        private static void CopyPropertiesTo(this CalendarPermission source, CalendarPermission destination, bool removePrimarySmtpAddress, bool removeSecurityIdentifier, bool setLevelToCustom, bool removeDisplayName)
        {
            // Both arguments go through Guard before any property is written.
            Guard.NotNull(nameof(source), source);
            Guard.NotNull(nameof(destination), destination);

            destination.CanCreateItems = source.CanCreateItems;
            destination.CanCreateSubFolders = source.CanCreateSubFolders;
            destination.DeleteItems = source.DeleteItems;
            destination.EditItems = source.EditItems;
            destination.IsFolderContact = source.IsFolderContact;
            destination.IsFolderOwner = source.IsFolderOwner;
            destination.IsFolderVisible = source.IsFolderVisible;
            // ReadItems is copied as is here, unlike in ToPermission, because source and
            // destination use the same read-access enum.
            destination.ReadItems = source.ReadItems;

            // The rights fields are copied regardless, so a forced Custom level sits next to
            // rights that may still match a named level until CalculateLevel is run.
            if (setLevelToCustom)
            {
                destination.Level = CalendarPermissionLevel.Custom;
            }
            else
            {
                destination.Level = source.Level;
            }

            // UserId is set last; the removal flags apply only to what the UserId's Duplicate
            // returns.
            destination.UserId = source.UserId.Duplicate(removePrimarySmtpAddress, removeSecurityIdentifier, removeDisplayName);
        }

        /// <summary>
        /// Overwrites all eight rights fields with the fixed set for the given level and then
        /// stores the level. Each case below is exactly the pattern CalculateLevel tests for, so
        /// SetToLevel followed by CalculateLevel gives back the same level; changing a case here
        /// without changing the matching test there breaks that round trip. UserId is never
        /// touched.
        /// </summary>
        public static void SetToLevel(this CalendarPermission permission, CalendarPermissionLevel level)
        {
            // Stays true for every listed level; only the default case clears it, so Custom or any
            // unlisted value leaves both the rights and the existing Level unchanged.
            var shouldSetLevel = true;

            switch (level)
            {
                case CalendarPermissionLevel.Owner:
                    permission.CanCreateItems = true;
                    permission.CanCreateSubFolders = true;
                    permission.DeleteItems = PermissionAction.All;
                    permission.EditItems = PermissionAction.All;
                    permission.IsFolderContact = true;
                    permission.IsFolderOwner = true;
                    permission.IsFolderVisible = true;
                    permission.ReadItems = CalendarPermissionReadAccess.FullDetails;
                    break;
                case CalendarPermissionLevel.PublishingEditor:
                    permission.CanCreateItems = true;
                    permission.CanCreateSubFolders = true;
                    permission.DeleteItems = PermissionAction.All;
                    permission.EditItems = PermissionAction.All;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    permission.IsFolderVisible = true;
                    permission.ReadItems = CalendarPermissionReadAccess.FullDetails;
                    break;
                case CalendarPermissionLevel.PublishingAuthor:
                    permission.CanCreateItems = true;
                    permission.CanCreateSubFolders = true;
                    permission.DeleteItems = PermissionAction.Owned;
                    permission.EditItems = PermissionAction.Owned;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    permission.IsFolderVisible = true;
                    permission.ReadItems = CalendarPermissionReadAccess.FullDetails;
                    break;
                case CalendarPermissionLevel.Editor:
                    permission.CanCreateItems = true;
                    permission.CanCreateSubFolders = false;
                    permission.DeleteItems = PermissionAction.All;
                    permission.EditItems = PermissionAction.All;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    permission.IsFolderVisible = true;
                    permission.ReadItems = CalendarPermissionReadAccess.FullDetails;
                    break;
                case CalendarPermissionLevel.Author:
                    permission.CanCreateItems = true;
                    permission.CanCreateSubFolders = false;
                    permission.DeleteItems = PermissionAction.Owned;
                    permission.EditItems = PermissionAction.Owned;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    permission.IsFolderVisible = true;
                    permission.ReadItems = CalendarPermissionReadAccess.FullDetails;
                    break;
                case CalendarPermissionLevel.NonEditingAuthor:
                    permission.CanCreateItems = true;
                    permission.CanCreateSubFolders = false;
                    permission.DeleteItems = PermissionAction.Owned;
                    permission.EditItems = PermissionAction.None;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    permission.IsFolderVisible = true;
                    permission.ReadItems = CalendarPermissionReadAccess.FullDetails;
                    break;
                case CalendarPermissionLevel.Contributor:
                    permission.CanCreateItems = true;
                    permission.CanCreateSubFolders = false;
                    permission.DeleteItems = PermissionAction.None;
                    permission.EditItems = PermissionAction.None;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    permission.IsFolderVisible = true;
                    // Contributor is the only level that may create items yet gets no read access.
                    permission.ReadItems = CalendarPermissionReadAccess.None;
                    break;
                case CalendarPermissionLevel.Reviewer:
                    permission.CanCreateItems = false;
                    permission.CanCreateSubFolders = false;
                    permission.DeleteItems = PermissionAction.None;
                    permission.EditItems = PermissionAction.None;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    permission.IsFolderVisible = true;
                    permission.ReadItems = CalendarPermissionReadAccess.FullDetails;
                    break;
                case CalendarPermissionLevel.FreeBusyTimeAndSubjectAndLocation:
                    permission.CanCreateItems = false;
                    permission.CanCreateSubFolders = false;
                    permission.DeleteItems = PermissionAction.None;
                    permission.EditItems = PermissionAction.None;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    // The two free/busy levels are the only ones that hide the folder;
                    // CalculateLevel requires that unless its ignore flag is set.
                    permission.IsFolderVisible = false;
                    permission.ReadItems = CalendarPermissionReadAccess.TimeAndSubjectAndLocation;
                    break;
                case CalendarPermissionLevel.FreeBusyTimeOnly:
                    permission.CanCreateItems = false;
                    permission.CanCreateSubFolders = false;
                    permission.DeleteItems = PermissionAction.None;
                    permission.EditItems = PermissionAction.None;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    permission.IsFolderVisible = false;
                    permission.ReadItems = CalendarPermissionReadAccess.TimeOnly;
                    break;
                case CalendarPermissionLevel.None:
                    permission.CanCreateItems = false;
                    permission.CanCreateSubFolders = false;
                    permission.DeleteItems = PermissionAction.None;
                    permission.EditItems = PermissionAction.None;
                    permission.IsFolderContact = false;
                    permission.IsFolderOwner = false;
                    // None keeps the folder visible, but CalculateLevel matches None without
                    // checking visibility, so either value maps back to None.
                    permission.IsFolderVisible = true;
                    permission.ReadItems = CalendarPermissionReadAccess.None;
                    break;
                default:
                    shouldSetLevel = false;
                    break;
            }

            if (shouldSetLevel)
            {
                permission.Level = level;
            }
        }

        /// <summary>
        /// Derives Level from the eight rights fields by testing one full pattern per named level
        /// and falling back to Custom when none fits exactly. The patterns differ in at least one
        /// field, so at most one can match. With ignoreFolderVisibleForFreeBusy the two free/busy
        /// patterns also accept a visible folder. Example: all rights off, IsFolderVisible true and
        /// ReadItems TimeOnly give Custom by default, but FreeBusyTimeOnly when the flag is true.
        /// </summary>
        public static void CalculateLevel(this CalendarPermission permission, bool ignoreFolderVisibleForFreeBusy = false)
        {
            // Custom is kept whenever the rights fit no pattern, for example Reviewer rights with
            // IsFolderContact set.
            var level = CalendarPermissionLevel.Custom;

            // Owner is the only pattern with IsFolderContact and IsFolderOwner true; every other
            // named pattern requires both to be false.
            if (permission.CanCreateItems && permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.All && permission.EditItems == PermissionAction.All && permission.IsFolderContact && permission.IsFolderOwner && permission.IsFolderVisible && permission.ReadItems == CalendarPermissionReadAccess.FullDetails)
            {
                level = CalendarPermissionLevel.Owner;
            }
            else if (permission.CanCreateItems && permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.All && permission.EditItems == PermissionAction.All && !permission.IsFolderContact && !permission.IsFolderOwner && permission.IsFolderVisible && permission.ReadItems == CalendarPermissionReadAccess.FullDetails)
            {
                level = CalendarPermissionLevel.PublishingEditor;
            }
            else if (permission.CanCreateItems && permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.Owned && permission.EditItems == PermissionAction.Owned && !permission.IsFolderContact && !permission.IsFolderOwner && permission.IsFolderVisible && permission.ReadItems == CalendarPermissionReadAccess.FullDetails)
            {
                level = CalendarPermissionLevel.PublishingAuthor;
            }
            else if (permission.CanCreateItems && !permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.All && permission.EditItems == PermissionAction.All && !permission.IsFolderContact && !permission.IsFolderOwner && permission.IsFolderVisible && permission.ReadItems == CalendarPermissionReadAccess.FullDetails)
            {
                level = CalendarPermissionLevel.Editor;
            }
            else if (permission.CanCreateItems && !permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.Owned && permission.EditItems == PermissionAction.Owned && !permission.IsFolderContact && !permission.IsFolderOwner && permission.IsFolderVisible && permission.ReadItems == CalendarPermissionReadAccess.FullDetails)
            {
                level = CalendarPermissionLevel.Author;
            }
            else if (permission.CanCreateItems && !permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.Owned && permission.EditItems == PermissionAction.None && !permission.IsFolderContact && !permission.IsFolderOwner && permission.IsFolderVisible && permission.ReadItems == CalendarPermissionReadAccess.FullDetails)
            {
                level = CalendarPermissionLevel.NonEditingAuthor;
            }
            else if (permission.CanCreateItems && !permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.None && permission.EditItems == PermissionAction.None && !permission.IsFolderContact && !permission.IsFolderOwner && permission.IsFolderVisible && permission.ReadItems == CalendarPermissionReadAccess.None)
            {
                level = CalendarPermissionLevel.Contributor;
            }
            else if (!permission.CanCreateItems && !permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.None && permission.EditItems == PermissionAction.None && !permission.IsFolderContact && !permission.IsFolderOwner && permission.IsFolderVisible && permission.ReadItems == CalendarPermissionReadAccess.FullDetails)
            {
                // Reviewer differs from the free/busy and None patterns only in needing a visible
                // folder and FullDetails read access.
                level = CalendarPermissionLevel.Reviewer;
            }
            else if (!permission.CanCreateItems && !permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.None && permission.EditItems == PermissionAction.None && !permission.IsFolderContact && !permission.IsFolderOwner && (!permission.IsFolderVisible || ignoreFolderVisibleForFreeBusy) && permission.ReadItems == CalendarPermissionReadAccess.TimeAndSubjectAndLocation)
            {
                // The free/busy patterns require a hidden folder unless
                // ignoreFolderVisibleForFreeBusy is set, in which case visibility is not checked;
                // ReadItems alone tells the two apart.
                level = CalendarPermissionLevel.FreeBusyTimeAndSubjectAndLocation;
            }
            else if (!permission.CanCreateItems && !permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.None && permission.EditItems == PermissionAction.None && !permission.IsFolderContact && !permission.IsFolderOwner && (!permission.IsFolderVisible || ignoreFolderVisibleForFreeBusy) && permission.ReadItems == CalendarPermissionReadAccess.TimeOnly)
            {
                level = CalendarPermissionLevel.FreeBusyTimeOnly;
            }
            else if (!permission.CanCreateItems && !permission.CanCreateSubFolders && permission.DeleteItems == PermissionAction.None && permission.EditItems == PermissionAction.None && !permission.IsFolderContact && !permission.IsFolderOwner && permission.ReadItems == CalendarPermissionReadAccess.None)
            {
                // The None pattern has no visibility condition, so entries with no rights and no
                // read access map to None whether the folder is visible or hidden.
                level = CalendarPermissionLevel.None;
            }

            // Level is always overwritten, even if it was set explicitly before and the rights no
            // longer agree with it.
            permission.Level = level;
        }

        /// <summary>
        /// Returns the level shared by every permission, or null when they differ, when permissions
        /// is null or when it is empty. It reads the stored Level and does not recalculate it from
        /// the rights. Without allowFreeBusy both free/busy levels count as None, so [None,
        /// FreeBusyTimeOnly] gives None while [Reviewer, FreeBusyTimeOnly] gives null.
        /// </summary>
        public static CalendarPermissionLevel? GetCommonLevel(this IEnumerable<CalendarPermission> permissions, bool allowFreeBusy)
        {
            // Null doubles as nothing seen yet; each Level is non-null, so the first permission
            // always fills it.
            CalendarPermissionLevel? result = null;

            if (permissions != null)
            {
                foreach (var permission in permissions)
                {
                    var level = permission.Level;

                    if (!allowFreeBusy)
                    {
                        if (level == CalendarPermissionLevel.FreeBusyTimeOnly || level == CalendarPermissionLevel.FreeBusyTimeAndSubjectAndLocation)
                        {
                            // Folding only affects this comparison; the permission's own Level is
                            // left as it is.
                            level = CalendarPermissionLevel.None;
                        }
                    }

                    if (!result.HasValue)
                    {
                        result = level;
                    }
                    else if (result.Value != level)
                    {
                        // The first mismatch settles the answer, so the loop stops without reading
                        // the remaining entries.
                        result = null;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first entry whose UserId matches id, calling IsEqualTo on id, or the default
        /// when none matches; later entries for the same user are never reached.
        /// </summary>
        public static CalendarPermission FindByUserId(this IEnumerable<CalendarPermission> permissions, UserId id)
        {
            return permissions.FirstOrDefault(c => id.IsEqualTo(c.UserId));
        }

        /// <summary>
        /// Checks whether the permission can be assigned to a folder.
        /// A permission without a user ID cannot be assigned. An anonymous permission
        /// can always be assigned; any other permission only if the original permissions
        /// hold an entry of the same UserID.StandardUser type. The caller must
        /// separately ensure that the state of the permission change is valid overall.
        /// </summary>
        internal static bool CanApply(this CalendarPermission permission, IEnumerable<CalendarPermission> originalPermissions)
        {
            // Starts true so that a non-anonymous permission passes when originalPermissions is
            // null; only a non-null original list is searched.
            var result = true;

            if (permission.UserId == null)
            {
                result = false;
            }
            else if (permission.UserId.StandardUser == StandardUser.Anonymous)
            {
                result = true;
            }
            else if (originalPermissions != null)
            {
                // From here a match must be found, so an empty original list yields false.
                result = false;

                foreach (var c in originalPermissions)
                {
                    // Original entries without a UserId are skipped, and only the StandardUser
                    // value is compared, not the rest of the id.
                    if (c.UserId != null && c.UserId.StandardUser == permission.UserId.StandardUser)
                    {
                        result = true;

                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Compares only the eight rights fields; Level and UserId are ignored, so the same rights
        /// for two different users, or with a stale Level on one side, count as equal. Two nulls
        /// are equal, while a null and a non-null are not.
        /// </summary>
        public static bool AreRightsEqualTo(this CalendarPermission one, CalendarPermission two)
        {
            if (one == null && two == null)
            {
                return true;
            }

            if (one == null || two == null)
            {
                return false;
            }

            // The same reference has the same rights, so the field checks are skipped.
            if (one == two)
            {
                return true;
            }

            if (one.CanCreateItems != two.CanCreateItems)
            {
                return false;
            }

            if (one.CanCreateSubFolders != two.CanCreateSubFolders)
            {
                return false;
            }

            if (one.DeleteItems != two.DeleteItems)
            {
                return false;
            }

            if (one.EditItems != two.EditItems)
            {
                return false;
            }

            if (one.IsFolderContact != two.IsFolderContact)
            {
                return false;
            }

            if (one.IsFolderOwner != two.IsFolderOwner)
            {
                return false;
            }

            if (one.IsFolderVisible != two.IsFolderVisible)
            {
                return false;
            }

            if (one.ReadItems != two.ReadItems)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The name comes entirely from the UserId; the rights and Level play no part.
        /// </summary>
        public static string GetUserDisplayName(this CalendarPermission permission)
        {
            Guard.NotNull(nameof(permission), permission);

            return permission.UserId.GetDisplayName(false);
        }
    }
}
