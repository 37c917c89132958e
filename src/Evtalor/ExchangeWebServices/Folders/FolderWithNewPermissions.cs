/*
 * Pairs a folder with the permission list to set on it, its default-folder type and whether it is
 * a public folder. It applies that list by wrapping itself in a one-item
 * FolderWithNewPermissionsCollection.
 */
using System;
using System.Collections.Generic;

using Independentsoft.Exchange;

using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.Common;

namespace Evtalor.ExchangeWebServices.Folders
{
  public class FolderWithNewPermissions
  {
    public FolderWithNewPermissions(Folder folder, IList<CalendarPermission> permissions, DefaultFolder type, bool isPublicFolder = false)
    {
      this.FolderToUpdate = folder;
      this.PermissionsToApply = permissions;
      this.Type = type;
      this.IsPublicFolder = isPublicFolder;
    }

    public Folder FolderToUpdate { get; }
    public string DisplayName
    {
      get
      {
        if (this.FolderToUpdate != null)
          return this.FolderToUpdate.DisplayName;

        return "ERROR: 'FolderToUpdate' property is null";
      }
    }
    public IList<CalendarPermission> PermissionsToApply { get; }
    public DefaultFolder Type { get; }
    public bool IsPublicFolder { get; }

    /// <summary>
    /// Returns the collection's first result. When the collection returns null or an empty list, as
    /// it does when paging is on and the page size exceeds one, a Failure result for this folder is
    /// returned instead.
    /// </summary>
    public SetFolderPermissionsResult SetPermissions(SetFolderPermissionsSettings settings)
    {
      Guard.NotNull(nameof(settings), settings);

      FolderWithNewPermissionsCollection collection = new FolderWithNewPermissionsCollection(this);
      List<SetFolderPermissionsResult> results = collection.SetPermissions(settings);
      if (!results.IsNullOrEmpty())
        return results[0];

      return new SetFolderPermissionsResult(this.FolderToUpdate, this.Type, this.IsPublicFolder, EWSCallResult.Failure);
    }
  }
}
