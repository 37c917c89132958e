using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Retention details of a managed folder; every field keeps its default when its element is
    /// missing or empty.
    /// </summary>
    public class ManagedFolderInformation
    {
        private bool canDelete;
        private bool canRename;
        private bool mustDisplayComment;
        private bool hasQuota;
        private bool isRoot;
        private string id;
        private string comment;
        private long storageQuota;
        private long size;
        private string homePage;

        public ManagedFolderInformation()
        {
          
        }
		
        internal ManagedFolderInformation(XmlTextReader reader)
		{
            Parse(reader);			
		}

        /// <summary>
        /// Reader starts on ManagedFolderInformation and is left on its end tag, or on the element
        /// itself when it is empty.
        /// </summary>
        private void Parse(XmlTextReader reader)
		{
			while (true)
			{
                if (reader.IsStartElement() && reader.LocalName == "CanDelete" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // bool.Parse rejects 1 and 0, so only True or False, in any case, are
                        // accepted here.
                        this.canDelete = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CanRenameOrMove" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // The CanRenameOrMove element is stored as canRename and exposed as
                        // CanRename.
                        this.canRename = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MustDisplayComment" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.mustDisplayComment = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasQuota" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.hasQuota = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsManagedFoldersRoot" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    // The IsManagedFoldersRoot element fills isRoot.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.isRoot = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ManagedFolderId" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.id = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Comment" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.comment = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "StorageQuota" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Quota and size are long and are parsed with the current culture; a
                        // non-numeric value throws FormatException.
                        this.storageQuota = long.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "FolderSize" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // The FolderSize element fills size.
                        this.size = long.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HomePage" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    // The home page is kept as the raw string from the reply and is not parsed as
                    // a URI.
                    this.homePage = reader.ReadString();
                }

                if (reader.LocalName == "ManagedFolderInformation" && reader.NamespaceURI == WebServiceNamespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

        /// <summary>
        /// Gets a boolean value that specifies whether the item or folder can be deleted.
        /// </summary>
        public bool CanDelete
        {
            get { return canDelete; }
        }

        /// <summary>
        /// Gets a boolean value that specifies whether the item or folder can be renamed or moved.
        /// </summary>
        public bool CanRename
        {
            get { return canRename; }
        }

        /// <summary>
        /// Gets a boolean value that specifies whether the Comment managed property value must be displayed to the user.
        /// </summary>
        public bool MustDisplayComment
        {
            get { return mustDisplayComment; }
        }

        /// <summary>
        /// Gets a boolean value that specifies whether the StorageQuota managed property value must be displayed to the user.
        /// </summary>
        public bool HasQuota
        {
            get { return hasQuota; }
        }

        /// <summary>
        /// Gets a boolean value that specifies whether the folder is the root of the managed custom folder hierarchy.
        /// </summary>
        public bool IsRoot
        {
            get { return isRoot; }
        }

        /// <summary>
        /// Gets a unique identifier for a specific managed folder.
        /// </summary>
        public string Id
        {
            get { return id; }
        }

        /// <summary>
        /// Gets the comment set on the managed folder that is viewable by the user.
        /// </summary>
        public string Comment
        {
            get { return comment; }
        }

        /// <summary>
        /// Gets the storage quota of the managed folder in kilobytes.
        /// </summary>
        public long StorageQuota
        {
            get { return storageQuota; }
        }

        /// <summary>
        /// Gets the size of the managed folder in kilobytes.
        /// </summary>
        public long Size
        {
            get { return size; }
        }

        /// <summary>
        /// Gets a URL to a web page with more information about the managed folder.
        /// </summary>
        public string HomePage
        {
            get { return homePage; }
        }
    }
}
