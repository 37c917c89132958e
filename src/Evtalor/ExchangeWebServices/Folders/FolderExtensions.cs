/*
 * Extension methods that read and merge folder permissions and locate folders within a flat list.
 * CalculateNewPermissions reads the folder's current permissions through GetExistingPermissions.
 * It logs them, with the requested changes, in an audited block, then builds the list to apply
 * according to the update mode. DeterminePath and FindParentFolder rebuild a backslash-separated
 * path by matching each folder's ParentId against the FolderId of the others in the supplied list,
 * so that list must hold every ancestor for a full path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using EwsPermissionSet = Independentsoft.Exchange.Permission;
using Evtalor.RuntimeSupport;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Operations;

namespace Evtalor.ExchangeWebServices.Folders
{
  public static class FolderExtensions
  {
    /// <summary>
    /// Builds the complete permission list to apply; nothing is written to the server here. It
    /// throws when the folder carries no permission set, because existing permissions are requested
    /// with throwIfNotAvailable. Take existing {A: Reviewer, B: Editor} and defined {B: Author, C:
    /// Reviewer}. Append gives A Reviewer, B Editor, C Reviewer. Overwrite gives B Author, C
    /// Reviewer. OverwriteNoDelete gives B Author, C Reviewer, A Reviewer. Update gives A Reviewer,
    /// B Author. Delete gives A Reviewer. A mode matched by no branch yields an empty list.
    /// </summary>
    public static IList<CalendarPermission> CalculateNewPermissions(this Folder folder,
      SerialisablePermissionCollection permissions, PermissionsUpdateMode mode)
    {
      Guard.NotNull(nameof(folder), folder);
      Guard.NotNull(nameof(permissions), permissions);
      List<CalendarPermission> returnValue = null;

      using (var block = new AuditedBlock(new EWSOperation(nameof(Folder) + "." + nameof(CalculateNewPermissions), true), true, true, false))
      {
        #region Log the inputs for review.

        block.WriteLine("Calculating the new permissions for folder '{0}'...", folder.DisplayName);
        IList<CalendarPermission> original = GetExistingPermissions(folder, throwIfNotAvailable: true);
        original.Report($"Existing permissions", block);
        if (mode == PermissionsUpdateMode.Delete)
        {
          block.WriteLine("Permissions to Remove:");
          foreach (SerialisablePermission permission in permissions)
          {
            // In Delete mode only the user of each entry matters, so only names are logged, not
            // levels.
            var name = permission.UserId.GetDisplayName();
            block.WriteLine("  => {0}", name);
          }
        }
        else
        {
          permissions?.Report($"Defined permissions", block);
          string modeText = mode.ToEnglishName();
          block.WriteLine("Mode = {0}", modeText);
        }

        #endregion Log the inputs for review.

        #region Calculate the new permissions.

        returnValue = new List<CalendarPermission>();
        if (mode == PermissionsUpdateMode.Append)
        {
          // Keep existing permissions, and add the defined permissions that aren't already defined...
          returnValue.AddRange(original);
          foreach (CalendarPermission permission in permissions)
          {
            // Users are matched by UserId, so an existing entry wins over a defined one for the
            // same user.
            if (original.FindByUserId(permission.UserId) == null)
              returnValue.Add(permission);
          }
        }
        else if (mode == PermissionsUpdateMode.Overwrite || mode == PermissionsUpdateMode.OverwriteNoDelete)
        {
          // Override existing with defined permissions...
          returnValue.AddRange(permissions);

          // Only overwrite values that are no defined...
          if (mode == PermissionsUpdateMode.OverwriteNoDelete)
          {
            // Defined entries were added first, so they take precedence; only existing users
            // absent from the defined list are carried over.
            foreach (CalendarPermission permission in original)
            {
              if (returnValue.FindByUserId(permission.UserId) == null)
                returnValue.Add(permission);
            }
          }
        }
        else if (mode == PermissionsUpdateMode.Update)
        {
          // Only users already on the folder are kept; a defined user with no existing entry is
          // not added in this mode.
          foreach (CalendarPermission existing in original)
          {
            CalendarPermission defined = permissions.FindByUserId(existing.UserId);
            if (defined != null)
            {
              returnValue.Add(defined);
            }
            else
            {
              returnValue.Add(existing);
            }
          }
        }
        else if (mode == PermissionsUpdateMode.Delete)
        {
          // Remove defined permissions from the current list of permissions...
          foreach (CalendarPermission original_permission in original)
          {
            // The Default and Anonymous entries are always kept, even when named in the list to
            // delete.
            if (original_permission.UserId.StandardUser == StandardUser.Default
              || original_permission.UserId.StandardUser == StandardUser.Anonymous)
            {
              returnValue.Add(original_permission);
              continue;
            }

            // Only add this permission if it's not in the permissions to be deleted...
            CalendarPermission defined = permissions.FindByUserId(original_permission.UserId);
            if (defined == null)
            {
              returnValue.Add(original_permission);
            }
          }
        }

        #endregion Calculate the new permissions.

        returnValue.Report("Calculated permissions", block);
      }

      return returnValue;
    }

    /// <summary>
    /// Returns all the permissions that are defined on a folder.
    /// </summary>
    /// <param name="folder">The folder from which the permissions should be extracted.</param>
    /// <param name="throwIfNotAvailable">
    /// Set to true if an exception should be thrown to let the caller knows one was not found.
    /// The default behaviour is to return null without throwing an exception.
    /// </param>
    /// <returns>
    /// Returns a list of all the permissions that are defined on the specified folder or null if there are none.
    /// </returns>
    public static IList<CalendarPermission> GetExistingPermissions(this Folder folder, bool throwIfNotAvailable = false)
    {
      // A calendar folder's permission list is returned as it is; other folder types have their
      // entries converted one by one into a new list of CalendarPermission.
      CalendarFolder calendarFolder = folder as CalendarFolder;
      if (calendarFolder != null && calendarFolder.PermissionSet != null)
      {
        return calendarFolder.PermissionSet.Permissions;
      }

      if (folder?.PermissionSet?.Permissions != null)
      {
        List<CalendarPermission> permissions = new List<CalendarPermission>(folder.PermissionSet.Permissions.Count);

        foreach (EwsPermissionSet permission in folder.PermissionSet.Permissions)
          permissions.Add(permission.ToCalendarPermission());

        return permissions;
      }

      if (throwIfNotAvailable)
        throw new NullReferenceException($"Failed to read the current permissions for folder '{folder.DisplayName}'");

      return null;
    }

    internal static SerialisablePermissionCollection BuildPermissionsCollection(this Folder folder)
    {
      ICollection<CalendarPermission> permissions = folder.GetExistingPermissions(throwIfNotAvailable: true);
      return new SerialisablePermissionCollection(permissions);
    }

    internal static string DeterminePath(this Folder folder, IList<Folder> folders, IEWSObject loader)
    {
      string returnValue = null;

      if (folder != null && folders != null)
      {
        Folder parent = folder.FindParentFolder(folders);
        if (parent != null)
        {
          // Recurses up through the parents, so a folder two levels below the mailbox root gives,
          // for example, Root\Inbox\Projects.
          returnValue = DeterminePath(parent, folders, loader) + "\\" + folder.DisplayName;
        }
        else if (loader.DetermineDefaultFolderType(folder) == DefaultFolder.MailboxRoot)
        {
          // The top folder found is named Root only when the loader reports it as the mailbox
          // root; any other top folder contributes its own display name.
          returnValue = "Root";
        }
        else
        {
          returnValue = folder.DisplayName;
        }
      }

      return returnValue;
    }

    internal static Folder FindParentFolder(this Folder folder, IList<Folder> folders)
    {
      if (folder?.ParentId != null && folders != null)
      {
        // Takes the first folder whose Id equals the parent Id by ordinal comparison; folders
        // lacking an Id are skipped.
        Folder parent = folders.FirstOrDefault
        ((Folder candidate) =>
          candidate.FolderId != null && !string.IsNullOrWhiteSpace(candidate.FolderId.Id) &&
                candidate.FolderId.Id.Equals(folder.ParentId.Id));
        return parent;
      }

      return null;
    }

  }

}
