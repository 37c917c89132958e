/*
 * Reads one mailbox's hold status from a response: the mailbox, the status and any additional
 * information. Parse stops when the MailboxHoldStatus element in the types namespace closes, which
 * lets MailboxHoldResult carry on from that point.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class MailboxHoldStatus
    {
		private string mailbox;
		/// <summary>
		/// Stays at the enum default when the Status element is missing or empty.
		/// </summary>
		private HoldStatusType status;
		private string additionalInfo;

		public MailboxHoldStatus()
        {
        }

		internal MailboxHoldStatus(XmlTextReader reader)
        {
            Parse(reader);
        }

		private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    // The mailbox is kept as plain text here and is not parsed into a Mailbox
                    // object.
                    mailbox = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Status" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    string value = reader.ReadString();

                    // Empty text is skipped rather than passed to EnumUtil.ParseHoldStatusType.
                    if (value != null && value.Length > 0)
                    {
                        status = EnumUtil.ParseHoldStatusType(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AdditionalInfo" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    additionalInfo = reader.ReadString();
                }
                
                if (reader.LocalName == "MailboxHoldStatus" && reader.NamespaceURI == Message.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }

        public string Mailbox
        {
            get { return mailbox; }
        }

		public HoldStatusType Status
        {
            get { return status; }
        }

		public string AdditionalInfo
        {
            get { return additionalInfo; }
        }
    }
}
