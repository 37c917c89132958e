/*
 * Converts the library's general folder Permission into a CalendarPermission by copying the access
 * flags and a duplicate of the user id, then mapping read access and level. It also reads a
 * permission's user display name.
 */
using Independentsoft.Exchange;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Enumerations;

namespace Evtalor.ExchangeWebServices.Folders
{
	public static class PermissionExtensions
	{
		public static CalendarPermission ToCalendarPermission(this Permission basis)
		{
			var retVal = new CalendarPermission
			{
				CanCreateItems = basis.CanCreateItems,
				CanCreateSubFolders = basis.CanCreateSubFolders,
				DeleteItems = basis.DeleteItems,
				EditItems = basis.EditItems,
				IsFolderContact = basis.IsFolderContact,
				IsFolderOwner = basis.IsFolderOwner,
				IsFolderVisible = basis.IsFolderVisible,
				UserId = basis.UserId.Duplicate(false, false, false)
			};

			// The read access is the issue here.  Its different in these two classes.
			if (basis.ReadItems == PermissionReadAccess.None)
			{
				// Read access collapses to two values: None stays None and any other value becomes
				// FullDetails, so a partial read grant widens on conversion.
				retVal.ReadItems = CalendarPermissionReadAccess.None;
			}
			else
			{
				// Best available to us
				retVal.ReadItems = CalendarPermissionReadAccess.FullDetails;
			}

			// The nine named levels map to the calendar level of the same name; any other value
			// becomes Custom.
			switch (basis.Level)
			{
				case PermissionLevel.Editor:
				{
					retVal.Level = CalendarPermissionLevel.Editor;
					break;
				}

				case PermissionLevel.Reviewer:
				{
					retVal.Level = CalendarPermissionLevel.Reviewer;
					break;
				}

				case PermissionLevel.PublishingEditor:
				{
					retVal.Level = CalendarPermissionLevel.PublishingEditor;
					break;
				}

				case PermissionLevel.Contributor:
				{
					retVal.Level = CalendarPermissionLevel.Contributor;
					break;
				}

				case PermissionLevel.Owner:
				{
					retVal.Level = CalendarPermissionLevel.Owner;
					break;
				}

				case PermissionLevel.None:
				{
					retVal.Level = CalendarPermissionLevel.None;
					break;
				}

				case PermissionLevel.NonEditingAuthor:
				{
					retVal.Level = CalendarPermissionLevel.NonEditingAuthor;
					break;
				}

				case PermissionLevel.Author:
				{
					retVal.Level = CalendarPermissionLevel.Author;
					break;
				}

				case PermissionLevel.PublishingAuthor:
				{
					retVal.Level = CalendarPermissionLevel.PublishingAuthor;
					break;
				}

				default:
				{
					retVal.Level = CalendarPermissionLevel.Custom;
					break;
				}
			}

			return retVal;
		}

		/// <summary>
		/// The name is resolved from the permission's UserId, with false passed to GetDisplayName.
		/// </summary>
		public static string GetUserDisplayName(this Permission permission)
		{
			Guard.NotNull(nameof(permission), permission);

			// ReSharper disable once SuggestVarOrType_Elsewhere
			string result = permission.UserId.GetDisplayName(false);

			return result;
		}
	}
}
