/*
 * Holds a mailbox id and an archive flag, set either through constructors and properties or by
 * parsing child elements from an XML reader inside a UserMailbox element. ToXml writes the same
 * two values back as attributes on a self-closing t:UserMailbox element, so the enclosing request
 * must bind the t prefix.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class UserMailbox
    {
        private string id;
        private bool isArchive;

		public UserMailbox()
		{
		}

        public UserMailbox(string id)
		{
            this.id = id;
		}

        public UserMailbox(string id, bool isArchive)
		{
            this.id = id;
            this.isArchive = isArchive;
		}

        internal UserMailbox(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == "Id" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                    {
                        id = reader.ReadString();
                    }
                    else if (reader.LocalName == "IsArchive" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                    {
                        string value = reader.ReadString();
                        // An empty IsArchive element leaves the flag unchanged, false by default;
                        // any text other than true or false makes bool.Parse throw.
                        if (value != null && value.Length > 0)
                        {
                            isArchive = bool.Parse(value);
                        }
                    }
                }

                // The end check runs after child handling, so an empty UserMailbox element stops
                // the loop at once and leaves the reader on it.
                if (reader.LocalName == "UserMailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        internal string ToXml()
        {
            // The id is escaped so quotes or ampersands cannot break the attribute, and IsArchive
            // is always written, even when false.
            string attributes = " Id=\"" + Util.EncodeEscapeCharacters(id) + "\"";
            if (isArchive)
            {
                attributes += " IsArchive=\"true\"";
            }
            else
            {
                attributes += " IsArchive=\"false\"";
            }

            return "<t:UserMailbox" + attributes + "/>";
        }
             
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public bool IsArchive
        {
            get { return isArchive; }
            set { isArchive = value; }
        }
    }
}
