/*
 * Reads a ReplyAllToItem element from the Exchange types namespace into the item's fields, and
 * writes a subset of those fields back out as ReplyAllToItem XML for a create request. Parse walks
 * the reader node by node. Each recognised child element is turned into a field value, list entry
 * or nested object, and the walk stops at the closing ReplyAllToItem tag. ToCreateXml reads the
 * same fields and appends only those that are set, in a fixed order. Parse and ToCreateXml never
 * call each other; the fields are the only state they share. Many parsed fields, such as sizes,
 * rights and timestamps, are never written back.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a specified message that is used to reply to all recipients of the original message.
    /// </summary>
    public class ReplyAllItem : MessageResponse
    {
        /// <summary>
        /// Initializes a new instance of the ReplyAllItem class.
        /// </summary>
        public ReplyAllItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ReplyAllItem class.
        /// </summary>
        /// <param name="referenceItemId">An ItemId object referencing an original message for which the reply should be sent.</param>
        public ReplyAllItem(ItemId referenceItemId)
        {
            // Only the reference ID is set here, and every other field keeps its default. With
            // nothing else set, ToCreateXml then produces just a t:ReferenceItemId element inside
            // the t:ReplyAllToItem wrapper.
            this.referenceItemId = referenceItemId;
        }

        /// <summary>
        /// Used when reading a response. The reader should be on the ReplyAllToItem element. On
        /// return it is left on that element's end tag, or on the element itself when it is
        /// self-closing.
        /// </summary>
        internal ReplyAllItem(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Each pass handles at most one recognised child, then tests for the closing
            // ReplyAllToItem and otherwise advances a single node. Unrecognised elements are
            // stepped through node by node, so their descendants are still tested, and a matching
            // name at any depth is picked up. A match needs both the local name and the types
            // namespace URI, so same-named elements in other namespaces are ignored.
            while (true)
            {
                // Each branch assigns rather than adds, so if an element repeats, the last
                // occurrence wins.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns the element's text and leaves the reader on its end tag,
                    // so the end test below sees the child's end tag and the loop continues. An
                    // empty element yields an empty string, which is stored as is. ToCreateXml
                    // then writes an empty t:ItemClass element rather than skipping it.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The raw element text is handed to MimeContent unchanged; no decoding happens
                    // in this method.
                    mimeContent = new MimeContent(reader.ReadString());
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    // An empty element leaves sensitivity unchanged instead of passing an empty
                    // string to the enum parser. The same guard is used for every numeric, boolean
                    // and enum field below.
                    if (text != null && text.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Body is read here, and its position matters: the PR_HTML extended-property
                    // branch further down only uses body.Text if Body appeared earlier in the same
                    // element.
                    body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Scans nodes until the Attachments end tag. For a self-closing Attachments
                    // element, the first pass is still on that start element, no child matches,
                    // and IsEmptyElement ends the loop without a Read. Otherwise the first pass
                    // finds nothing, Read moves to the first child, and each attachment is read as
                    // it is reached.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo fileAttachmentInfo = new FileAttachmentInfo(reader);
                            // File and item attachments share one list, in document order.
                            attachments.Add(fileAttachmentInfo);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemAttachmentInfo itemAttachmentInfo = new ItemAttachmentInfo(reader);
                            attachments.Add(itemAttachmentInfo);
                        }

                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        // int.Parse accepts only an integer in the current culture. For example,
                        // "2048" gives 2048, while "2.5" throws FormatException and a value above
                        // Int32.MaxValue throws OverflowException.
                        size = int.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same scan shape as Attachments. Each String child's text is appended in
                    // document order, and duplicates are kept. An empty String element adds an
                    // empty string, because this branch has no length guard.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string category = reader.ReadString();
                            categories.Add(category);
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
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        importance = EnumUtil.ParseImportance(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dateValue = reader.ReadString();
                    // Unlike the numeric and boolean fields, there is no length check here, so the
                    // text of an empty element goes straight to Util.ParseDateTime.
                    createdTime = Util.ParseDateTime(dateValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        // bool.Parse accepts "true" or "false" in any letter case, with
                        // surrounding whitespace. Other text, such as "1", throws FormatException
                        // and ends the parse.
                        hasAttachments = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dateValue = reader.ReadString();
                    reminderDueBy = Util.ParseDateTime(dateValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        reminderIsSet = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        reminderMinutesBeforeStart = int.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Each Mailbox child is appended in document order until the ToRecipients end
                    // tag, or at once for a self-closing ToRecipients. The Cc and Bcc branches
                    // below follow the same pattern for their own lists.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            toRecipients.Add(mailbox);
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
                            ccRecipients.Add(mailbox);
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
                            bccRecipients.Add(mailbox);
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
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isReadReceiptRequested = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isDeliveryReceiptRequested = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "NewBodyContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Kept separate from body. ToCreateXml writes it back in its own
                    // NewBodyContent form after the reference ID, not through body.ToXml.
                    newBody = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    from = new Mailbox(reader);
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
                    // This is the field that ToCreateXml writes back as t:ReferenceItemId. When a
                    // reader is used, it is filled only from this element.
                    referenceItemId = new ItemId(reader, "ReferenceItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        isAssociated = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The conversation identifier is stored as an ItemId, read under its own
                    // element name.
                    conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The LastModifiedName element is stored in lastModifierName.
                    lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dateValue = reader.ReadString();
                    lastModifiedTime = Util.ParseDateTime(dateValue);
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
                    // PolicyTag is stored in retentionTag. ToCreateXml writes it back under the
                    // PolicyTag name, so the round trip keeps the same element.
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dateValue = reader.ReadString();
                    retentionDate = Util.ParseDateTime(dateValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        nextPredictedAction = EnumUtil.ParsePredictedMessageAction(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        // GroupingAction uses the same enum parser as NextPredictedAction.
                        groupingAction = EnumUtil.ParsePredictedMessageAction(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        blockStatus = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        hasBlockedImages = bool.Parse(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string text = reader.ReadString();

                    if (text != null && text.Length > 0)
                    {
                        iconIndex = EnumUtil.ParseIconIndex(text);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The property is read first, then matched by MAPI tag. A match needs both Tag
                    // and Type to equal the known constant, so the same tag with a different type
                    // is not copied into a dedicated field. Matched or not, the property is still
                    // appended to extendedProperties below.
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag propertyTag = (PropertyTag)extendedProperty.PropertyPath;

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
                            // The HTML text comes from Body when an HTML Body was read earlier in
                            // this element. Otherwise the property value is decoded, so the result
                            // depends on element order in the XML.
                            if (body != null && body.Type == BodyType.Html)
                            {
                                bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string value = extendedProperty.Value;

                                if (value != null && value.Length > 0)
                                {
                                    // The value is treated as Base64 and decoded as UTF-8. Every 4
                                    // Base64 characters give up to 3 bytes. Invalid Base64 throws
                                    // FormatException, and invalid UTF-8 sequences become the
                                    // U+FFFD replacement character. An empty value leaves
                                    // bodyHtmlText unchanged.
                                    byte[] bytes = Convert.FromBase64String(value);
                                    bodyHtmlText = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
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
                    }

                    // Every extended property is kept, including those copied into displayName,
                    // entryId and the other dedicated fields above.
                    extendedProperties.Add(extendedProperty);
                }

                // The end test runs after the branch, because a branch may have moved the reader
                // onto a child's end tag, which must not end the loop. IsEmptyElement covers a
                // self-closing ReplyAllToItem on the very first pass.
                if (reader.LocalName == "ReplyAllToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances one node. The next pass either matches a child or reaches the end test
                // again.
                reader.Read();
            }
        }

        /// <summary>
        /// Builds the request fragment by string concatenation. A value is written only when it is
        /// set: non-null references, non-None enums, non-empty lists, true booleans and dates after
        /// DateTime.MinValue. The order of the appends fixes the element order in the output, so
        /// reordering them changes the XML sent.
        /// </summary>
        internal override string ToCreateXml()
        {
            // The t prefix is not declared in this fragment, so the XML it is embedded in must
            // bind it.
            string request = "<t:ReplyAllToItem>";

            if (itemClass != null)
            {
                // Free text goes through Util.EncodeEscapeCharacters before it is placed between
                // tags. An empty string still produces an empty element, because only null is
                // skipped.
                request += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }

            if (subject != null)
            {
                request += "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
            }

            // None counts as "not set", so nothing is written for it.
            if (sensitivity != Sensitivity.None)
            {
                request += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }

            if (body != null)
            {
                request += body.ToXml();
            }

            // The wrapper is written whenever the list has entries, and null entries are skipped
            // inside it. For example, "Red", null, "Blue" gives two t:String elements. A list
            // holding only nulls gives an empty t:Categories element.
            if (categories.Count > 0)
            {
                request += "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] != null)
                    {
                        request += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                request += "</t:Categories>";
            }

            if (importance != Importance.None)
            {
                request += "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
            }

            // Display name and comment have no dedicated element here. They are written as
            // extended properties under their MAPI tags.
            if (displayName != null)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
                request += extendedProperty.ToString();
            }

            if (comment != null)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                request += extendedProperty.ToString();
            }

            // Each recipient list gets its wrapper only when it has entries, and each entry is
            // written as a t:Mailbox element in list order.
            if (toRecipients.Count > 0)
            {
                request += "<t:ToRecipients>";

                for (int i = 0; i < toRecipients.Count; i++)
                {
                    request += toRecipients[i].ToXml("t:Mailbox");
                }

                request += "</t:ToRecipients>";
            }

            if (ccRecipients.Count > 0)
            {
                request += "<t:CcRecipients>";

                for (int i = 0; i < ccRecipients.Count; i++)
                {
                    request += ccRecipients[i].ToXml("t:Mailbox");
                }

                request += "</t:CcRecipients>";
            }

            if (bccRecipients.Count > 0)
            {
                request += "<t:BccRecipients>";

                for (int i = 0; i < bccRecipients.Count; i++)
                {
                    request += bccRecipients[i].ToXml("t:Mailbox");
                }

                request += "</t:BccRecipients>";
            }

            // Only true is written, so false and absent produce the same request.
            if (isReadReceiptRequested)
            {
                request += "<t:IsReadReceiptRequested>true</t:IsReadReceiptRequested>";
            }

            if (isDeliveryReceiptRequested)
            {
                request += "<t:IsDeliveryReceiptRequested>true</t:IsDeliveryReceiptRequested>";
            }

            if (from != null)
            {
                // The sender's mailbox is written inside a t:From wrapper.
                request += "<t:From>" + from.ToXml("t:Mailbox") + "</t:From>";
            }

            if (referenceItemId != null)
            {
                // Set by the public constructor or by Parse. When null, no reference to an
                // original message is written.
                request += referenceItemId.ToXml("t:ReferenceItemId");
            }

            if (newBody != null)
            {
                // Written in its NewBodyContent form, separate from the body element appended
                // earlier.
                request += newBody.ToNewBodyContentXml();
            }

            // All stored extended properties are written in list order, after the dedicated
            // display-name and comment properties.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                request += extendedProperties[i].ToString();
            }

            if (flag != null)
            {
                request += flag.ToXml();
            }

            if (retentionTag != null)
            {
                request += retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                request += archiveTag.ToXml("ArchiveTag");
            }

            // A default DateTime equals DateTime.MinValue, so an unset retention date is skipped.
            // A set value is converted to UTC first; a value whose Kind is Unspecified is treated
            // as local time. It is then written with milliseconds and a Z suffix, in the invariant
            // culture. For example, a UTC time of 12:30:05.250 is written as T12:30:05.250Z.
            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                request += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

            request += "</t:ReplyAllToItem>";
            // The fragment is returned without any enclosing request envelope.
            return request;
        }

        /// <summary>
        /// Returns the subject name. If the subject property is null the base object type will be returned.
        /// </summary>
        /// <returns>The string that represents the subject.</returns>
        public override string ToString()
        {
            // Only null falls through to base.ToString, so an empty subject returns an empty
            // string.
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }
    }
}
