/*
 * Holds six yes/no permission flags read from an EffectiveRights element in the types namespace.
 * The internal constructor passes an XmlTextReader positioned on that element to Parse. Parse
 * walks forward node by node and sets each flag that appears as a child element. It stops on the
 * container's end tag, or on the container itself when it is written empty. Flags that are absent
 * or have empty text stay false, so a default-constructed instance reports no rights at all.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class EffectiveRights
    {
        /// <summary>
        /// All six flags start false and only Parse can change them, so a flag reads true only when
        /// the XML said so.
        /// </summary>
        private bool createAssociated = false;
        private bool createContents = false;
        private bool createHierarchy = false;
        private bool delete = false;
        private bool modify = false;
        private bool read = false;

        public EffectiveRights()
        {

        }

        internal EffectiveRights(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Each pass tests the current node against the six child names, then checks for the
            // container's end before calling Read, so the reader is left on the container's
            // closing node for the caller.
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "CreateAssociated" && reader.NamespaceURI == Namespace.Types)
                {
                	// ReadString collects the element's text; bool.Parse accepts true or false in
                	// any letter case, ignoring surrounding whitespace, and throws FormatException
                	// on anything else, such as 1.
                	String tmp = reader.ReadString();
                    if (tmp != null && tmp.Length > 0)
                    {
                        createAssociated = bool.Parse(tmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CreateContents" && reader.NamespaceURI == Namespace.Types)
                {
                	String tmp = reader.ReadString();
                    if (tmp != null && tmp.Length > 0)
                    {
                        createContents = bool.Parse(tmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CreateHierarchy" && reader.NamespaceURI == Namespace.Types)
                {
                	String tmp = reader.ReadString();
                    if (tmp != null && tmp.Length > 0)
                    {
                        createHierarchy = bool.Parse(tmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Delete" && reader.NamespaceURI == Namespace.Types)
                {
                	String tmp = reader.ReadString();
                    if (tmp != null && tmp.Length > 0)
                    {
                        delete = bool.Parse(tmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Modify" && reader.NamespaceURI == Namespace.Types)
                {
                	String tmp = reader.ReadString();
                    if (tmp != null && tmp.Length > 0)
                    {
                        modify = bool.Parse(tmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Read" && reader.NamespaceURI == Namespace.Types)
                {
                	String tmp = reader.ReadString();
                    if (tmp != null && tmp.Length > 0)
                    {
                        read = bool.Parse(tmp);
                    }
                }

                // The IsEmptyElement test stops the loop on an empty EffectiveRights element,
                // which has no end tag to wait for.
                if (reader.LocalName == "EffectiveRights" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public bool CreateAssociated
        {
            get
            {
                return createAssociated;
            }
        }

        public bool CreateContents
        {
            get
            {
                return createContents;
            }
        }

        public bool CreateHierarchy
        {
            get
            {
                return createHierarchy;
            }
        }

        public bool Delete
        {
            get
            {
                return delete;
            }
        }

        public bool Modify
        {
            get
            {
                return modify;
            }
        }

        public bool Read
        {
            get
            {
                return read;
            }
        }
    }
}
