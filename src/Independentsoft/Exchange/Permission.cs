/*
 * Represents one folder permission entry: a user, five boolean rights, edit and delete actions,
 * read access and a permission level. It can be built empty and filled through properties, or read
 * from a reader positioned on a t:Permission element. ToString writes it back as a t:Permission
 * element. Parse fills the fields that ToString later reads. Booleans are written only when true,
 * and the action and read-access values only when not None. PermissionLevel is written in every
 * case.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class Permission
    {
        /// <summary>
        /// Null until set or parsed, and while null ToString writes no UserId element.
        /// </summary>
        private UserId userId;
        /// <summary>
        /// The flags default to false, and false flags are left out of the output, so an explicit
        /// false and an absent element read back the same.
        /// </summary>
        private bool canCreateItems;
        private bool canCreateSubFolders;
        private bool isFolderOwner;
        private bool isFolderVisible;
        private bool isFolderContact;
        /// <summary>
        /// None acts as "not set": ToString leaves out EditItems and DeleteItems while they hold
        /// it.
        /// </summary>
        private PermissionAction editItems = PermissionAction.None;
        private PermissionAction deleteItems = PermissionAction.None;
        /// <summary>
        /// Left out of the output while None, like the two action fields above.
        /// </summary>
        private PermissionReadAccess readItems = PermissionReadAccess.None;
        /// <summary>
        /// Unlike the other enum fields, this is written even when it still holds None.
        /// </summary>
        private PermissionLevel level = PermissionLevel.None;

        /// <summary>
        /// Creates an empty permission whose properties are set before serializing.
        /// </summary>
        public Permission()
        {
        }

        /// <summary>
        /// The reader must be on the t:Permission element. On return it rests on that element's end
        /// tag, or on the element itself if it was self-closed.
        /// </summary>
        internal Permission(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Each test below looks at the current node. After a child is handled, the end check
            // runs, and only then does Read advance. Unknown children are simply stepped over.
            while (true)
            {
                if ((reader.IsStartElement() && reader.LocalName == "UserId" && reader.NamespaceURI == Namespace.Types))
                {
                    // UserId parses its own element from the shared reader, and the loop continues
                    // from wherever it leaves the reader.
                    userId = new UserId(reader);
                }
                else if ((reader.IsStartElement() && reader.LocalName == "CanCreateItems" && reader.NamespaceURI == Namespace.Types))
                {
                    // An empty element yields an empty string, which leaves the flag at false.
                    string canCreateItemsString = reader.ReadString();

                    if (canCreateItemsString != null && canCreateItemsString.Length > 0)
                    {
                        // Boolean.Parse accepts "true" or "false" in any case, but throws
                        // FormatException for "1" or "0".
                        canCreateItems = Boolean.Parse(canCreateItemsString);
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "CanCreateSubFolders" && reader.NamespaceURI == Namespace.Types))
                {
                    string canCreateSubFoldersString = reader.ReadString();

                    if (canCreateSubFoldersString != null && canCreateSubFoldersString.Length > 0)
                    {
                        canCreateSubFolders = Boolean.Parse(canCreateSubFoldersString);
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "IsFolderOwner" && reader.NamespaceURI == Namespace.Types))
                {
                    string isFolderOwnerString = reader.ReadString();

                    if (isFolderOwnerString != null && isFolderOwnerString.Length > 0)
                    {
                        isFolderOwner = Boolean.Parse(isFolderOwnerString);
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "IsFolderVisible" && reader.NamespaceURI == Namespace.Types))
                {
                    string isFolderVisibleString = reader.ReadString();

                    if (isFolderVisibleString != null && isFolderVisibleString.Length > 0)
                    {
                        isFolderVisible = Boolean.Parse(isFolderVisibleString);
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "IsFolderContact" && reader.NamespaceURI == Namespace.Types))
                {
                    string isFolderContactString = reader.ReadString();

                    if (isFolderContactString != null && isFolderContactString.Length > 0)
                    {
                        isFolderContact = Boolean.Parse(isFolderContactString);
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "EditItems" && reader.NamespaceURI == Namespace.Types))
                {
                    string editItemsString = reader.ReadString();

                    if (editItemsString != null && editItemsString.Length > 0)
                    {
                        // EnumUtil maps the text to the enum. An empty element keeps None.
                        editItems = EnumUtil.ParsePermissionAction(editItemsString);
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "DeleteItems" && reader.NamespaceURI == Namespace.Types))
                {
                    string deleteItemsString = reader.ReadString();

                    if (deleteItemsString != null && deleteItemsString.Length > 0)
                    {
                        // Shares the text-to-enum conversion used for EditItems.
                        deleteItems = EnumUtil.ParsePermissionAction(deleteItemsString);
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "ReadItems" && reader.NamespaceURI == Namespace.Types))
                {
                    string readItemsString = reader.ReadString();

                    if (readItemsString != null && readItemsString.Length > 0)
                    {
                        // An empty element keeps None, so the field stays out of ToString output.
                        readItems = EnumUtil.ParsePermissionReadAccess(readItemsString);
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "PermissionLevel" && reader.NamespaceURI == Namespace.Types))
                {
                    string levelString = reader.ReadString();

                    if (levelString != null && levelString.Length > 0)
                    {
                        // An empty element keeps None, which ToString still writes out.
                        level = EnumUtil.ParsePermissionLevel(levelString);
                    }
                }

                // Because this runs after the child tests, a self-closed <t:Permission/> ends the
                // loop on the first pass with every field at its default.
                if (reader.LocalName == "Permission" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Children are written in a fixed order: UserId, the five flags, EditItems, DeleteItems,
        /// ReadItems, then PermissionLevel. For example, a new Permission with only CanCreateItems
        /// set to true yields
        /// &lt;t:Permission&gt;&lt;t:CanCreateItems&gt;true&lt;/t:CanCreateItems&gt;&lt;t:PermissionLevel&gt;…&lt;/t:PermissionLevel&gt;&lt;/t:Permission&gt;,
        /// where the level text is what EnumUtil gives for None.
        /// </summary>
        public override string ToString()
        {
            string elementString = "<t:Permission>";

            if (userId != null)
            {
                // The user element is built by UserId.ToXml, not by its ToString.
                elementString += userId.ToXml();
            }

            if (canCreateItems)
            {
                elementString += "<t:CanCreateItems>true</t:CanCreateItems>";
            }

            if (canCreateSubFolders)
            {
                elementString += "<t:CanCreateSubFolders>true</t:CanCreateSubFolders>";
            }

            if (isFolderOwner)
            {
                elementString += "<t:IsFolderOwner>true</t:IsFolderOwner>";
            }

            if (isFolderVisible)
            {
                elementString += "<t:IsFolderVisible>true</t:IsFolderVisible>";
            }

            if (isFolderContact)
            {
                elementString += "<t:IsFolderContact>true</t:IsFolderContact>";
            }

            if (editItems != PermissionAction.None)
            {
                // This is the enum-to-string overload of ParsePermissionAction, the reverse of the
                // one used in Parse.
                elementString += "<t:EditItems>" + EnumUtil.ParsePermissionAction(editItems) + "</t:EditItems>";
            }

            if (deleteItems != PermissionAction.None)
            {
                elementString += "<t:DeleteItems>" + EnumUtil.ParsePermissionAction(deleteItems) + "</t:DeleteItems>";
            }

            if (readItems != PermissionReadAccess.None)
            {
                elementString += "<t:ReadItems>" + EnumUtil.ParsePermissionReadAccess(readItems) + "</t:ReadItems>";
            }
            // Written without a condition, so the output always carries a PermissionLevel element.
            elementString += "<t:PermissionLevel>" + EnumUtil.ParsePermissionLevel(level) + "</t:PermissionLevel>";

            elementString += "</t:Permission>";

            return elementString;
        }
        
        public UserId UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }

        public bool CanCreateItems
        {
            get
            {
                return canCreateItems;
            }
            set
            {
                canCreateItems = value;
            }
        }

        public bool CanCreateSubFolders
        {
            get
            {
                return canCreateSubFolders;
            }
            set
            {
                canCreateSubFolders = value;
            }
        }

        public bool IsFolderOwner
        {
            get
            {
                return isFolderOwner;
            }
            set
            {
                isFolderOwner = value;
            }
        }

        public bool IsFolderVisible
        {
            get
            {
                return isFolderVisible;
            }
            set
            {
                isFolderVisible = value;
            }
        }

        public bool IsFolderContact
        {
            get
            {
                return isFolderContact;
            }
            set
            {
                isFolderContact = value;
            }
        }
        public PermissionAction EditItems
        {
            get
            {
                return editItems;
            }
            set
            {
                editItems = value;
            }
        }
        public PermissionAction DeleteItems
        {
            get
            {
                return deleteItems;
            }
            set
            {
                deleteItems = value;
            }
        }

        public PermissionReadAccess ReadItems
        {
            get
            {
                return readItems;
            }
            set
            {
                readItems = value;
            }
        }

        public PermissionLevel Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }
    }
}
