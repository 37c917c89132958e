/*
 * Turns an Exchange Web Services "DistributionList" XML element into an object, and builds the XML
 * fragment used to create one. The internal reader constructor calls Parse, which steps the reader
 * forward one node at a time. It matches start elements in the types namespace by local name and
 * stores each value in a field inherited from Item or in this class's FileAs, ContactSource and
 * Members fields. Nested structures are handed to constructors that take the same reader.
 * ToCreateXml writes a fixed subset of those fields back out with the "t:" prefix, and the Members
 * list it writes is the same instance that callers get from the Members property.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a distribution list item.
    /// </summary>
    public class DistributionList : Item
    {
        /// <summary>
        /// Set only by Parse from the FileAs element; it stays null when that element is absent,
        /// and ToCreateXml does not write it.
        /// </summary>
        private string fileAs;
        /// <summary>
        /// Stays None unless Parse finds a non-empty ContactSource element; ToCreateXml does not
        /// write it.
        /// </summary>
        private ContactSource contactSource = ContactSource.None;
        /// <summary>
        /// Starts as an empty list rather than null, so Parse can append without a check and a new
        /// list built by callers has somewhere to put members.
        /// </summary>
        private IList<DistributionListMember> members = new List<DistributionListMember>();

        /// <summary>
        /// Creates new instance of DistributionList.
        /// </summary>
        public DistributionList()
        {
        }

        /// <summary>
        /// Expects the reader to be on the DistributionList start element or inside it. It returns
        /// with the reader on that element's end tag, or on the element itself when it is empty.
        /// </summary>
        internal DistributionList(XmlTextReader reader)
        {
            // The reader is shared with the caller, so whatever node Parse stops on is where the
            // caller resumes.
            Parse(reader);
        }

        /// <summary>
        /// Each pass tests the current node against the known element names, handles at most one
        /// match, checks for the closing DistributionList tag, and then reads one node. An element
        /// with no matching branch is not skipped as a whole: the loop steps into it and checks its
        /// children the same way.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // Exits only through the break on the closing DistributionList tag below.
            while (true)
            {
                // Both the local name and the types namespace must match, so an element with the
                // same name in another namespace falls through to the next node.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The element name is passed so the ItemId reader knows which closing tag ends
                    // it.
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString gathers the element's text and stops on the next non-text node,
                    // which for a text-only element is its closing tag; the Read at the loop's end
                    // then moves past it.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    mimeContent = new MimeContent(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    // An empty or missing value keeps the field's default instead of sending "" to
                    // the enum parser; the same guard recurs for the other enum, int and bool
                    // fields.
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Adds FileAttachment and ItemAttachment children to the inherited attachments
                    // list in document order, so file and item attachments stay interleaved as the
                    // server sent them.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo fileAttachmentInfo = new FileAttachmentInfo(reader);
                            attachments.Add(fileAttachmentInfo);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemAttachmentInfo itemAttachmentInfo = new ItemAttachmentInfo(reader);
                            attachments.Add(itemAttachmentInfo);
                        }

                        // For "<t:Attachments/>" IsEmptyElement is already true on the start tag,
                        // so the loop breaks at once with nothing added.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // Child constructors leave the reader on their own closing tag, so this
                        // Read steps to the next sibling or to the Attachments end tag.
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // int.Parse throws FormatException for non-numeric text and
                        // OverflowException for values beyond the int range; nothing here catches
                        // either.
                        size = int.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Collects each String child's text into categories in order; duplicate names
                    // are kept as separate entries.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string name = reader.ReadString();

                            categories.Add(name);
                        }

                        // For "<t:Categories/>" the break happens on the start tag, so categories
                        // stays empty.
                        if (reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        importance = EnumUtil.ParseImportance(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();
                    // Unlike the enum and numeric fields, this has no empty-string guard; the text
                    // goes to Util.ParseDateTime as it is.
                    createdTime = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // bool.Parse accepts "true" or "false" in any letter case, with
                        // surrounding white space; "1" or "0" throws FormatException.
                        hasAttachments = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();
                    reminderDueBy = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        reminderIsSet = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // Stored as whole minutes; text like "15.5" makes int.Parse throw.
                        reminderMinutesBeforeStart = int.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "FileAs" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    fileAs = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ContactSource" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        contactSource = EnumUtil.ParseContactSource(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Members" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Member" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The member constructor reads the Key attribute first, while the
                            // reader is still on the Member start tag, and then reads Mailbox and
                            // Status until the Member end tag.
                            DistributionListMember member = new DistributionListMember(reader);

                            members.Add(member);
                        }

                        // For "<t:Members/>" the loop ends on the start tag, so the members list
                        // keeps whatever it held before parsing, which is nothing for a newly
                        // built object.
                        if (reader.LocalName == "Members" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        isAssociated = bool.Parse(stringValue);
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
                    // ConversationId is read with the ItemId reader, and the element name tells it
                    // where to stop.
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
                    // The LastModifiedName element fills the lastModifierName field.
                    lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();
                    lastModifiedTime = Util.ParseDateTime(stringValue);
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
                    // The PolicyTag element fills retentionTag, and ToCreateXml writes it back
                    // under the PolicyTag name.
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();
                    retentionDate = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        nextPredictedAction = EnumUtil.ParsePredictedMessageAction(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // GroupingAction uses the same parser as NextPredictedAction, so both
                        // fields accept the same set of values.
                        groupingAction = EnumUtil.ParsePredictedMessageAction(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        blockStatus = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        hasBlockedImages = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        iconIndex = EnumUtil.ParseIconIndex(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Only properties addressed by a property tag are mirrored into dedicated
                    // fields. Every extended property is still added to extendedProperties below,
                    // whatever its address.
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag tag = (PropertyTag)extendedProperty.PropertyPath;

                        // A match needs both the tag number and the property type to agree with
                        // the known constant, so the same tag with a different type is only kept
                        // in the list.
                        if (tag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && tag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            displayName = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && tag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            entryId = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && tag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            searchKey = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_HTML.Tag && tag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // The result depends on element order: the Body text is used only if
                            // an HTML Body was already parsed before this property; otherwise the
                            // property value is decoded.
                            if (body != null && body.Type == BodyType.Html)
                            {
                                bodyHtmlText = body.Text;
                            }
                            else
                            {
                                String stringValue = extendedProperty.Value;

                                if (stringValue != null && stringValue.Length > 0)
                                {
                                    // The value is treated as Base64 and the bytes as UTF-8. Text
                                    // that is not valid Base64 makes Convert.FromBase64String
                                    // throw FormatException.
                                    byte[] data = Convert.FromBase64String(stringValue);
                                    bodyHtmlText = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
                                }
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_BODY.Tag && tag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            bodyPlainText = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_COMMENT.Tag && tag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            comment = extendedProperty.Value;
                        }
                    }

                    // Done after the tag checks, so a recognized property ends up both in its
                    // field and in this list.
                    extendedProperties.Add(extendedProperty);
                }

                // Checked on every pass, even after a branch has run. IsEmptyElement also ends the
                // loop when the reader starts on "<t:DistributionList/>".
                if (reader.LocalName == "DistributionList" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Every branch leaves the reader on the last node it consumed, so this single Read
                // is what moves the loop forward.
                reader.Read();
            }
        }

        /// <summary>
        /// Returns a fragment that uses the "t:" prefix without declaring it, so the enclosing
        /// request must bind "t" to the types namespace. Elements appear in a fixed order, and any
        /// field that is null, empty or at its default is left out.
        /// </summary>
        internal override string ToCreateXml()
        {
            string value = "<t:DistributionList>";

            if (itemClass != null)
            {
                // Text fields go through Util.EncodeEscapeCharacters before they are placed
                // between the tags.
                value += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }

            if (subject != null)
            {
                value += "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
            }

            if (body != null)
            {
                value += body.ToXml();
            }

            // With no categories the whole Categories element is left out, not written empty. Null
            // entries are skipped, so a list holding only nulls still gives
            // "<t:Categories></t:Categories>".
            if (categories.Count > 0)
            {
                value += "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if(categories[i] != null)
                    {
                        value += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                value += "</t:Categories>";
            }

            // None means not set; any other value is turned back into its element text by
            // EnumUtil.
            if (importance != Independentsoft.Exchange.Importance.None)
            {
                value += "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
            }

            if (displayName != null)
            {
                // Display name and comment are written as MAPI extended properties built from the
                // PR_DISPLAY_NAME and PR_COMMENT tags, not as their own elements.
                ExtendedProperty property = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
                value += property.ToString();
            }

            if (comment != null)
            {
                ExtendedProperty property = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                value += property.ToString();
            }

            // Written after the display name and comment properties, in list order, including any
            // kept from parsing.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                value += extendedProperties[i].ToString();
            }

            if (flag != null)
            {
                value += flag.ToXml();
            }

            if (retentionTag != null)
            {
                value += retentionTag.ToXml("PolicyTag"); 
            }

            if (archiveTag != null)
            {
                value += archiveTag.ToXml("ArchiveTag");
            }
            
            // Written only when the date is later than DateTime.MinValue. It is converted to UTC
            // and formatted with the invariant culture to millisecond precision, giving
            // "yyyy-MM-ddTHH:mm:ss.fffZ", so a value with 250 ms ends in ".250Z".
            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                value += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

            // Members go last; null entries are skipped, and an empty list leaves out the Members
            // element.
            if(members != null && members.Count > 0)
            {
                value += "<t:Members>";

                for (int i = 0; i < members.Count; i++)
                {
                    if(members[i] != null)
                    {
                        value += members[i].ToXml();
                    }
                }

                value += "</t:Members>";
            }

            value += "</t:DistributionList>";

            return value;
        }

        /// <summary>
        /// Gets a string that represents the current distribution list.
        /// </summary>
        /// <returns>A string that represents the current distribution list.</returns>
        public override string ToString()
        {
            // An empty subject is still returned, because only null falls back to the base text.
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }

        /// <summary>
        /// Represents the display name of a contact as it appears in the Contacts folder.
        /// </summary>
        public string FileAs
        {
            // Read-only here; its value comes only from parsing.
            get { return fileAs; }
        }

        /// <summary>
        /// Represents the automatic contact source category.
        /// </summary>
        public ContactSource ContactSource
        {
            // Read-only; it is None when the item was built in code or the element was absent.
            get { return contactSource; }
        }

        /// <summary>
        /// Represents a collection of distribution list members. This property is read-only.
        /// </summary>
        public IList<DistributionListMember> Members
        {
            // Returns the backing list itself rather than a copy, so members added through it are
            // written by ToCreateXml.
            get { return members; }
        }
    }
}
