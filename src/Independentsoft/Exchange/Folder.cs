using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a folder that contains, or can contain, various types of items, such as mail, contacts, or tasks.
    /// </summary>
    public class Folder
    {
		/// <summary>
		/// Stays None unless the server response carries a non-empty DistinguishedFolderId element.
		/// </summary>
		internal StandardFolder standardFolder = Exchange.StandardFolder.None;

        internal FolderId folderId;
        internal FolderId parentId;
        internal string folderClass;
        internal string displayName;
        internal ManagedFolderInformation managedFolderInformation;
        internal EffectiveRights effectiveRights;
        internal PermissionSet permissionSet;
        internal RetentionTag retentionTag;
        internal RetentionTag archiveTag;
        internal int totalCount;
        internal int childFolderCount;
        internal int unreadCount;
        internal string comment;
        internal string entryId;
        internal DateTime creationTime;
        internal DateTime lastModifiedTime;
        internal long size;
        internal bool isHidden;
        internal bool isReadOnly;
        internal bool isSystem;
        internal bool hasSubFolders;
        internal string searchKey;
		/// <summary>
		/// Every ExtendedProperty read from XML is kept here, including the ones also copied into
		/// typed fields below.
		/// </summary>
		internal ExtendedPropertyList extendedProperties = new ExtendedPropertyList();

        /// <summary>
        /// Initializes a new instance of the Folder class.
        /// </summary>
        public Folder()
        {

        }

        /// <summary>
        /// Initializes a new instance of the Folder class with the specified display name.
        /// </summary>
        /// <param name="displayName">The display name of the folder.</param>
        public Folder(string displayName)
        {
            this.displayName = displayName;
        }

        /// <summary>
        /// Initializes a new instance of the Folder class with the specified display name and folder class.
        /// </summary>
        /// <param name="displayName">The display name of the folder.</param>
        /// <param name="folderClass">The type of the folder to create.</param>
        public Folder(string displayName, string folderClass)
        {
            this.displayName = displayName;
            this.folderClass = folderClass;
        }

        /// <summary>
        /// Initializes a new instance of the Folder class with the specified standard folder and mailbox.
        /// </summary>
        /// <param name="standardFolder">The standard folder.</param>
        /// <param name="mailbox">The mailbox which has the folder to bind to.</param>
        public Folder(StandardFolder standardFolder, Mailbox mailbox)
        {
            // The display name is derived from the standard folder value, so a folder built this
            // way has a name before any server call.
            this.folderId = new StandardFolderId(standardFolder, mailbox);
            this.displayName = EnumUtil.ParseStandardFolder(standardFolder);
        }

        /// <summary>
        /// Expects the reader positioned at or before the Folder element in the types namespace;
        /// returns with the reader on that element's end tag, or on the element itself when it is
        /// empty.
        /// </summary>
        internal Folder(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Walks nodes one by one and fills fields from recognised child elements; unrecognised
        /// elements are stepped over, not skipped as subtrees.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // The loop only ends on the Folder end tag or an empty Folder element; input that
            // never reaches one keeps reading until the reader itself fails at end of stream.
            while (true)
            {
                // Every element match checks both local name and the types namespace, so an
                // element with the same name in another namespace is ignored.
                if (reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // FolderId and the other nested readers consume their own subtree, leaving the
                    // reader at a point this loop can continue from.
                    this.folderId = new FolderId(reader, "FolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "FolderClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString moves the reader past the text, so the check for the Folder end
                    // tag below runs against the following node.
                    string value = reader.ReadString();

                    this.folderClass = value;
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    this.displayName = value;
                }
                else if (reader.IsStartElement() && reader.LocalName == "ManagedFolderInformation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.managedFolderInformation = new ManagedFolderInformation(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "PermissionSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.permissionSet = new PermissionSet(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DistinguishedFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    // An empty DistinguishedFolderId leaves standardFolder at its previous value
                    // rather than failing to parse.
                    if (value != null && value.Length > 0)
                    {
                        standardFolder = EnumUtil.ParseStandardFolder(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "TotalCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    // Empty count text keeps the default of zero; non-numeric text makes int.Parse
                    // throw, aborting the whole folder parse.
                    if (value != null && value.Length > 0)
                    {
                        this.totalCount = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ChildFolderCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        childFolderCount = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Extended properties are matched on both tag and type, so a property with the
                    // right tag but a different MAPI type is only stored in the list, not mapped
                    // to a field.
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag tag = (PropertyTag)extendedProperty.PropertyPath;

                        if (tag.Tag == MapiPropertyTag.PR_CONTENT_UNREAD.Tag && tag.Type == MapiPropertyTag.PR_CONTENT_UNREAD.Type)
                        {
                            // The unread count comes only from this extended property; a missing
                            // or empty value leaves it at zero.
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                unreadCount = int.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_COMMENT.Tag && tag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            comment = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && tag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            entryId = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_CREATION_TIME.Tag && tag.Type == MapiPropertyTag.PR_CREATION_TIME.Type)
                        {
                            // Creation and modification times are parsed without an empty check,
                            // so how a null or empty value behaves depends on Util.ParseDateTime.
                            creationTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_LAST_MODIFICATION_TIME.Tag && tag.Type == MapiPropertyTag.PR_LAST_MODIFICATION_TIME.Type)
                        {
                            lastModifiedTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_MESSAGE_SIZE_EXTENDED.Tag && tag.Type == MapiPropertyTag.PR_MESSAGE_SIZE_EXTENDED.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                size = long.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ATTR_HIDDEN.Tag && tag.Type == MapiPropertyTag.PR_ATTR_HIDDEN.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // bool.Parse accepts only "True" or "False" in any letter case;
                                // "1" or "0" would throw.
                                isHidden = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ATTR_READONLY.Tag && tag.Type == MapiPropertyTag.PR_ATTR_READONLY.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isReadOnly = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ATTR_SYSTEM.Tag && tag.Type == MapiPropertyTag.PR_ATTR_SYSTEM.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isSystem = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_SUBFOLDERS.Tag && tag.Type == MapiPropertyTag.PR_SUBFOLDERS.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                hasSubFolders = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && tag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            searchKey = extendedProperty.Value;
                        }
                    }

                    // Added regardless of whether the tag matched a typed field above.
                    extendedProperties.Add(extendedProperty);
                }

                // This check runs after every branch, including ones that consumed a subtree, so
                // the Folder end tag is noticed even when a nested reader stopped just on it.
                if (reader.LocalName == "Folder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Builds the body of a create request; only the fields that can be set are written, and
        /// read-only values such as counts and ids are never sent.
        /// </summary>
        internal virtual string ToCreateXml()
        {
            string xml = "<t:Folder>";

            // Null values are left out entirely; an empty string is still written as an empty
            // element.
            if (this.folderClass != null)
            {
                // Text is escaped before being placed inside the element so characters such as <
                // and & do not break the XML.
                xml += "<t:FolderClass>" + Util.EncodeEscapeCharacters(this.folderClass) + "</t:FolderClass>";
            }

            if (this.displayName != null)
            {
                xml += "<t:DisplayName>" + Util.EncodeEscapeCharacters(this.displayName) + "</t:DisplayName>";
            }

            if (this.comment != null)
            {
                ExtendedProperty commentProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, this.comment);
                xml += commentProperty.ToString();
            }

            // Hidden is only sent when true; false is never written, so creating a folder never
            // sends an explicit not-hidden flag.
            if (isHidden)
            {
                // If the extended property list also holds PR_ATTR_HIDDEN, the property is emitted
                // twice.
                ExtendedProperty isHiddenProperty = new ExtendedProperty(MapiPropertyTag.PR_ATTR_HIDDEN, true);
                xml += isHiddenProperty.ToString();
            }

            // All extended properties are written, including any read earlier from a server
            // response, and always after the named fields.
            for (int i = 0; i < this.extendedProperties.Count; i++)
            {
                xml += this.extendedProperties[i].ToString();
            }

            // Permissions are written last, after the extended properties.
            if (permissionSet != null)
            {
                xml += permissionSet.ToString();
            }

            xml += "</t:Folder>";

            return xml;
        }

        /// <summary>
        /// Returns the display name as a String.
        /// </summary>
        /// <returns>A string that represents the display name.</returns>
        public override String ToString()
        {
            // Falls back to the type name when no display name is set, so the result is never
            // null.
            if (displayName != null)
            {
                return displayName;
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Gets folder's unique identifier. This is a read-only property.
        /// </summary>
        public FolderId FolderId
        {
            get { return this.folderId; }
        }

        /// <summary>
        /// Gets identifier of the parent folder. This is a read-only property.
        /// </summary>
        public FolderId ParentId
        {
            get { return this.parentId; }
        }

        /// <summary>
        /// Gets or sets the type of the folder.
        /// </summary>
        public string FolderClass
        {
            get { return this.folderClass; }
            set { this.folderClass = value; }
        }
        
        /// <summary>
        /// Gets or sets the display name of the folder.
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
            set { this.displayName = value; }
        }
        
        /// <summary>
        /// Gets values which specify the managed folder status of a folder. This is a read-only property.
        /// </summary>
        public ManagedFolderInformation ManagedFolderInformation
        {
            get { return this.managedFolderInformation; }
        }
        
        /// <summary>
        /// Gets the effective permission rights for a folder for the requesting user. This is a read-only property.
        /// </summary>
        public EffectiveRights EffectiveRights
        {
            get { return this.effectiveRights; }
        }
        
        /// <summary>
        /// Gets or sets information about a user's permissions for a given folder.
        /// </summary>
        public PermissionSet PermissionSet
        {
            get { return this.permissionSet; }
            set { this.permissionSet = value; }
        }
        
        /// <summary>
        /// Gets the standard folder. This is a read-only property.
        /// </summary>
        public StandardFolder StandardFolder
        {
            get { return this.standardFolder; }
        }
        
        /// <summary>
        /// Gets identity of the retention tag that controls the retention period of the folder. This is a read-only property.
        /// </summary>
        public RetentionTag RetentionTag
        {
            get { return this.retentionTag; }
        }
        
        /// <summary>
        /// Gets the archive tag. This is a read-only property.
        /// </summary>
        public RetentionTag ArchiveTag
        {
            get { return this.archiveTag; }
        }
        
        /// <summary>
        /// Gets the number of items that are contained in the specified folder. This is a read-only property.
        /// </summary>
        public int TotalCount
        {
            get { return this.totalCount; }
        }
        
        /// <summary>
        /// Gets the number of child folders that a folder contains.
        /// </summary>
        public int ChildFolderCount
        {
            get { return this.childFolderCount; }
        }
        
        /// <summary>
        /// Gets the number of unread items in a folder.
        /// </summary>
        public int UnreadCount
        {
            get { return this.unreadCount; }
        }
        
        /// <summary>
        /// Gets or sets the comment for the folder.
        /// </summary>
        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }
        
        /// <summary>
        /// Gets a string that contains the entry identifier of the folder. This is a read-only property.
        /// </summary>
        public string EntryId
        {
            get { return this.entryId; }
        }
        
        /// <summary>
        /// Gets the date and time the folder was created. This is a read-only property.
        /// </summary>
        public DateTime CreationTime
        {
            get { return this.creationTime; }
        }
        
        /// <summary>
        /// Gets the date and time that the folder was last modified. This is a read-only property.
        /// </summary>
        public DateTime LastModifiedTime
        {
            get { return this.lastModifiedTime; }
        }
        
        /// <summary>
        /// Gets the total size (in bytes) of all items that are contained in the folder. This is a read-only property.
        /// </summary>
        public long Size
        {
            get { return this.size; }
        }
        
        /// <summary>
        /// Gets or sets a value that indicates whether the folder is hidden.
        /// </summary>
        public bool IsHidden
        {
            get { return this.isHidden; }
            set { this.isHidden = value; }
        }
        
        /// <summary>
        /// Gets a value that indicates whether the folder is read-only. This is a read-only property.
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
        }
        
        /// <summary>
        /// Gets a value that specifies whether the folder is a system folder.
        /// </summary>
        public bool IsSystem
        {
            get { return this.isSystem; }
        }
        
        /// <summary>
        /// Gets a value that specifies whether the folder has subfolders.
        /// </summary>
        public bool HasSubFolders
        {
            get { return this.hasSubFolders; }
        }
        
        /// <summary>
        /// Gets a string that contains key-based lookup values.
        /// </summary>
        public string SearchKey
        {
            get { return this.searchKey; }
        }

        /// <summary>
        /// Gets an extended property collection that contains properties defined by a MAPI tag. This is a read-only property.
        /// </summary>
        public ExtendedPropertyList ExtendedProperties
        {
            get { return this.extendedProperties; }    
        }
    }
}
