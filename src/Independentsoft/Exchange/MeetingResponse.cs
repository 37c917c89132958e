/*
 * Fills a meeting-response object from an Exchange Web Services XML stream in a single forward
 * pass over an XmlTextReader. The reader constructor hands the reader to Parse, which looks at one
 * node per pass. Each start element it recognises in the types namespace is routed to an inherited
 * field: plain text is stored as read, flags and numbers go through framework parsers, enums
 * through EnumUtil, and nested structures through their own reader-taking constructors. Repeating
 * containers such as recipients, attachments, categories, headers and response objects are walked
 * by inner loops that stop at the container's closing tag. ExtendedProperty elements are also
 * checked against known MAPI tags and ids to fill typed fields.
 */
using System;
using System.Text;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents Exchange meeting response item.
    /// </summary>
    public class MeetingResponse : MeetingMessage
    {
        /// <summary>
        /// Keeps code outside the class from creating an unpopulated instance; within the assembly,
        /// objects are built through the reader constructor below, which parses as it constructs.
        /// </summary>
        private MeetingResponse()
        {
        }

        /// <summary>
        /// Parses at construction, so the object is complete when the constructor returns. The
        /// reader should be on or before the MeetingResponse element. On return it rests on that
        /// element's closing tag, or on the element itself if it is self-closing, so the caller's
        /// next Read moves past the response.
        /// </summary>
        internal MeetingResponse(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Each pass of the loop looks at the current node and offers it to the if/else chain,
        /// where at most one branch runs. It then tests whether the node ends the MeetingResponse
        /// and otherwise advances one node. Nodes that match no branch, including unknown elements,
        /// are stepped through one at a time, and their children are visited too. A scalar element
        /// that appears twice overwrites the earlier value, while collection children are appended
        /// in document order, duplicates included.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // Leaves only through the break at the bottom, when the MeetingResponse closing tag or
            // a self-closing MeetingResponse element is reached.
            while (true)
            {
                // Every branch needs both the local name and the types namespace URI to match. An
                // element with a known name in any other namespace gets no branch and is stepped
                // over like unknown content.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The element name is passed along with the reader because the same ItemId
                    // type is also built from AssociatedCalendarItemId and ConversationId further
                    // down.
                    itemId = new ItemId(reader,"ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The ParentFolderId element is stored in the parentId field as a FolderId,
                    // not an ItemId.
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Text elements are stored exactly as ReadString returns them. ReadString
                    // leaves the reader on the element's end tag, so the Read at the bottom of the
                    // loop moves on to the next sibling. A self-closing element yields an empty
                    // string, not null.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // MimeContent reads its own element from the current reader position.
                    mimeContent = new MimeContent(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Like the other enum, number and flag fields, Sensitivity is converted only
                    // when the text is non-empty. An empty element leaves the field at its earlier
                    // or default value instead of failing in the parser.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // This value is used later: when an ExtendedProperty carrying the HTML body
                    // tag comes after this element and the body type is Html, the HTML text is
                    // copied from here instead of decoded.
                    body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Walks the Attachments subtree node by node until its closing tag. For
                    // example, with <Attachments><FileAttachment>…</FileAttachment></Attachments>
                    // the loop starts on the container start tag, reaches the FileAttachment start
                    // and builds one entry, then reaches </Attachments> and stops. A self-closing
                    // <Attachments/> stops on the first pass.
                    while (true)
                    {
                        // File and item attachments go into the same attachments list, so their
                        // relative order there follows the XML.
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo attachment = new FileAttachmentInfo(reader);
                            // Each attachment element found adds one entry; there is no check for
                            // duplicates.
                            attachments.Add(attachment);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemAttachmentInfo attachment = new ItemAttachmentInfo(reader);
                            attachments.Add(attachment);
                        }

                        // Tested after the child dispatch. On the first pass the reader is still
                        // on the container's own start tag, so a self-closing container is caught
                        // by IsEmptyElement; otherwise the loop runs until the matching
                        // EndElement.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // Moves one node forward inside the container. Text and whitespace nodes
                        // between children simply fail every test and are skipped.
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Size uses Int32.Parse, so "2048" becomes 2048. Text that is not an integer
                    // throws FormatException, and a value above 2147483647 throws
                    // OverflowException; either stops the whole parse.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        size = Int32.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Collects category names from the String children of Categories until its
                    // closing tag or a self-closing Categories element.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Every String child adds its text, so repeated names are kept and a
                            // self-closing <String/> adds an empty string.
                            string value = reader.ReadString();
                            categories.Add(value);
                        }

                        if (reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The importance text is converted by EnumUtil.ParseImportance only when
                    // non-empty.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        importance = EnumUtil.ParseImportance(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Unlike the flag and number fields, date fields are passed to
                    // Util.ParseDateTime with no empty-text check, so an empty element reaches the
                    // helper as an empty string.
                    string value = reader.ReadString();
                    createdTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Boolean.Parse accepts "true" or "false" in any letter case, with surrounding
                    // whitespace. Other text such as "1" throws FormatException. The same holds
                    // for every flag parsed this way below.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        hasAttachments = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The culture name is kept as raw text and not converted to a CultureInfo.
                    culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Read the same way as the other dates: straight to Util.ParseDateTime with no
                    // empty check.
                    string value = reader.ReadString();
                    reminderDueBy = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        reminderIsSet = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Parsed with Int32.Parse, so "15" gives 15 and negative values are accepted
                    // as they stand. Non-numeric text throws.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        reminderMinutesBeforeStart = Int32.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeReceived" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    receivedTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The InReplyTo element's text is kept as a string. This is separate from
                    // inReplyToId, which is filled from an extended property further down.
                    inReplyTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsSubmitted" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isSubmitted = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDraft" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isDraft = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsFromMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isFromMe = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResend" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isResend = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsUnmodified" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isUnmodified = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Walks the InternetMessageHeaders container until its closing tag. Each
                    // InternetMessageHeader child becomes one name/value pair.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeader" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // A new header object is created for every child, so two headers with
                            // the same name both end up in the list.
                            InternetMessageHeader header = new InternetMessageHeader();
                            // The attribute must be read while the reader is still on the start
                            // element. ReadString on the next line moves the reader off it, after
                            // which the attribute is no longer available.
                            header.Name = reader.GetAttribute("HeaderName");
                            // The header value is the element's text content, read after the name.
                            header.Value = reader.ReadString();
                            internetMessageHeaders.Add(header);
                        }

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
                    // Collects the response actions offered for this item until the
                    // ResponseObjects closing tag. Each recognised child element becomes a typed
                    // object in responseItems, in document order. Child elements with other names
                    // are stepped over.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "AcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each branch hands the reader to a type-specific constructor that
                            // reads the action's own element.
                            AcceptItem responseItem = new AcceptItem(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "TentativelyAcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            TentativelyAcceptItem responseItem = new TentativelyAcceptItem(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DeclineItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            DeclineItem responseItem = new DeclineItem(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The XML name ReplyToItem is built as a ReplyItem object.
                            ReplyItem responseItem = new ReplyItem(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ForwardItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // ForwardItem keeps the same name in XML and in code.
                            ForwardItem responseItem = new ForwardItem(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyAllToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The XML name ReplyAllToItem is built as a ReplyAllItem object.
                            ReplyAllItem responseItem = new ReplyAllItem(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "CancelCalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The XML name CancelCalendarItem is built as a CancelItem object.
                            CancelItem responseItem = new CancelItem(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "RemoveItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            RemoveItem responseItem = new RemoveItem(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "SuppressReadReceipt" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // SuppressReadReceipt is added to the same responseItems list as the
                            // other actions.
                            SuppressReadReceipt responseItem = new SuppressReadReceipt(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "PostReplyItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PostReplyItem responseItem = new PostReplyItem(reader);
                            this.responseItems.Add(responseItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AcceptSharingInvitation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            AcceptSharingInvitation responseItem = new AcceptSharingInvitation(reader);
                            this.responseItems.Add(responseItem);
                        }

                        // Same exit rule as the other containers: the closing ResponseObjects tag,
                        // or a self-closing ResponseObjects element on the first pass.
                        if (reader.LocalName == "ResponseObjects" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayCc" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // DisplayCc and DisplayTo are kept as the single text strings the server
                    // sends. They are separate from the Mailbox lists built below.
                    displayCc = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Sender, From, ReceivedBy and ReceivedRepresenting each hold a single Mailbox
                    // built from the reader. A repeated element replaces the earlier one.
                    sender = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Only Mailbox children are collected. The loop ends at the closing
                    // ToRecipients tag or at a self-closing ToRecipients element.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox recipient = new Mailbox(reader);
                            // Recipients are appended in document order with no duplicate check.
                            this.toRecipients.Add(recipient);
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
                    // Same walk as ToRecipients, but entries go to ccRecipients.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox recipient = new Mailbox(reader);
                            this.ccRecipients.Add(recipient);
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
                    // Same walk as ToRecipients, but entries go to bccRecipients.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox recipient = new Mailbox(reader);
                            this.bccRecipients.Add(recipient);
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
                    // Read-receipt and delivery-receipt requests use the same non-empty guard and
                    // Boolean.Parse as the other flags.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isReadReceiptRequested = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isDeliveryReceiptRequested = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The conversation index is kept as the raw element text, with no decoding.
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
                    // The internet message id is kept as text.
                    internetMessageId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsRead" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isRead = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResponseRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isResponseRequested = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "References" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // References is stored as one string, exactly as received.
                    references = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReplyTo is a container of Mailbox children, unlike Sender and From, so it
                    // builds a list. The loop ends at the closing ReplyTo tag or a self-closing
                    // ReplyTo element.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            replyTo.Add(mailbox);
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
                    receivedBy = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    receivedRepresenting = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "AssociatedCalendarItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // AssociatedCalendarItemId is stored in the appointmentId field, again as an
                    // ItemId built with its own element name.
                    appointmentId = new ItemId(reader, "AssociatedCalendarItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDelegated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isDelegated = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsOutOfDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isOutOfDate = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBeenProcessed" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        hasBeenProcessed = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ResponseType text is converted by EnumUtil.ParseResponseType only when
                    // non-empty; empty text leaves the field unchanged.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        responseType = EnumUtil.ParseResponseType(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isAssociated = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Both web-client query strings are stored as text with no parsing.
                    webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ConversationId reuses the ItemId type, given its own element name.
                    conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // UniqueBody and TextBody use the Body constructor that takes an element name;
                    // the main Body above uses the single-argument form.
                    uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // EffectiveRights reads its own element from the reader.
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The LastModifiedName element is stored in the lastModifierName field.
                    lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The last-modified time is read like the other dates, with no empty check.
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
                    // The PolicyTag element is stored in retentionTag. ArchiveTag below is built
                    // with the same RetentionTag type but goes to a separate field.
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The retention date is read like the other dates, with no empty check.
                    string value = reader.ReadString();
                    retentionDate = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // NextPredictedAction and GroupingAction are both converted by
                    // EnumUtil.ParsePredictedMessageAction, into separate fields.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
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
                    // BlockStatus text is read as a boolean with Boolean.Parse, so it has to be
                    // "true" or "false".
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        blockStatus = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        hasBlockedImages = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // TextBody is a third Body instance, separate from body and uniqueBody.
                    textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // The icon index is parsed from its text by EnumUtil.ParseIconIndex, and
                        // only when non-empty.
                        iconIndex = EnumUtil.ParseIconIndex(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Every ExtendedProperty element is parsed in full first. Recognised ones are
                    // also copied into typed fields. The property is appended to
                    // extendedProperties whether or not it was recognised, so a known property can
                    // be read both ways.
                    ExtendedProperty property = new ExtendedProperty(reader);

                    // A property addressed by tag is matched on both Tag and Type. The same tag
                    // number with a different type matches no branch and is only added to the
                    // list.
                    if (property.PropertyPath is PropertyTag)
                    {
                        PropertyTag tag = ((PropertyTag)(property.PropertyPath));

                        // Display name, entry id, search key, plain-text body, comment and
                        // reply-to id are copied as the raw property value string, with no
                        // decoding.
                        if (tag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && tag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            displayName = property.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && tag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            entryId = property.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && tag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            searchKey = property.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_BODY.Tag && tag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            bodyPlainText = property.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_COMMENT.Tag && tag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            comment = property.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_HTML.Tag && tag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // If the Body element has already been read and is HTML, its text is
                            // used and the property value is ignored. This depends on document
                            // order: if the ExtendedProperty comes before Body, body is still
                            // unset and the base64 branch runs.
                            if (body != null && body.Type == BodyType.Html)
                            {
                                bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string propertyValue = property.Value;

                                if (propertyValue != null && propertyValue.Length > 0)
                                {
                                    // The value is treated as base64 and then decoded as UTF-8.
                                    // For example "PGI+" becomes the bytes 3C 62 3E and then the
                                    // text "<b>". Text that is not valid base64 throws
                                    // FormatException.
                                    byte[] bytes = Convert.FromBase64String(propertyValue);
                                    bodyHtmlText = UTF8Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                                }
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Tag && tag.Type == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Type)
                        {
                            // The last-verb text is converted by EnumUtil only when non-empty.
                            string propertyValue = property.Value;

                            if (propertyValue != null && propertyValue.Length > 0)
                            {
                                lastVerbExecuted = EnumUtil.ParseLastVerbExecuted(propertyValue);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_MESSAGE_FLAGS.Tag && tag.Type == MapiPropertyTag.PR_MESSAGE_FLAGS.Type)
                        {
                            string propertyValue = property.Value;

                            if (propertyValue != null && propertyValue.Length > 0)
                            {
                                // The flags value must fit an unsigned 32-bit integer. "0" gives
                                // 0, while a negative number or one above 4294967295 throws
                                // OverflowException before EnumUtil maps the number.
                                uint number = UInt32.Parse(propertyValue);
                                messageFlags = EnumUtil.ParseMessageFlag(number);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_IN_REPLY_TO_ID.Tag && tag.Type == MapiPropertyTag.PR_IN_REPLY_TO_ID.Type)
                        {
                            inReplyToId = property.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_FLAG_STATUS.Tag && tag.Type == MapiPropertyTag.PR_FLAG_STATUS.Type)
                        {
                            string propertyValue = property.Value;

                            if (propertyValue != null && propertyValue.Length > 0)
                            {
                                // The flag status and the flag icon below are each converted from
                                // their text by EnumUtil, and only when non-empty.
                                flagStatus = EnumUtil.ParseFlagStatus(propertyValue);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_FLAG_ICON.Tag && tag.Type == MapiPropertyTag.PR_FLAG_ICON.Type)
                        {
                            string propertyValue = property.Value;

                            if (propertyValue != null && propertyValue.Length > 0)
                            {
                                flagIcon = EnumUtil.ParseFlagIcon(propertyValue);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_FLAG_COMPLETE.Tag && tag.Type == MapiPropertyTag.PR_FLAG_COMPLETE.Type)
                        {
                            // The flag-complete time and the two deferred times are passed to
                            // Util.ParseDateTime with no empty check, like the element dates.
                            flagCompleteTime = Util.ParseDateTime(property.Value);
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Tag && tag.Type == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Type)
                        {
                            deferredDeliveryTime = Util.ParseDateTime(property.Value);
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Tag && tag.Type == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Type)
                        {
                            deferredSendTime = Util.ParseDateTime(property.Value);
                        }
                    }
                    else if (property.PropertyPath is PropertyId)
                    {
                        // A property addressed by numeric id is matched on all three of id,
                        // property set and type. For example, id 34096 fills flagRequest only when
                        // it is in the Common set with String type.
                        PropertyId prop = ((PropertyId)(property.PropertyPath));

                        if (prop.Id == 34096 && prop.Set == StandardPropertySet.Common && prop.Type == MapiPropertyType.String)
                        {
                            flagRequest = property.Value;
                        }
                        else if (prop.Id == 34068 && prop.Set == StandardPropertySet.Common && prop.Type == MapiPropertyType.Boolean)
                        {
                            // The boolean is parsed only when there is text, so an empty value
                            // leaves hideAttachments unchanged.
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                hideAttachments = Boolean.Parse(property.Value);
                            }
                        }
                    }

                    // Runs for every ExtendedProperty element, including ones whose path is
                    // neither a PropertyTag nor a PropertyId.
                    extendedProperties.Add(property);
                }

                // Checked after dispatch on every pass. The parse ends on the MeetingResponse
                // closing tag, or at once if the reader starts on a self-closing MeetingResponse,
                // which leaves every field at its default.
                if (reader.LocalName == "MeetingResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances exactly one node. After a ReadString or a child constructor, this moves
                // off that element's end and toward the next sibling.
                reader.Read();
            }
        }
    }
}
