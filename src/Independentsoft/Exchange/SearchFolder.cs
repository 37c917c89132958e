/*
 * Models a search folder: a Folder whose contents come from a search described by
 * SearchFolderParameters. It can be built by hand and turned into creation XML by ToCreateXml, or
 * filled from a SearchFolder element on a shared reader by the internal constructor. Most state
 * lives in inherited Folder fields. Parsing writes those fields directly, and ToCreateXml reads a
 * subset of them plus the parameters. Extended properties with known MAPI tags are both copied
 * into typed fields and kept in the extended property list.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Adds only the search parameters to Folder; everything else parsed or written here uses
    /// inherited fields.
    /// </summary>
    public class SearchFolder : Folder
    {       
        /// <summary>
        /// Held by reference: the same SearchFolderParameters object the caller passed or set,
        /// whose ToString becomes the SearchParameters element.
        /// </summary>
        private SearchFolderParameters parameters;

        /// <summary>
        /// parameters stays null, so ToCreateXml writes no SearchParameters unless Parameters is
        /// set later.
        /// </summary>
        public SearchFolder()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the SearchFolder class.
        /// </summary>
        /// <param name="displayName">The display name of the search folder.</param>
        public SearchFolder(string displayName)
        {
            this.displayName = displayName;
        }

        /// <summary>
        /// Initializes a new instance of the SearchFolder class.
        /// </summary>
        /// <param name="parameters">Parameters of the search.</param>   
        public SearchFolder(SearchFolderParameters parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// Initializes a new instance of the SearchFolder class.
        /// </summary>
        /// <param name="displayName">The display name of the search folder.</param>
        /// <param name="parameters">Parameters of the search.</param>   
        public SearchFolder(string displayName, SearchFolderParameters parameters)
        {
            this.displayName = displayName;
            this.parameters = parameters;
        }

        /// <summary>
        /// Initializes a new instance of the SearchFolder class.
        /// </summary>
        /// <param name="displayName">The display name of the search folder.</param>
        /// <param name="folderClass">The type of search folder such as IPF.SearchFolder, IPF.Note etc.</param>
        public SearchFolder(string displayName, string folderClass)
        {
            this.displayName = displayName;
            // The class string is written as given, after escaping; nothing checks what kind of
            // folder class it names.
            this.folderClass = folderClass;
        }

        /// <summary>
        /// The reader must be on the SearchFolder start tag; parsing stops on the matching end tag,
        /// or on the element itself if it is empty.
        /// </summary>
        internal SearchFolder(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == "FolderId" && reader.NamespaceURI == Message.Namespace)
                    {
                        // FolderId is passed the element name it starts on; the same constructor
                        // reads ParentFolderId below with that name instead.
                        folderId = new FolderId(reader, "FolderId");
                    }
                    else if (reader.LocalName == "ParentFolderId" && reader.NamespaceURI == Message.Namespace)
                    {
                        parentId = new FolderId(reader, "ParentFolderId");
                    }
                    else if (reader.LocalName == "FolderClass" && reader.NamespaceURI == Message.Namespace)
                    {
                        folderClass = reader.ReadString();
                    }
                    else if (reader.LocalName == "DisplayName" && reader.NamespaceURI == Message.Namespace)
                    {
                        displayName = reader.ReadString();
                    }                    
                    else if (reader.LocalName == "ManagedFolderInformation" && reader.NamespaceURI == Message.Namespace)
                    {
                        managedFolderInformation = new ManagedFolderInformation(reader);
                    }
                    else if (reader.LocalName == "EffectiveRights" && reader.NamespaceURI == Message.Namespace)
                    {
                        effectiveRights = new EffectiveRights(reader);
                    }
                    else if (reader.LocalName == "PermissionSet" && reader.NamespaceURI == Message.Namespace)
                    {
                        permissionSet = new PermissionSet(reader);
                    }
                    else if (reader.LocalName == "DistinguishedFolderId" && reader.NamespaceURI == Message.Namespace)
                    {
                        string value = reader.ReadString();

                        if (value != null && value.Length > 0)
                        {
                            // Only non-empty text is converted; an empty element leaves
                            // standardFolder as it was.
                            standardFolder = EnumUtil.ParseStandardFolder(value);
                        }
                    }
                    else if (reader.LocalName == "PolicyTag" && reader.NamespaceURI == Message.Namespace)
                    {
                        retentionTag = new RetentionTag(reader);
                    }
                    else if (reader.LocalName == "ArchiveTag" && reader.NamespaceURI == Message.Namespace)
                    {
                        archiveTag = new RetentionTag(reader);
                    }
                    else if (reader.LocalName == "TotalCount" && reader.NamespaceURI == Message.Namespace)
                    {
                        string value = reader.ReadString();

                        if (value != null && value.Length > 0)
                        {
                            // No culture is passed, so the current culture's number format
                            // applies; non-numeric text throws FormatException.
                            totalCount = Int32.Parse(value);
                        }
                    }
                    else if (reader.LocalName == "ChildFolderCount" && reader.NamespaceURI == Message.Namespace)
                    {
                        string value = reader.ReadString();

                        if (value != null && value.Length > 0)
                        {
                            childFolderCount = Int32.Parse(value);
                        }
                    }
                    else if (reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == Message.Namespace)
                    {
                        // Each ExtendedProperty consumes its own element; its path and value are
                        // then checked against known MAPI tags below.
                        ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                        // Only tag-based paths are mirrored into typed fields; other path kinds go
                        // into the list alone.
                        if (extendedProperty.PropertyPath is PropertyTag)
                        {
                            PropertyTag currentPropertyTag = (PropertyTag)extendedProperty.PropertyPath;

                            // Tag and type must both match, so a property with the same tag number
                            // but another type is not mirrored.
                            if (currentPropertyTag.Tag == MapiPropertyTag.PR_CONTENT_UNREAD.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_CONTENT_UNREAD.Type)
                            {
                                if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                                {
                                    // An empty value leaves unreadCount unchanged; any other text
                                    // must parse as Int32 or the whole parse fails.
                                    unreadCount = Int32.Parse(extendedProperty.Value);
                                }
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_COMMENT.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_COMMENT.Type)
                            {
                                comment = extendedProperty.Value;
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                            {
                                entryId = extendedProperty.Value;
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_CREATION_TIME.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_CREATION_TIME.Type)
                            {
                                creationTime = Util.ParseDateTime(extendedProperty.Value);
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_LAST_MODIFICATION_TIME.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_LAST_MODIFICATION_TIME.Type)
                            {
                                lastModifiedTime = Util.ParseDateTime(extendedProperty.Value);
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_MESSAGE_SIZE_EXTENDED.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_MESSAGE_SIZE_EXTENDED.Type)
                            {
                                if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                                {
                                    // Parsed as Int64, so sizes above Int32.MaxValue are kept
                                    // intact.
                                    size = Int64.Parse(extendedProperty.Value);
                                }
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_ATTR_HIDDEN.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_ATTR_HIDDEN.Type)
                            {
                                if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                                {
                                    // Boolean.Parse takes True or False in any case; other text
                                    // throws FormatException.
                                    isHidden = Boolean.Parse(extendedProperty.Value);
                                }
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_ATTR_READONLY.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_ATTR_READONLY.Type)
                            {
                                if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                                {
                                    isReadOnly = Boolean.Parse(extendedProperty.Value);
                                }
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_ATTR_SYSTEM.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_ATTR_SYSTEM.Type)
                            {
                                if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                                {
                                    isSystem = Boolean.Parse(extendedProperty.Value);
                                }
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_SUBFOLDERS.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_SUBFOLDERS.Type)
                            {
                                if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                                {
                                    hasSubFolders = Boolean.Parse(extendedProperty.Value);
                                }
                            }
                            else if (currentPropertyTag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && currentPropertyTag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                            {
                                searchKey = extendedProperty.Value;
                            }
                        }

                        // Runs for every extended property, mirrored or not, so the list holds all
                        // of them in document order.
                        extendedProperties.Add(extendedProperty);
                    }
                }

                // Termination is checked on every node; without it the loop would read on into the
                // parent's later siblings.
                if (reader.LocalName == "SearchFolder" && reader.NamespaceURI == Message.Namespace)
                {
                    if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                    {
                        break;
                    }
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Builds the creation body by string concatenation; the children appear in the fixed order
        /// FolderClass, DisplayName, SearchParameters, Comment, hidden flag, listed extended
        /// properties, permissions, and reordering the appends changes that order.
        /// </summary>
        internal override string ToCreateXml()
        {
            string value = "<t:SearchFolder>";

            if (folderClass != null)
            {
                // Text values are escaped by Util.EncodeEscapeCharacters before insertion, while
                // parameters, extended properties and permissions are inserted as their own
                // ToString output.
                value += "<t:FolderClass>" + Util.EncodeEscapeCharacters(folderClass) + "</t:FolderClass>";
            }

            if (displayName != null)
            {
                value += "<t:DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</t:DisplayName>";
            }

            if(parameters != null)
            {
                value += parameters.ToString();
            }

            if (comment != null)
            {
                ExtendedProperty commentProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                value += commentProperty.ToString();
            }
            
            // When isHidden is set, a PR_ATTR_HIDDEN extended property with value true is built
            // here on the fly rather than taken from the list.
            if (isHidden)
            {
                ExtendedProperty property = new ExtendedProperty(MapiPropertyTag.PR_ATTR_HIDDEN, true);
                value += property.ToString();
            }

            // Emits each inherited extended property's ToString in list order.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                value += extendedProperties[i].ToString();
            }

            if (permissionSet != null)
            {
                value += permissionSet.ToString();
            }

            value += "</t:SearchFolder>";

            return value;
        }
                
        public override string ToString()
        {
            // The display name is preferred; only a null name falls back to Folder's ToString, and
            // an empty name is returned as is.
            if (displayName != null)
            {
                return displayName;
            }

            return base.ToString();
        }
       
        public SearchFolderParameters Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }
    }
}
