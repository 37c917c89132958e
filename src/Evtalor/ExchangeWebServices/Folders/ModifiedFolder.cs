/*
 * Tracks one folder through a permission update. It captures the folder's existing permissions and
 * turns the requested permissions into one FolderChange for the folder's PermissionSet. It then
 * records the outcome from UpdateFromResponse or MarkSkipped. RemoveInvalidUserIdentifier has to
 * run before BuildFolderChange so that the permissions it marks are left out. The Was* queries
 * read the applied, skipped and invalid lists alongside OriginalPermissions, so their answers
 * depend on BuildFolderChange having run.
 */
using System;
using System.Collections.Generic;
using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Operations;
using ImportableFolder = Evtalor.ExchangeWebServices.ImportManager.ImportableFolder;

namespace Evtalor.ExchangeWebServices.Folders
{
	public class ModifiedFolder
	{
		/// <summary>
		/// Used only by FromMissingImported: there is no Folder and no permissions, and Success
		/// stays false.
		/// </summary>
		private ModifiedFolder(string displayName, bool isPublicFolder)
		{
			DisplayName = displayName;
			Folder = null;
			Type = DefaultFolder.None;
			Class = ContainerClass.Unknown;
			IsPublicFolder = isPublicFolder;
			OriginalPermissions = null;
			PermissionsToApply = null;
			Success = false;
			Error = null;
		}

		/// <summary>
		/// permissionsToApply defaults to null, but BuildFolderChange enumerates it, so it needs a
		/// non-null list before that call.
		/// </summary>
		internal ModifiedFolder(Folder folder, DefaultFolder type, bool isPublicFolder, IList<CalendarPermission> permissionsToApply = null, Service service = null)
		{
            using var block = new AuditedBlock(new EWSOperation($"{nameof(Folders)}.{nameof(ModifiedFolder)}::ctor", false));

			Folder = folder;
			Type = type;
			Class = folder.FolderClass.ToContainerClass();
			IsPublicFolder = isPublicFolder;
			OriginalPermissions = folder.GetExistingPermissions(false);
			PermissionsToApply = permissionsToApply;
			Success = false;
			Error = null;

			// Root folders always take the English name of their type, even when the folder has
			// its own name. Other folders fall back from a non-blank own name to the type name,
			// then to "Unknown"; a blank-named folder of type None ends as "Unknown".
			if (type == DefaultFolder.MailboxRoot || type == DefaultFolder.ArchiveMailboxRoot)
			{
				DisplayName = type.ToEnglishName(true);
			}
			else if (!folder.DisplayName.IsNullOrWhiteSpace())
			{
				DisplayName = folder.DisplayName;
			}
			else if (type != DefaultFolder.None)
			{
				DisplayName = type.ToEnglishName(true);
			}
			else
			{
				DisplayName = "Unknown";
			}

			// When the folder arrived without permissions and a service is given, it is fetched
			// again and replaces Folder. If that fetch returns null, the original Folder is kept
			// and OriginalPermissions stays null.
			if (OriginalPermissions == null && service != null)
			{
				block.WriteLine("Reloading folder '{0}' to obtain its current permissions...", DisplayName);

				// ReSharper disable once SuggestVarOrType_Elsewhere
				Folder reloadedFolder = service.GetFolderWithRetry(folder.FolderId, true);

				if (reloadedFolder != null)
				{
					Folder = reloadedFolder;
					OriginalPermissions = reloadedFolder.GetExistingPermissions(false);
				}
			}
		}

		public Folder Folder { get; private set; }

		public DefaultFolder Type { get; private set; }

		public ContainerClass Class { get; private set; }

		public bool IsPublicFolder { get; private set; }

		public string DisplayName { get; private set; }

		public IList<CalendarPermission> OriginalPermissions { get; private set; }

		public IList<CalendarPermission> PermissionsToApply { get; private set; }

		public IList<CalendarPermission> AppliedPermissions { get; private set; }

		public IList<CalendarPermission> SkippedPermissions { get; private set; }

		public bool HasSkippedPermissions => SkippedPermissions != null && SkippedPermissions.Count > 0;

		public IList<CalendarPermission> InvalidPermissions { get; private set; }

		public bool HasInvalidPermissions => InvalidPermissions != null && InvalidPermissions.Count > 0;

		public bool HasSkippedOrInvalidPermissions => HasSkippedPermissions || HasInvalidPermissions;

		public bool Success { get; private set; }

		public string Error { get; private set; }

		/// <summary>
		/// Applied and skipped lists are rebuilt from scratch on each call, so repeated calls do
		/// not pile up entries. InvalidPermissions is kept and goes on excluding its entries.
		/// On-premises passes legacyFormat true and removeMailboxOwner false to the conversions,
		/// and otherwise the reverse. Only permissions that pass CanApply against
		/// OriginalPermissions go into the set sent in the change.
		/// </summary>
		internal FolderChange BuildFolderChange(bool isOnPremises)
		{
			if (AppliedPermissions != null)
			{
				AppliedPermissions.Clear();
				AppliedPermissions = null;
			}

			if (SkippedPermissions != null)
			{
				SkippedPermissions.Clear();
				SkippedPermissions = null;
			}

			FolderChange? retVal = null;

			bool legacyFormat = isOnPremises;
			bool removeMailboxOwner = !isOnPremises;

			// Calendar folders get a CalendarPermissionSet of duplicates; any other folder gets a
			// PermissionSet of converted entries from the same filtering loop.
			if (Folder is CalendarFolder)
			{
				var permissionSet = new CalendarPermissionSet();

				foreach (CalendarPermission permission in PermissionsToApply)
				{
					if (WasInvalid(permission))
					{
						continue;
					}

					if (permission.CanApply(OriginalPermissions))
					{
						AddAppliedPermission(permission);

						// ReSharper disable once SuggestVarOrType_Elsewhere
						var duplicate = permission.Duplicate(legacyFormat, removeMailboxOwner, true, true);

						permissionSet.Permissions.Add(duplicate);
					}
					else
					{
						AddSkippedPermission(permission);
					}
				}

				var property = new Property(FolderPropertyPath.PermissionSet, permissionSet);

				retVal = new FolderChange(Folder.FolderId, property);
			}
			else
			{
				var permissionSet = new PermissionSet();

				foreach (CalendarPermission permission in PermissionsToApply)
				{
					if (WasInvalid(permission))
					{
						continue;
					}

					if (permission.CanApply(OriginalPermissions))
					{
						AddAppliedPermission(permission);

						// ReSharper disable once SuggestVarOrType_Elsewhere
						var converted = permission.ToPermission(legacyFormat, removeMailboxOwner, true, true);

						permissionSet.Permissions.Add(converted);
					}
					else
					{
						AddSkippedPermission(permission);
					}
				}

				var property = new Property(FolderPropertyPath.PermissionSet, permissionSet);

				retVal = new FolderChange(Folder.FolderId, property);
			}

			return retVal;
		}

		/// <summary>
		/// Neither field is reset first, so an Error from an earlier call survives a later success.
		/// </summary>
		internal void UpdateFromResponse(FolderInfoResponse response, AuditedBlock auditedBlock)
		{
			auditedBlock.WriteLine("Result of updating folder '{0}':", DisplayName);

			if (response.IsValid(auditedBlock))
			{
				Success = true;
			}
			else if (!response.Message.IsNullOrWhiteSpace())
			{
				Error = response.Message;
			}
			else
			{
				Error = $"Unknown error: {response.ResponseCode.ToEnglishName()}";
			}
		}

		internal void MarkSkipped()
		{
			Success = false;
			Error = "The update was aborted before this folder could be processed";
		}

		/// <summary>
		/// Remove-then-add keeps one entry per equal permission and moves it to the end, with its
		/// level recalculated first. The skipped and invalid lists follow the same pattern.
		/// </summary>
		internal void AddAppliedPermission(CalendarPermission permission)
		{
			if (AppliedPermissions == null)
			{
				AppliedPermissions = new List<CalendarPermission>();
			}
			else if (AppliedPermissions.Contains(permission))
			{
				AppliedPermissions.Remove(permission);
			}

			permission.CalculateLevel(false);

			AppliedPermissions.Add(permission);
		}

		internal void AddSkippedPermission(CalendarPermission permission)
		{
			if (SkippedPermissions == null)
			{
				SkippedPermissions = new List<CalendarPermission>();
			}
			else if (SkippedPermissions.Contains(permission))
			{
				SkippedPermissions.Remove(permission);
			}

			permission.CalculateLevel(false);

			SkippedPermissions.Add(permission);
		}

		public bool WasSkipped(CalendarPermission permission)
		{
			return ContainedInCollection(permission, SkippedPermissions);
		}

		/// <summary>
		/// Nothing leaves PermissionsToApply. Every permission whose UserId matches goes into
		/// InvalidPermissions, which the next BuildFolderChange skips. The result is false for a
		/// null identifier or when nothing matches.
		/// </summary>
		internal bool RemoveInvalidUserIdentifier(UserId identifier)
		{
			var anyRemoved = false;

			if (identifier != null)
			{
				foreach (CalendarPermission permission in PermissionsToApply)
				{
					if (identifier.IsEqualTo(permission.UserId))
					{
						AddInvalidPermission(permission);
						anyRemoved = true;
					}
				}
			}

			return anyRemoved;
		}

		private void AddInvalidPermission(CalendarPermission permission)
		{
			if (InvalidPermissions == null)
			{
				InvalidPermissions = new List<CalendarPermission>();
			}
			else if (InvalidPermissions.Contains(permission))
			{
				InvalidPermissions.Remove(permission);
			}

			permission.CalculateLevel(false);

			InvalidPermissions.Add(permission);
		}

		public bool WasInvalid(CalendarPermission permission)
		{
			return ContainedInCollection(permission, InvalidPermissions);
		}

		/// <summary>
		/// Only AppliedPermissions is compared, so a permission that existed before but was skipped
		/// also reports true. Before BuildFolderChange runs, every original permission does.
		/// </summary>
		public bool WasRemoved(CalendarPermission permission)
		{
			bool existedBefore = ContainedInCollection(permission, OriginalPermissions);
			bool appliedNow = ContainedInCollection(permission, AppliedPermissions);

			// If it earlier existed and now does not exist, it will have  been removed
			return existedBefore && !appliedNow;
		}

		public bool WasSkippedOrInvalid(CalendarPermission permission)
		{
			if (WasSkipped(permission)) return true;
			if (WasInvalid(permission)) return true;
			return false;
		}

		internal static ModifiedFolder FromMissingImported(ImportableFolder folder, bool isPublicFolder)
		{
			return new ModifiedFolder(folder.DisplayName, isPublicFolder)
			{
				Error = "The folder no longer exists or could not be located"
			};
		}

		/// <summary>
		/// Contains equality is tried first, then UserId alone, so two permissions for the same
		/// user at different levels count as contained. A null permission or a null list gives
		/// false.
		/// </summary>
		private static bool ContainedInCollection(CalendarPermission permission, IList<CalendarPermission> permissions)
		{
			var retVal = false;

			if (permission != null && permissions != null)
			{
				retVal = permissions.Contains(permission);

				if (!retVal && !permissions.IsNullOrEmpty())
				{
					foreach (CalendarPermission existingPermission in permissions)
					{
						if (permission.UserId.IsEqualTo(existingPermission.UserId))
						{
							retVal = true;
							break;
						}
					}
				}
			}

			return retVal;
		}
	}
}
