/*
 * Represents a calendar folder that can be filled from an XML element or written into a create
 * request. Parse reads one CalendarFolder element with a shared XmlTextReader, storing each
 * recognized child in fields from the base class and passing nested elements to their own types'
 * constructors. ExtendedProperty children whose path is a PropertyTag are also mapped onto folder
 * fields when both tag and type match a known MAPI property, and every extended property is kept
 * in the list. ToCreateXml writes the class, name, comment, hidden flag, extended properties and
 * permission set back out as t:-prefixed XML. ToString returns the display name when one is set.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a calendar folder, a container for calendar item in folder hierarchy.
    /// </summary>    
    public class CalendarFolder : Folder
    {
        /// <summary>
        /// Internal, so code in the same assembly can read and write it besides the PermissionSet
        /// property; null means no PermissionSet is written.
        /// </summary>
        internal CalendarPermissionSet permissionSet;
        
        /// <summary>
        /// Initializes a new instance of the CalendarFolder class.
        /// </summary>
        public CalendarFolder() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the CalendarFolder class.
        /// </summary>
        /// <param name="displayName">The display name of the calendar folder.</param>
        public CalendarFolder(string displayName) 
        {
            // Only the display name is set; folderClass stays null, so ToCreateXml omits
            // FolderClass.
            this.displayName = displayName;
        }

        /// <summary>
        /// Initializes a new instance of the CalendarFolder class.
        /// </summary>
        /// <param name="displayName">The display name of the calendar folder.</param>
        /// <param name="folderClass">The folder class of the calendar folder.</param>
        public CalendarFolder(string displayName, string folderClass) 
        {
            this.displayName = displayName;
            this.folderClass = folderClass;
        }
        
        /// <summary>
        /// Parsing starts at the reader's current node and stops on the CalendarFolder end tag or
        /// on an empty CalendarFolder element.
        /// </summary>
        internal CalendarFolder(XmlTextReader reader) 
        {
            Parse(reader);
        }
        
        private void Parse(XmlTextReader reader) 
        {
            // Each pass handles the current node, tests for the end of the folder element, then
            // reads one node. A child parser that consumes its element returns with the reader
            // further on, and the loop continues from there.
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The same FolderId type is built for both FolderId and ParentFolderId, with
                    // the element name passed in.
                    folderId = new FolderId(reader, "FolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    parentId = new FolderId(reader, "ParentFolderId");      
                }
                else if (reader.IsStartElement() && reader.LocalName == "FolderClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns the element's text content; if an element repeats, the
                    // later value overwrites the earlier one.
                    folderClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ManagedFolderInformation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    managedFolderInformation = new ManagedFolderInformation(reader);
                }              
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "PermissionSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    permissionSet = new CalendarPermissionSet(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DistinguishedFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Empty text leaves standardFolder at its previous value instead of calling
                    // the parser.
                    string standardFolderString = reader.ReadString();
                    
                    if (standardFolderString != null && standardFolderString.Length > 0)
                    {
                        standardFolder = EnumUtil.ParseStandardFolder(standardFolderString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // PolicyTag and ArchiveTag are both read as RetentionTag, into different
                    // fields.
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "TotalCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string totalCountString = reader.ReadString();
                    
                    // Empty text keeps the previous count. Non-numeric text makes Int32.Parse
                    // throw a FormatException, which propagates out of the constructor.
                    if (totalCountString != null && totalCountString.Length > 0)
                    {
                        totalCount = Int32.Parse(totalCountString);
                    } 
                }
                else if (reader.IsStartElement() && reader.LocalName == "ChildFolderCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string childFolderCountString = reader.ReadString();
                    
                    if (childFolderCountString != null && childFolderCountString.Length > 0)
                    {
                        childFolderCount = Int32.Parse(childFolderCountString);
                    } 
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    // Only properties addressed by a PropertyTag are matched to folder fields; any
                    // other path type skips the matching and goes straight to the list.
                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag tag = (PropertyTag)extendedProperty.PropertyPath;

                        // A property counts as known only when both its tag and its type match, so
                        // the same tag with another type falls through unmatched.
                        if (tag.Tag == MapiPropertyTag.PR_CONTENT_UNREAD.Tag && tag.Type == MapiPropertyTag.PR_CONTENT_UNREAD.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // For example, a value of "3" sets unreadCount to 3, while an
                                // empty value leaves it unchanged.
                                unreadCount = Int32.Parse(extendedProperty.Value);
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
                                // Size is parsed as Int64, so a value such as 3000000000, above
                                // Int32.MaxValue, fits without overflow.
                                size = Int64.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ATTR_HIDDEN.Tag && tag.Type == MapiPropertyTag.PR_ATTR_HIDDEN.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // Boolean.Parse accepts "true" or "false" in any letter case and
                                // with surrounding whitespace; text such as "1" or "0" throws a
                                // FormatException.
                                isHidden = Boolean.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ATTR_READONLY.Tag && tag.Type == MapiPropertyTag.PR_ATTR_READONLY.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isReadOnly = Boolean.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ATTR_SYSTEM.Tag && tag.Type == MapiPropertyTag.PR_ATTR_SYSTEM.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isSystem = Boolean.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_SUBFOLDERS.Tag && tag.Type == MapiPropertyTag.PR_SUBFOLDERS.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                hasSubFolders = Boolean.Parse(extendedProperty.Value);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && tag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            searchKey = extendedProperty.Value;
                        }                        
                    }

                    // Added whether or not it matched a known tag, so the list holds every
                    // ExtendedProperty child in document order.
                    extendedProperties.Add(extendedProperty);
                }

                // IsEmptyElement also ends the loop on <CalendarFolder/>, which has no end tag.
                if (reader.LocalName == "CalendarFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Builds the folder body for a create request by joining strings. The t: prefix is not
        /// declared here, so the enclosing request must bind it. Children appear in a fixed order:
        /// FolderClass, DisplayName, comment, hidden flag, extended properties, then PermissionSet.
        /// Null fields are left out.
        /// </summary>
        internal override string ToCreateXml()
        {
            string requestString = "<t:CalendarFolder>";

            if (folderClass != null)
            {
                // Text set by the caller goes through Util.EncodeEscapeCharacters before it is
                // placed between tags.
                requestString += "<t:FolderClass>" + Util.EncodeEscapeCharacters(folderClass) + "</t:FolderClass>";
            }

            if (displayName != null)
            {
                requestString += "<t:DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</t:DisplayName>";
            }

            if (comment != null)
            {
                ExtendedProperty commentExtendedProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                requestString += commentExtendedProperty.ToString();
            }

            // Only a true hidden flag is written; false produces no element.
            if (isHidden)
            {
                ExtendedProperty isHiddenExtendedProperty = new ExtendedProperty(MapiPropertyTag.PR_ATTR_HIDDEN, isHidden);
                requestString += isHiddenExtendedProperty.ToString();
            }

            // Every entry in the list is written with its own ToString, after the comment and
            // hidden-flag properties.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                requestString += extendedProperties[i].ToString();
            }

            if (permissionSet != null)
            {
                // The permission set writes itself through ToString and is appended last, just
                // before the closing tag.
                requestString += permissionSet.ToString();
            }

            requestString += "</t:CalendarFolder>";

            return requestString;
        }
        
        /// <summary>
        /// Gets a human-readable string that represents CalendarFolder object.
        /// </summary>
        /// <returns>A human-readable string that represents CalendarFolder object.</returns>
        public override string ToString()
        {
            // An empty display name is not null and is returned as is; only a null name falls back
            // to the base class text.
            if (displayName != null)
            {
                return displayName;
            }

            return base.ToString();
        }

        /// <summary>
        /// Gets or sets the permission set for the calendar folder.
        /// </summary>
        public CalendarPermissionSet PermissionSet 
        {
            get
            {
                return permissionSet;
            }
            set
            {
                // Setting null removes the PermissionSet element from the next ToCreateXml output.
                permissionSet = value;
            }
        }    
    }
}
