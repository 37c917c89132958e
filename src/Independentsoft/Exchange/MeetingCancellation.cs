/*
 * Builds a meeting cancellation from an XML reader positioned on a MeetingCancellation element in
 * the Exchange types namespace, filling fields that this class inherits from MeetingMessage. The
 * internal constructor hands the reader to Parse, which walks forward one node at a time and
 * matches each start element by local name and namespace. A matched element either has its text
 * read and converted with EnumUtil, Util, int, uint or bool parsers, or is passed to a child
 * type's constructor such as Mailbox, ItemId or Body. Collection elements get their own inner loop
 * that runs to their end tag. Parsing stops on the MeetingCancellation end tag, or on that element
 * itself when it is empty.
 */
using System;
using System.Text;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a meeting cancellation message.
    /// </summary>
    public class MeetingCancellation : MeetingMessage
    {
        /// <summary>
        /// Being private, this constructor leaves the reader-based internal constructor as the only
        /// one that other code in the assembly can call, so every instance built outside this class
        /// comes from XML.
        /// </summary>
        private MeetingCancellation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeetingCancellation"/> class.
        /// </summary>
        /// <param name="reader">The <see cref="System.Xml.XmlTextReader"/> object.</param>
        internal MeetingCancellation(XmlTextReader reader)
        {
            // All state comes from the reader. The reader should sit on the MeetingCancellation
            // start tag, or inside that element, because Parse only returns once it reaches that
            // element's end or finds it empty.
            Parse(reader);
        }

        /// <summary>
        /// Single pass over the element's content. Each iteration tests the current node against
        /// one if/else chain of child names, and then runs a separate end check on wherever the
        /// chosen branch left the reader. Elements with no branch are not skipped as a whole: the
        /// reader steps into them node by node, so their descendants are tested against the same
        /// names. A child that appears twice overwrites the earlier value for scalar fields, and
        /// appends again for list fields.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // The loop has no other exit than the break at the bottom. Every branch must therefore
            // leave the reader either on its own element's end tag or on a node that a later Read
            // moves past.
            while (true)
            {
                // Every test checks the namespace as well as the local name, so a same-named
                // element from another namespace falls through to the end check and is stepped
                // over.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ItemId receives the element name it was matched under. The same type is then
                    // reused for ItemId, AssociatedCalendarItemId and ConversationId.
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns the element's text and leaves the reader on the element's
                    // end tag. The end check below then sees a child's end tag and moves on with
                    // Read.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // MimeContent reads its own element from the reader; on return, the loop
                    // continues from wherever that constructor stopped.
                    this.mimeContent = new MimeContent(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // An empty element such as an empty Sensitivity tag yields empty text here,
                    // not null.
                    String value = reader.ReadString();

                    // Empty text leaves sensitivity at whatever value it already had, instead of
                    // passing an empty string to the enum parser.
                    if (value != null && value.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Because the reader is shared, the PR_HTML branch further down can only see
                    // this Body if the Body element came before the ExtendedProperty element in
                    // the stream.
                    this.body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Attachments loop: it starts on the Attachments start tag, which matches
                    // neither child name. For an empty Attachments tag the end check breaks at
                    // once and the list stays empty. Otherwise Read walks into the children until
                    // the Attachments end tag.
                    while (true)
                    {
                        // FileAttachment and ItemAttachment both go into the one attachments list,
                        // in the order they appear in the XML.
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo item = new FileAttachmentInfo(reader);
                            attachments.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemAttachmentInfo item = new ItemAttachmentInfo(reader);
                            attachments.Add(item);
                        }

                        // The break fires on the Attachments end tag, or on the start tag if it is
                        // self-closing. IsEmptyElement is false on end tags, so the two tests do
                        // not overlap.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // Advances past the current node. Children of any other name, and their
                        // contents, are passed over here one node at a time.
                        reader.Read();
                    }

                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Size is read as text and converted only when non-empty. For example, "2048"
                    // sets size to 2048, while an empty element leaves size unchanged.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // int.Parse throws FormatException on non-numeric text and
                        // OverflowException above 2147483647; neither is caught here, so the
                        // exception leaves the constructor.
                        size = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Categories loop. Each String child adds its text in document order, and
                    // duplicates are kept. For two String children holding "a" and "b", the list
                    // grows to hold "a" then "b" before the Categories end tag breaks the loop.
                    while (true)
                    {
                        // After ReadString the reader is on the String end tag, which the check
                        // below ignores. The following Read then reaches the next String or the
                        // Categories end tag.
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string item = reader.ReadString();
                            categories.Add(item);
                        }

                        // A self-closing Categories tag ends the loop on its first pass, leaving
                        // the categories list as it was.
                        if (reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // EnumUtil.ParseImportance turns the text into the importance enum; its
                        // behaviour on unknown text is its own.
                        importance = EnumUtil.ParseImportance(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // Date text goes straight to Util.ParseDateTime with no empty-text guard here,
                    // so an empty element is handled by that helper. The same holds for every
                    // other date field in this method.
                    createdTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // bool.Parse accepts "true" and "false" in any letter case, so the
                        // lowercase values written in XML parse correctly. Any other non-empty
                        // text throws FormatException. The same rule applies to every flag parsed
                        // this way below.
                        hasAttachments = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Culture is stored as the raw text, with no conversion.
                    culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // ReminderDueBy is converted by the same date helper as the other timestamps.
                    reminderDueBy = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        reminderIsSet = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Empty text leaves reminderMinutesBeforeStart unchanged. Text such as
                        // "15" sets it to 15, and values outside the int range throw.
                        reminderMinutesBeforeStart = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeReceived" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // DateTimeReceived, DateTimeCreated and DateTimeSent fill three separate
                    // fields, which are set independently of each other.
                    receivedTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // InReplyTo is kept as plain text. It is separate from inReplyToId, which is
                    // filled only from the PR_IN_REPLY_TO_ID extended property further down.
                    inReplyTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsSubmitted" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Empty text leaves isSubmitted unchanged. Every other boolean element
                        // here follows the same guard-then-parse pattern.
                        isSubmitted = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDraft" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isDraft = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsFromMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isFromMe = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResend" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isResend = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsUnmodified" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isUnmodified = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Header loop. It collects InternetMessageHeader children until the
                    // InternetMessageHeaders end tag, or stops at once when that tag is
                    // self-closing.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeader" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // A fresh header object is built for each element, so repeated header
                            // names produce separate entries and none are merged.
                            InternetMessageHeader header = new InternetMessageHeader();
                            // The HeaderName attribute must be read before ReadString, because
                            // ReadString moves the reader off the start tag, after which the
                            // attribute is no longer available.
                            header.Name = reader.GetAttribute("HeaderName");
                            // The header's text content becomes its value, and the reader is left
                            // on the header's end tag.
                            header.Value = reader.ReadString();

                            internetMessageHeaders.Add(header);
                        }

                        // Same end test as the other collection loops. It matches on the
                        // collection's local name, so only the InternetMessageHeaders tag ends it.
                        if (reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeSent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    sentTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseObjects" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Response-object loop. Each recognised child becomes a typed object added to
                    // responseItems in document order. Unrecognised children are walked through by
                    // Read and add nothing.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "AcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // AcceptItem, TentativelyAcceptItem and DeclineItem each parse their
                            // own element from the shared reader and return positioned for the
                            // checks below.
                            AcceptItem item = new AcceptItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "TentativelyAcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            TentativelyAcceptItem item = new TentativelyAcceptItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DeclineItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            DeclineItem item = new DeclineItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The element name and the class differ here: a ReplyToItem element
                            // produces a ReplyItem.
                            ReplyItem item = new ReplyItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ForwardItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ForwardItem item = new ForwardItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyAllToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Likewise, a ReplyAllToItem element produces a ReplyAllItem.
                            ReplyAllItem item = new ReplyAllItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "CancelCalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // A CancelCalendarItem element produces a CancelItem.
                            CancelItem item = new CancelItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "RemoveItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            RemoveItem item = new RemoveItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "SuppressReadReceipt" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // SuppressReadReceipt, PostReplyItem and AcceptSharingInvitation go
                            // into the same responseItems list as the reply and meeting responses.
                            SuppressReadReceipt item = new SuppressReadReceipt(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "PostReplyItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PostReplyItem item = new PostReplyItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AcceptSharingInvitation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            AcceptSharingInvitation item = new AcceptSharingInvitation(reader);
                            responseItems.Add(item);
                        }

                        // The ResponseObjects end tag, or a self-closing ResponseObjects tag, ends
                        // this loop. The outer end check then tests the same node before the outer
                        // Read.
                        if (reader.LocalName == "ResponseObjects" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayCc" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // DisplayCc and DisplayTo are stored as display text only. The structured
                    // recipients come from the CcRecipients and ToRecipients loops.
                    displayCc = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Sender, From, ReceivedBy and ReceivedRepresenting are each parsed by Mailbox
                    // directly from the reader.
                    this.sender = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ToRecipients loop. Each Mailbox child is appended to toRecipients until the
                    // ToRecipients end tag, and an empty ToRecipients tag leaves the list
                    // unchanged.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox item = new Mailbox(reader);
                            toRecipients.Add(item);
                        }

                        if (reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same pattern for CcRecipients. Only the CcRecipients end tag stops it, so
                    // Mailbox children from this block land only in ccRecipients.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox item = new Mailbox(reader);
                            ccRecipients.Add(item);
                        }

                        if (reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();                        
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same pattern for BccRecipients, filling bccRecipients.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox item = new Mailbox(reader);
                            bccRecipients.Add(item);
                        }

                        if (reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsReadReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Empty text leaves isReadReceiptRequested unchanged, and text other than
                        // true or false throws.
                        isReadReceiptRequested = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isDeliveryReceiptRequested = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ConversationIndex and ConversationTopic are kept as raw strings.
                    conversationIndex = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationTopic" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    conversationTopic = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // A From element replaces any earlier from value, since each match builds a
                    // new Mailbox.
                    from = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // InternetMessageId is stored as text.
                    internetMessageId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsRead" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isRead = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResponseRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isResponseRequested = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "References" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    references = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReplyTo loop. It collects Mailbox children into replyTo until the ReplyTo
                    // end tag.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox item = new Mailbox(reader);
                            replyTo.Add(item);
                        }

                        if (reader.LocalName == "ReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReceivedBy and ReceivedRepresenting are single mailboxes, not lists.
                    receivedBy = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    receivedRepresenting = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "AssociatedCalendarItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The AssociatedCalendarItemId element fills the appointmentId field.
                    appointmentId = new ItemId(reader, "AssociatedCalendarItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDelegated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isDelegated = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsOutOfDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isOutOfDate = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBeenProcessed" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        hasBeenProcessed = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // ResponseType is converted by EnumUtil.ParseResponseType only when its
                        // text is non-empty.
                        responseType = EnumUtil.ParseResponseType(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isAssociated = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The two web client query strings are stored verbatim.
                    webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ConversationId is parsed with the ItemId type under its own element name.
                    conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // StoreEntryId is kept as the text found in the element.
                    storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // UniqueBody and TextBody use the Body type with an explicit element name. The
                    // plain Body element uses the one-argument constructor.
                    uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // EffectiveRights parses its own element from the reader.
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The LastModifiedName element fills the lastModifierName field.
                    lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    lastModifiedTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Flag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    flag = new Flag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    instanceKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The PolicyTag element fills retentionTag, and the ArchiveTag element below
                    // fills archiveTag; both use the RetentionTag type.
                    this.retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // RetentionDate uses the shared date helper, without the empty-text guard.
                    retentionDate = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // NextPredictedAction and GroupingAction are both converted by
                        // ParsePredictedMessageAction into fields of the same kind.
                        nextPredictedAction = EnumUtil.ParsePredictedMessageAction(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        groupingAction = EnumUtil.ParsePredictedMessageAction(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // BlockStatus and HasBlockedImages follow the boolean guard-then-parse
                        // pattern.
                        blockStatus = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        hasBlockedImages = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // IconIndex is converted by EnumUtil.ParseIconIndex when non-empty.
                        iconIndex = EnumUtil.ParseIconIndex(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ExtendedProperty parses its own element. The code below then looks at its
                    // property path to copy selected values into dedicated fields.
                    ExtendedProperty item = new ExtendedProperty(reader);

                    // Only PropertyTag and PropertyId paths are examined; any other path kind is
                    // just added to the list.
                    if (item.PropertyPath is PropertyTag)
                    {
                        PropertyTag propertyTag = (PropertyTag)item.PropertyPath;

                        // A match needs both the tag and the type to equal the MapiPropertyTag
                        // constant, so the same tag with a different type falls through every
                        // branch.
                        if (propertyTag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && propertyTag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            this.displayName = item.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && propertyTag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            this.entryId = item.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && propertyTag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            this.searchKey = item.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_HTML.Tag && propertyTag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // If a Body with type HTML was parsed earlier in the stream, its text
                            // wins and the value of this extended property is not used.
                            if (body != null && body.Type == BodyType.HTML)
                            {
                                this.bodyHtmlText = body.Text;
                            }
                            else
                            {
                                // Without an HTML Body, the extended property's value is taken as
                                // Base64 text; an empty value leaves bodyHtmlText unchanged.
                                String attachment = item.Value;

                                if (attachment != null && attachment.Length > 0)
                                {
                                    // Convert.FromBase64String throws FormatException on text that
                                    // is not valid Base64, and the exception is not caught here.
                                    byte[] bytes = Convert.FromBase64String(attachment);
                                    // The decoded bytes are read as UTF-8 to produce the HTML
                                    // string.
                                    this.bodyHtmlText = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                                }
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_BODY.Tag && propertyTag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            // PR_BODY and PR_COMMENT values are copied as strings, with no
                            // conversion.
                            this.bodyPlainText = item.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_COMMENT.Tag && propertyTag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            this.comment = item.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Tag && propertyTag.Type == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Type)
                        {
                            // Empty text leaves lastVerbExecuted unchanged; otherwise
                            // EnumUtil.ParseLastVerbExecuted converts it.
                            string value = item.Value;

                            if (value != null && value.Length > 0)
                            {
                                this.lastVerbExecuted = EnumUtil.ParseLastVerbExecuted(value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_MESSAGE_FLAGS.Tag && propertyTag.Type == MapiPropertyTag.PR_MESSAGE_FLAGS.Type)
                        {
                            string value = item.Value;

                            if (value != null && value.Length > 0)
                            {
                                // The flags value is parsed as an unsigned integer first. For
                                // example, "1" becomes 1, while negative values or values above
                                // 4294967295 throw OverflowException.
                                uint tagValue = uint.Parse(value);
                                // ParseMessageFlag receives the number, not the text, unlike the
                                // other EnumUtil calls here.
                                this.messageFlags = EnumUtil.ParseMessageFlag(tagValue);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_IN_REPLY_TO_ID.Tag && propertyTag.Type == MapiPropertyTag.PR_IN_REPLY_TO_ID.Type)
                        {
                            // PR_IN_REPLY_TO_ID fills inReplyToId, separate from the inReplyTo
                            // element read earlier.
                            this.inReplyToId = item.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_FLAG_STATUS.Tag && propertyTag.Type == MapiPropertyTag.PR_FLAG_STATUS.Type)
                        {
                            string value = item.Value;

                            if (value != null && value.Length > 0)
                            {
                                // Flag status and flag icon both skip empty text before their
                                // EnumUtil conversion.
                                this.flagStatus = EnumUtil.ParseFlagStatus(value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_FLAG_ICON.Tag && propertyTag.Type == MapiPropertyTag.PR_FLAG_ICON.Type)
                        {
                            string value = item.Value;

                            if (value != null && value.Length > 0)
                            {
                                this.flagIcon = EnumUtil.ParseFlagIcon(value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_FLAG_COMPLETE.Tag && propertyTag.Type == MapiPropertyTag.PR_FLAG_COMPLETE.Type)
                        {
                            string value = item.Value;
                            // The three date-valued properties go straight to Util.ParseDateTime,
                            // without the empty check used for the enum values.
                            this.flagCompleteTime = Util.ParseDateTime(value);
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Tag && propertyTag.Type == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Type)
                        {
                            string value = item.Value;
                            this.deferredDeliveryTime = Util.ParseDateTime(value);
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Tag && propertyTag.Type == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Type)
                        {
                            string value = item.Value;
                            this.deferredSendTime = Util.ParseDateTime(value);
                        }
                    }
                    else if (item.PropertyPath is PropertyId)
                    {
                        // Named properties are matched by id, property set and type together.
                        PropertyId propertyId = (PropertyId)item.PropertyPath;

                        // A match requires the Common set and the String type alongside this id,
                        // so the same id with another type is not copied.
                        if (propertyId.Id == 34096 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.String)
                        {
                            this.flagRequest = item.Value;
                        }
                        else if (propertyId.Id == 34068 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            // hideAttachments is set only for non-empty text, and bool.Parse
                            // throws on anything other than true or false.
                            if (item.Value != null && item.Value.Length > 0)
                            {
                                this.hideAttachments = bool.Parse(item.Value);
                            }
                        }                        
                    }
                    // Every ExtendedProperty is added to extendedProperties, whether or not one of
                    // the branches above also copied its value into a field.
                    extendedProperties.Add(item);
                }

                // Ends parsing on the MeetingCancellation end tag, or on a self-closing
                // MeetingCancellation tag. A self-closing tag stops the loop on its first pass
                // with nothing parsed. The reader is left on that node for the caller.
                if (reader.LocalName == "MeetingCancellation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }
                // Moves to the next node after any branch. A branch that stopped on a child's end
                // tag is moved past it here, so a single iteration never handles the same child
                // twice.
                reader.Read();
            }
        }
    }
}
