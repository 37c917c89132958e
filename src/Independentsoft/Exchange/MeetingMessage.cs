/*
 * Builds a meeting-related message from an XML response by walking an XmlTextReader forward one
 * node at a time. The reader-taking constructor runs Parse, which matches each start element in
 * the types namespace by local name and fills either inherited message fields or the meeting
 * fields declared here. Nested structures are handed to the constructors of their own types.
 * Container elements such as recipients, attachments and response objects get inner loops that
 * collect children until the container closes. Parsing ends with the reader resting on the
 * MeetingMessage end tag or self-closing start tag, and read-only properties then expose the
 * meeting fields.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents e-mail message related to appointment.
    /// </summary>
    public class MeetingMessage : Message
    {
        /// <summary>
        /// Every element test and every end test in Parse compares against this URI. An element
        /// with a matching local name but another namespace, or none, falls through every branch
        /// and is stepped over.
        /// </summary>
        private const string TypesNamespace = "http://schemas.microsoft.com/exchange/services/2006/types";

        /// <summary>
        /// These fields hold the meeting-specific state. Parse sets each of them from its
        /// matching element. A field whose element is absent keeps its default value unless
        /// assigned elsewhere.
        /// </summary>
        internal ItemId appointmentId;
        /// <summary>
        /// Stays false unless an IsDelegated element with non-empty text is read. bool.Parse
        /// accepts "true" or "false" in any letter case and throws FormatException on other text
        /// such as "1".
        /// </summary>
        internal bool isDelegated;
        internal bool isOutOfDate;
        internal bool hasBeenProcessed;
        /// <summary>
        /// Left at the enum's zero value when the ResponseType element is missing or empty, because
        /// Parse only calls EnumUtil.ParseResponseType on non-empty text.
        /// </summary>
        internal ResponseType responseType;
        /// <summary>
        /// Stored exactly as read, so an empty UID element gives an empty string rather than null.
        /// </summary>
        internal string uid;
        /// <summary>
        /// Filled through Util.ParseDateTime with no empty-text check, unlike the Boolean and enum
        /// fields, and the same holds for dateTimeStamp below.
        /// </summary>
        internal DateTime recurrenceId;
        internal DateTime dateTimeStamp;

        /// <summary>
        /// Leaves every field at its language default. The parsing constructor chains to it before
        /// reading.
        /// </summary>
        internal MeetingMessage()
        {
        }

        /// <summary>
        /// The reader is expected to be at or inside the MeetingMessage element. On return it rests
        /// on that element's end tag, or on its start tag if the element is self-closing, so the
        /// caller has to advance past it.
        /// </summary>
        internal MeetingMessage(XmlTextReader reader) : this()
        {
            // Parse runs inside the constructor, so a malformed Boolean, integer or base64 value
            // throws out of the constructor and the caller receives no object.
            Parse(reader);
        }

        /// <summary>
        /// Each pass of the loop tests the current node against the known element names, runs at
        /// most one branch, then makes the end test and finally calls Read. Branches that use
        /// ReadString leave the reader on that element's end tag, and the trailing Read moves on
        /// from there. For example, &lt;IsRead&gt;true&lt;/IsRead&gt; is handled in one pass:
        /// ReadString returns "true", isRead becomes true, and the reader ends on &lt;/IsRead&gt;
        /// before advancing.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // The only exit is the MeetingMessage end test at the bottom of the loop body.
            while (true)
            {
                // IsStartElement first calls MoveToContent, which skips whitespace, comments and
                // processing instructions, so the name tests see the next content node.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == TypesNamespace)
                {
                    // The same ItemId constructor is reused further down with other element names,
                    // for AssociatedCalendarItemId and ConversationId, and each result goes to its
                    // own field.
                    this.itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == TypesNamespace)
                {
                    this.parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == TypesNamespace)
                {
                    // ReadString returns the element's concatenated text, or an empty string for
                    // an empty element, and leaves the reader on the end tag.
                    this.itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == TypesNamespace)
                {
                    this.subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == TypesNamespace)
                {
                    this.mimeContent = new MimeContent(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == TypesNamespace)
                {
                    // Empty text such as <Sensitivity/> skips the parse and leaves the inherited
                    // value as it was. Only non-empty text reaches EnumUtil, and the other enum,
                    // Boolean and integer fields follow the same rule.
                    string sensitivityText = reader.ReadString();

                    if (sensitivityText != null && sensitivityText.Length > 0)
                    {
                        this.sensitivity = EnumUtil.ParseSensitivity(sensitivityText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == TypesNamespace)
                {
                    // Setting body here matters further down. An ExtendedProperty carrying the
                    // HTML tag that is read after this element takes its text from body instead of
                    // decoding its own value.
                    this.body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == TypesNamespace)
                {
                    // This inner loop reads until the Attachments end tag. Elements other than the
                    // two attachment kinds are stepped over here, so they never reach the outer
                    // dispatch.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == TypesNamespace)
                        {
                            // Attachments are appended in document order, each built from the
                            // reader positioned on its child start tag.
                            FileAttachmentInfo fileInfo = new FileAttachmentInfo(reader);
                            this.attachments.Add(fileInfo);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == TypesNamespace)
                        {
                            ItemAttachmentInfo itemInfo = new ItemAttachmentInfo(reader);
                            this.attachments.Add(itemInfo);
                        }

                        // This test runs after the child branches, so a self-closing
                        // <Attachments/> ends the loop on its first pass without a Read that would
                        // move past the container.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == TypesNamespace)
                {
                    // Empty text leaves size unchanged.
                    string sizeText = reader.ReadString();

                    if (sizeText != null && sizeText.Length > 0)
                    {
                        // int.Parse throws FormatException on non-numeric text and
                        // OverflowException above int.MaxValue, for example on "3000000000".
                        this.size = int.Parse(sizeText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == TypesNamespace)
                {
                    while (true)
                    {
                        // Each String child becomes one category in document order. Duplicates are
                        // kept, and an empty <String/> adds an empty string.
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == TypesNamespace)
                        {
                            string categoryText = reader.ReadString();
                            this.categories.Add(categoryText);
                        }

                        // Same closing rule as the attachments loop: the container's end tag or a
                        // self-closing Categories element stops collection.
                        if (reader.LocalName == "Categories" && reader.NamespaceURI == TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == TypesNamespace)
                {
                    string importanceText = reader.ReadString();

                    if (importanceText != null && importanceText.Length > 0)
                    {
                        this.importance = EnumUtil.ParseImportance(importanceText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == TypesNamespace)
                {
                    // Date texts go straight to Util.ParseDateTime without an emptiness check, so
                    // an empty element is passed on as an empty string.
                    string dateTimeCreatedText = reader.ReadString();
                    this.createdTime = Util.ParseDateTime(dateTimeCreatedText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == TypesNamespace)
                {
                    string hasAttachmentsText = reader.ReadString();

                    if (hasAttachmentsText != null && hasAttachmentsText.Length > 0)
                    {
                        // A value such as "0" or "yes" throws FormatException here rather than
                        // being treated as false.
                        this.hasAttachments = bool.Parse(hasAttachmentsText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == TypesNamespace)
                {
                    // Stored as raw text, with no validation of the culture name.
                    this.culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == TypesNamespace)
                {
                    string reminderDueByText = reader.ReadString();
                    this.reminderDueBy = Util.ParseDateTime(reminderDueByText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == TypesNamespace)
                {
                    string reminderIsSetText = reader.ReadString();

                    if (reminderIsSetText != null && reminderIsSetText.Length > 0)
                    {
                        this.reminderIsSet = bool.Parse(reminderIsSetText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == TypesNamespace)
                {
                    string reminderMinutesBeforeStartText = reader.ReadString();

                    if (reminderMinutesBeforeStartText != null && reminderMinutesBeforeStartText.Length > 0)
                    {
                        this.reminderMinutesBeforeStart = int.Parse(reminderMinutesBeforeStartText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeReceived" && reader.NamespaceURI == TypesNamespace)
                {
                    string dateTimeReceivedText = reader.ReadString();
                    // Same pattern as the other dates: the raw text goes to Util.ParseDateTime
                    // unchecked.
                    this.receivedTime = Util.ParseDateTime(dateTimeReceivedText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InReplyTo" && reader.NamespaceURI == TypesNamespace)
                {
                    // Kept as the raw element text.
                    this.inReplyTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsSubmitted" && reader.NamespaceURI == TypesNamespace)
                {
                    string isSubmittedText = reader.ReadString();

                    if (isSubmittedText != null && isSubmittedText.Length > 0)
                    {
                        this.isSubmitted = bool.Parse(isSubmittedText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDraft" && reader.NamespaceURI == TypesNamespace)
                {
                    string isDraftText = reader.ReadString();

                    if (isDraftText != null && isDraftText.Length > 0)
                    {
                        this.isDraft = bool.Parse(isDraftText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsFromMe" && reader.NamespaceURI == TypesNamespace)
                {
                    string isFromMeText = reader.ReadString();

                    if (isFromMeText != null && isFromMeText.Length > 0)
                    {
                        this.isFromMe = bool.Parse(isFromMeText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResend" && reader.NamespaceURI == TypesNamespace)
                {
                    string isResendText = reader.ReadString();

                    if (isResendText != null && isResendText.Length > 0)
                    {
                        this.isResend = bool.Parse(isResendText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsUnmodified" && reader.NamespaceURI == TypesNamespace)
                {
                    string isUnmodifiedText = reader.ReadString();

                    if (isUnmodifiedText != null && isUnmodifiedText.Length > 0)
                    {
                        this.isUnmodified = bool.Parse(isUnmodifiedText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == TypesNamespace)
                {
                    // Collects header children until the InternetMessageHeaders container closes.
                    // Each header keeps its place in document order, and repeated header names are
                    // kept as separate entries.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeader" && reader.NamespaceURI == TypesNamespace)
                        {
                            InternetMessageHeader messageHeader = new InternetMessageHeader();
                            // The attribute has to be read before ReadString, because ReadString
                            // moves the reader to the end tag, where GetAttribute no longer sees
                            // the header's attributes. GetAttribute returns null when HeaderName
                            // is missing.
                            messageHeader.Name = reader.GetAttribute("HeaderName");
                            messageHeader.Value = reader.ReadString();

                            this.internetMessageHeaders.Add(messageHeader);
                        }

                        if (reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeSent" && reader.NamespaceURI == TypesNamespace)
                {
                    string dateTimeSentText = reader.ReadString();
                    this.sentTime = Util.ParseDateTime(dateTimeSentText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseObjects" && reader.NamespaceURI == TypesNamespace)
                {
                    // Each recognised response kind is built from the reader and added to the
                    // single responseItems list in document order. Children with other names are
                    // skipped.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "AcceptItem" && reader.NamespaceURI == TypesNamespace)
                        {
                            AcceptItem acceptItem = new AcceptItem(reader);
                            this.responseItems.Add(acceptItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "TentativelyAcceptItem" && reader.NamespaceURI == TypesNamespace)
                        {
                            TentativelyAcceptItem tentativeItem = new TentativelyAcceptItem(reader);
                            this.responseItems.Add(tentativeItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DeclineItem" && reader.NamespaceURI == TypesNamespace)
                        {
                            DeclineItem declineItem = new DeclineItem(reader);
                            this.responseItems.Add(declineItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyToItem" && reader.NamespaceURI == TypesNamespace)
                        {
                            ReplyItem replyItem = new ReplyItem(reader);
                            this.responseItems.Add(replyItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ForwardItem" && reader.NamespaceURI == TypesNamespace)
                        {
                            ForwardItem forwardItem = new ForwardItem(reader);
                            this.responseItems.Add(forwardItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyAllToItem" && reader.NamespaceURI == TypesNamespace)
                        {
                            ReplyAllItem replyAllItem = new ReplyAllItem(reader);
                            this.responseItems.Add(replyAllItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "CancelCalendarItem" && reader.NamespaceURI == TypesNamespace)
                        {
                            // A CancelCalendarItem element becomes a CancelItem in the same list
                            // as the other response kinds.
                            CancelItem cancelItem = new CancelItem(reader);
                            this.responseItems.Add(cancelItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "RemoveItem" && reader.NamespaceURI == TypesNamespace)
                        {
                            RemoveItem removeItem = new RemoveItem(reader);
                            this.responseItems.Add(removeItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "SuppressReadReceipt" && reader.NamespaceURI == TypesNamespace)
                        {                            
                            SuppressReadReceipt suppressReadReceiptItem = new SuppressReadReceipt(reader);
                            this.responseItems.Add(suppressReadReceiptItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "PostReplyItem" && reader.NamespaceURI == TypesNamespace)
                        {
                            // PostReplyItem objects share the responseItems list with every other
                            // response kind, so callers tell them apart by type.
                            PostReplyItem replyItem = new PostReplyItem(reader);
                            this.responseItems.Add(replyItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AcceptSharingInvitation" && reader.NamespaceURI == TypesNamespace)
                        {
                            AcceptSharingInvitation acceptSharingItem = new AcceptSharingInvitation(reader);
                            this.responseItems.Add(acceptSharingItem);
                        }

                        // The loop stops at the ResponseObjects end tag, or at once when the
                        // container is self-closing.
                        if (reader.LocalName == "ResponseObjects" && reader.NamespaceURI == TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayCc" && reader.NamespaceURI == TypesNamespace)
                {
                    // DisplayCc and DisplayTo are kept as the server's single display strings,
                    // separate from the Mailbox lists filled below.
                    this.displayCc = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayTo" && reader.NamespaceURI == TypesNamespace)
                {
                    this.displayTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == TypesNamespace)
                {
                    // Sender, From, ReceivedBy and ReceivedRepresenting each hold one Mailbox
                    // built directly from the reader at that element, with no container loop.
                    this.sender = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == TypesNamespace)
                {
                    // Only Mailbox children in the types namespace become recipients. Each
                    // container loop ends on its own end tag, so Mailbox elements under To, Cc and
                    // Bcc never mix lists.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == TypesNamespace)
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.toRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "ToRecipients" && reader.NamespaceURI == TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CcRecipients" && reader.NamespaceURI == TypesNamespace)
                {
                    // Same container loop as ToRecipients, feeding ccRecipients.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == TypesNamespace)
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.ccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "CcRecipients" && reader.NamespaceURI == TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BccRecipients" && reader.NamespaceURI == TypesNamespace)
                {
                    // Same container loop again, feeding bccRecipients.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == TypesNamespace)
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.bccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "BccRecipients" && reader.NamespaceURI == TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsReadReceiptRequested" && reader.NamespaceURI == TypesNamespace)
                {
                    string isReadReceiptRequestedText = reader.ReadString();

                    if (isReadReceiptRequestedText != null && isReadReceiptRequestedText.Length > 0)
                    {
                        this.isReadReceiptRequested = bool.Parse(isReadReceiptRequestedText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == TypesNamespace)
                {
                    string isDeliveryReceiptRequestedText = reader.ReadString();

                    if (isDeliveryReceiptRequestedText != null && isDeliveryReceiptRequestedText.Length > 0)
                    {
                        this.isDeliveryReceiptRequested = bool.Parse(isDeliveryReceiptRequestedText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationIndex" && reader.NamespaceURI == TypesNamespace)
                {
                    // Kept as raw element text, with no decoding applied.
                    this.conversationIndex = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationTopic" && reader.NamespaceURI == TypesNamespace)
                {
                    this.conversationTopic = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == TypesNamespace)
                {
                    this.from = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageId" && reader.NamespaceURI == TypesNamespace)
                {
                    this.internetMessageId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsRead" && reader.NamespaceURI == TypesNamespace)
                {
                    string isReadText = reader.ReadString();

                    if (isReadText != null && isReadText.Length > 0)
                    {
                        this.isRead = bool.Parse(isReadText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResponseRequested" && reader.NamespaceURI == TypesNamespace)
                {
                    string isResponseRequestedText = reader.ReadString();

                    if (isResponseRequestedText != null && isResponseRequestedText.Length > 0)
                    {
                        this.isResponseRequested = bool.Parse(isResponseRequestedText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "References" && reader.NamespaceURI == TypesNamespace)
                {
                    this.references = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReplyTo" && reader.NamespaceURI == TypesNamespace)
                {
                    // ReplyTo uses the same container loop as the recipient lists, appending each
                    // Mailbox in document order.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == TypesNamespace)
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.replyTo.Add(mailbox);
                        }

                        if (reader.LocalName == "ReplyTo" && reader.NamespaceURI == TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedBy" && reader.NamespaceURI == TypesNamespace)
                {
                    this.receivedBy = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == TypesNamespace)
                {
                    this.receivedRepresenting = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "AssociatedCalendarItemId" && reader.NamespaceURI == TypesNamespace)
                {
                    // The meeting's calendar item id comes from AssociatedCalendarItemId and is
                    // kept apart from the message's own ItemId read earlier.
                    this.appointmentId = new ItemId(reader, "AssociatedCalendarItemId");
                }
                else if(reader.IsStartElement() && reader.LocalName == "IsDelegated" && reader.NamespaceURI == TypesNamespace)
                {
                    // Empty text leaves isDelegated false, and the IsOutOfDate and
                    // HasBeenProcessed branches below follow the same rule.
                    string isDelegatedText = reader.ReadString();

                    if (isDelegatedText != null && isDelegatedText.Length > 0)
                    {
                        this.isDelegated = bool.Parse(isDelegatedText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsOutOfDate" && reader.NamespaceURI == TypesNamespace)
                {
                    string isOutOfDateText = reader.ReadString();

                    if (isOutOfDateText != null && isOutOfDateText.Length > 0)
                    {
                        this.isOutOfDate = bool.Parse(isOutOfDateText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBeenProcessed" && reader.NamespaceURI == TypesNamespace)
                {
                    string hasBeenProcessedText = reader.ReadString();

                    if (hasBeenProcessedText != null && hasBeenProcessedText.Length > 0)
                    {
                        this.hasBeenProcessed = bool.Parse(hasBeenProcessedText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseType" && reader.NamespaceURI == TypesNamespace)
                {
                    string responseTypeText = reader.ReadString();

                    if (responseTypeText != null && responseTypeText.Length > 0)
                    {
                        this.responseType = EnumUtil.ParseResponseType(responseTypeText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "UID" && reader.NamespaceURI == TypesNamespace)
                {
                    // Stored raw, so an empty UID element yields an empty string.
                    this.uid = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "RecurrenceId" && reader.NamespaceURI == TypesNamespace)
                {
                    string recurrenceIdText = reader.ReadString();
                    // No empty check here, so an empty RecurrenceId element is handed to
                    // Util.ParseDateTime as an empty string.
                    this.recurrenceId = Util.ParseDateTime(recurrenceIdText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeStamp" && reader.NamespaceURI == TypesNamespace)
                {
                    string dateTimeStampText = reader.ReadString();
                    this.dateTimeStamp = Util.ParseDateTime(dateTimeStampText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == TypesNamespace)
                {
                    string isAssociatedText = reader.ReadString();

                    if (isAssociatedText != null && isAssociatedText.Length > 0)
                    {
                        this.isAssociated = bool.Parse(isAssociatedText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == TypesNamespace)
                {
                    this.webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == TypesNamespace)
                {
                    this.webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == TypesNamespace)
                {
                    // ConversationId reuses the ItemId type, constructed with its own element
                    // name.
                    this.conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == TypesNamespace)
                {
                    this.storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == TypesNamespace)
                {
                    // UniqueBody and TextBody go to their own fields. The HTML extended-property
                    // branch further down looks only at body, never at these.
                    this.uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == TypesNamespace)
                {
                    this.effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == TypesNamespace)
                {
                    this.lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == TypesNamespace)
                {
                    string lastModifiedText = reader.ReadString();
                    this.lastModifiedTime = Util.ParseDateTime(lastModifiedText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Flag" && reader.NamespaceURI == TypesNamespace)
                {
                    // The Flag element fills flag. flagStatus, flagIcon and flagCompleteTime come
                    // only from extended properties further down.
                    this.flag = new Flag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == TypesNamespace)
                {
                    this.instanceKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == TypesNamespace)
                {
                    // PolicyTag and ArchiveTag are both parsed as RetentionTag but kept in
                    // separate fields.
                    this.retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == TypesNamespace)
                {
                    this.archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == TypesNamespace)
                {
                    string retentionDateText = reader.ReadString();
                    this.retentionDate = Util.ParseDateTime(retentionDateText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == TypesNamespace)
                {
                    this.preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == TypesNamespace)
                {
                    string nextPredictedActionText = reader.ReadString();

                    if (nextPredictedActionText != null && nextPredictedActionText.Length > 0)
                    {
                        // NextPredictedAction and GroupingAction are both parsed by the same
                        // EnumUtil method.
                        this.nextPredictedAction = EnumUtil.ParsePredictedMessageAction(nextPredictedActionText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == TypesNamespace)
                {
                    string groupingActionText = reader.ReadString();

                    if (groupingActionText != null && groupingActionText.Length > 0)
                    {
                        this.groupingAction = EnumUtil.ParsePredictedMessageAction(groupingActionText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == TypesNamespace)
                {
                    string blockStatusText = reader.ReadString();

                    if (blockStatusText != null && blockStatusText.Length > 0)
                    {
                        this.blockStatus = bool.Parse(blockStatusText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == TypesNamespace)
                {
                    string hasBlockedImagesText = reader.ReadString();

                    if (hasBlockedImagesText != null && hasBlockedImagesText.Length > 0)
                    {
                        this.hasBlockedImages = bool.Parse(hasBlockedImagesText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == TypesNamespace)
                {
                    // A separate Body object built with the TextBody element name, and it does not
                    // replace body.
                    this.textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == TypesNamespace)
                {
                    string iconIndexText = reader.ReadString();

                    if (iconIndexText != null && iconIndexText.Length > 0)
                    {
                        this.iconIndex = EnumUtil.ParseIconIndex(iconIndexText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == TypesNamespace)
                {
                    // Every ExtendedProperty is appended to extendedProperties at the end of this
                    // branch, whether or not it also fills one of the dedicated fields below.
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    // A tag path matches only when both Tag and Type equal the known tag's values.
                    // The same tag number with another type lands only in the list.
                    if (extendedProperty.PropertyPath is PropertyTag tag)
                    {
                        if(tag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && tag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            this.displayName = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && tag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            this.entryId = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && tag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            this.searchKey = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_HTML.Tag && tag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // This depends on element order. If a Body of HTML type was read
                            // earlier, its text wins and the property value is ignored. If Body
                            // arrives later, the decoded property value stays, because the Body
                            // branch never touches bodyHtmlText.
                            if (body != null && body.Type == BodyType.HTML)
                            {
                                this.bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string htmlText = extendedProperty.Value;

                                if (htmlText != null && htmlText.Length > 0)
                                {
                                    // The value is treated as base64 text.
                                    // Convert.FromBase64String throws FormatException on invalid
                                    // input, and the decoded bytes are read as UTF-8.
                                    byte[] bytes = Convert.FromBase64String(htmlText);
                                    this.bodyHtmlText = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                                }
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_BODY.Tag && tag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            this.bodyPlainText = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_COMMENT.Tag && tag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            this.comment = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Tag && tag.Type == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Type)
                        {
                            string lastVerbExecutedText = extendedProperty.Value;

                            if (lastVerbExecutedText != null && lastVerbExecutedText.Length > 0)
                            {
                                // An empty value leaves lastVerbExecuted unchanged.
                                this.lastVerbExecuted = EnumUtil.ParseLastVerbExecuted(lastVerbExecutedText);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_MESSAGE_FLAGS.Tag && tag.Type == MapiPropertyTag.PR_MESSAGE_FLAGS.Type)
                        {
                            string messageFlagText = extendedProperty.Value;

                            if (messageFlagText != null && messageFlagText.Length > 0)
                            {
                                // uint.Parse throws on negative or non-numeric text and on values
                                // above 4294967295. The parsed number is then passed to
                                // EnumUtil.ParseMessageFlag.
                                uint flag = uint.Parse(messageFlagText);
                                this.messageFlags = EnumUtil.ParseMessageFlag(flag);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_IN_REPLY_TO_ID.Tag && tag.Type == MapiPropertyTag.PR_IN_REPLY_TO_ID.Type)
                        {
                            this.inReplyToId = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_FLAG_STATUS.Tag && tag.Type == MapiPropertyTag.PR_FLAG_STATUS.Type)
                        {
                            string statusText = extendedProperty.Value;

                            if (statusText != null && statusText.Length > 0)
                            {
                                this.flagStatus = EnumUtil.ParseFlagStatus(statusText);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_FLAG_ICON.Tag && tag.Type == MapiPropertyTag.PR_FLAG_ICON.Type)
                        {
                            string iconText = extendedProperty.Value;

                            if (iconText != null && iconText.Length > 0)
                            {
                                this.flagIcon = EnumUtil.ParseFlagIcon(iconText);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_FLAG_COMPLETE.Tag && tag.Type == MapiPropertyTag.PR_FLAG_COMPLETE.Type)
                        {
                            string valueText = extendedProperty.Value;
                            // Unlike the enum tags, date tags carry no empty check before
                            // Util.ParseDateTime.
                            flagCompleteTime = Util.ParseDateTime(valueText);
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Tag && tag.Type == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Type)
                        {
                            string valueText = extendedProperty.Value;
                            this.deferredDeliveryTime = Util.ParseDateTime(valueText);
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Tag && tag.Type == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Type)
                        {
                            string valueText = extendedProperty.Value;
                            this.deferredSendTime = Util.ParseDateTime(valueText);
                        }
                    }
                    else if (extendedProperty.PropertyPath is PropertyId id)
                    {
                        // A named property matches only when id, Common property set and String
                        // type all agree. There is no empty check, so an empty value is stored as
                        // it is.
                        if (id.Id == 0x8530 && id.Set == StandardPropertySet.Common && id.Type == MapiPropertyType.String)
                        {
                            this.flagRequest = extendedProperty.Value;
                        }
                        else if (id.Id == 0x8514 && id.Set == StandardPropertySet.Common && id.Type == MapiPropertyType.Boolean && !string.IsNullOrEmpty(extendedProperty.Value))
                        {
                            this.hideAttachments = bool.Parse(extendedProperty.Value);
                        }
                    }

                    // Recognised and unrecognised properties alike end up here, in document order.
                    this.extendedProperties.Add(extendedProperty);
                }

                // Runs on every pass, after any branch has moved the reader. It ends parsing on
                // the MeetingMessage end tag, or on a self-closing MeetingMessage start tag, and
                // leaves the reader there.
                if (reader.LocalName == "MeetingMessage" && reader.NamespaceURI == TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances one node. After a ReadString branch this moves past the element's end
                // tag to whatever follows.
                reader.Read();
            }
        }

        /// <summary>
        /// Gets the appointments ItemId.
        /// </summary>
        public ItemId AppointmentId
        {
            get
            {
                // Returns the id read from AssociatedCalendarItemId, not the message's own ItemId,
                // and null if Parse met no such element.
                return appointmentId;
            }
        }

        /// <summary>
        /// Determines whether the message was sent via delegate. True, if the message was sent via delegate; otherwise false.
        /// </summary>
        public bool IsDelegated
        {
            get
            {
                // False when the IsDelegated element was absent or empty.
                return isDelegated;
            }
        }

        /// <summary>
        /// Determines whether the appointment is out of date. True, if the appointment is out of date; otherwise false.
        /// </summary>
        public bool IsOutOfDate
        {
            get
            {
                // False when the IsOutOfDate element was absent or empty.
                return isOutOfDate;
            }
        }

        /// <summary>
        /// Determines whether the appointment has been processed. True, if the appointment has been processed; otherwise false.
        /// </summary>
        public bool HasBeenProcessed
        {
            get
            {
                // False when the HasBeenProcessed element was absent or empty.
                return hasBeenProcessed;
            }
        }

        /// <summary>
        /// Gets the meeting message response type.
        /// </summary>
        public ResponseType ResponseType
        {
            get
            {
                // The enum's zero value when the ResponseType element was absent or empty.
                return responseType;
            }
        }

        /// <summary>
        /// Gets the UID for the appointment the meeting message concerns.
        /// </summary>
        public string Uid
        {
            // Null when the response carried no UID element.
            get
            {
                return uid;
            }
        }

        /// <summary>
        /// Gets the specific instance of one appointment in a series that a meeting message is meant to manipulate.
        /// </summary>
        public DateTime RecurrenceId
        {
            // DateTime.MinValue when the response carried no RecurrenceId element.
            get
            {
                return recurrenceId;
            }
        }

        /// <summary>
        /// Gets the Time Stamp (METHOD) in the MIME content.
        /// </summary>
        public DateTime DateTimeStamp
        {
            // DateTime.MinValue when the response carried no DateTimeStamp element.
            get
            {
                return dateTimeStamp;
            }
        }
    }
}
