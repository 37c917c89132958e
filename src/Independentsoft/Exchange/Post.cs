/*
 * Maps one post item between Exchange Web Services XML and an object, in both directions. The
 * internal reader constructor hands the reader to Parse, which walks node by node and dispatches
 * on element local name within the EWS types namespace. Each value is stored in a field of this
 * class or in one inherited from Item, until the PostItem end tag, or a self-closing PostItem, is
 * reached. Extended properties with certain MAPI tags are also copied into dedicated fields.
 * ToCreateXml goes the other way and writes a subset of those fields, in a fixed order, as a
 * t:PostItem fragment, leaving out values that were never set.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Posts are items submitted to a newsgroup. 
    /// </summary>
    public class Post : Item
    {
        /// <summary>
        /// Set only by Parse and exposed read-only; ToCreateXml never writes it back, and the same
        /// holds for conversationTopic, internetMessageId and postedTime.
        /// </summary>
        private string conversationIndex;
        private string conversationTopic;
        /// <summary>
        /// Serialized by ToCreateXml as a Mailbox wrapped in a t:From element; stays null unless a
        /// From element was parsed or the setter was used.
        /// </summary>
        private Mailbox from;
        private string internetMessageId;
        /// <summary>
        /// Defaults to false. ToCreateXml emits IsRead only when this is true, so a false value is
        /// never sent explicitly.
        /// </summary>
        private bool isRead;
        /// <summary>
        /// Stays DateTime.MinValue when the parsed item has no PostedTime element.
        /// </summary>
        private DateTime postedTime;
        private string references;
        private Mailbox sender;

        /// <summary>
        /// Initializes a new instance of the Post class.
        /// </summary>
        public Post()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Post class.
        /// </summary>
        /// <param name="subject">The subject of the post</param>
        public Post(string subject)
        {
            // The subject field is inherited from Item. Both ToCreateXml and ToString read it.
            this.subject = subject;
        }

        /// <summary>
        /// The reader is expected to be positioned at the PostItem element. Parse consumes nodes
        /// until that element ends, so on return the reader sits on the PostItem end tag, or on the
        /// PostItem itself when it is self-closing.
        /// </summary>
        internal Post(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Each pass tries at most one element branch, then runs the PostItem end check, then
        /// advances with Read. Elements matched by no branch, such as unknown children or anything
        /// outside the types namespace, are stepped over one node at a time. Their text and
        /// descendants are visited as well, but nothing is stored from them.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // Every branch requires a start element with both the expected local name and the
                // EWS types namespace. An element of the same name in another namespace falls
                // through and is ignored.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns the element's text and leaves the reader on its end tag.
                    // The Read at the bottom of the loop then moves past it. An empty element
                    // yields an empty string, which is stored as is.
                    this.itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.mimeContent = new MimeContent(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string sensitivityString = reader.ReadString();

                    // An empty Sensitivity element leaves the field at its previous value instead
                    // of passing empty text to the enum parser. The other enum, bool and int
                    // branches follow the same guard.
                    if (sensitivityString != null && sensitivityString.Length > 0)
                    {
                        this.sensitivity = EnumUtil.ParseSensitivity(sensitivityString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The inner loop starts on the Attachments start element itself. It collects
                    // FileAttachment and ItemAttachment children in document order into the
                    // inherited attachments list, and skips any other child.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo attachment = new FileAttachmentInfo(reader);
                            this.attachments.Add(attachment);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemAttachmentInfo attachment = new ItemAttachmentInfo(reader);
                            this.attachments.Add(attachment);
                        }

                        // The IsEmptyElement test handles a self-closing Attachments element,
                        // which has no end tag. Without it the loop would read past the element
                        // looking for one.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // After the break, the outer end check and Read run next, which move the
                        // reader past the Attachments end tag.
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string sizeString = reader.ReadString();

                    if (sizeString != null && sizeString.Length > 0)
                    {
                        // int.Parse uses the current culture. Non-numeric text throws
                        // FormatException, and a value above int.MaxValue throws
                        // OverflowException.
                        this.size = int.Parse(sizeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same walk as Attachments. Each String child is appended to the inherited
                    // categories list in order, and duplicates are kept.
                    while (true)
                    {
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
                    string importanceString = reader.ReadString();

                    if (importanceString != null && importanceString.Length > 0)
                    {
                        this.importance = EnumUtil.ParseImportance(importanceString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string createdTimeString = reader.ReadString();
                    this.createdTime = Util.ParseDateTime(createdTimeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string hasAttachmentsString = reader.ReadString();

                    if (hasAttachmentsString != null && hasAttachmentsString.Length > 0)
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and surrounding
                        // whitespace. Text such as "1" throws FormatException and aborts the whole
                        // parse.
                        this.hasAttachments = bool.Parse(hasAttachmentsString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string reminderDueByString = reader.ReadString();
                    this.reminderDueBy = Util.ParseDateTime(reminderDueByString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string reminderIsSetString = reader.ReadString();

                    if (reminderIsSetString != null && reminderIsSetString.Length > 0)
                    {
                        this.reminderIsSet = bool.Parse(reminderIsSetString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string reminderMinutesBeforeStartString = reader.ReadString();

                    if (reminderMinutesBeforeStartString != null && reminderMinutesBeforeStartString.Length > 0)
                    {
                        this.reminderMinutesBeforeStart = int.Parse(reminderMinutesBeforeStartString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.conversationIndex = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationTopic" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.conversationTopic = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The Mailbox constructor reads the From subtree from the same reader. Sender
                    // below uses the same type.
                    this.from = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.internetMessageId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsRead" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isReadString = reader.ReadString();

                    if (isReadString != null && isReadString.Length > 0)
                    {
                        this.isRead = bool.Parse(isReadString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PostedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string postedTimeString = reader.ReadString();
                    this.postedTime = Util.ParseDateTime(postedTimeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "References" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.references = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.sender = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isAssociatedString = reader.ReadString();

                    if (isAssociatedString != null && isAssociatedString.Length > 0)
                    {
                        this.isAssociated = bool.Parse(isAssociatedString);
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
                    // ConversationId shares the ItemId type. The element name is passed so the
                    // constructor reads the right element.
                    this.conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // UniqueBody and TextBody reuse the Body type. The element name passed tells
                    // the constructor which element it is reading.
                    this.uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The element read here is LastModifiedName, and its text goes into the
                    // inherited lastModifierName field.
                    this.lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string lastModifiedTimeString = reader.ReadString();
                    this.lastModifiedTime = Util.ParseDateTime(lastModifiedTimeString);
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
                    // A PolicyTag element is stored in retentionTag. ArchiveTag below uses the
                    // same RetentionTag type, and ToCreateXml writes each back under its own
                    // element name.
                    this.retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string retentionDateString = reader.ReadString();
                    this.retentionDate = Util.ParseDateTime(retentionDateString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string nextPredictedActionString = reader.ReadString();

                    if (nextPredictedActionString != null && nextPredictedActionString.Length > 0)
                    {
                        this.nextPredictedAction = EnumUtil.ParsePredictedMessageAction(nextPredictedActionString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // GroupingAction is parsed with the same enum parser as NextPredictedAction.
                    string groupingActionString = reader.ReadString();

                    if (groupingActionString != null && groupingActionString.Length > 0)
                    {
                        this.groupingAction = EnumUtil.ParsePredictedMessageAction(groupingActionString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string blockStatusString = reader.ReadString();

                    if (blockStatusString != null && blockStatusString.Length > 0)
                    {
                        this.blockStatus = bool.Parse(blockStatusString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string hasBlockedImagesString = reader.ReadString();

                    if (hasBlockedImagesString != null && hasBlockedImagesString.Length > 0)
                    {
                        this.hasBlockedImages = bool.Parse(hasBlockedImagesString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string iconIndexString = reader.ReadString();

                    if (iconIndexString != null && iconIndexString.Length > 0)
                    {
                        this.iconIndex = EnumUtil.ParseIconIndex(iconIndexString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // A property counts as one of the mapped MAPI properties only when its path is
                    // a PropertyTag and both its tag number and its type equal the constant's. A
                    // matching number with a different type is kept only in the list.
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag tag = (PropertyTag)extendedProperty.PropertyPath;

                        if (tag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && tag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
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
                            // The HTML text depends on element order. If an HTML Body was already
                            // parsed, its text is used and the property value is ignored.
                            // Otherwise the value is read as base64 of UTF-8 bytes; for example
                            // "PGI+" decodes to bytes 3C 62 3E, which is "<b>". Malformed base64
                            // throws FormatException.
                            if (body != null && body.Type == BodyType.HTML)
                            {
                                this.bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string textBody = extendedProperty.Value;

                                if (textBody != null && textBody.Length > 0)
                                {
                                    byte[] bytes = Convert.FromBase64String(textBody);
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
                    }

                    // Added in every case, including properties already copied into a field above,
                    // so extendedProperties holds every extended property read, in document order.
                    this.extendedProperties.Add(extendedProperty);
                }

                // Checked on every pass, including the first, when the reader is still on the
                // PostItem start element. A self-closing PostItem therefore ends the parse at
                // once, with every field left at its default.
                if (reader.LocalName == "PostItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Builds the XML by string concatenation in a fixed order: MimeContent, ItemClass,
        /// Subject, Sensitivity, Body, Categories, Importance, display name and comment, the stored
        /// extended properties, Flag, PolicyTag, ArchiveTag, RetentionDate, From, IsRead,
        /// References, Sender. The t prefix is not declared here, so the document this fragment is
        /// placed into must bind it.
        /// </summary>
        internal override string ToCreateXml()
        {
            string xml = "<t:PostItem>";

            if (this.mimeContent != null)
            {
                xml += this.mimeContent.ToXml();
            }

            if (this.itemClass != null)
            {
                // Free text such as item class, subject, categories and references passes through
                // Util.EncodeEscapeCharacters before being embedded between tags.
                xml += "<t:ItemClass>" + Util.EncodeEscapeCharacters(this.itemClass) + "</t:ItemClass>";
            }

            if (this.subject != null)
            {
                xml += "<t:Subject>" + Util.EncodeEscapeCharacters(this.subject) + "</t:Subject>";
            }

            // Sensitivity.None, and Importance.None below, mark the value as unset, so no element
            // is written for it.
            if (this.sensitivity != Sensitivity.None)
            {
                xml += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(this.sensitivity) + "</t:Sensitivity>";
            }

            if (this.body != null)
            {
                xml += this.body.ToXml();
            }

            if (this.categories.Count > 0)
            {
                xml += "<t:Categories>";

                // Null entries are skipped. For example, categories ["A", null] produce
                // <t:Categories><t:String>A</t:String></t:Categories>. If every entry is null, an
                // empty Categories element is still written, because the outer check counts
                // entries rather than non-null ones.
                for (int i = 0; i < this.categories.Count; i++)
                {
                    if (this.categories[i] != null)
                    {
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(this.categories[i]) + "</t:String>";
                    }
                }

                xml += "</t:Categories>";
            }

            if (this.importance != Importance.None)
            {
                xml += "<t:Importance>" + EnumUtil.ParseImportance(this.importance) + "</t:Importance>";
            }

            if (this.displayName != null)
            {
                // The local variable shares the field's name. The display name is sent as an
                // extended property under the PR_DISPLAY_NAME tag, and the comment below under
                // PR_COMMENT.
                ExtendedProperty displayName = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, this.displayName);
                xml += displayName.ToString();
            }

            if (this.comment != null)
            {
                ExtendedProperty comment = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, this.comment);
                xml += comment.ToString();
            }

            // Every stored extended property is then written in list order, using each one's
            // ToString output as its XML.
            for (int i = 0; i < this.extendedProperties.Count; i++)
            {
                xml += this.extendedProperties[i].ToString();
            }

            if (this.flag != null)
            {
                xml += this.flag.ToXml();
            }

            if (retentionTag != null)
            {
                xml += retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                xml += archiveTag.ToXml("ArchiveTag");
            }

            // Written only when the date is later than DateTime.MinValue, which is the unset
            // default. The value is converted to UTC and formatted with the invariant culture and
            // three fraction digits, so 5 milliseconds render as .005 followed by Z.
            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

            if (this.from != null)
            {
                // The Mailbox writes its own t:Mailbox element, and this code wraps it in t:From.
                // Sender below is wrapped the same way in t:Sender.
                xml += "<t:From>" + this.from.ToXml("t:Mailbox") + "</t:From>";
            }

            if (this.isRead)
            {
                xml += "<t:IsRead>true</t:IsRead>";
            }

            if (this.references != null)
            {
                xml += "<t:References>" + Util.EncodeEscapeCharacters(this.references) + "</t:References>";
            }

            if (this.sender != null)
            {
                xml += "<t:Sender>" + this.sender.ToXml("t:Mailbox") + "</t:Sender>";
            }

            // The closing tag is appended unconditionally, so a Post with nothing set still yields
            // an empty <t:PostItem></t:PostItem>.
            xml += "</t:PostItem>";

            return xml;
        }

        /// <summary>
        /// <para>Returns a String that represents the current Object.</para>
        /// </summary>
        /// <returns>A String that represents the current Object.</returns>
        public override string ToString()
        {
            // Any non-null subject is returned, even an empty one. Only a null subject falls back
            // to the base implementation.
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }

        /// <summary>
        /// Gets the conversation index.
        /// </summary>
        public string ConversationIndex
        {
            // Read-only, because the value only ever comes from a parsed response.
            get { return conversationIndex; }
        }

        /// <summary>
        /// Gets the conversation topic.
        /// </summary>
        public string ConversationTopic
        {
            get { return conversationTopic; }
        }

        /// <summary>
        /// Gets or sets the sender.
        /// </summary>
        public Mailbox From
        {
            get { return from; }
            // No validation is done. Setting null makes ToCreateXml omit the From element.
            set { from = value; }
        }

        /// <summary>
        /// Gets the Internet message identifier.
        /// </summary>
        public string InternetMessageId
        {
            // Read-only, filled from the InternetMessageId element during Parse.
            get { return internetMessageId; }
        }

        /// <summary>
        /// Indicates if the item has been read. Read items can have a status of either true or false.
        /// </summary>
        public bool IsRead
        {
            get { return isRead; }
            // Only true has an effect on creation, because ToCreateXml writes IsRead only in that
            // case.
            set { isRead = value; }
        }

        /// <summary>
        /// Gets the posted time.
        /// </summary>
        public DateTime PostedTime
        {
            // DateTime.MinValue when the parsed item had no PostedTime element, or when the Post
            // was built locally.
            get { return postedTime; }
        }

        /// <summary>
        /// Gets or sets the references.
        /// </summary>
        public string References
        {
            get { return references; }
            // Stored as given. ToCreateXml escapes it with Util.EncodeEscapeCharacters when it
            // writes the References element.
            set { references = value; }
        }

        /// <summary>
        /// Gets or sets the sender.
        /// </summary>
        public Mailbox Sender
        {
            get { return sender; }
            // Setting null makes ToCreateXml omit the Sender element. A non-null value is written
            // as a t:Mailbox inside t:Sender.
            set { sender = value; }
        }
    }
}
