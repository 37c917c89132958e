using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a source alternate identifier.
    /// </summary>
    public class AlternateId : SourceId
    {
        private string id;
        private string itemId;
        private string folderId;
        private string mailbox;
        /// <summary>
        /// EntryId is the format used when neither a constructor nor a parsed Format attribute sets
        /// one.
        /// </summary>
        private IdFormat format = IdFormat.EntryId;


        /// <summary>
        /// Initializes a new instance of the AlternateId class.
        /// </summary>
        public AlternateId()
        {

        }


        /// <summary>
        /// Initializes a new instance of the AlternateId class.
        /// </summary>
        /// <param name="format">A source identifier format.</param>
        /// <param name="id">A source identifier.</param>
        /// <param name="mailbox">Specifies an immutable alternate mailbox identifier, which is typically an address.</param>
        public AlternateId(IdFormat format, string id, string mailbox)
        {
            this.format = format;
            this.id = id;
            this.mailbox = mailbox;
        }


        internal AlternateId(XmlTextReader reader)
        {
            Parse(reader);
        }


        private void Parse(XmlTextReader reader)
        {
            // ItemId and FolderId are filled only here, from a parsed response. No constructor or
            // setter assigns them, so they stay null on instances built in code.
            id = reader.GetAttribute("Id");
            itemId = reader.GetAttribute("ItemId");
            folderId = reader.GetAttribute("FolderId");
            mailbox = reader.GetAttribute("Mailbox");

            string formatText = reader.GetAttribute("Format");

            // An absent or empty Format attribute keeps the EntryId default instead of being
            // parsed.
            if (formatText != null && formatText.Length > 0)
            {
                format = EnumUtil.ParseIdFormat(formatText);
            }

            while (true)
            {
                // Stop only on this element's own end tag, or on the start tag itself when it is
                // self-closing. The reader is left on that node, so the caller carries on after
                // AlternateId. Any child nodes are read past without being used.
                if (reader.LocalName == "AlternateId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }


        internal override string ToXml()
        {
            string attributes = "";

            // Format is always written, even at its default. Id and Mailbox are left out when
            // null. Values are escaped because they sit inside double-quoted attributes.
            attributes += " Format=\"" + EnumUtil.ParseIdFormat(format) + "\"";

            if (id != null)
            {
                attributes += " Id=\"" + Util.EncodeEscapeCharacters(id) + "\"";
            }

            if (mailbox != null)
            {
                attributes += " Mailbox=\"" + Util.EncodeEscapeCharacters(mailbox) + "\"";
            }

            return "<t:AlternateId" + attributes + "/>";
        }

        /// <summary>
        /// Gets or sets a source identifier format.
        /// </summary>
        public IdFormat Format
        {
            get { return format; }
            set { format = value; }
        }


        /// <summary>
        /// Gets or sets a source identifier.
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }


        /// <summary>
        /// Gets the identifier of the item to which an old item identifier points.
        /// </summary>
        public string ItemId
        {
            get { return itemId; }
        }


        /// <summary>
        /// Gets the folder identifier of the folder to which an old folder identifier points.
        /// </summary>
        public string FolderId
        {
            get { return folderId; }
        }


        /// <summary>
        /// Gets or sets an immutable alternate mailbox identifier, which is typically an address.
        /// </summary>
        public string Mailbox
        {
            get { return mailbox; }
            set { mailbox = value; }
        }
    }
}
