/*
 * Maps a tentative acceptance of a meeting request to and from the t:TentativelyAcceptItem XML
 * element. The reader constructor walks the element's children in one forward pass and fills
 * fields inherited from MeetingRegistrationResponse. ToCreateXml builds the element back as a
 * string from those same fields. Reading and writing cover different sets: attachments, Internet
 * message headers, ReceivedBy and ReceivedRepresenting are read but never written, so they are
 * lost if a parsed item is later created from. The public constructors set at most the reference
 * to the meeting request being answered.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a response to a meeting request that the user might attend.
    /// </summary>
    public class TentativelyAcceptItem : MeetingRegistrationResponse
    {
        /// <summary>
        /// Initializes a new instance of the TentativelyAcceptItem class.
        /// </summary>
        public TentativelyAcceptItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TentativelyAcceptItem class.
        /// </summary>
        /// <param name="referenceItemId">The ID of the meeting request.</param>
        public TentativelyAcceptItem(ItemId referenceItemId)
        {
            // Only the reference is set here; ToCreateXml writes it out as t:ReferenceItemId.
            this.referenceItemId = referenceItemId;
        }

        /// <summary>
        /// The reader must be positioned on, or inside, the TentativelyAcceptItem element, because
        /// parsing runs until that element's end tag.
        /// </summary>
        internal TentativelyAcceptItem(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Each pass inspects the current node and lets at most one matching branch consume that
        /// child. It then stops if the node closes this item, and otherwise advances one node with
        /// Read.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == Namespace.Types)
                {
                    // The item class text is stored exactly as received; escaping happens only
                    // when writing.
                    this.itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == Namespace.Types)
                {
                    string sensitivity = reader.ReadString();

                    // An empty element such as <t:Sensitivity/> yields an empty string, so the
                    // field keeps its prior value instead of being parsed.
                    if (sensitivity != null && sensitivity.Length > 0)
                    {
                        this.sensitivity = EnumUtil.ParseSensitivity(sensitivity);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == Namespace.Types)
                {
                    this.body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == Namespace.Types)
                {
                    // Both attachment kinds go into one list in document order. The loop ends on
                    // </t:Attachments>, or immediately for <t:Attachments/>, which has no end tag
                    // and adds nothing.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == Namespace.Types)
                        {
                            FileAttachmentInfo info = new FileAttachmentInfo(reader);
                            this.attachments.Add(info);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == Namespace.Types)
                        {
                            ItemAttachmentInfo info = new ItemAttachmentInfo(reader);
                            this.attachments.Add(info);
                        }

                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == Namespace.Types)
                {
                    // This uses the same exit rule as the attachments loop, and each
                    // t:InternetMessageHeader child becomes one name/value pair.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeader" && reader.NamespaceURI == Namespace.Types)
                        {
                            InternetMessageHeader internetMessageHeader = new InternetMessageHeader();
                            // The attribute is read before ReadString, because ReadString moves
                            // the reader off the start tag and the attributes are then no longer
                            // reachable.
                            internetMessageHeader.Name = reader.GetAttribute("HeaderName");
                            internetMessageHeader.Value = reader.ReadString();

                            internetMessageHeaders.Add(internetMessageHeader);
                        }

                        if (reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == Namespace.Types)
                {
                    this.sender = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == Namespace.Types)
                {
                    // The three recipient lists share one pattern: each t:Mailbox child is
                    // appended in document order, and the loop exits on the list's own end tag or
                    // when the list element is self-closing. For example, <t:ToRecipients/> breaks
                    // on the first check and leaves toRecipients unchanged.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == Namespace.Types)
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.toRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "ToRecipients" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CcRecipients" && reader.NamespaceURI == Namespace.Types)
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == Namespace.Types)
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.ccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "CcRecipients" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BccRecipients" && reader.NamespaceURI == Namespace.Types)
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == Namespace.Types)
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.bccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "BccRecipients" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsReadReceiptRequested" && reader.NamespaceURI == Namespace.Types)
                {
                    string isReadReceiptRequested = reader.ReadString();

                    if (isReadReceiptRequested != null && isReadReceiptRequested.Length > 0)
                    {
                        // bool.Parse accepts "true" or "false" in any letter case. Other text,
                        // such as "1", throws FormatException, which propagates out of the
                        // constructor.
                        this.isReadReceiptRequested = bool.Parse(isReadReceiptRequested);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == Namespace.Types)
                {
                    string isDeliveryReceiptRequested = reader.ReadString();

                    if (isDeliveryReceiptRequested != null && isDeliveryReceiptRequested.Length > 0)
                    {
                        this.isDeliveryReceiptRequested = bool.Parse(isDeliveryReceiptRequested);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == Namespace.Types)
                {
                    this.from = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedBy" && reader.NamespaceURI == Namespace.Types)
                {
                    this.receivedBy = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == Namespace.Types)
                {
                    this.receivedRepresenting = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReferenceItemId" && reader.NamespaceURI == Namespace.Types)
                {
                    this.referenceItemId = new ItemId(reader, "ReferenceItemId");
                }

                // This check runs on every pass, even right after a branch has consumed a child.
                // As a result, a self-closing <t:TentativelyAcceptItem/> ends the parse on the
                // first pass with all fields untouched.
                if (reader.LocalName == "TentativelyAcceptItem" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }
                reader.Read();
            }
        }

        /// <summary>
        /// The creation XML is built by string concatenation with the t: prefix. The child order in
        /// the output is the order of the appends below, and each optional part is omitted when it
        /// is unset.
        /// </summary>
        internal override string ToCreateXml()
        {
            string xml = "<t:TentativelyAcceptItem>";

            if (itemClass != null)
            {
                // Only the item class is escaped here; nested values produce their own markup
                // through their ToXml methods.
                xml += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }

            // Sensitivity.None counts as unset and writes nothing; any other value is turned back
            // into its XML text by EnumUtil.
            if (sensitivity != Sensitivity.None)
            {
                xml += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }

            if (body != null)
            {
                xml += body.ToXml();
            }

            if (sender != null)
            {
                xml += "<t:Sender>" + sender.ToXml("t:Mailbox") + "</t:Sender>";
            }

            // An empty recipient list emits no wrapper element at all, rather than an empty
            // <t:ToRecipients/>.
            if (toRecipients.Count > 0)
            {
                xml += "<t:ToRecipients>";
                for (int i = 0; i < toRecipients.Count; i++)
                {
                    xml += toRecipients[i].ToXml("t:Mailbox");
                }
                xml += "</t:ToRecipients>";
            }

            if (ccRecipients.Count > 0)
            {
                xml += "<t:CcRecipients>";
                for (int i = 0; i < ccRecipients.Count; i++)
                {
                    xml += ccRecipients[i].ToXml("t:Mailbox");
                }
                xml += "</t:CcRecipients>";
            }

            if (bccRecipients.Count > 0)
            {
                xml += "<t:BccRecipients>";
                for (int i = 0; i < bccRecipients.Count; i++)
                {
                    xml += bccRecipients[i].ToXml("t:Mailbox");
                }
                xml += "</t:BccRecipients>";
            }

            // The receipt flags are written only when true, so false is expressed by leaving the
            // element out.
            if (isReadReceiptRequested)
            {
                xml += "<t:IsReadReceiptRequested>true</t:IsReadReceiptRequested>";
            }

            if (isDeliveryReceiptRequested)
            {
                xml += "<t:IsDeliveryReceiptRequested>true</t:IsDeliveryReceiptRequested>";
            }

            if (from != null)
            {
                xml += "<t:From>" + from.ToXml("t:Mailbox") + "</t:From>";
            }

            if (referenceItemId != null)
            {
                xml += referenceItemId.ToXml("t:ReferenceItemId");
            }

            // Extended properties are appended last, each already rendered as markup by its
            // ToString.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                xml += extendedProperties[i].ToString();
            }

            xml += "</t:TentativelyAcceptItem>";

            return xml;
        }
    }
}
