/*
 * Holds an item's Id and ChangeKey strings, which are set through the constructors or read from
 * the attributes of an element in the Exchange types namespace. It writes them back out as a
 * self-closing element. ToString falls back to the base when no id is set.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class ItemId : Id
    {
        public ItemId()
        {
        }

        public ItemId(string id)
        {
            this.id = id;
        }

        public ItemId(string id, string changeKey)
        {
            this.id = id;
            this.changeKey = changeKey;
        }

        internal ItemId(XmlTextReader reader, string startLocalName)
        {
            Parse(reader, startLocalName);
        }

        private void Parse(XmlTextReader reader, string startLocalName)
        {
            // Attributes are read first, while the reader is still on the start element.
            id = reader.GetAttribute("Id");
            changeKey = reader.GetAttribute("ChangeKey");

            // Advances until the matching end tag or an empty element is reached, skipping any
            // child content so the caller resumes after this element.
            while (true)
            {
                if (reader.LocalName == startLocalName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        internal virtual string ToXml()
        {
            return ToXml("t:ItemId");
        }

        internal string ToXml(string localName)
        {
            string attributes = "";

            // Null values are left out rather than written empty, so id "A" with a null change key
            // yields <t:ItemId Id="A"/>.
            if (id != null)
            {
                attributes += " Id=\"" + id + "\"";
            }

            if (changeKey != null)
            {
                attributes += " ChangeKey=\"" + changeKey + "\"";
            }

            return "<" + localName + attributes + "/>";
        }

        public override string ToString()
        {
            if (id != null)
            {
                return Id;
            }

            return base.ToString();
        }

        /// <summary>
        /// Gets or sets the ID for the item.
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
    }
}
