using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a member of a distribution list.
    /// </summary>
    public class DistributionListMember
    {
        /// <summary>
        /// The Key comes from the Member element's attribute and is written back as an attribute;
        /// null means the attribute is omitted.
        /// </summary>
        private string key;
        private Mailbox mailbox;
        /// <summary>
        /// None means "not set" and is never written.
        /// </summary>
        private DistributionListMemberStatus status = DistributionListMemberStatus.None;

        /// <summary>
        /// Creates new instance of DistributionListMember.
        /// </summary>
        public DistributionListMember()
        {
        }

        /// <summary>
        /// Creates new instance of DistributionListMember.
        /// </summary>
        /// <param name="mailbox">Mailbox object.</param>
        public DistributionListMember(Mailbox mailbox)
        {
            this.mailbox = mailbox;
        }

        /// <summary>
        /// Creates new instance of DistributionListMember.
        /// </summary>
        /// <param name="mailbox">Mailbox object.</param>
        /// <param name="status">DistributionListMember status.</param>
        public DistributionListMember(Mailbox mailbox, DistributionListMemberStatus status)
        {
            this.mailbox = mailbox;
            this.status = status;
        }

        internal DistributionListMember(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads the Key attribute first, while the reader is still on the Member start tag. After
        /// the first Read, GetAttribute would look at a child node instead.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            key = reader.GetAttribute("Key");

            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    mailbox = new Mailbox(reader, "Mailbox");
                }
                else if (reader.IsStartElement() && reader.LocalName == "Status" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        status = EnumUtil.ParseDistributionListMemberStatus(stringValue);
                    }
                }

                // Ends on the member's closing tag, or at once on a self-closing <Member/>, which
                // leaves mailbox null.
                if (reader.LocalName == "Member" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Writes &lt;t:Member&gt; with an optional escaped Key attribute, then the mailbox and
        /// status when they are set. With nothing set the output is
        /// &lt;t:Member&gt;&lt;/t:Member&gt;.
        /// </summary>
        internal string ToXml()
        {
            string value = "";

            if (key != null)
            {
                value = " Key=\"" + Util.EncodeEscapeCharacters(key) + "\"";
            }

            string retVal = "<t:Member" + value + ">";

            if (mailbox != null)
            {
                retVal += mailbox.ToXml("t:Mailbox");
            }

            if (status != DistributionListMemberStatus.None)
            {
                retVal += "<t:Status>" + EnumUtil.ParseDistributionListMemberStatus(status) + "</t:Status>";
            }

            retVal += "</t:Member>";

            return retVal;
        }

        /// <summary>
        /// Represents the unique identifier of the item.
        /// You can retrieve the value of this property from the Key attribute of a distribution list member.
        /// </summary>
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// Represents an <see cref="Independentsoft.Exchange.Mailbox"/> object. This represents an email address in an Exchange environment.
        /// </summary>
        public Mailbox Mailbox
        {
            get { return mailbox; }
            set { mailbox = value; }
        }

        /// <summary>
        /// Represents the status of an Exchange distribution list member. Available status values are defined in the enumeration Independentsoft.Exchange.DistributionListMemberStatus.
        /// </summary>
        public DistributionListMemberStatus Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
