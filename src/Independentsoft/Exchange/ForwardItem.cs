/*
 * Models an item that forwards an existing message, both when it is read from a server response
 * and when it is written into a create request. Parsing walks an XmlTextReader positioned on the
 * item and fills the inherited fields element by element until it reaches the item's own closing
 * tag. ToCreateXml writes a subset of those same fields back in a fixed order, with
 * ReferenceItemId naming the message being forwarded. The two paths share no state beyond those
 * fields, so a parsed object can be written again, though only the writable fields are sent.
 */
namespace Independentsoft.Exchange
{
    public class ForwardItem : MessageResponse
    {
        public ForwardItem()
        {
        }

        /// <summary>
        /// Sets only the reference to the message being forwarded. Recipients, the new body and
        /// every other field keep their defaults until they are set.
        /// </summary>
        public ForwardItem(ItemId referenceItemId)
        {
            this.referenceItemId = referenceItemId;
        }

        /// <summary>
        /// The reader must already be on the ForwardItem start element. Parse leaves it on the
        /// matching end element, or on the start element itself if that element was self-closing.
        /// </summary>
        internal ForwardItem(System.Xml.XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads one node per pass. Each recognised start element is handed to its branch, which
        /// consumes that element's content. The loop then checks whether it has reached the end of
        /// the ForwardItem before it advances with Read. An unknown element is not skipped as a
        /// whole; the loop walks through its nodes one by one, so its children are tested like any
        /// other element.
        /// </summary>
        private void Parse(System.Xml.XmlTextReader reader)
        {
            while (true)
            {
                // IsStartElement first moves past white space and comments to the next content
                // node. Every test also checks the namespace URI as well as the local name, so an
                // element with the same name in another namespace matches no branch.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The element name is passed in because the same ItemId reader serves several
                    // differently named elements in this method: ItemId, ReferenceItemId and
                    // ConversationId.
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns the element's text and leaves the reader on that
                    // element's end tag. The end-of-item test below therefore sees the ItemClass
                    // end tag, not the ForwardItem one, and the loop goes on.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The text is passed to MimeContent exactly as it was read.
                    mimeContent = new MimeContent(reader.ReadString());
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // An empty element leaves the field at its current value instead of calling
                    // the enum parser with an empty string. The same guard protects every numeric,
                    // boolean and enum field below.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The body's type matters later: when a PR_HTML extended property is read, an
                    // Html body takes precedence over the property's value.
                    body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Collects attachments in document order. File and item attachments become
                    // different info types, and any other child is passed over node by node.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo attachment = new FileAttachmentInfo(reader);
                            // Entries are appended, so parsing into an object that already holds
                            // attachments keeps the old ones.
                            attachments.Add(attachment);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemAttachmentInfo attachment = new ItemAttachmentInfo(reader);
                            attachments.Add(attachment);
                        }

                        // Stops on the Attachments end tag, or at once on a self-closing
                        // Attachments element, so an empty list adds nothing. Without the
                        // IsEmptyElement test, a self-closing element would never produce an end
                        // tag to stop on.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // int.Parse throws FormatException or OverflowException on text that is
                        // not an int, and that exception ends the whole parse.
                        size = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        // Each String child becomes one category. Repeated values are kept as
                        // separate entries.
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string category = reader.ReadString();
                            categories.Add(category);
                        }

                        if (reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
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
                        importance = EnumUtil.ParseImportance(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // Unlike the guarded fields, an empty element here is still passed to
                    // Util.ParseDateTime as it is; the same applies to the other date elements
                    // below.
                    createdTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // bool.Parse accepts "true" and "false" in any letter case, with
                        // surrounding white space. Text such as "1" or "0" throws FormatException.
                        hasAttachments = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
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
                        reminderMinutesBeforeStart = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Each Mailbox child becomes one To recipient. The Cc and Bcc blocks below
                    // follow the same pattern, each stopping on its own end tag.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            toRecipients.Add(mailbox);
                        }

                        // The name check keeps the loop from stopping on an inner end tag. The
                        // IsEmptyElement check covers a self-closing ToRecipients element, which
                        // has no end tag.
                        if (reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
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

                        if (reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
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

                        if (reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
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
                else if (reader.IsStartElement() && reader.LocalName == "NewBodyContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // NewBodyContent is stored in newBody, separately from Body. ToCreateXml
                    // writes it back through ToNewBodyContentXml.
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
                    // ToCreateXml writes this value back as t:ReferenceItemId.
                    referenceItemId = new ItemId(reader, "ReferenceItemId");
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
                    webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The same ItemId reader is used here, given the ConversationId element name.
                    conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // UniqueBody and TextBody use the same Body reader as Body, each told which
                    // element name to expect.
                    uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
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
                    // The PolicyTag element fills retentionTag. Both it and ArchiveTag are read by
                    // the RetentionTag reader.
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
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
                        // NextPredictedAction and GroupingAction share one parser,
                        // ParsePredictedMessageAction.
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
                        iconIndex = EnumUtil.ParseIconIndex(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // A property addressed by a MAPI tag is compared against a few known tags, by
                    // both tag number and type. A match also fills a dedicated field. Every
                    // extended property, matched or not, is then kept in extendedProperties.
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    // Only properties addressed by a PropertyTag are compared. Other kinds of
                    // property paths are just stored.
                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag propertyTag = (PropertyTag)extendedProperty.PropertyPath;

                        // A tag number with a different type does not match, so the same number
                        // stored with another type leaves displayName untouched.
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
                            // If a Body of type Html has already been read, its text is used and
                            // this property's value is ignored. That depends on Body coming before
                            // the extended property in the response.
                            if (body != null && body.Type == BodyType.Html)
                            {
                                bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string value = extendedProperty.Value;

                                if (value != null && value.Length > 0)
                                {
                                    // Otherwise the value is base64 decoded and the bytes are read
                                    // as UTF-8. For example, "PGI+" decodes to the three bytes of
                                    // "<b>". Text that is not valid base64 throws FormatException.
                                    byte[] bodyBytes = System.Convert.FromBase64String(value);
                                    bodyHtmlText = System.Text.Encoding.UTF8.GetString(bodyBytes, 0, bodyBytes.Length);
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

                    // Added even when a branch above has already copied its value, so the property
                    // stays in the list that ToCreateXml writes out.
                    extendedProperties.Add(extendedProperty);
                }

                // Runs after every branch, so only the ForwardItem's own end tag, or a
                // self-closing ForwardItem, ends the parse. End tags of nested elements such as
                // Subject carry other names and do not match.
                if (reader.LocalName == "ForwardItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // After a ReadString branch the reader sits on that element's end tag, and this
                // Read steps past it.
                reader.Read();
            }
        }

        /// <summary>
        /// Builds the request form of the item as one string and writes only fields that are set.
        /// Null references, None enum values, empty lists and false receipt flags are left out. The
        /// element order is fixed by the code below, not by the order in which fields were set or
        /// read. Fields such as ItemId, MimeContent, attachments, Size and every date other than
        /// RetentionDate are read from responses but never written here.
        /// </summary>
        internal override string ToCreateXml()
        {
            string xml = "<t:ForwardItem>";

            if (itemClass != null)
            {
                // User text passes through Util.EncodeEscapeCharacters before it is placed between
                // tags. Enum names and numbers are written without it.
                xml = xml + "<t:ItemClass>" + Independentsoft.Exchange.Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }

            if (subject != null)
            {
                xml = xml + "<t:Subject>" + Independentsoft.Exchange.Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
            }

            // None stands for unset, so it is never sent; Importance follows the same rule below.
            if (sensitivity != Independentsoft.Exchange.Sensitivity.None)
            {
                xml = xml + "<t:Sensitivity>" + Independentsoft.Exchange.EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }

            if (body != null)
            {
                // Body writes its own element, including the tags around it.
                xml = xml + body.ToXml();
            }

            // The wrapper is written whenever the list has entries, even if every entry is null
            // and no String element follows.
            if (categories.Count > 0)
            {
                xml = xml + "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] != null)
                    {
                        xml = xml + "<t:String>" + Independentsoft.Exchange.Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                xml = xml + "</t:Categories>";
            }

            if (importance != Independentsoft.Exchange.Importance.None)
            {
                xml = xml + "<t:Importance>" + Independentsoft.Exchange.EnumUtil.ParseImportance(importance) + "</t:Importance>";
            }

            // Neither displayName nor comment is written as a schema element. Each is sent as an
            // extended property built from the matching MAPI tag.
            if (displayName != null)
            {
                ExtendedProperty displayNameProperty = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
                xml = xml + displayNameProperty.ToString();
            }

            if (comment != null)
            {
                ExtendedProperty commentProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                xml = xml + commentProperty.ToString();
            }

            if (toRecipients.Count > 0)
            {
                xml = xml + "<t:ToRecipients>";

                for (int i = 0; i < toRecipients.Count; i++)
                {
                    // Every recipient list writes its mailboxes as t:Mailbox elements directly
                    // inside the list element.
                    xml = xml + toRecipients[i].ToXml("t:Mailbox");
                }

                xml = xml + "</t:ToRecipients>";
            }

            if (ccRecipients.Count > 0)
            {
                xml = xml + "<t:CcRecipients>";

                for (int i = 0; i < ccRecipients.Count; i++)
                {
                    xml = xml + ccRecipients[i].ToXml("t:Mailbox");
                }

                xml = xml + "</t:CcRecipients>";
            }

            if (bccRecipients.Count > 0)
            {
                xml = xml + "<t:BccRecipients>";

                for (int i = 0; i < bccRecipients.Count; i++)
                {
                    xml = xml + bccRecipients[i].ToXml("t:Mailbox");
                }

                xml = xml + "</t:BccRecipients>";
            }

            // The receipt flags are written only when true. False is their default and is never
            // sent explicitly.
            if (isReadReceiptRequested)
            {
                xml = xml + "<t:IsReadReceiptRequested>true</t:IsReadReceiptRequested>";
            }

            if (isDeliveryReceiptRequested)
            {
                xml = xml + "<t:IsDeliveryReceiptRequested>true</t:IsDeliveryReceiptRequested>";
            }

            if (from != null)
            {
                // From wraps a single mailbox in its own element, unlike the recipient lists.
                xml = xml + "<t:From>" + from.ToXml("t:Mailbox") + "</t:From>";
            }

            if (referenceItemId != null)
            {
                // Left out when null, so an item made with the parameterless constructor names no
                // message to forward unless the reference is set later.
                xml = xml + referenceItemId.ToXml("t:ReferenceItemId");
            }

            if (newBody != null)
            {
                // The new body is written through its own method and element form, not through
                // Body.ToXml.
                xml = xml + newBody.ToNewBodyContentXml();
            }

            // All stored extended properties are written, including those gathered while parsing.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                xml = xml + extendedProperties[i].ToString();
            }

            if (flag != null)
            {
                xml = xml + flag.ToXml();
            }

            if (retentionTag != null)
            {
                xml = xml + retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                xml = xml + archiveTag.ToXml("ArchiveTag");
            }

            // DateTime.MinValue, the default, marks an unset date. Any later value is converted to
            // UTC and written with milliseconds and a trailing Z, using the invariant culture so
            // the output does not depend on machine settings. ToUniversalTime treats a value of
            // Kind Unspecified as local time.
            if (retentionDate.CompareTo(System.DateTime.MinValue) > 0)
            {
                xml = xml + "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

            xml = xml + "</t:ForwardItem>";

            return xml;
        }

        /// <summary>
        /// Shows the subject when there is one. Without a subject it falls back to the base type's
        /// text.
        /// </summary>
        public override string ToString()
        {
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }
    }
}
