using System.Globalization;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Mail tips for one recipient, read from a MailTips element in the messages namespace; its
    /// child elements are in the types namespace.
    /// </summary>
    public class MailTips
    {
        private Mailbox recipient;
        private MailTipType pendingMailTips;
        private OutOfOfficeMailTip outOfOffice;
        private bool isMailboxFull;
        private string customMailTip;
        private int totalMemberCount;
        private int externalMemberCount;
        private int maxMessageSize;
        private bool deliveryRestricted;
        private bool isModerated;
        private bool invalidRecipient;

        internal MailTips()
        {
          
        }
		
        internal MailTips(XmlTextReader reader)
		{
            Parse(reader);			
		}

        private void Parse(XmlTextReader reader)
		{
			while (true)
			{
                // Mailbox gets the element name so that it stops reading at the RecipientAddress
                // end tag.
                if (reader.IsStartElement() && reader.LocalName == "RecipientAddress" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.recipient = new Mailbox(reader, "RecipientAddress");
                }
                else if (reader.IsStartElement() && reader.LocalName == "PendingMailTips" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    // Missing or empty values leave the defaults: false, zero, null, or the enum's
                    // zero value.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.pendingMailTips = EnumUtil.ParseMailTipType(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "OutOfOffice" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    outOfOffice = new OutOfOfficeMailTip(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "MailboxFull" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // bool.Parse takes only True or False, in any case and with spaces around
                        // it; the XML forms 1 and 0 throw FormatException.
                        this.isMailboxFull = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CustomMailTip" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.customMailTip = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TotalMemberCount" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Counts are parsed with the invariant culture, so group separators from
                        // the local culture are not accepted, and values above int.MaxValue throw
                        // OverflowException.
                        this.totalMemberCount = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExternalMemberCount" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.externalMemberCount = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MaxMessageSize" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.maxMessageSize = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DeliveryRestricted" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.deliveryRestricted = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsModerated" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.isModerated = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InvalidRecipient" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.invalidRecipient = bool.Parse(value);
                    }
                }

                // The end check uses the messages namespace written as a literal, since MailTips
                // lives there while its children are types; comparing with Types would never match
                // and the loop would run past the element.
                if (reader.LocalName == "MailTips" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

        /// <summary>
        /// Gets recipient address.
        /// </summary>
        public Mailbox Recipient
        {
            get { return recipient; }
        }

        /// <summary>
        /// Gets pending mail tips.
        /// </summary>
        public MailTipType PendingMailTips
        {
            get { return pendingMailTips; }
        }

        /// <summary>
        /// Gets the out of office mail tip.
        /// </summary>
        public OutOfOfficeMailTip OutOfOffice
        {
            get { return outOfOffice; }
        }

        /// <summary>
        /// Gets a boolean value that specifies whether the recipient's mailbox is full.
        /// </summary>
        public bool IsMailboxFull
        {
            get { return isMailboxFull; }
        }

        /// <summary>
        /// Gets a string value that contains the recipient's custom mail tip text.
        /// </summary>
        public string CustomMailTip
        {
            get { return customMailTip; }
        }

        /// <summary>
        /// Gets the number of members in a distribution list.
        /// </summary>
        public int TotalMemberCount
        {
            get { return totalMemberCount; }
        }

        /// <summary>
        /// Gets the number of members in a distribution list that are not in the recipient's organization.
        /// </summary>
        public int ExternalMemberCount
        {
            get { return externalMemberCount; }
        }

        /// <summary>
        /// Gets the maximum message size allowed to be deliver for the recipient.
        /// </summary>
        public int MaxMessageSize
        {
            get { return maxMessageSize; }
        }

        /// <summary>
        /// Gets a boolean value that specifies whether the delivery for the recipient is restricted to a distribution list.
        /// </summary>
        public bool DeliveryRestricted
        {
            get { return deliveryRestricted; }
        }

        /// <summary>
        /// Gets a boolean value that specifies whether a distribution list is moderated.
        /// </summary>
        public bool IsModerated
        {
            get { return isModerated; }
        }

        /// <summary>
        /// Get a boolean value that specifies whether the recipient is valid in the organization.
        /// </summary>
        public bool InvalidRecipient
        {
            get { return invalidRecipient; }
        }
    }
}
