/*
 * Reads a meeting-cancellation message from a service response and turns a cancellation into
 * request XML. The internal reader constructor hands an XmlTextReader to Parse. Parse walks the
 * stream node by node, matches each start element in the types namespace by local name, and fills
 * the matching field inherited from MessageResponse, until it reaches the end, or the empty form,
 * of CancelCalendarItem. ToCreateXml goes the other way and appends only the fields that hold a
 * value into one CancelCalendarItem string. Both methods work on the same inherited fields, and
 * ToString reads the subject they hold.
 */
using System;
using System.Xml;
using System.Text;


namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents cancellation of a meeting.
	/// </summary>
    public class CancelItem : MessageResponse
    {
		/// <summary>
		/// Initializes a new instance of the Independentsoft.Exchange.CancelItem class.
		/// </summary>
		public CancelItem()
        {
		}

		/// <summary>
        /// Initializes a new instance of the Independentsoft.Exchange.CancelItem class.
		/// </summary>
		/// <param name="referenceItemId">meeting request message ID</param>
		public CancelItem( ItemId referenceItemId )
        {
			// This is the only field this constructor sets. ToCreateXml writes it as
			// t:ReferenceItemId, and every other field keeps its inherited default until it is
			// assigned.
			this.referenceItemId = referenceItemId;
		}

        /// <summary>
        /// Used when a response is read. The reader must already be positioned at or inside the
        /// CancelCalendarItem element, because Parse stops only at that element's end tag.
        /// </summary>
        internal CancelItem(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Fills fields from the stream in a single forward pass. Elements may arrive in any order,
        /// and the Read at the bottom of the loop passes over unknown elements. A scalar element
        /// that appears twice keeps the last value. List elements (attachments, categories,
        /// recipients, extended properties) append to the inherited lists, so parsing into an
        /// object that already holds entries adds to them.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // Each pass tests the current node against the known elements, then checks for the
            // closing CancelCalendarItem, then advances one node. The branches are exclusive, so
            // at most one handler runs per pass.
            while (true)
            {
                // IsStartElement first moves past whitespace and other non-content nodes, so the
                // name and namespace checks see the next element rather than formatting text.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The ItemId and FolderId constructors receive the element name they should
                    // read. After they return, the end check and the Read below continue from
                    // wherever they leave the reader.
                    this.itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // For a non-empty element, ReadString returns the element's text and leaves
                    // the reader on its end tag. For an element with no text it returns an empty
                    // string, so itemClass becomes empty rather than null.
                    this.itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The element text is handed to MimeContent unchanged.
                    this.mimeContent = new MimeContent(reader.ReadString());
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string sensitivity = reader.ReadString();

                    // Empty text is skipped, so an element such as <t:Sensitivity/> keeps the
                    // current value instead of reaching the enum parser. The numeric, Boolean and
                    // other enum fields below use the same guard.
                    if (sensitivity != null && sensitivity.Length > 0)
                    {
                        this.sensitivity = EnumUtil.ParseSensitivity(sensitivity);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Body is read by its own constructor from the current element. The PR_HTML
                    // branch later checks its Type, so an HTML Body that comes before that
                    // extended property replaces the Base64 decoding.
                    this.body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Reads attachment children until the closing Attachments tag. The first pass
                    // is still on the Attachments start tag, which matches neither child name. If
                    // that tag is empty (<t:Attachments/>), the end test breaks at once and no
                    // children are read.
                    while (true)
                    {
                        // File and item attachments go into the same attachments list, in document
                        // order.
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo fileAttachment = new FileAttachmentInfo(reader);
                            this.attachments.Add(fileAttachment);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemAttachmentInfo itemAttachment = new ItemAttachmentInfo(reader);
                            this.attachments.Add(itemAttachment);
                        }

                        // The end test also accepts an empty element, because an empty element has
                        // no separate EndElement node to wait for.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // Advancing one node at a time skips text, whitespace and any child
                        // element that is neither kind of attachment.
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string size = reader.ReadString();

                    if (size != null && size.Length > 0)
                    {
                        // int.Parse throws FormatException on non-numeric text and
                        // OverflowException above Int32.MaxValue. For example,
                        // <t:Size>2048</t:Size> sets size to 2048, while <t:Size/> gives an empty
                        // string and leaves size unchanged.
                        this.size = int.Parse(size);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        // Each category's text is appended as it stands, including an empty string
                        // from <t:String/>, and duplicates are kept.
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string category = reader.ReadString();
                            this.categories.Add(category);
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
                    string strImportance = reader.ReadString();

                    if (strImportance != null && strImportance.Length > 0)
                    {
                        this.importance = EnumUtil.ParseImportance(strImportance);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dateStr = reader.ReadString();
                    // Unlike the numeric and Boolean fields, dates go to Util.ParseDateTime
                    // without the empty-text check, so how empty text is handled depends on that
                    // helper.
                    this.createdTime = Util.ParseDateTime(dateStr);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {

                    string hasAttachmentsStr = reader.ReadString();

                    if (hasAttachmentsStr != null && hasAttachmentsStr.Length > 0)
                    {
                        // bool.Parse accepts only true or false, ignoring case and surrounding
                        // whitespace, and throws FormatException on other text such as 1 or 0. The
                        // empty check keeps <t:HasAttachments/> from reaching it.
                        this.hasAttachments = bool.Parse(hasAttachmentsStr);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dateStr = reader.ReadString();
                    this.reminderDueBy = Util.ParseDateTime(dateStr);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isReminderSet = reader.ReadString();

                    if (isReminderSet != null && isReminderSet.Length > 0)
                    {
                        this.reminderIsSet = bool.Parse(isReminderSet);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string reminder = reader.ReadString();

                    if (reminder != null && reminder.Length > 0)
                    {
                        this.reminderMinutesBeforeStart = int.Parse(reminder);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        // Each Mailbox child becomes an entry in toRecipients, in document order.
                        // The Cc and Bcc loops below follow the same pattern with their own
                        // wrapper names.
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.toRecipients.Add(mailbox);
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
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.ccRecipients.Add(mailbox);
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
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            this.bccRecipients.Add(mailbox);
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
                    string isReadReceiptRequested = reader.ReadString();

                    if (isReadReceiptRequested != null && isReadReceiptRequested.Length > 0)
                    {
                        this.isReadReceiptRequested = bool.Parse(isReadReceiptRequested);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isDeliveryReceiptRequested = reader.ReadString();

                    if (isDeliveryReceiptRequested != null && isDeliveryReceiptRequested.Length > 0)
                    {
                        this.isDeliveryReceiptRequested = bool.Parse(isDeliveryReceiptRequested);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "NewBodyContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // NewBodyContent is parsed with the plain Body constructor and stored apart
                    // from body. ToCreateXml writes it back through ToNewBodyContentXml.
                    this.newBody = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // From, ReceivedBy and ReceivedRepresenting each hold a single Mailbox, read
                    // by its own constructor from the current element.
                    this.from = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.receivedBy = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.receivedRepresenting = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReferenceItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // This is the same field the public constructor sets, so a parsed cancellation
                    // keeps the reference to the item it cancels.
                    this.referenceItemId = new ItemId(reader, "ReferenceItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isAssociated = reader.ReadString();

                    if (isAssociated != null && isAssociated.Length > 0)
                    {
                        this.isAssociated = bool.Parse(isAssociated);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // UniqueBody and TextBody use the Body constructor that takes the element
                    // name, while Body and NewBodyContent use the one without it.
                    this.uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dateStr = reader.ReadString();
                    this.lastModifiedTime =Util.ParseDateTime(dateStr);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Flag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.flag = new Flag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.instanceKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {

                    string dateStr = reader.ReadString();
                    this.retentionDate = Util.ParseDateTime(dateStr);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string nextPredictedAction = reader.ReadString();

                    if (nextPredictedAction != null && nextPredictedAction.Length > 0)
                    {
                        this.nextPredictedAction = EnumUtil.ParsePredictedMessageAction(nextPredictedAction);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string groupingAction = reader.ReadString();

                    if (groupingAction != null && groupingAction.Length > 0)
                    {
                        // GroupingAction is parsed with the same predicted-action parser as
                        // NextPredictedAction.
                        this.groupingAction = EnumUtil.ParsePredictedMessageAction(groupingAction);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string blockStatus = reader.ReadString();

                    if (blockStatus != null && blockStatus.Length > 0)
                    {
                        this.blockStatus = bool.Parse(blockStatus);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string hasBlockedImages = reader.ReadString();

                    if (hasBlockedImages != null && hasBlockedImages.Length > 0)
                    {
                        this.hasBlockedImages = bool.Parse(hasBlockedImages);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string iconIndex = reader.ReadString();

                    if (iconIndex != null && iconIndex.Length > 0)
                    {
                        this.iconIndex = EnumUtil.ParseIconIndex(iconIndex);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Every extended property is parsed first. When both tag and type match,
                    // properties addressed by a MAPI tag are also copied into dedicated fields.
                    // All of them, matched or not, are then stored in extendedProperties.
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    // Properties addressed by anything other than a PropertyTag skip the field
                    // mapping and go straight to the list.
                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag propertyTag = (PropertyTag)extendedProperty.PropertyPath;

                        // Both Tag and Type must match, so a property with the display-name tag
                        // but a different type is kept only in the list.
                        if (propertyTag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && propertyTag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            this.displayName = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && propertyTag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            this.entryId = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && propertyTag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            this.searchKey = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_HTML.Tag && propertyTag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // When the Body already read is HTML, its text is reused and the
                            // property value is ignored. This happens only if Body came before
                            // this ExtendedProperty in the stream; otherwise the decoding path
                            // below runs.
                            if (body != null && body.Type == BodyType.HTML)
                            {
                                bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string bodyHtml = extendedProperty.Value;

                                if (bodyHtml != null && bodyHtml.Length > 0)
                                {
                                    // The value is treated as Base64, and Convert.FromBase64String
                                    // throws FormatException on text that is not valid Base64.
                                    byte[] bodyHtmlBytes = Convert.FromBase64String(bodyHtml);
                                    // The decoded bytes are read as UTF-8 across their full length
                                    // to give the HTML text.
                                    bodyHtmlText = System.Text.Encoding.UTF8.GetString(bodyHtmlBytes, 0, bodyHtmlBytes.Length);
                                }
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_BODY.Tag && propertyTag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            // The plain-text body, like the comment below, is stored as the raw
                            // property string with no decoding, unlike the HTML case.
                            this.bodyPlainText = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_COMMENT.Tag && propertyTag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            this.comment = extendedProperty.Value;
                        }
                    }

                    // The property is added after the mapping, so a displayName or comment taken
                    // from a property also stays in this list.
                    this.extendedProperties.Add(extendedProperty);
                }

                // Only the closing CancelCalendarItem, or an empty <t:CancelCalendarItem/>, ends
                // the loop. Nested elements with other names never end it, so the reader is left
                // on that tag for the caller.
                if (reader.LocalName == "CancelCalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Read runs after every pass, including after a handler has left the reader on an
                // element's end tag, which moves the loop to the next node.
                reader.Read();
            }
        }

        /// <summary>
        /// Builds the t:CancelCalendarItem element for a create request by string concatenation.
        /// Each element is appended only when its field holds a value: not null, not None, a
        /// non-empty list, true, or a date after DateTime.MinValue. The order of the appends sets
        /// the element order in the output, so moving a block changes the XML produced. Fields that
        /// Parse reads but that are not handled here, such as size or attachments, are never
        /// written.
        /// </summary>
        internal override string ToCreateXml()
        {
            // The t: prefix is used throughout without a namespace declaration in this string, so
            // whatever XML wraps it must declare that prefix.
            string cancelItem = "<t:CancelCalendarItem>";

            if (this.itemClass != null)
            {
                // Free-text values pass through Util.EncodeEscapeCharacters before being placed
                // between tags. Values written by other types' ToXml methods are left to those
                // methods.
                cancelItem += "<t:ItemClass>" + Util.EncodeEscapeCharacters(this.itemClass) + "</t:ItemClass>";
            }

            if (this.subject != null)
            {
                cancelItem += "<t:Subject>" + Util.EncodeEscapeCharacters(this.subject) + "</t:Subject>";
            }

            // Sensitivity.None stands for "not set" and is never written, so None cannot be sent
            // explicitly. Importance below follows the same rule.
            if (this.sensitivity != Sensitivity.None)
            {
                cancelItem += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(this.sensitivity) + "</t:Sensitivity>";
            }

            if (this.body != null)
            {
                cancelItem += this.body.ToXml();
            }

            if (this.categories.Count > 0)
            {
                cancelItem += "<t:Categories>";

                for (int i = 0; i < this.categories.Count; i++)
                {
                    // Null categories are skipped, but the wrapper is still written, so a list
                    // holding only nulls produces an empty <t:Categories></t:Categories>.
                    if (this.categories[i] != null)
                    {
                        cancelItem += "<t:String>" + Util.EncodeEscapeCharacters(this.categories[i]) + "</t:String>";
                    }
                }

                cancelItem += "</t:Categories>";
            }

            if (this.importance != Independentsoft.Exchange.Importance.None)
            {
                cancelItem += "<t:Importance>" + EnumUtil.ParseImportance(this.importance) + "</t:Importance>";
            }

            // displayName and comment are sent as MAPI extended properties built from their tags
            // rather than as plain elements.
            if (this.displayName != null)
            {
                ExtendedProperty displayNameProperty = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, this.displayName);
                cancelItem += displayNameProperty.ToString();
            }

            if (this.comment != null)
            {
                ExtendedProperty comment = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, this.comment);
                cancelItem += comment.ToString();
            }

            if (this.toRecipients.Count > 0)
            {
                cancelItem += "<t:ToRecipients>";

                for (int i = 0; i < this.toRecipients.Count; i++)
                {
                    // Each recipient is written as a t:Mailbox child, in list order. Cc and Bcc
                    // repeat this with their own wrapper.
                    cancelItem += toRecipients[i].ToXml("t:Mailbox");
                }

                cancelItem += "</t:ToRecipients>";
            }

            if (this.ccRecipients.Count > 0)
            {
                cancelItem += "<t:CcRecipients>";

                for (int i = 0; i < this.ccRecipients.Count; i++)
                {
                    cancelItem += ccRecipients[i].ToXml("t:Mailbox");
                }

                cancelItem += "</t:CcRecipients>";
            }

            if (this.bccRecipients.Count > 0)
            {
                cancelItem += "<t:BccRecipients>";

                for (int i = 0; i < this.bccRecipients.Count; i++)
                {
                    cancelItem += bccRecipients[i].ToXml("t:Mailbox");
                }

                cancelItem += "</t:BccRecipients>";
            }

            // Only true is written. The default false is omitted, so the output never holds an
            // explicit false. The delivery receipt below works the same way.
            if (isReadReceiptRequested == true)
            {
                cancelItem += "<t:IsReadReceiptRequested>true</t:IsReadReceiptRequested>";
            }

            if (isDeliveryReceiptRequested == true)
            {
                cancelItem += "<t:IsDeliveryReceiptRequested>true</t:IsDeliveryReceiptRequested>";
            }

            // The sender's mailbox is wrapped in a single t:From element, while recipients are
            // wrapped in list elements.
            if (this.from != null)
            {
                cancelItem += "<t:From>" + this.from.ToXml("t:Mailbox") + "</t:From>";
            }

            // The reference ID set by the constructor is written here as t:ReferenceItemId.
            // Without it, the element is omitted.
            if (this.referenceItemId != null)
            {
                cancelItem += this.referenceItemId.ToXml("t:ReferenceItemId");
            }

            // New body content uses its own serializer, separate from the Body written earlier.
            if (this.newBody != null)
            {
                cancelItem += this.newBody.ToNewBodyContentXml();
            }

            // Every stored extended property is written as it stands, after the displayName and
            // comment properties built above.
            for (int i = 0; i < this.extendedProperties.Count; i++)
            {
                cancelItem += this.extendedProperties[i].ToString();
            }

            if(this.flag != null)
            {
                cancelItem += this.flag.ToXml();
            }

            // The tags go through RetentionTag.ToXml with the names PolicyTag and ArchiveTag, the
            // same elements Parse reads them from.
            if (retentionTag != null)
            {
                cancelItem += retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                cancelItem += archiveTag.ToXml("ArchiveTag");
            }

            // A date equal to DateTime.MinValue counts as unset and is skipped.
            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                // The date is converted to UTC and formatted with milliseconds and a Z suffix
                // under the invariant culture. For example, a local time of 10:30 on a UTC+2
                // machine is written as 08:30:00.000Z on the same day. A value whose Kind is
                // already Utc is not shifted.
                cancelItem += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

            cancelItem += "</t:CancelCalendarItem>";
            return cancelItem;
        }

        /// <summary>
        /// Returns item subject.
        /// </summary>
        public override string ToString()
        {
            // Falls back to base.ToString() only when subject is null, so an empty but non-null
            // subject is returned as an empty string.
            if (this.subject != null)
            {
                return this.subject;
            }
            else
            {
                return base.ToString();
            }
        }
    }
}
