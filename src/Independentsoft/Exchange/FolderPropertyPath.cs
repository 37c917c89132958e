/*
 * Supplies a fixed catalogue of folder properties that callers can name when asking the server for
 * folder data. Properties with a folder schema name are built as UnindexedPropertyPath values from
 * their "folder:" strings, while the rest are taken from MapiPropertyTag as extended property
 * tags. The static constructor fills every field first and then gathers all of them except the
 * obsolete alias into one private list. AllPropertyPaths copies that list on each read, so a
 * caller can request every known folder property at once.
 */
namespace Independentsoft.Exchange
{
	public class FolderPropertyPath
	{
		/// <summary>
		/// Kept only as an alias. It is built from the same "folder:FolderId" string as FolderId,
		/// and it is left out of the list so that this property is not requested twice.
		/// </summary>
		[System.Obsolete("Use FolderId")]
		public static readonly UnindexedPropertyPath Id;
		public static readonly UnindexedPropertyPath FolderId;
		public static readonly UnindexedPropertyPath ParentId;
		public static readonly UnindexedPropertyPath FolderClass;
		public static readonly UnindexedPropertyPath DisplayName;
		public static readonly UnindexedPropertyPath ManagedFolderInformation;
		public static readonly UnindexedPropertyPath EffectiveRights;
		public static readonly UnindexedPropertyPath PermissionSet;
		public static readonly UnindexedPropertyPath DistinguishedFolderId;
		public static readonly UnindexedPropertyPath RetentionTag;
		public static readonly UnindexedPropertyPath ArchiveTag;
		public static readonly UnindexedPropertyPath TotalCount;
		public static readonly UnindexedPropertyPath ChildFolderCount;
		/// <summary>
		/// From here on the fields are MAPI property tags rather than schema names. They still
		/// derive from PropertyPath, which is why both kinds fit in one list.
		/// </summary>
		public static readonly PropertyTag UnreadCount;
		public static readonly PropertyTag Comment;
		public static readonly PropertyTag EntryId;
		public static readonly PropertyTag CreationTime;
		public static readonly PropertyTag LastModifiedTime;
		public static readonly PropertyTag Size;
		public static readonly PropertyTag IsHidden;
		public static readonly PropertyTag IsReadOnly;
		public static readonly PropertyTag IsSystem;
		public static readonly PropertyTag HasSubFolders;
		public static readonly PropertyTag SearchKey;
		/// <summary>
		/// Shared and built once by the static constructor. It is never handed out directly;
		/// AllPropertyPaths returns copies.
		/// </summary>
		private static System.Collections.Generic.IList<PropertyPath> propertyPathsList;

		static FolderPropertyPath()
		{
			Id = new UnindexedPropertyPath("folder:FolderId");
			FolderId = new UnindexedPropertyPath("folder:FolderId");
			ParentId = new UnindexedPropertyPath("folder:ParentFolderId");
			FolderClass = new UnindexedPropertyPath("folder:FolderClass");
			DisplayName = new UnindexedPropertyPath("folder:DisplayName");
			ManagedFolderInformation = new UnindexedPropertyPath("folder:ManagedFolderInformation");
			EffectiveRights = new UnindexedPropertyPath("folder:EffectiveRights");
			PermissionSet = new UnindexedPropertyPath("folder:PermissionSet");
			DistinguishedFolderId = new UnindexedPropertyPath("folder:DistinguishedFolderId");
			// The public name differs from the element name: RetentionTag is requested as
			// "folder:PolicyTag".
			RetentionTag = new UnindexedPropertyPath("folder:PolicyTag");
			ArchiveTag = new UnindexedPropertyPath("folder:ArchiveTag");
			TotalCount = new UnindexedPropertyPath("folder:TotalCount");
			ChildFolderCount = new UnindexedPropertyPath("folder:ChildFolderCount");
			UnreadCount = MapiPropertyTag.PR_CONTENT_UNREAD;
			Comment = MapiPropertyTag.PR_COMMENT;
			EntryId = MapiPropertyTag.PR_ENTRYID;
			CreationTime = MapiPropertyTag.PR_CREATION_TIME;
			LastModifiedTime = MapiPropertyTag.PR_LAST_MODIFICATION_TIME;
			Size = MapiPropertyTag.PR_MESSAGE_SIZE_EXTENDED;
			IsHidden = MapiPropertyTag.PR_ATTR_HIDDEN;
			IsReadOnly = MapiPropertyTag.PR_ATTR_READONLY;
			IsSystem = MapiPropertyTag.PR_ATTR_SYSTEM;
			HasSubFolders = MapiPropertyTag.PR_SUBFOLDERS;
			SearchKey = MapiPropertyTag.PR_SEARCH_KEY;

			// The list is filled only after every field above has been assigned, so it never holds
			// a null entry. The order here is the order AllPropertyPaths returns: 12 schema paths
			// first, then 11 MAPI tags, 23 in all.
			propertyPathsList = new System.Collections.Generic.List<PropertyPath>();

			propertyPathsList.Add(FolderId);
			propertyPathsList.Add(ParentId);
			propertyPathsList.Add(FolderClass);
			propertyPathsList.Add(DisplayName);
			propertyPathsList.Add(ManagedFolderInformation);
			propertyPathsList.Add(EffectiveRights);
			propertyPathsList.Add(PermissionSet);
			propertyPathsList.Add(DistinguishedFolderId);
			propertyPathsList.Add(RetentionTag);
			propertyPathsList.Add(ArchiveTag);
			propertyPathsList.Add(TotalCount);
			propertyPathsList.Add(ChildFolderCount);

			propertyPathsList.Add(UnreadCount);
			propertyPathsList.Add(Comment);
			propertyPathsList.Add(EntryId);
			propertyPathsList.Add(CreationTime);
			propertyPathsList.Add(LastModifiedTime);
			propertyPathsList.Add(Size);
			propertyPathsList.Add(IsHidden);
			propertyPathsList.Add(IsReadOnly);
			propertyPathsList.Add(IsSystem);
			propertyPathsList.Add(HasSubFolders);
			propertyPathsList.Add(SearchKey);
		}

		/// <summary>
		/// Private, so the class only holds static values and cannot be created.
		/// </summary>
		private FolderPropertyPath()
		{
		}

		public static System.Collections.Generic.IList<PropertyPath> AllPropertyPaths
		{
			get
			{
				// A new list is built on every read, so a caller may add or remove entries without
				// changing what the next caller sees. The PropertyPath objects inside are the same
				// shared instances.
				System.Collections.Generic.IList<PropertyPath> value = new System.Collections.Generic.List<PropertyPath>();

				for (int i = 0; i < propertyPathsList.Count; i++)
				{
					value.Add(propertyPathsList[i]);
				}

				return value;	
			}
		}
	}
}
