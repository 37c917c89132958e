/*
 * Represents a folder of task items. It can be built in code from a display name and folder class,
 * read from a service TasksFolder element, or turned into the XML that creates it. The fields it
 * sets are inherited from Folder, so parsing here fills the same state that shared folder code
 * reads. Parse walks the element node by node, takes in the standard child elements and maps known
 * MAPI extended properties onto typed fields. ToCreateXml writes back only the values a caller can
 * set.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class TasksFolder : Folder
    {
		public TasksFolder()
        {
        }

		public TasksFolder(string displayName)
        {
			this.displayName = displayName;
        }

		/// <summary>
		/// A null folderClass or displayName is simply omitted from the creation XML.
		/// </summary>
		public TasksFolder(string displayName, string folderClass)
        {
			this.displayName = displayName;
			this.folderClass = folderClass;
        }

		/// <summary>
		/// Expects the reader at or inside a TasksFolder element. It leaves the reader on that
		/// element's end tag, or on the element itself when the element is empty.
		/// </summary>
		internal TasksFolder(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
				// Every branch checks the types namespace as well as the name. Elements that are
				// not recognised are passed over by the Read at the bottom of the loop.
				if(reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					folderId = new FolderId(reader, "FolderId");
				}
				else if(reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
                    parentId = new FolderId(reader, "ParentFolderId");
				}
				else if(reader.IsStartElement() && reader.LocalName == "FolderClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					folderClass = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					displayName = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ManagedFolderInformation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					managedFolderInformation = new ManagedFolderInformation(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					effectiveRights = new EffectiveRights(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "PermissionSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					permissionSet = new PermissionSet(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "DistinguishedFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// An empty DistinguishedFolderId leaves standardFolder unchanged instead of
					// parsing an empty name.
					string tmp = reader.ReadString();

					if(tmp != null && tmp.Length > 0)
					{
						standardFolder = EnumUtil.ParseStandardFolder(tmp);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					retentionTag = new RetentionTag(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					archiveTag = new RetentionTag(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "TotalCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Empty text keeps the current count. Non-numeric text makes int.Parse throw
					// FormatException, which aborts the whole parse.
					string tmp = reader.ReadString();

                    if (tmp != null && tmp.Length > 0)
                    {
                        totalCount = int.Parse(tmp);
                    }
				}
				else if(reader.IsStartElement() && reader.LocalName == "ChildFolderCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string tmp = reader.ReadString();

					if(tmp != null && tmp.Length > 0)
					{
						childFolderCount = int.Parse(tmp);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Every extended property is always added to extendedProperties. When it is a
					// PropertyTag that matches one of the known MAPI tags, its value is also
					// copied into the matching typed field. A match needs both the tag number and
					// the type, so the same tag with a different type ends up only in the list.
					ExtendedProperty extendedProperty = new ExtendedProperty(reader);

					if(extendedProperty.PropertyPath is PropertyTag)
					{
						PropertyTag tag = (PropertyTag)extendedProperty.PropertyPath;

						if(tag.Tag == MapiPropertyTag.PR_CONTENT_UNREAD.Tag && tag.Type == MapiPropertyTag.PR_CONTENT_UNREAD.Type)
						{
							if(extendedProperty.Value != null && extendedProperty.Value.Length > 0)
							{
								unreadCount = int.Parse(extendedProperty.Value);
							}
						}
						else if(tag.Tag == MapiPropertyTag.PR_COMMENT.Tag && tag.Type == MapiPropertyTag.PR_COMMENT.Type)
						{
							comment = extendedProperty.Value;
						}
						else if(tag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && tag.Type == MapiPropertyTag.PR_ENTRYID.Type)
						{
							entryId = extendedProperty.Value;
						}
						else if(tag.Tag == MapiPropertyTag.PR_CREATION_TIME.Tag && tag.Type == MapiPropertyTag.PR_CREATION_TIME.Type)
						{
							creationTime = Util.ParseDateTime(extendedProperty.Value);
						}
						else if(tag.Tag == MapiPropertyTag.PR_LAST_MODIFICATION_TIME.Tag && tag.Type == MapiPropertyTag.PR_LAST_MODIFICATION_TIME.Type)
						{
							lastModifiedTime = Util.ParseDateTime(extendedProperty.Value);
						}
						else if(tag.Tag == MapiPropertyTag.PR_MESSAGE_SIZE_EXTENDED.Tag && tag.Type == MapiPropertyTag.PR_MESSAGE_SIZE_EXTENDED.Type)
						{
							if(extendedProperty.Value != null && extendedProperty.Value.Length > 0)
							{
								size = long.Parse(extendedProperty.Value);
							}
						}
						else if(tag.Tag == MapiPropertyTag.PR_ATTR_HIDDEN.Tag && tag.Type == MapiPropertyTag.PR_ATTR_HIDDEN.Type)
						{
							if(extendedProperty.Value != null && extendedProperty.Value.Length > 0)
							{
								// bool.Parse accepts "true" or "false" in any case. Other text,
								// such as "1", throws FormatException.
								isHidden = bool.Parse(extendedProperty.Value);
							}
						}
						else if(tag.Tag == MapiPropertyTag.PR_ATTR_READONLY.Tag && tag.Type == MapiPropertyTag.PR_ATTR_READONLY.Type)
						{
							if(extendedProperty.Value != null && extendedProperty.Value.Length > 0)
							{
								isReadOnly = bool.Parse(extendedProperty.Value);
							}
						}
						else if(tag.Tag == MapiPropertyTag.PR_ATTR_SYSTEM.Tag && tag.Type == MapiPropertyTag.PR_ATTR_SYSTEM.Type)
						{
							if(extendedProperty.Value != null && extendedProperty.Value.Length > 0)
							{
								isSystem = bool.Parse(extendedProperty.Value);
							}
						}
						else if(tag.Tag == MapiPropertyTag.PR_SUBFOLDERS.Tag && tag.Type == MapiPropertyTag.PR_SUBFOLDERS.Type)
						{
							if(extendedProperty.Value != null && extendedProperty.Value.Length > 0)
							{
								hasSubFolders = bool.Parse(extendedProperty.Value);
							}
						}
						else if(tag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && tag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
						{
							searchKey = extendedProperty.Value;
						}
					}

					extendedProperties.Add(extendedProperty);
				}

                // The exit test runs after the dispatch, so an empty TasksFolder element ends the
                // loop at once; otherwise the loop stops on the TasksFolder end tag.
                if (reader.LocalName == "TasksFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }
		
		/// <summary>
		/// Writes the body used to create this folder and skips null fields. Text values pass
		/// through Util.EncodeEscapeCharacters before they go into the markup. Ids, counts and
		/// rights that were read from the server are not written. isHidden is emitted only when
		/// true, as a PR_ATTR_HIDDEN extended property, so a false value writes nothing.
		/// </summary>
		internal override string ToCreateXml()
		{
			string tmp = "<t:TasksFolder>";

			if(folderClass != null)
			{
				tmp += "<t:FolderClass>" + Util.EncodeEscapeCharacters(folderClass) + "</t:FolderClass>";
			}
			
			if(displayName != null)
			{
				tmp += "<t:DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</t:DisplayName>";	
			}
			
			if(comment != null)
			{
				ExtendedProperty commentProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
				tmp += commentProperty.ToString();
			}
			
			if(isHidden)
			{
				ExtendedProperty property = new ExtendedProperty(MapiPropertyTag.PR_ATTR_HIDDEN, isHidden);
				tmp += property.ToString();
			}

			for (int i = 0; i < extendedProperties.Count; i++)
            {
				tmp += extendedProperties[i].ToString();
            }

			if(permissionSet != null)
			{
				tmp += permissionSet.ToString();
			}

			tmp += "</t:TasksFolder>";
			
			return tmp;
		}

		/// <summary>
		/// Falls back to the base class text when no display name is set.
		/// </summary>
		public override string ToString()
		{
			if(displayName != null)
			{
				return displayName;
			}
			else
			{
				return base.ToString();
			}
		}
	}
}
