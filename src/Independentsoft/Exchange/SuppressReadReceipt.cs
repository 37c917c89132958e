/*
 * Represents a response item that suppresses a read receipt. A caller either builds it around the
 * receipt's reference item id, or the internal constructor fills it by parsing XML. Parse walks an
 * XmlTextReader and copies each recognised types-namespace element into fields inherited from
 * ResponseItem. ToCreateXml writes a smaller subset of those fields back out as a
 * t:SuppressReadReceipt element for create requests. ToString prefers the subject over the base
 * text.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Defines a suppress read receipt.
    /// </summary>
    public class SuppressReadReceipt : ResponseItem
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SuppressReadReceipt()
        {
        }

        /// <summary>
        /// Creates a new and initializes instance SuppressReadReceipt class with a specific ReferenceItemId properties.
        /// </summary>
        /// <param name="referenceItemId">the ReferenceItemId that identifies the read receipt.</param>
        public SuppressReadReceipt(ItemId referenceItemId)
        {
            // Only the reference id is set here. Every other field keeps its default, so
            // ToCreateXml emits just the t:ReferenceItemId element plus any defaults that pass its
            // checks.
            this.referenceItemId = referenceItemId;
        }

        /// <summary>
        /// The reader is expected to be positioned at the SuppressReadReceipt element. Parse
        /// consumes nodes until that element's end tag, or until it sees the element is
        /// self-closing.
        /// </summary>
        internal SuppressReadReceipt(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Each pass tests the current node against an else-if chain of element names in the types
        /// namespace, then checks for the closing SuppressReadReceipt, then advances one node.
        /// Unrecognised elements are passed over one node at a time. A repeated element overwrites
        /// the earlier value, except list-valued elements, which append.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    // The element name is handed to ItemId so it can parse this element.
                    this.itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    // MimeContent is built from the element's text content as read, with no empty
                    // check.
                    this.mimeContent = new MimeContent(reader.ReadString());
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    // Like the other enum, int and bool elements below, empty or missing text is
                    // ignored and the field keeps its previous value.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.sensitivity = EnumUtil.ParseSensitivity(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    // This nested loop gathers file and item attachment infos into the shared
                    // attachments list in document order. It stops at the Attachments end tag, so
                    // a self-closing Attachments adds nothing.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == Constants.TypesNamespace)
                        {
                            FileAttachmentInfo value = new FileAttachmentInfo(reader);
                            attachments.Add(value);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == Constants.TypesNamespace)
                        {
                            ItemAttachmentInfo value = new ItemAttachmentInfo(reader);
                            attachments.Add(value);
                        }

                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // int.Parse uses the current culture and throws FormatException for
                        // non-numeric text such as "12KB".
                        this.size = int.Parse(value);
                    }
                }

                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    // Every String child is appended, so duplicate category names are kept as
                    // separate entries.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
                        {
                            string value = reader.ReadString();
                            // The element's text is read as-is, so an empty String element adds an
                            // empty category.
                            categories.Add(value);
                        }

                        if (reader.LocalName == "Categories" && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.importance = EnumUtil.ParseImportance(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();
                    // Unlike the enum and number elements, the text goes to Util.ParseDateTime
                    // without an empty check.
                    this.createdTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws
                        // FormatException for other text such as "1".
                        this.hasAttachments = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();
                    this.reminderDueBy = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.reminderIsSet = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.reminderMinutesBeforeStart = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReferenceItemId" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    // This is the same field that the public constructor sets and that ToCreateXml
                    // writes back.
                    this.referenceItemId = new ItemId(reader, "ReferenceItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.isAssociated = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    // The LastModifiedName element is stored in the field named lastModifierName.
                    this.lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();
                    lastModifiedTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Flag" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.flag = new Flag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.instanceKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    // The PolicyTag element fills retentionTag. ToCreateXml writes it back under
                    // the PolicyTag name, and ArchiveTag below round-trips the same way.
                    this.retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();
                    retentionDate = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // NextPredictedAction and GroupingAction are both decoded with
                        // ParsePredictedMessageAction.
                        this.nextPredictedAction = EnumUtil.ParsePredictedMessageAction(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.groupingAction = EnumUtil.ParsePredictedMessageAction(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.blockStatus = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.hasBlockedImages = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    this.textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.iconIndex = EnumUtil.ParseIconIndex(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == Constants.TypesNamespace)
                {
                    // A property fills a dedicated field only when its path is a PropertyTag whose
                    // Tag and Type both equal a known MAPI tag. A matching Tag with a different
                    // Type is not treated as a match.
                    ExtendedProperty value = new ExtendedProperty(reader);

                    if (value.PropertyPath is PropertyTag)
                    {
                        PropertyTag propertyTag = (PropertyTag)value.PropertyPath;

                        if (propertyTag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && propertyTag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            this.displayName = value.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && propertyTag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            this.entryId = value.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && propertyTag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            this.searchKey = value.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_HTML.Tag && propertyTag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // If a Body element with Html type was parsed earlier in the stream,
                            // its text wins and this property's value is ignored. If Body comes
                            // after this property, the decoded value is used instead.
                            if (this.body != null && this.body.Type == BodyType.Html)
                            {
                                this.bodyHtmlText = this.body.Text;
                            }
                            else
                            {
                                // The property value is treated as Base64. A non-empty value is
                                // decoded to bytes and read as UTF-8, and invalid Base64 makes
                                // Convert.FromBase64String throw FormatException. A null or empty
                                // value leaves bodyHtmlText unchanged.
                                string text = value.Value;

                                if (text != null && text.Length > 0)
                                {
                                    byte[] buffer = System.Convert.FromBase64String(text);
                                    this.bodyHtmlText = System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                                }
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_BODY.Tag && propertyTag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            this.bodyPlainText = value.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_COMMENT.Tag && propertyTag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            this.comment = value.Value;
                        }
                    }

                    // Every parsed extended property is kept in this list, including those that
                    // also filled a dedicated field above.
                    this.extendedProperties.Add(value);
                }

                // This end check runs after every branch, so a self-closing SuppressReadReceipt
                // ends parsing on the first pass.
                if (reader.LocalName == "SuppressReadReceipt" && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// The element is built by string concatenation in a fixed child order. Each optional field
        /// is written only when it differs from its unset state: not null, not None, a non-empty
        /// list, or later than DateTime.MinValue. Parsed-only fields such as itemId, attachments,
        /// size and the reminder values are not written.
        /// </summary>
        internal override string ToCreateXml()
        {
            string xml = "<t:SuppressReadReceipt>";

            if (itemClass != null)
            {
                // Free-text values go through Util.EncodeEscapeCharacters before being placed
                // inside the element tags.
                xml += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }

            if (subject != null)
            {
                xml += "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
            }

            // None stands for "not set", so the Sensitivity element is omitted.
            if (sensitivity != Sensitivity.None)
            {
                xml += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }

            if (body != null)
            {
                xml += body.ToXml();
            }

            // Null entries are skipped. For a list of "A", null and "B", two String elements are
            // written, and a list holding only nulls yields an empty Categories element.
            if (categories.Count > 0)
            {
                xml += "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] != null)
                    {
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                xml += "</t:Categories>";
            }

            if (importance != Importance.None)
            {
                xml += "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
            }

            if (displayName != null)
            {
                // The display name is not a plain child element. It is written as an extended
                // property keyed by PR_DISPLAY_NAME, and the comment below uses PR_COMMENT the
                // same way.
                ExtendedProperty value = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
                xml += value.ToString();
            }

            if (comment != null)
            {
                ExtendedProperty value = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                xml += value.ToString();
            }

            if (referenceItemId != null)
            {
                // The element name is passed with its "t:" prefix here, while the retention tags
                // below are passed without one.
                xml += referenceItemId.ToXml("t:ReferenceItemId");
            }

            // Every extended property in the list is written in list order, after the dedicated
            // fields above.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                xml += extendedProperties[i].ToString();
            }

            if (flag != null)
            {
                xml += flag.ToXml();
            }

            if (retentionTag != null)
            {
                xml += retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                xml += archiveTag.ToXml("ArchiveTag");
            }

            // A default DateTime equals MinValue and is skipped. Any later value is converted to
            // UTC and formatted with milliseconds and a trailing Z under the invariant culture, so
            // the output does not depend on the local culture.
            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

            xml += "</t:SuppressReadReceipt>";

            return xml;
        }

        /// <summary>
        /// Returns a System.String containing subject.
        /// </summary>
        public override string ToString()
        {
            // The subject, even an empty one, is returned whenever it is non-null. Otherwise the
            // result comes from the base class.
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }
    }
}
