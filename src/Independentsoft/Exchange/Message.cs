/*
 * Models an Exchange Web Services e-mail message and converts it between XML and objects in both
 * directions. The internal reader constructor hands an XmlTextReader to Parse. Parse walks the
 * element stream up to the closing Message element and copies each recognised child into fields of
 * this class and of its Item base. Those children include nested recipient, attachment, header and
 * response lists and tagged extended properties. ToCreateXml goes the other way, concatenating the
 * settable fields into a t:Message fragment for a create request. The public properties expose
 * those same fields, so whatever Parse stored or a caller set is what ToCreateXml later writes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represent an E-mail message.
    /// </summary>
    public class Message : Item
    {
        internal const string Namespace = Independentsoft.Exchange.Namespace.Types;
        internal const string typesNamespace = Independentsoft.Exchange.Namespace.Types;
        internal const string TypesNamespace = Independentsoft.Exchange.Namespace.Types;
        internal const string MessageNamespace = Independentsoft.Exchange.Namespace.Messages;
        internal const string MessagesNamespace = Independentsoft.Exchange.Namespace.Messages;

        /// <summary>
        /// Parse accepts an element only when both its local name and this namespace URI match. A
        /// child with a known name in any other namespace falls through every branch and is stepped
        /// over by the Read at the bottom of the loop.
        /// </summary>
        private const string NamespaceUri = "http://schemas.microsoft.com/exchange/services/2006/types";

        /// <summary>
        /// Stays DateTime.MinValue, the default, until Parse sees a DateTimeReceived element;
        /// nothing in this class writes it back to XML.
        /// </summary>
        internal DateTime receivedTime;
        /// <summary>
        /// Free text read from InReplyTo. ToCreateXml writes it back, escaped, whenever it is
        /// non-null, and that includes the empty string.
        /// </summary>
        internal string inReplyTo;
        /// <summary>
        /// This flag and the four after it are set only by Parse, each from non-empty element text
        /// through bool.Parse. An empty element leaves the earlier value, which is false for a new
        /// instance. ToCreateXml writes none of them.
        /// </summary>
        internal bool isSubmitted;
        internal bool isDraft;
        internal bool isFromMe;
        internal bool isResend;
        internal bool isUnmodified;
        /// <summary>
        /// Created here, so the getter returns a list for a new instance. Parse appends one entry
        /// per InternetMessageHeader child without merging by name, so a header name that appears
        /// twice yields two entries.
        /// </summary>
        internal IList<InternetMessageHeader> internetMessageHeaders = new List<InternetMessageHeader>();
        /// <summary>
        /// Read from DateTimeSent. On the create side a value later than DateTime.MinValue is sent
        /// as the PR_CLIENT_SUBMIT_TIME extended property, not as a DateTimeSent element.
        /// </summary>
        internal DateTime sentTime;
        /// <summary>
        /// Holds the concrete response objects found under ResponseObjects, in document order. Each
        /// entry is a ResponseItem subclass chosen by the child element name.
        /// </summary>
        internal IList<ResponseItem> responseItems = new List<ResponseItem>();
        /// <summary>
        /// DisplayCc and DisplayTo are copied verbatim from the parsed XML and never serialized, so
        /// editing the recipient lists does not change them.
        /// </summary>
        internal string displayCc;
        internal string displayTo;
        /// <summary>
        /// Sender and from are separate mailboxes, parsed from the Sender and From elements.
        /// ToCreateXml wraps each in its own element when it is non-null.
        /// </summary>
        internal Mailbox sender;
        /// <summary>
        /// The three recipient lists start empty and are appended to by Parse. ToCreateXml emits a
        /// container element for a list only when it holds at least one entry.
        /// </summary>
        internal IList<Mailbox> toRecipients = new List<Mailbox>();
        internal IList<Mailbox> ccRecipients = new List<Mailbox>();
        internal IList<Mailbox> bccRecipients = new List<Mailbox>();
        /// <summary>
        /// Both receipt flags are written only when true; false produces no element at all.
        /// </summary>
        internal bool isReadReceiptRequested;
        internal bool isDeliveryReceiptRequested;
        /// <summary>
        /// Conversation index and topic are stored as the raw element text and are exposed
        /// read-only.
        /// </summary>
        internal string conversationIndex;
        internal string conversationTopic;
        internal Mailbox from;
        internal string internetMessageId;
        /// <summary>
        /// isRead is written only when true, while isResponseRequested is written as either true or
        /// false on every call.
        /// </summary>
        internal bool isRead;
        internal bool isResponseRequested;
        /// <summary>
        /// Stored as one string exactly as read; ToCreateXml escapes it into a References element
        /// when it is non-null.
        /// </summary>
        internal string references;
        /// <summary>
        /// Mailboxes from the ReplyTo container, appended in document order and written back inside
        /// a ReplyTo wrapper when non-empty.
        /// </summary>
        internal IList<Mailbox> replyTo = new List<Mailbox>();
        /// <summary>
        /// Set only from the PR_LAST_VERB_EXECUTED extended property, never from a named element,
        /// and only when that property's value is non-empty.
        /// </summary>
        internal LastVerbExecuted lastVerbExecuted;
        /// <summary>
        /// Raw value of the PR_IN_REPLY_TO_ID extended property; ToCreateXml does not write it.
        /// </summary>
        internal string inReplyToId;
        /// <summary>
        /// The None value of flagStatus and of flagIcon counts as unset, and ToCreateXml skips it.
        /// Any other value is converted back to its string form and sent as an extended property.
        /// </summary>
        internal FlagStatus flagStatus;
        internal FlagIcon flagIcon;
        /// <summary>
        /// This and the other DateTime fields below use DateTime.MinValue as "not set". ToCreateXml
        /// writes a date only when CompareTo(DateTime.MinValue) is positive, so the default value
        /// never reaches the output.
        /// </summary>
        internal DateTime flagCompleteTime;
        /// <summary>
        /// Filled from a string property in the Common property set and written back through
        /// MessagePropertyPath.FlagRequest when non-null.
        /// </summary>
        internal string flagRequest;
        /// <summary>
        /// Parsed from a Common-set boolean property; only a true value is ever serialized.
        /// </summary>
        internal bool hideAttachments;
        /// <summary>
        /// Voting options supplied by callers. When the list is non-empty, ToCreateXml combines
        /// them through Util.CreateVotingOptions into a single extended property value.
        /// </summary>
        internal IList<string> votingOptions = new List<string>();
        /// <summary>
        /// Sent through MessagePropertyPath.VotingResponse when non-null; parsed from the property
        /// with the same id, set and type.
        /// </summary>
        internal string votingResponse;
        /// <summary>
        /// Both deferred times are read from and written to their MAPI tags, using the
        /// DateTime.MinValue sentinel described above.
        /// </summary>
        internal DateTime deferredDeliveryTime;
        internal DateTime deferredSendTime;
        /// <summary>
        /// Start and due dates travel through the MessagePropertyPath definitions of the same name,
        /// in both Parse and ToCreateXml.
        /// </summary>
        internal DateTime startDate;
        internal DateTime dueDate;
        /// <summary>
        /// Decoded bit flags. Parse replaces the whole list with the result of
        /// EnumUtil.ParseMessageFlag, and ToCreateXml folds the list back into one unsigned value.
        /// </summary>
        internal IList<MessageFlag> messageFlags = new List<MessageFlag>();
        /// <summary>
        /// Both mailboxes come only from Parse and are not serialized by ToCreateXml.
        /// </summary>
        internal Mailbox receivedBy;
        internal Mailbox receivedRepresenting;

        /// <summary>
        /// Constructs Message object.
        /// </summary>
        public Message()
        {
        }

        /// <summary>
        /// Used when reading a response. The reader must already be on or inside the Message
        /// element, because Parse consumes nodes until that element's end tag and leaves the reader
        /// positioned on it.
        /// </summary>
        internal Message(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Constructs Message object.
        /// </summary>
        /// <param name="subject">The E-mail message subject.</param>
        public Message(string subject)
        {
            // Only the subject is set; all other fields keep their defaults, so DateTime fields
            // stay at MinValue and ToCreateXml omits them.
            this.subject = subject;
        }

        /// <summary>
        /// Constructs Message object.
        /// </summary>
        /// <param name="mimeContent">The MimeContent object.</param>
        public Message(MimeContent mimeContent)
        {
            // ToCreateXml writes this content first, ahead of every other child, whenever it is
            // non-null.
            this.mimeContent = mimeContent;
        }

        /// <summary>
        /// Reads forward one node at a time. In each pass at most one branch of the if/else chain
        /// matches the current start element and consumes it, by ReadString, by a child type's
        /// reader constructor, or by a nested loop. The pass then checks for the Message end tag
        /// and, if it is not there, calls Read. An unrecognised element matches no branch and is
        /// stepped through node by node, so its child nodes are also tested against the branches.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // The only way out of the loop is the Message end check at the bottom. The stream must
            // therefore contain a closing Message element in the types namespace, or the Message
            // start tag must be self-closing.
            while (true)
            {
                // IsStartElement moves past whitespace and comments to the next content node
                // before testing, so each branch sees the next real element. Both the local name
                // and the namespace must match.
                if (reader.IsStartElement() && (reader.LocalName == "ItemId" && reader.NamespaceURI == NamespaceUri))
                {
                    // ItemId takes the element name as a parameter, so the same reader constructor
                    // also serves ConversationId further down.
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ParentFolderId" && reader.NamespaceURI == NamespaceUri))
                {
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ItemClass" && reader.NamespaceURI == NamespaceUri))
                {
                    // ReadString returns the element's text content. For an empty element it
                    // returns an empty string, so itemClass can end up empty rather than null.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Subject" && reader.NamespaceURI == NamespaceUri))
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "MimeContent" && reader.NamespaceURI == NamespaceUri))
                {
                    mimeContent = new MimeContent(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Sensitivity" && reader.NamespaceURI == NamespaceUri))
                {
                    // Enum-valued elements are converted only when their text is non-empty, so an
                    // empty Sensitivity element leaves the existing value unchanged. The same
                    // guard is repeated below for every bool, int and enum element.
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Body" && reader.NamespaceURI == NamespaceUri))
                {
                    // The single-argument Body constructor handles the Body element; UniqueBody
                    // and TextBody below pass their own element names.
                    body = new Body(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Attachments" && reader.NamespaceURI == NamespaceUri))
                {
                    // Collects attachments until the Attachments end tag. For a self-closing
                    // Attachments element the start tag is also the empty element, so the exit
                    // check is true on the first pass and nothing is added. Children of any other
                    // kind are skipped by Read.
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "FileAttachment" && reader.NamespaceURI == NamespaceUri))
                        {
                            FileAttachmentInfo c = new FileAttachmentInfo(reader);
                            // File and item attachments go into the same attachments list from the
                            // Item base, keeping their document order.
                            attachments.Add(c);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "ItemAttachment" && reader.NamespaceURI == NamespaceUri))
                        {
                            ItemAttachmentInfo embeddedMessage = new ItemAttachmentInfo(reader);
                            attachments.Add(embeddedMessage);
                        }

                        // The exit test runs after an attachment's own parser has moved the
                        // reader. The loop stops only when the node it lands on, or reaches
                        // through Read, is the Attachments end tag.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == NamespaceUri && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Size" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        // int.Parse uses the current culture and throws on non-numeric text, which
                        // aborts the whole Parse; for example, "2048" sets size to 2048.
                        size = int.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Categories" && reader.NamespaceURI == NamespaceUri))
                {
                    // Same container pattern as Attachments: each String child in the types
                    // namespace becomes one category, and the loop ends on the Categories end tag
                    // or at once on an empty Categories element.
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == NamespaceUri))
                        {
                            // Duplicates are kept as separate entries, and an empty String element
                            // adds an empty string.
                            string category = reader.ReadString();
                            categories.Add(category);
                        }

                        if (reader.LocalName == "Categories" && reader.NamespaceURI == NamespaceUri && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Importance" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        importance = EnumUtil.ParseImportance(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == NamespaceUri))
                {
                    // Date elements go to Util.ParseDateTime without the emptiness check that
                    // guards the bool and int elements.
                    string dateTime = reader.ReadString();

                    createdTime = Util.ParseDateTime(dateTime);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "HasAttachments" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // anything else, such as "1" or "yes".
                        hasAttachments = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Culture" && reader.NamespaceURI == NamespaceUri))
                {
                    culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == NamespaceUri))
                {
                    string dateTime = reader.ReadString();

                    reminderDueBy = Util.ParseDateTime(dateTime);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        // The reminder fields belong to the Item base; ToCreateXml writes all
                        // three back.
                        reminderIsSet = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        reminderMinutesBeforeStart = int.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "DateTimeReceived" && reader.NamespaceURI == NamespaceUri))
                {
                    string dateTime = reader.ReadString();

                    // The received time is parsed the same way as the other dates and exposed only
                    // through the read-only ReceivedTime property.
                    receivedTime = Util.ParseDateTime(dateTime);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "InReplyTo" && reader.NamespaceURI == NamespaceUri))
                {
                    inReplyTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsSubmitted" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isSubmitted = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsDraft" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isDraft = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsFromMe" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isFromMe = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsResend" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isResend = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsUnmodified" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isUnmodified = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == NamespaceUri))
                {
                    // Collects headers one per InternetMessageHeader child, ending on the
                    // container's end tag or immediately on an empty container.
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "InternetMessageHeader" && reader.NamespaceURI == NamespaceUri))
                        {
                            InternetMessageHeader internetMessageHeader = new InternetMessageHeader();
                            // HeaderName is read before ReadString, because ReadString moves the
                            // reader off the start tag and the attributes are then no longer
                            // available. An element with HeaderName X-A and text b yields an entry
                            // with Name X-A and Value b.
                            internetMessageHeader.Name = reader.GetAttribute("HeaderName");
                            internetMessageHeader.Value = reader.ReadString();

                            internetMessageHeaders.Add(internetMessageHeader);
                        }

                        if (reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == NamespaceUri && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "DateTimeSent" && reader.NamespaceURI == NamespaceUri))
                {
                    string dateTime = reader.ReadString();

                    sentTime = Util.ParseDateTime(dateTime);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ResponseObjects" && reader.NamespaceURI == NamespaceUri))
                {
                    // Builds one response object per recognised child, in document order. Where
                    // element and class names differ, ReplyToItem maps to ReplyItem,
                    // ReplyAllToItem to ReplyAllItem and CancelCalendarItem to CancelItem. Unknown
                    // response kinds are stepped over.
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "AcceptItem" && reader.NamespaceURI == NamespaceUri))
                        {
                            AcceptItem acceptItem = new AcceptItem(reader);
                            responseItems.Add(acceptItem);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "TentativelyAcceptItem" && reader.NamespaceURI == NamespaceUri))
                        {
                            TentativelyAcceptItem tentativelyAccept = new TentativelyAcceptItem(reader);
                            responseItems.Add(tentativelyAccept);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "DeclineItem" && reader.NamespaceURI == NamespaceUri))
                        {
                            DeclineItem declineItem = new DeclineItem(reader);
                            responseItems.Add(declineItem);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "ReplyToItem" && reader.NamespaceURI == NamespaceUri))
                        {
                            ReplyItem replyItem = new ReplyItem(reader);
                            responseItems.Add(replyItem);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "ForwardItem" && reader.NamespaceURI == NamespaceUri))
                        {
                            ForwardItem forwardItem = new ForwardItem(reader);
                            responseItems.Add(forwardItem);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "ReplyAllToItem" && reader.NamespaceURI == NamespaceUri))
                        {
                            ReplyAllItem replyAllItem = new ReplyAllItem(reader);
                            responseItems.Add(replyAllItem);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "CancelCalendarItem" && reader.NamespaceURI == NamespaceUri))
                        {
                            CancelItem cancelItem = new CancelItem(reader);
                            responseItems.Add(cancelItem);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "RemoveItem" && reader.NamespaceURI == NamespaceUri))
                        {
                            RemoveItem removeItem = new RemoveItem(reader);
                            responseItems.Add(removeItem);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "SuppressReadReceipt" && reader.NamespaceURI == NamespaceUri))
                        {
                            SuppressReadReceipt suppressReadReceipt = new SuppressReadReceipt(reader);
                            responseItems.Add(suppressReadReceipt);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "PostReplyItem" && reader.NamespaceURI == NamespaceUri))
                        {
                            PostReplyItem postReplyItem = new PostReplyItem(reader);
                            responseItems.Add(postReplyItem);
                        }
                        else if (reader.IsStartElement() && (reader.LocalName == "AcceptSharingInvitation" && reader.NamespaceURI == NamespaceUri))
                        {
                            AcceptSharingInvitation acceptSharingInvitation = new AcceptSharingInvitation(reader);
                            responseItems.Add(acceptSharingInvitation);
                        }

                        if (reader.LocalName == "ResponseObjects" && reader.NamespaceURI == NamespaceUri && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "DisplayCc" && reader.NamespaceURI == NamespaceUri))
                {
                    displayCc = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "DisplayTo" && reader.NamespaceURI == NamespaceUri))
                {
                    displayTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Sender" && reader.NamespaceURI == NamespaceUri))
                {
                    // The Mailbox reader constructor consumes the Sender element's content; the
                    // same parser serves From, ReceivedBy and ReceivedRepresenting.
                    sender = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ToRecipients" && reader.NamespaceURI == NamespaceUri))
                {
                    // ToRecipients, CcRecipients, BccRecipients and ReplyTo share one pattern.
                    // Every Mailbox child becomes a Mailbox appended to the matching list, and the
                    // loop ends on the container's end tag or straight away if the container is
                    // self-closing.
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "Mailbox" && reader.NamespaceURI == NamespaceUri))
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            toRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "ToRecipients" && reader.NamespaceURI == NamespaceUri && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "CcRecipients" && reader.NamespaceURI == NamespaceUri))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "Mailbox" && reader.NamespaceURI == NamespaceUri))
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            ccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "CcRecipients" && reader.NamespaceURI == NamespaceUri && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "BccRecipients" && reader.NamespaceURI == NamespaceUri))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "Mailbox" && reader.NamespaceURI == NamespaceUri))
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            bccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "BccRecipients" && reader.NamespaceURI == NamespaceUri && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsReadReceiptRequested" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isReadReceiptRequested = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isDeliveryReceiptRequested = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ConversationIndex" && reader.NamespaceURI == NamespaceUri))
                {
                    conversationIndex = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ConversationTopic" && reader.NamespaceURI == NamespaceUri))
                {
                    conversationTopic = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "From" && reader.NamespaceURI == NamespaceUri))
                {
                    // From is a single mailbox, parsed independently of Sender; the two can
                    // differ.
                    from = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "InternetMessageId" && reader.NamespaceURI == NamespaceUri))
                {
                    internetMessageId = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsRead" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isRead = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsResponseRequested" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isResponseRequested = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "References" && reader.NamespaceURI == NamespaceUri))
                {
                    references = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ReplyTo" && reader.NamespaceURI == NamespaceUri))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "Mailbox" && reader.NamespaceURI == NamespaceUri))
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            replyTo.Add(mailbox);
                        }

                        if (reader.LocalName == "ReplyTo" && reader.NamespaceURI == NamespaceUri && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ReceivedBy" && reader.NamespaceURI == NamespaceUri))
                {
                    receivedBy = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == NamespaceUri))
                {
                    receivedRepresenting = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsAssociated" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        // isAssociated is a field of the Item base and is parsed with the same
                        // non-empty guard as the message flags.
                        isAssociated = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == NamespaceUri))
                {
                    webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == NamespaceUri))
                {
                    webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ConversationId" && reader.NamespaceURI == NamespaceUri))
                {
                    // The conversation identifier reuses the ItemId parser under the
                    // ConversationId element name.
                    conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && (reader.LocalName == "StoreEntryId" && reader.NamespaceURI == NamespaceUri))
                {
                    storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "UniqueBody" && reader.NamespaceURI == NamespaceUri))
                {
                    uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && (reader.LocalName == "EffectiveRights" && reader.NamespaceURI == NamespaceUri))
                {
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "LastModifiedName" && reader.NamespaceURI == NamespaceUri))
                {
                    // The element LastModifiedName fills the base field lastModifierName; the two
                    // names differ.
                    lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == NamespaceUri))
                {
                    string dateTime = reader.ReadString();

                    lastModifiedTime = Util.ParseDateTime(dateTime);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Flag" && reader.NamespaceURI == NamespaceUri))
                {
                    flag = new Flag(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "InstanceKey" && reader.NamespaceURI == NamespaceUri))
                {
                    instanceKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "PolicyTag" && reader.NamespaceURI == NamespaceUri))
                {
                    // The PolicyTag element populates retentionTag, and ArchiveTag uses the same
                    // RetentionTag parser for archiveTag. ToCreateXml passes the element names
                    // back in.
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ArchiveTag" && reader.NamespaceURI == NamespaceUri))
                {
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "RetentionDate" && reader.NamespaceURI == NamespaceUri))
                {
                    string dateTime = reader.ReadString();

                    retentionDate = Util.ParseDateTime(dateTime);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Preview" && reader.NamespaceURI == NamespaceUri))
                {
                    preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && (reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        // NextPredictedAction and GroupingAction are both converted by
                        // ParsePredictedMessageAction.
                        nextPredictedAction = EnumUtil.ParsePredictedMessageAction(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "GroupingAction" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        groupingAction = EnumUtil.ParsePredictedMessageAction(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "BlockStatus" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        blockStatus = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == NamespaceUri))
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        hasBlockedImages = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "TextBody" && reader.NamespaceURI == NamespaceUri))
                {
                    textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IconIndex" && reader.NamespaceURI == NamespaceUri))
                {
                    string iconIndex = reader.ReadString();

                    if (iconIndex != null && iconIndex.Length > 0)
                    {
                        // The local variable has the same name as the field, so this. is needed to
                        // store the parsed value in the field.
                        this.iconIndex = EnumUtil.ParseIconIndex(iconIndex);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "EntityExtractionResult" && reader.NamespaceURI == NamespaceUri))
                {
                    entityExtractionResult = new EntityExtractionResult(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == NamespaceUri))
                {
                    // Builds the property from the element, then routes it on the runtime type of
                    // its PropertyPath. PropertyTag paths match on tag and type, PropertyId paths
                    // on id, property set and type, and CustomPropertyId paths on id, a set string
                    // and type. A path of another type, or one matching no branch, is only kept in
                    // the generic list at the end.
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag propertyTag = (PropertyTag)extendedProperty.PropertyPath;

                        // Both Tag and Type must equal those of the known MapiPropertyTag; a
                        // property with the same tag but another type matches no branch.
                        if (propertyTag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && propertyTag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            displayName = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && propertyTag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            entryId = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && propertyTag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            searchKey = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_HTML.Tag && propertyTag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // The HTML source depends on parse order. If a Body of type Html was
                            // read earlier in the stream, its text is used and this property's
                            // value is ignored. Otherwise the value is treated as base64 and
                            // decoded as UTF-8, which is also what happens when Body comes after
                            // this property.
                            if (body != null && body.Type == BodyType.Html)
                            {
                                bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string text = extendedProperty.Value;

                                if (text != null && text.Length > 0)
                                {
                                    // Convert.FromBase64String throws FormatException on text that
                                    // is not valid base64, which ends the parse.
                                    byte[] decodedByteArray = Convert.FromBase64String(text);
                                    bodyHtmlText = Encoding.UTF8.GetString(decodedByteArray, 0, decodedByteArray.Length);
                                }
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_BODY.Tag && propertyTag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            bodyPlainText = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_COMMENT.Tag && propertyTag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            comment = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ACTION.Tag && propertyTag.Type == MapiPropertyTag.PR_ACTION.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // The number is shifted down by 768 before conversion, so a stored
                                // 771 becomes 3 and ParseNoteColor receives "3". int.Parse throws
                                // on non-numeric text.
                                int value = int.Parse(extendedProperty.Value);
                                value -= 768;
                                noteIconColor = EnumUtil.ParseNoteColor(value.ToString());
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Tag && propertyTag.Type == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Type)
                        {
                            string value = extendedProperty.Value;

                            if (value != null && value.Length > 0)
                            {
                                lastVerbExecuted = EnumUtil.ParseLastVerbExecuted(value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_MESSAGE_FLAGS.Tag && propertyTag.Type == MapiPropertyTag.PR_MESSAGE_FLAGS.Type)
                        {
                            string value = extendedProperty.Value;

                            if (value != null && value.Length > 0)
                            {
                                // uint.Parse rejects negative or non-numeric text.
                                // ParseMessageFlag splits the number into the flag list, which
                                // replaces any list already held.
                                uint intValue = uint.Parse(value);
                                messageFlags = EnumUtil.ParseMessageFlag(intValue);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_IN_REPLY_TO_ID.Tag && propertyTag.Type == MapiPropertyTag.PR_IN_REPLY_TO_ID.Type)
                        {
                            inReplyToId = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_FLAG_STATUS.Tag && propertyTag.Type == MapiPropertyTag.PR_FLAG_STATUS.Type)
                        {
                            string value = extendedProperty.Value;

                            if (value != null && value.Length > 0)
                            {
                                flagStatus = EnumUtil.ParseFlagStatus(value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_FLAG_ICON.Tag && propertyTag.Type == MapiPropertyTag.PR_FLAG_ICON.Type)
                        {
                            string value = extendedProperty.Value;

                            if (value != null && value.Length > 0)
                            {
                                flagIcon = EnumUtil.ParseFlagIcon(value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_FLAG_COMPLETE.Tag && propertyTag.Type == MapiPropertyTag.PR_FLAG_COMPLETE.Type)
                        {
                            string dateTime = extendedProperty.Value;

                            // The completion time is parsed without a non-empty check, like the
                            // other SystemTime values taken from extended properties.
                            flagCompleteTime = Util.ParseDateTime(dateTime);
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Tag && propertyTag.Type == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Type)
                        {
                            string dateTime = extendedProperty.Value;
                            deferredDeliveryTime = Util.ParseDateTime(dateTime);
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Tag && propertyTag.Type == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Type)
                        {
                            string dateTime = extendedProperty.Value;

                            deferredSendTime = Util.ParseDateTime(dateTime);
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_RTF_COMPRESSED.Tag && propertyTag.Type == MapiPropertyTag.PR_RTF_COMPRESSED.Type)
                        {
                            string text = extendedProperty.Value;

                            if (text != null && text.Length > 0)
                            {
                                // The compressed RTF is kept as raw bytes; ToCreateXml re-encodes
                                // it to base64 when it sends it.
                                rtfCompressed = Convert.FromBase64String(text);
                            }
                        }
                    }
                    else if (extendedProperty.PropertyPath is PropertyId)
                    {
                        PropertyId propertyId = (PropertyId)extendedProperty.PropertyPath;

                        // Multi-valued string properties are appended value by value, here to
                        // journalCompanies and below to journalContacts. A null Values list adds
                        // nothing, and entries already in the list stay.
                        if (propertyId.Id == 0x8539 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.StringArray)
                        {
                            if (extendedProperty.Values != null)
                            {
                                for (int i = 0; i < extendedProperty.Values.Count; i++)
                                {
                                    journalCompanies.Add(extendedProperty.Values[i]);
                                }
                            }
                        }
                        else if (propertyId.Id == 0x853a && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.StringArray)
                        {
                            if (extendedProperty.Values != null)
                            {
                                for (int i = 0; i < extendedProperty.Values.Count; i++)
                                {
                                    journalContacts.Add(extendedProperty.Values[i]);
                                }
                            }
                        }
                        else if (propertyId.Id == 0x8506 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                journalIsPrivate = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 0x8516 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            // The journal start and end times come from SystemTime properties in
                            // the Common set and go straight to Util.ParseDateTime.
                            journalCommonStartTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyId.Id == 0x8517 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            journalCommonEndTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyId.Id == 0x8530 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.String)
                        {
                            flagRequest = extendedProperty.Value;
                        }
                        else if (propertyId.Id == 0x8514 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                hideAttachments = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == MessagePropertyPath.VotingOptions.Id && propertyId.Set == MessagePropertyPath.VotingOptions.Set && propertyId.Type == MessagePropertyPath.VotingOptions.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                            }
                        }
                        else if (propertyId.Id == MessagePropertyPath.VotingResponse.Id && propertyId.Set == MessagePropertyPath.VotingResponse.Set && propertyId.Type == MessagePropertyPath.VotingResponse.Type)
                        {
                            // The response string is stored as the property value unchanged.
                            votingResponse = extendedProperty.Value;
                        }
                        else if (propertyId.Id == MessagePropertyPath.StartDate.Id && propertyId.Set == MessagePropertyPath.StartDate.Set && propertyId.Type == MessagePropertyPath.StartDate.Type)
                        {
                            string dateTime = extendedProperty.Value;

                            // Matched through the MessagePropertyPath definitions, so the id, set
                            // and type must all equal those definitions' values.
                            startDate = Util.ParseDateTime(dateTime);
                        }
                        else if (propertyId.Id == MessagePropertyPath.DueDate.Id && propertyId.Set == MessagePropertyPath.DueDate.Set && propertyId.Type == MessagePropertyPath.DueDate.Type)
                        {
                            string dateTime = extendedProperty.Value;

                            dueDate = Util.ParseDateTime(dateTime);
                        }
                    }
                    else if (extendedProperty.PropertyPath is CustomPropertyId)
                    {
                        CustomPropertyId customPropertyId = (CustomPropertyId)extendedProperty.PropertyPath;

                        // The property set is compared as an exact, case-sensitive string, so the
                        // same set written with upper-case letters would match none of these
                        // branches.
                        if (customPropertyId.Id == 0x8706 && customPropertyId.Set == "0006200a-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.SystemTime)
                        {
                            journalStartTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (customPropertyId.Id == 0x8708 && customPropertyId.Set == "0006200a-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.SystemTime)
                        {
                            journalEndTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (customPropertyId.Id == 0x8700 && customPropertyId.Set == "0006200a-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.String)
                        {
                            journalType = extendedProperty.Value;
                        }
                        else if (customPropertyId.Id == 0x8712 && customPropertyId.Set == "0006200a-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.String)
                        {
                            journalTypeDescription = extendedProperty.Value;
                        }
                        else if (customPropertyId.Id == 0x8707 && customPropertyId.Set == "0006200a-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.Integer)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // Integer custom properties are parsed with int.Parse behind a
                                // non-empty guard, which throws on non-numeric text.
                                journalDuration = int.Parse(extendedProperty.Value);
                            }
                        }
                        else if (customPropertyId.Id == 0x8b02 && customPropertyId.Set == "0006200e-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.Integer)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                noteWidth = int.Parse(extendedProperty.Value);
                            }
                        }
                        else if (customPropertyId.Id == 0x8b03 && customPropertyId.Set == "0006200e-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.Integer)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                noteHeight = int.Parse(extendedProperty.Value);
                            }
                        }
                        else if (customPropertyId.Id == 0x8b04 && customPropertyId.Set == "0006200e-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.Integer)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                noteLeft = int.Parse(extendedProperty.Value);
                            }
                        }
                        else if (customPropertyId.Id == 0x8b05 && customPropertyId.Set == "0006200e-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.Integer)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                noteTop = int.Parse(extendedProperty.Value);
                            }
                        }
                        else if (customPropertyId.Id == 0x8b00 && customPropertyId.Set == "0006200e-0000-0000-c000-000000000046" && customPropertyId.Type == MapiPropertyType.Integer && extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                        {
                            noteColor = EnumUtil.ParseNoteColor(extendedProperty.Value);
                        }
                    }

                    // Every extended property is appended here whether or not a branch above
                    // recognised it, so recognised values sit both in typed fields and in
                    // extendedProperties. ToCreateXml writes this list after its own field-based
                    // properties.
                    extendedProperties.Add(extendedProperty);
                }

                // The exit test runs after the branch for the current pass, so it also catches a
                // self-closing Message element, which ends Parse without reading further.
                if (reader.LocalName == "Message" && reader.NamespaceURI == NamespaceUri && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances one node; after a branch that consumed an element, this moves past the
                // node where that element's reader left off.
                reader.Read();
            }
        }

        /// <summary>
        /// Builds the fragment by string concatenation in a fixed order: MIME content, class,
        /// subject, sensitivity, body, categories, importance and reminders, then extended
        /// properties, flag and retention data, then addressing and receipt fields. Each optional
        /// part is written only when it differs from its unset form of null, None, an empty list or
        /// DateTime.MinValue. ReminderIsSet and IsResponseRequested are written on every call. The
        /// t: prefix is emitted literally, so an enclosing element must bind it to the types
        /// namespace.
        /// </summary>
        internal override string ToCreateXml()
        {
            string requestStr = "<t:Message>";

            if (mimeContent != null)
            {
                requestStr += mimeContent.ToXml();
            }

            if (itemClass != null)
            {
                // Text values pass through Util.EncodeEscapeCharacters before concatenation,
                // whereas enum strings and numbers are inserted without it.
                requestStr += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }

            if (subject != null)
            {
                requestStr += "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
            }

            // Sensitivity.None means unset; any other value is converted to its string form by the
            // enum-taking overload of ParseSensitivity.
            if (sensitivity != Sensitivity.None)
            {
                requestStr += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }

            if (body != null)
            {
                requestStr += body.ToXml();
            }

            // The wrapper is written whenever the list has entries, even if all of them are null;
            // a list holding only null produces an empty Categories element.
            if (categories.Count > 0)
            {
                requestStr += "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] != null)
                    {
                        requestStr += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                requestStr += "</t:Categories>";
            }

            if (importance != Importance.None)
            {
                requestStr += "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
            }

            if (inReplyTo != null)
            {
                requestStr += "<t:InReplyTo>" + Util.EncodeEscapeCharacters(inReplyTo) + "</t:InReplyTo>";
            }

            // Dates are converted with ToUniversalTime and formatted under the invariant culture
            // with milliseconds and a literal Z. For example, 14:30 local time in a UTC+2 zone
            // becomes 12:30:00.000Z on the same day. A DateTime of kind Unspecified is treated as
            // local by ToUniversalTime.
            if (reminderDueBy.CompareTo(DateTime.MinValue) > 0)
            {
                requestStr += "<t:ReminderDueBy>" + reminderDueBy.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:ReminderDueBy>";
            }

            // ReminderIsSet is written on every call, so a new message with no reminder sends an
            // explicit false.
            if (reminderIsSet == true)
            {
                requestStr += "<t:ReminderIsSet>true</t:ReminderIsSet>";
            }
            else
            {
                requestStr += "<t:ReminderIsSet>false</t:ReminderIsSet>";
            }

            // Any value from 0 upward is written, 0 included; only negative values are left out.
            if (reminderMinutesBeforeStart > -1)
            {
                requestStr += "<t:ReminderMinutesBeforeStart>" + reminderMinutesBeforeStart + "</t:ReminderMinutesBeforeStart>";
            }

            // From here on, fields without an element of their own are sent as extended properties
            // built from MapiPropertyTag or MessagePropertyPath definitions, and
            // ExtendedProperty.ToString produces their XML.
            if (displayName != null)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
                requestStr += extendedProperty.ToString();
            }

            if (comment != null)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                requestStr += extendedProperty.ToString();
            }

            if (flagStatus != FlagStatus.None)
            {
                // The overload of ParseFlagStatus that takes a FlagStatus returns the string form,
                // the reverse of the string-to-enum call used in Parse; ParseFlagIcon below works
                // the same way.
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_FLAG_STATUS, EnumUtil.ParseFlagStatus(flagStatus));
                requestStr += extendedProperty.ToString();
            }

            if (flagIcon != FlagIcon.None)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_FLAG_ICON, EnumUtil.ParseFlagIcon(flagIcon));
                requestStr += extendedProperty.ToString();
            }

            if (flagCompleteTime.CompareTo(DateTime.MinValue) > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_FLAG_COMPLETE, flagCompleteTime);
                requestStr += extendedProperty.ToString();
            }

            if (deferredDeliveryTime.CompareTo(DateTime.MinValue) > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME, deferredDeliveryTime);
                requestStr += extendedProperty.ToString();
            }

            if (deferredSendTime.CompareTo(DateTime.MinValue) > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_DEFERRED_SEND_TIME, deferredSendTime);
                requestStr += extendedProperty.ToString();
            }

            if (flagRequest != null)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MessagePropertyPath.FlagRequest, flagRequest);
                requestStr += extendedProperty.ToString();
            }

            if (hideAttachments == true)
            {
                // Only true is sent; false leaves the property out of the fragment.
                ExtendedProperty extendedProperty = new ExtendedProperty(MessagePropertyPath.HideAttachments, true);
                requestStr += extendedProperty.ToString();
            }

            if (messageFlags != null && messageFlags.Count > 0)
            {
                // The flag list is folded into one unsigned value and then cast through int to
                // long, so a value with the top bit set comes out negative: 2147483648 (bit 31
                // alone) becomes -2147483648.
                uint intValue = EnumUtil.ParseMessageFlag(messageFlags);
                ExtendedProperty extendedProperty = new ExtendedProperty(MessagePropertyPath.MessageFlags, (long)(int)intValue);
                requestStr += extendedProperty.ToString();
            }

            if (votingOptions != null && votingOptions.Count > 0)
            {
                // Util.CreateVotingOptions turns the whole option list into the single value this
                // property carries.
                ExtendedProperty extendedProperty = new ExtendedProperty(MessagePropertyPath.VotingOptions, Util.CreateVotingOptions(votingOptions));
                requestStr += extendedProperty.ToString();
            }

            if (votingResponse != null)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MessagePropertyPath.VotingResponse, votingResponse);
                requestStr += extendedProperty.ToString();
            }

            if (startDate.CompareTo(DateTime.MinValue) > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MessagePropertyPath.StartDate, startDate);
                requestStr += extendedProperty.ToString();
            }

            if (dueDate.CompareTo(DateTime.MinValue) > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MessagePropertyPath.DueDate, dueDate);
                requestStr += extendedProperty.ToString();
            }

            if (sentTime.CompareTo(DateTime.MinValue) > 0)
            {
                // sentTime has no element of its own here; a set value is written as
                // PR_CLIENT_SUBMIT_TIME.
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_CLIENT_SUBMIT_TIME, sentTime);
                requestStr += extendedProperty.ToString();
            }

            if (rtfCompressed != null && rtfCompressed.Length > 0)
            {
                // The stored bytes are re-encoded to base64, reversing the decoding Parse applies
                // to PR_RTF_COMPRESSED.
                string base64String = Convert.ToBase64String(rtfCompressed, 0, rtfCompressed.Length);
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_RTF_COMPRESSED, base64String);
                requestStr += extendedProperty.ToString();
            }

            // All stored extended properties are written after the field-based ones, in list
            // order, including every one that Parse appended.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                requestStr += extendedProperties[i].ToString();
            }

            if (flag != null)
            {
                requestStr += flag.ToXml();
            }

            if (retentionTag != null)
            {
                // RetentionTag.ToXml takes the element name, so one class serializes both
                // PolicyTag and ArchiveTag.
                requestStr += retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                requestStr += archiveTag.ToXml("ArchiveTag");
            }

            // Uses the same UTC format as ReminderDueBy above, and only when the date is later
            // than DateTime.MinValue.
            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                requestStr += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

            if (sender != null)
            {
                // Each mailbox is rendered under the t:Mailbox element name and wrapped in Sender,
                // From or the matching list container.
                requestStr += "<t:Sender>" + sender.ToXml("t:Mailbox") + "</t:Sender>";
            }

            // Recipients appear in list order, and an empty list emits no container at all.
            if (toRecipients.Count > 0)
            {
                requestStr += "<t:ToRecipients>";

                for (int i = 0; i < toRecipients.Count; i++)
                {
                    requestStr += toRecipients[i].ToXml("t:Mailbox");
                }

                requestStr += "</t:ToRecipients>";
            }

            if (ccRecipients.Count > 0)
            {
                requestStr += "<t:CcRecipients>";

                for (int i = 0; i < ccRecipients.Count; i++)
                {
                    requestStr += ccRecipients[i].ToXml("t:Mailbox");
                }

                requestStr += "</t:CcRecipients>";
            }

            if (bccRecipients.Count > 0)
            {
                requestStr += "<t:BccRecipients>";

                for (int i = 0; i < bccRecipients.Count; i++)
                {
                    requestStr += bccRecipients[i].ToXml("t:Mailbox");
                }

                requestStr += "</t:BccRecipients>";
            }

            if (isReadReceiptRequested == true)
            {
                requestStr += "<t:IsReadReceiptRequested>true</t:IsReadReceiptRequested>";
            }

            if (isDeliveryReceiptRequested == true)
            {
                requestStr += "<t:IsDeliveryReceiptRequested>true</t:IsDeliveryReceiptRequested>";
            }

            if (from != null)
            {
                requestStr += "<t:From>" + from.ToXml("t:Mailbox") + "</t:From>";
            }

            // IsRead appears only when true, so an unread message produces no IsRead element.
            if (isRead == true)
            {
                requestStr += "<t:IsRead>true</t:IsRead>";
            }

            // IsResponseRequested is written as true or false on every call.
            if (isResponseRequested == true)
            {
                requestStr += "<t:IsResponseRequested>true</t:IsResponseRequested>";
            }
            else
            {
                requestStr += "<t:IsResponseRequested>false</t:IsResponseRequested>";
            }

            if (references != null)
            {
                requestStr += "<t:References>" + Util.EncodeEscapeCharacters(references) + "</t:References>";
            }

            if (replyTo.Count > 0)
            {
                requestStr += "<t:ReplyTo>";

                for (int i = 0; i < replyTo.Count; i++)
                {
                    requestStr += replyTo[i].ToXml("t:Mailbox");
                }

                requestStr += "</t:ReplyTo>";
            }

            // The closing tag matches the opening t:Message; the result is a fragment, not a full
            // request document.
            requestStr += "</t:Message>";

            return requestStr;
        }

        /// <summary>
        /// Gets subject of the message.
        /// </summary>
        /// <returns>Subject of the message.</returns>
        public override string ToString()
        {
            // Returns the subject whenever it is non-null, even when it is empty; only a null
            // subject falls back to base.ToString().
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }

        /// <summary>
        /// Gets the date and time when the message was received.
        /// </summary>
        public DateTime ReceivedTime
        {
            // Read-only; only Parse fills it, so for a message built by a public constructor it
            // stays DateTime.MinValue.
            get { return receivedTime; }
        }

        /// <summary>
        /// Gets or sets the internet message identifier of the message this message is a reply to.
        /// </summary>
        public string InReplyTo
        {
            get { return inReplyTo; }
            // An empty string still produces an InReplyTo element; only null omits it.
            set { inReplyTo = value; }
        }

        /// <summary>
        /// Gets a value indicates whether the message has been submitted for delivery to a destination.
        /// </summary>
        public bool IsSubmitted
        {
            get { return isSubmitted; }
        }

        /// <summary>
        /// Gets a value indicates whether the message is a draft message.
        /// </summary>
        public bool IsDraft
        {
            get { return isDraft; }
        }

        /// <summary>
        /// Gets a value indicates whether the logged-on user sent the message.
        /// </summary>
        public bool IsFromMe
        {
            get { return isFromMe; }
        }

        /// <summary>
        /// Gets a value indicates whether the message has been resent.
        /// </summary>
        public bool IsResend
        {
            get { return isResend; }
        }

        /// <summary>
        /// Gets a value that indicates whether the mailbox owner modified the message after it was initially submitted for delivery.
        /// </summary>
        public bool IsUnmodified
        {
            get { return isUnmodified; }
        }

        /// <summary>
        /// Gets collection of internet headers for the message.
        /// </summary>
        public IList<InternetMessageHeader> InternetMessageHeaders
        {
            // Returns the field's list itself, so entries a caller adds or removes change the
            // message's header collection.
            get { return internetMessageHeaders; }
        }

        /// <summary>
        /// Gets the date and time when the message was sent.
        /// </summary>
        public DateTime SentTime
        {
            get { return sentTime; }
        }

        /// <summary>
        /// Gets collection of suggested responses.
        /// </summary>
        public IList<ResponseItem> ResponseItems
        {
            // The list holds whatever response objects Parse found, in document order; ToCreateXml
            // does not write it.
            get { return responseItems; }
        }

        /// <summary>
        /// Gets a semicolon-delimited string that contains the display names of the Cc recipients.
        /// </summary>
        public string DisplayCc
        {
            get { return displayCc; }
        }

        /// <summary>
        /// Gets a semicolon-delimited string that contains the display names of the To recipients.
        /// </summary>
        public string DisplayTo
        {
            get { return displayTo; }
        }

        /// <summary>
        /// Gets or sets the message sender.
        /// </summary>
        public Mailbox Sender
        {
            get { return sender; }
            // A non-null sender is serialized inside a Sender element by ToCreateXml.
            set { sender = value; }
        }

        /// <summary>
        /// Gets collection of to recipients.
        /// </summary>
        public IList<Mailbox> ToRecipients
        {
            // Returns the field's list itself; adding a Mailbox here is how a caller supplies To
            // recipients for ToCreateXml.
            get { return toRecipients; }
        }

        /// <summary>
        /// Gets collection of Cc recipients.
        /// </summary>
        public IList<Mailbox> CcRecipients
        {
            get { return ccRecipients; }
        }

        /// <summary>
        /// Gets collection of Bcc recipients.
        /// </summary>
        public IList<Mailbox> BccRecipients
        {
            get { return bccRecipients; }
        }

        /// <summary>
        /// Gets or sets a value indicates whether message read receipt is requested.
        /// </summary>
        public bool IsReadReceiptRequested
        {
            get { return isReadReceiptRequested; }
            // Setting false has the same effect on ToCreateXml as never setting it: no element is
            // written.
            set { isReadReceiptRequested = value; }
        }

        /// <summary>
        /// Gets or sets a value indicates whether a delivery receipt has been requested for this message.
        /// </summary>
        public bool IsDeliveryReceiptRequested
        {
            get { return isDeliveryReceiptRequested; }
            set { isDeliveryReceiptRequested = value; }
        }

        /// <summary>
        /// Gets the index that identifies how the message is displayed in the user's mailbox.
        /// </summary>
        public string ConversationIndex
        {
            get { return conversationIndex; }
        }

        /// <summary>
        /// Gets the conversation topic for the posted message.
        /// </summary>
        public string ConversationTopic
        {
            get { return conversationTopic; }
        }

        /// <summary>
        /// Gets or sets the sender of the message.
        /// </summary>
        public Mailbox From
        {
            get { return from; }
            set { from = value; }
        }

        /// <summary>
        /// Gets the message ID that is assigned by the client.
        /// </summary>
        public string InternetMessageId
        {
            get { return internetMessageId; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the message has been read.
        /// </summary>
        public bool IsRead
        {
            get { return isRead; }
            // Setting false writes no IsRead element, so the created message carries no explicit
            // read state.
            set { isRead = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a response to the message has been requested.
        /// </summary>
        public bool IsResponseRequested
        {
            get { return isResponseRequested; }
            // Both true and false are serialized.
            set { isResponseRequested = value; }
        }

        /// <summary>
        /// Gets or sets message-ids of messages up the sent.
        /// </summary>
        public string References
        {
            get { return references; }
            set { references = value; }
        }

        /// <summary>
        /// Gets collection of preferred reply-to email addresses for the messages.
        /// </summary>
        public IList<Mailbox> ReplyTo
        {
            // Returns the field's list itself; its mailboxes are written inside a ReplyTo
            // container when there is at least one.
            get { return replyTo; }
        }

        /// <summary>
        /// Gets a value indicating how the last verb was executed for the message.
        /// </summary>
        public LastVerbExecuted LastVerbExecuted
        {
            // Reflects the PR_LAST_VERB_EXECUTED property if Parse saw a non-empty one, otherwise
            // the enum's default value.
            get { return lastVerbExecuted; }
        }

        /// <summary>
        /// Gets a value indicating the Exchange item ID of the message to which a reply was made.
        /// </summary>
        public string InReplyToId
        {
            get { return inReplyToId; }
        }

        /// <summary>
        /// Gets or sets flag status.
        /// </summary>
        public FlagStatus FlagStatus
        {
            get { return flagStatus; }
            // Setting FlagStatus.None removes the property from what ToCreateXml writes.
            set { flagStatus = value; }
        }

        /// <summary>
        /// Gets or sets flag icon.
        /// </summary>
        public FlagIcon FlagIcon
        {
            get { return flagIcon; }
            // Setting FlagIcon.None removes the property from what ToCreateXml writes.
            set { flagIcon = value; }
        }

        /// <summary>
        /// Gets or sets the date and time in UTC when a flag has been completed.
        /// </summary>
        public DateTime FlagCompleteTime
        {
            get { return flagCompleteTime; }
            // DateTime.MinValue means not set; any later value is sent as PR_FLAG_COMPLETE.
            set { flagCompleteTime = value; }
        }

        /// <summary>
        /// Gets or sets the requested text customized for the flagged message.
        /// </summary>
        public string FlagRequest
        {
            get { return flagRequest; }
            set { flagRequest = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to hide the attachments of the message.
        /// </summary>
        public bool HideAttachments
        {
            get { return hideAttachments; }
            // Only true affects ToCreateXml output.
            set { hideAttachments = value; }
        }

        /// <summary>
        /// Gets collection of voting options for the message.
        /// </summary>
        public IList<string> VotingOptions
        {
            // Returns the field's list itself; options added here are combined and sent once the
            // list is non-empty.
            get { return votingOptions; }
        }

        /// <summary>
        /// Gets or sets the user's response to the voting option for this message.
        /// </summary>
        public string VotingResponse
        {
            get { return votingResponse; }
            set { votingResponse = value; }
        }

        /// <summary>
        /// Gets or sets the earliest date and time when messages from the Outbox folder can be resubmitted for delivery.
        /// </summary>
        public DateTime DeferredDeliveryTime
        {
            get { return deferredDeliveryTime; }
            // Converted to PR_DEFERRED_DELIVERY_TIME when later than DateTime.MinValue.
            set { deferredDeliveryTime = value; }
        }

        /// <summary>
        /// Gets or sets the earliest date and time when the messages from the Outbox folder can be sent.
        /// </summary>
        public DateTime DeferredSendTime
        {
            get { return deferredSendTime; }
            // Converted to PR_DEFERRED_SEND_TIME when later than DateTime.MinValue.
            set { deferredSendTime = value; }
        }

        /// <summary>
        /// Gets or sets the start date assigned to the message.
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            // Sent through MessagePropertyPath.StartDate when later than DateTime.MinValue.
            set { startDate = value; }
        }

        /// <summary>
        /// Gets or sets the due assigned to the message.
        /// </summary>
        public DateTime DueDate
        {
            get { return dueDate; }
            // Sent through MessagePropertyPath.DueDate when later than DateTime.MinValue.
            set { dueDate = value; }
        }

        /// <summary>
        /// Gets collection of message flags.
        /// </summary>
        public IList<MessageFlag> MessageFlags
        {
            // After Parse this is the list produced by EnumUtil.ParseMessageFlag if a non-empty
            // PR_MESSAGE_FLAGS was present, otherwise the empty list created with the field.
            get { return messageFlags; }
        }

        /// <summary>
        /// Gets the user that received the item.
        /// </summary>
        public Mailbox ReceivedBy
        {
            // Filled only from a ReceivedBy element during Parse; null otherwise.
            get { return receivedBy; }
        }

        /// <summary>
        /// Gets the user that received the item if the mailbox owner has one or more delegates.
        /// </summary>
        public Mailbox ReceivedRepresenting
        {
            // Filled only from a ReceivedRepresenting element during Parse; null otherwise.
            get { return receivedRepresenting; }
        }
    }
}
