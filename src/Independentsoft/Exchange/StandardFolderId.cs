/*
 * Identifies a well-known mailbox folder by a StandardFolder value, optionally with a change key
 * and a Mailbox, and converts between that and a t:DistinguishedFolderId element. Parse fills the
 * fields from a reader placed on the element, and ToXml writes them back out using the same
 * attribute names. The id is Inbox whenever neither a constructor nor the Id attribute sets it.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class StandardFolderId : FolderId
    {
        private StandardFolder id = StandardFolder.Inbox;
        private Mailbox mailbox;

        public StandardFolderId()
        {

        }

        public StandardFolderId(StandardFolder id)
        {
            this.id = id;           
        }

        public StandardFolderId(StandardFolder id, string changeKey)
        {
            this.id = id;
            this.changeKey = changeKey;
        }

        public StandardFolderId(StandardFolder id, Mailbox mailbox)
        {
            this.id = id;
            this.mailbox = mailbox;
        }

        public StandardFolderId(StandardFolder id, string changeKey, Mailbox mailbox)
        {
            this.id = id;
            this.changeKey = changeKey;
            this.mailbox = mailbox;
        }

        internal StandardFolderId(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Expects the reader on the DistinguishedFolderId start tag, because ChangeKey and Id are
        /// read from the current node before it moves. It leaves the reader on the closing tag, or
        /// on the element itself when that element is empty, so the caller's next Read moves past
        /// it.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            changeKey = reader.GetAttribute("ChangeKey");

            string value = reader.GetAttribute("Id");

            // A missing or empty Id keeps the current value, which is Inbox for a new instance.
            if (value != null && value.Length > 0)
            {
                id = EnumUtil.ParseStandardFolder(value);
            }
            
            while (true)
            {
                // Mailbox(reader) consumes the nested element; the loop then keeps reading until
                // the folder's own end tag.
                if(reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    mailbox = new Mailbox(reader);
                }

                if (reader.LocalName == "DistinguishedFolderId" && reader.NamespaceURI == Namespace.XMLNS_T && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        internal override string ToXml()
        {
            // EnumUtil turns the enum back into its wire name; e.g. with a change key of ab1 the
            // attributes read Id="name" ChangeKey="ab1".
            string attributes = " Id=\"" + EnumUtil.ParseStandardFolder(id) + "\"";

            if(changeKey != null)
            {
                attributes = attributes + " ChangeKey=\"" + changeKey + "\"";
            }

            // The open and close tags are always both written, even when there is no Mailbox
            // child.
            string xml = "<t:DistinguishedFolderId" + attributes + ">";

            if (mailbox != null)
            {
                xml += mailbox.ToXml("t:Mailbox");
            }

            xml += "</t:DistinguishedFolderId>";

            return xml;
        }

        public override string ToString()
        {
            return EnumUtil.ParseStandardFolder(id);
        }

        public StandardFolder Id
        {
            get 
            {
                return id;
            }
            set
            {
                id = value; 
            }
        }

        public Mailbox Mailbox
        {
            get
            {
                return mailbox;
            }
            set
            {
                mailbox = value;
            }
        }
    }
}
