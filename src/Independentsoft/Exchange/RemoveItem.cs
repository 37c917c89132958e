/*
 * Reads a RemoveItem response item from Exchange Web Services XML and writes one back out. The
 * internal constructor passes an XmlTextReader that sits on the RemoveItem element to Parse. Parse
 * walks forward node by node, filling fields of this class and fields inherited from ResponseItem,
 * and stops at the matching end tag. ToCreateXml goes the other way, joining a t:-prefixed
 * RemoveItem element from the same fields. Parse fills some fields that ToCreateXml never writes,
 * such as the message headers, attachments, ConversationIndex, InternetMessageId, ReceivedBy and
 * ReceivedRepresenting.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class RemoveItem : ResponseItem
    {
        /// <summary>
        /// Set by Parse from a Sender element or through the Sender property; ToCreateXml writes it
        /// inside t:Sender only when it is non-null.
        /// </summary>
        private Mailbox sender;
        /// <summary>
        /// Filled only by Parse from InternetMessageHeader children, and ToCreateXml does not emit
        /// it. The property has no setter, so callers work on this same list in place.
        /// </summary>
        private IList<InternetMessageHeader> internetMessageHeaders = new List<InternetMessageHeader>();

        /// <summary>
        /// The recipient lists start empty rather than null, so ToCreateXml can test Count without
        /// a null check. An empty list leaves its wrapper element out of the output entirely.
        /// </summary>
        private IList<Mailbox> toRecipients = new List<Mailbox>();

        private IList<Mailbox> ccRecipients = new List<Mailbox>();

        private IList<Mailbox> bccRecipients = new List<Mailbox>();
        /// <summary>
        /// Defaults to false, and ToCreateXml writes this flag only when it is true, so false and
        /// absent produce the same output.
        /// </summary>
        private bool isReadReceiptRequested = false;
        private bool isDeliveryReceiptRequested = false;
        /// <summary>
        /// Set only by Parse. conversationIndex, conversationTopic, internetMessageId, receivedBy
        /// and receivedRepresenting have get-only properties, so outside code can read them but not
        /// set them.
        /// </summary>
        internal string conversationIndex;
        internal string conversationTopic;
        internal Mailbox from;
        internal string internetMessageId;
        internal bool isRead;
        /// <summary>
        /// Unlike the other flags, ToCreateXml writes this one in both states.
        /// </summary>
        internal bool isResponseRequested;
        internal string references;
        internal IList<Mailbox> replyTo = new List<Mailbox>();
        internal Mailbox receivedBy;
        internal Mailbox receivedRepresenting;

        public IList<InternetMessageHeader> InternetMessageHeaders
        {
            get { return internetMessageHeaders; }
        }

        /// <summary>
        /// Leaves every field at its default: no reference item, empty lists and all flags false.
        /// </summary>
        public RemoveItem()
        { 
        }

        /// <summary>
        /// ToCreateXml writes the stored id as t:ReferenceItemId only when it is non-null, so
        /// passing null leaves it out.
        /// </summary>
        public RemoveItem(ItemId referenceItemId)
        {
            this.referenceItemId = referenceItemId;
        }

        /// <summary>
        /// The reader must sit on the RemoveItem start element; parsing consumes nodes up to its
        /// end tag.
        /// </summary>
        internal RemoveItem(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Each pass tests the current node against the known element names in the types namespace
        /// and hands it either to a reader-based constructor or to ReadString. Elements with other
        /// names fall through to the trailing Read and are skipped. The end test runs after the
        /// handler, on whatever node the handler left the reader on.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString gives an empty string for an empty element, and it is stored as
                    // is here. The Sensitivity and boolean branches instead skip empty text.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string sensitivityTmp = reader.ReadString();

                    // Empty text leaves the inherited sensitivity unchanged instead of passing an
                    // empty string to EnumUtil.
                    if (sensitivityTmp != null && sensitivityTmp.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(sensitivityTmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Inner loop over the Attachments subtree. Each FileAttachment or
                    // ItemAttachment start element becomes an info object appended in document
                    // order, and other nodes are stepped over.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo attachment = new FileAttachmentInfo(reader);
                            attachments.Add(attachment);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemAttachmentInfo attachment = new ItemAttachmentInfo(reader);
                            attachments.Add(attachment);
                        }

                        // Stops on the Attachments end tag or, for an empty <t:Attachments/>, on
                        // the start element itself, since IsEmptyElement is true there and no end
                        // tag follows.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeader" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            InternetMessageHeader internetMessageHeader = new InternetMessageHeader();
                            // The HeaderName attribute is read before ReadString, because
                            // attributes can only be read while the reader is on the start
                            // element, and ReadString moves it off.
                            internetMessageHeader.Name = reader.GetAttribute("HeaderName");
                            internetMessageHeader.Value = reader.ReadString();
                            // Headers with the same name are kept as separate entries, in document
                            // order.
                            internetMessageHeaders.Add(internetMessageHeader);
                        }

                        if (reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    sender = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // To, Cc, Bcc and ReplyTo all follow the same pattern. Each Mailbox child is
                    // parsed and appended, and the loop ends on the list's end tag or on an empty
                    // list element.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            toRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            ccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            bccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsReadReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Boolean.Parse accepts True or False in any letter case and throws
                    // FormatException on other text such as 1 or 0, which ends construction. Empty
                    // text keeps the default false.
                    string isReadReceiptRequestedTmp = reader.ReadString();

                    if (isReadReceiptRequestedTmp != null && isReadReceiptRequestedTmp.Length > 0)
                    {
                        isReadReceiptRequested = Boolean.Parse(isReadReceiptRequestedTmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isDeliveryReceiptRequestedTmp = reader.ReadString();

                    if (isDeliveryReceiptRequestedTmp != null && isDeliveryReceiptRequestedTmp.Length > 0)
                    {
                        isDeliveryReceiptRequested = Boolean.Parse(isDeliveryReceiptRequestedTmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    conversationIndex = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationTopic" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    conversationTopic = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    from = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    internetMessageId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsRead" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same rule as the receipt flags: empty text keeps false, and text other than
                    // true or false throws.
                    string isReadTmp = reader.ReadString();

                    if (isReadTmp != null && isReadTmp.Length > 0)
                    {
                        isRead = Boolean.Parse(isReadTmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResponseRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isResponseRequestedTmp = reader.ReadString();

                    if (isResponseRequestedTmp != null && isResponseRequestedTmp.Length > 0)
                    {
                        isResponseRequested = Boolean.Parse(isResponseRequestedTmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "References" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    references = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            replyTo.Add(mailbox);
                        }

                        if (reader.LocalName == "ReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    receivedBy = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    receivedRepresenting = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReferenceItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    referenceItemId = new ItemId(reader, "ReferenceItemId");
                }

                // Outer exit is the RemoveItem end tag, or an empty <t:RemoveItem/> start element,
                // in which case no child is parsed.
                if (reader.LocalName == "RemoveItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Builds the element as a string with t: prefixes and no namespace declaration, so the
        /// enclosing XML must declare the t prefix. Elements are written in this fixed order:
        /// ItemClass, Sensitivity, Body, Sender, the recipient lists, receipt flags, From, IsRead,
        /// IsResponseRequested, References, ReplyTo, ReferenceItemId, then extended properties.
        /// </summary>
        internal override string ToCreateXml()
        {
            string xml = "<t:" + "RemoveItem" + ">";

            if (itemClass != null)
            {
                // Plain text values pass through Util.EncodeEscapeCharacters, while Body, Mailbox
                // and ItemId supply their own XML.
                xml = xml + "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }

            // Sensitivity.None counts as unset, and the element is omitted.
            if (sensitivity != Sensitivity.None)
            {
                xml = xml + "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }

            if (body != null)
            {
                xml += body.ToXml();
            }            

            if (sender != null)
            {
                xml = xml + "<t:" + "Sender" + ">" + sender.ToXml("t:" + "Mailbox") + "</t:" + "Sender" + ">";
            }

            // For example, two To recipients give one t:ToRecipients element holding two t:Mailbox
            // children, and zero recipients give no ToRecipients element.
            if (toRecipients.Count > 0)
            {
                xml += "<t:" + "ToRecipients" + ">";
                for (int i = 0; i < toRecipients.Count; i++)
                {
                    xml += toRecipients[i].ToXml("t:" + "Mailbox");
                }
                xml += "</t:" + "ToRecipients" + ">";
            }

            if (ccRecipients.Count > 0)
            {
                xml += "<t:" + "CcRecipients" + ">";
                for (int i = 0; i < ccRecipients.Count; i++)
                {
                    xml += ccRecipients[i].ToXml("t:" + "Mailbox");
                }
                xml += "</t:" + "CcRecipients" + ">";
            }

            if (bccRecipients.Count > 0)
            {
                xml += "<t:" + "BccRecipients" + ">";
                for (int i = 0; i < bccRecipients.Count; i++)
                {
                    xml += bccRecipients[i].ToXml("t:" + "Mailbox");
                }
                xml += "</t:" + "BccRecipients" + ">";
            }

            if (isReadReceiptRequested == true)
            {
                xml += "<t:IsReadReceiptRequested>" + "true" + "</t:IsReadReceiptRequested>";
            }

            if (isDeliveryReceiptRequested == true)
            {
                xml += "<t:IsDeliveryReceiptRequested>" + "true" + "</t:IsDeliveryReceiptRequested>";
            }

            if (from != null)
            {
                xml = xml + "<t:" + "From" + ">" + from.ToXml("t:" + "Mailbox") + "</t:" + "From" + ">";
            }

            if (isRead == true)
            {
                xml += "<t:IsRead>" + "true" + "</t:IsRead>";
            }

            // A default-constructed item therefore writes
            // <t:IsResponseRequested>false</t:IsResponseRequested> explicitly, while IsRead and
            // the receipt flags appear only when true.
            if (isResponseRequested == true)
            {
                xml += "<t:IsResponseRequested>" + "true" + "</t:IsResponseRequested>";
            }
            else
            {
                xml += "<t:IsResponseRequested>" + "false" + "</t:IsResponseRequested>";
            }

            if (references != null)
            {
                xml = xml + "<t:References>" + Util.EncodeEscapeCharacters(references) + "</t:References>";
            }

            if (replyTo.Count > 0)
            {
                xml += "<t:" + "ReplyTo" + ">";
                for (int i = 0; i < replyTo.Count; i++)
                {
                    xml += replyTo[i].ToXml("t:" + "Mailbox");
                }
                xml += "</t:" + "ReplyTo" + ">";
            }

            if (referenceItemId != null)
            {
                xml = xml + referenceItemId.ToXml("t:ReferenceItemId");
            }

            // Each extended property adds its ToString output inside RemoveItem, after every other
            // child element.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                xml += extendedProperties[i].ToString();
            }

            xml += "</t:" + "RemoveItem" + ">";

            return xml;
        }

        /// <summary>
        /// Setting null removes Sender from the ToCreateXml output.
        /// </summary>
        public Mailbox Sender
        {
            get { return sender; }
            set { sender = value; }
        }

        /// <summary>
        /// Returns the field itself, so adding to it changes what ToCreateXml writes.
        /// </summary>
        public IList<Mailbox> ToRecipients
        {
            get { return toRecipients; }
        }

        public IList<Mailbox> CcRecipients
        {
            get { return ccRecipients; }
        }

        public IList<Mailbox> BccRecipients
        {
            get { return bccRecipients; }
        }

        public bool IsReadReceiptRequested
        {
            get { return isReadReceiptRequested; }
            set { isReadReceiptRequested = value; }
        }

        public bool IsDeliveryReceiptRequested
        {
            get { return isDeliveryReceiptRequested; }
            set { isDeliveryReceiptRequested = value; }
        }

        /// <summary>
        /// Filled only by Parse, so an item built with a public constructor returns null here.
        /// </summary>
        public string ConversationIndex
        {
            get { return conversationIndex; }
        }

        public string ConversationTopic
        {
            get { return conversationTopic; }
        }

        public Mailbox From
        {
            get { return from; }
            set { from = value; }
        }

        public string InternetMessageId
        {
            get { return internetMessageId; }
        }

        /// <summary>
        /// Setting false drops the IsRead element from ToCreateXml output rather than writing
        /// false.
        /// </summary>
        public bool IsRead
        {
            get { return isRead; }
            set { isRead = value; }
        }

        public bool IsResponseRequested
        {
            get { return isResponseRequested; }
            set { isResponseRequested = value; }
        }

        public string References
        {
            get { return references; }
            set { references = value; }
        }

        public IList<Mailbox> ReplyTo
        {
            get { return replyTo; }
        }

        /// <summary>
        /// Only Parse sets this; ToCreateXml never writes it.
        /// </summary>
        public Mailbox ReceivedBy
        {
            get { return receivedBy; }
        }

        public Mailbox ReceivedRepresenting
        {
            get { return receivedRepresenting; }
        }
    }
}
