/*
 * Holds a folder's permission list plus a list of unrecognized entry strings. They are read from a
 * t:PermissionSet element and written back by ToString. Parse walks the shared reader with nested
 * loops: inside Permissions each Permission element goes to the Permission constructor, and inside
 * UnknownEntries each UnknownEntry's text is collected. The outer loop stops at the PermissionSet
 * end tag. Both lists are returned directly by their properties, so callers fill them in place
 * before serializing.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class PermissionSet
    {
        /// <summary>
        /// Created empty, so Permissions is never null after construction.
        /// </summary>
        IList<Permission> permissions = new List<Permission>();
        /// <summary>
        /// Created empty and only ever replaced by another new list, so ToString can read its Count
        /// without a null check.
        /// </summary>
        IList<string> entries = new List<string>();

        public PermissionSet()
        {
        }

        internal PermissionSet(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // The inner loop ends on the Permissions end tag. The outer end test below then
                // sees a non-PermissionSet node, and the reader moves on.
                if ((reader.IsStartElement() && reader.LocalName == "Permissions" && reader.NamespaceURI == Namespace.Types))
                {
                    while(true)
                    {
                        if ((reader.IsStartElement() && reader.LocalName == "Permission" && reader.NamespaceURI == Namespace.Types))
                        {
                            // Permission leaves the reader on its own end tag, which the next
                            // inner test skips past.
                            Permission permission = new Permission(reader);
                            permissions.Add(permission);
                        }

                        if (reader.LocalName == "Permissions" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "UnknownEntries" && reader.NamespaceURI == Namespace.Types))
                {
                    // A fresh list replaces the current one, so a second UnknownEntries block
                    // would discard the entries read from the first.
                    entries = new List<string>();

                    while (true)
                    {
                        if ((reader.IsStartElement() && reader.LocalName == "UnknownEntry" && reader.NamespaceURI == Namespace.Types))
                        {
                            // An empty UnknownEntry adds an empty string rather than being
                            // skipped.
                            string unknownEntryString = reader.ReadString();
                            entries.Add(unknownEntryString);
                        }

                        if (reader.LocalName == "UnknownEntries" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // A self-closed <t:PermissionSet/> matches on the first pass, leaving both lists
                // empty.
                if (reader.LocalName == "PermissionSet" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Each wrapper element is written only when its list has at least one item. Null items are
        /// skipped, so a permission list holding only nulls still writes an empty
        /// &lt;t:Permissions&gt;&lt;/t:Permissions&gt;.
        /// </summary>
        public override string ToString()
        {
            string elementString = "<t:PermissionSet>";

            if (permissions != null && permissions.Count > 0)
            {
                elementString += "<t:Permissions>";

                for (int i = 0; i < permissions.Count; i++)
                {
                    if (permissions[i] != null)
                    {
                        elementString += permissions[i].ToString();
                    }
                }

                elementString += "</t:Permissions>";
            }

            if (entries.Count > 0)
            {
                elementString += "<t:UnknownEntries>";

                for (int i = 0; i < entries.Count; i++)
                {
                    if (entries[i] != null)
                    {
                        // Entry text is escaped with Util.EncodeEscapeCharacters before being
                        // written.
                        elementString += "<t:UnknownEntry>" + Util.EncodeEscapeCharacters(entries[i]) + "</t:UnknownEntry>";
                    }
                }

                elementString += "</t:UnknownEntries>";
            }

            elementString += "</t:PermissionSet>";
            return elementString;
        }

        /// <summary>
        /// Returns the live list, so additions here show up in ToString.
        /// </summary>
        public IList<Permission> Permissions
        {
            get
            {
                return permissions;
            }
        }

        public IList<string> Entries
        {
            get
            {
                return entries;
            }
        }
    }
}
