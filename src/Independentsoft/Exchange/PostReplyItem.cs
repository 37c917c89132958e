/*
 * Reads and writes a reply post to a folder item as XML in the Exchange services types namespace.
 * Parse walks an XmlTextReader through one PostReplyItem element and fills fields inherited from
 * ResponseItem, plus the NewBody held here. Known MAPI extended properties are also copied into
 * matching convenience fields. ToCreateXml does the reverse and builds the t:PostReplyItem
 * fragment for a create request by string concatenation. It writes only fields that are set, in a
 * fixed order, and places the reference item id and the new body content near the end.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{       
    /// <summary>
    /// A post reply is a ResponseItem that carries an extra new body, kept separately from the
    /// inherited Body; the reply's target is identified by the inherited referenceItemId.
    /// </summary>
    public class PostReplyItem : ResponseItem
    {
        /// <summary>
        /// Body written as NewBodyContent; null means no NewBodyContent element is produced by
        /// ToCreateXml.
        /// </summary>
        private Body newBody;

        public PostReplyItem()
        {
        }

        /// <summary>
        /// Sets only the reference item; every other field keeps its default, so ToCreateXml emits
        /// just ReferenceItemId unless more is set afterwards.
        /// </summary>
        public PostReplyItem(ItemId referenceItemId)           
        {
            this.referenceItemId = referenceItemId;
        }
        
        /// <summary>
        /// Expects the reader at or before the PostReplyItem start tag; on return the reader sits
        /// on that element's end tag, or on the start tag itself if the element was empty.
        /// </summary>
        internal PostReplyItem(XmlTextReader reader)           
        {
            Parse(reader);
        }

        /// <summary>
        /// Single forward pass: each iteration tests the current node against known child names in
        /// the types namespace, consumes the matching child, then checks for the closing
        /// PostReplyItem tag before advancing. Unknown elements fall through all branches and are
        /// stepped over one node at a time by the Read at the bottom.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {               
            // Exits only through the PostReplyItem end check below; every branch leaves the reader
            // on the end of the element it consumed, so the trailing Read moves past it.
            while (true)
            {                                                   
                // IsStartElement also moves past whitespace and comments to the next content node,
                // so the LocalName tests that follow see that node rather than text between tags.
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
                    // ReadString returns the element's text and leaves the reader on its end tag;
                    // an element with no text yields an empty string, not null.
                    itemClass = reader.ReadString();
                }  
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {                    
                   subject = reader.ReadString();
                }             
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The raw text of MimeContent is handed over unparsed; any decoding is left to
                    // MimeContent.
                    mimeContent = new MimeContent(reader.ReadString());
                }           
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string sensitivityString = reader.ReadString();

                    // Optional enum, number and bool values are parsed only when non-empty, so an
                    // element with no text leaves the field at its default instead of throwing.
                    if (sensitivityString != null && sensitivityString.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(sensitivityString);
                    }                   
                }      
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Body must be read before any PR_HTML extended property in the same stream,
                    // because the PR_HTML branch below checks this field to decide where the HTML
                    // text comes from.
                    body = new Body(reader);
                }      
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Collects attachment metadata until the Attachments end tag; an empty
                    // <Attachments/> satisfies the exit test on the first pass and adds nothing.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo attachment = new FileAttachmentInfo(reader);
                            attachments.Add(attachment);                        
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {                        
                            ItemAttachmentInfo attachment = new ItemAttachmentInfo(reader);
                            attachments.Add(attachment);
                        }

                        // The exit test runs after the type checks in the same iteration, which is
                        // what ends the loop at once for a self-closing Attachments element.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }

                }      
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string sizeString = reader.ReadString();

                    if (sizeString != null && sizeString.Length > 0)
                    {
                        // Plain int.Parse, so "2048" gives 2048, while a value with a sign or
                        // digits outside the int range throws.
                        size = int.Parse(sizeString);
                    }
                }      
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Each String child adds one category in document order; duplicates are kept
                    // as separate entries.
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
                    string importanceString = reader.ReadString();

                    if (importanceString != null && importanceString.Length > 0)
                    {
                        importance = EnumUtil.ParseImportance(importanceString);
                    }
                }      
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string createdTimeString = reader.ReadString();
                    // Unlike the optional numeric fields, dates go straight to Util.ParseDateTime
                    // with no empty-string guard, so how empty text is handled depends on that
                    // helper.
                    createdTime = Util.ParseDateTime(createdTimeString);
                }      
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string hasAttachmentsString = reader.ReadString();

                    if (hasAttachmentsString != null && hasAttachmentsString.Length > 0)
                    {
                        hasAttachments = bool.Parse(hasAttachmentsString);
                    }
                }      
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    culture = reader.ReadString();
                }   
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string reminderDueByString = reader.ReadString();
                    reminderDueBy = Util.ParseDateTime(reminderDueByString);
                }      
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     string reminderIsSetString = reader.ReadString();

                    if (reminderIsSetString != null && reminderIsSetString.Length > 0)
                    {
                        reminderIsSet = bool.Parse(reminderIsSetString);
                    }
                }      
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string reminderMinutesBeforeStartString = reader.ReadString();

                    if (reminderMinutesBeforeStartString != null && reminderMinutesBeforeStartString.Length > 0)
                    {
                        reminderMinutesBeforeStart = int.Parse(reminderMinutesBeforeStartString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "NewBodyContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    newBody = new Body(reader);
                }  
                else if (reader.IsStartElement() && reader.LocalName == "ReferenceItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {                 
                    // Filled here when the server returns the reply, and written back by
                    // ToCreateXml as t:ReferenceItemId.
                    referenceItemId = new ItemId(reader, "ReferenceItemId");
                }      
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isAssociatedString = reader.ReadString();

                    if (isAssociatedString != null && isAssociatedString.Length > 0)
                    {
                        isAssociated = bool.Parse(isAssociatedString);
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
                    lastModifierName = reader.ReadString();
                } 
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string lastModifiedTimeString = reader.ReadString();
                    lastModifiedTime = Util.ParseDateTime(lastModifiedTimeString);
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
                    // PolicyTag is stored in retentionTag, and ToCreateXml writes it back under
                    // the same PolicyTag name.
                    retentionTag = new RetentionTag(reader);
                }  
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    archiveTag = new RetentionTag(reader);
                }            
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string retentionDateString = reader.ReadString();
                    retentionDate = Util.ParseDateTime(retentionDateString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    preview = reader.ReadString();
                }      
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string nextPredictedActionString = reader.ReadString();

                    if (nextPredictedActionString != null && nextPredictedActionString.Length > 0)
                    {
                        nextPredictedAction = EnumUtil.ParsePredictedMessageAction(nextPredictedActionString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string groupingActionString = reader.ReadString();

                    if (groupingActionString != null && groupingActionString.Length > 0)
                    {                        
                        // GroupingAction shares the predicted-action parser with
                        // NextPredictedAction, so both fields take the same enum.
                        groupingAction = EnumUtil.ParsePredictedMessageAction(groupingActionString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string blockStatusString = reader.ReadString();

                    if (blockStatusString != null && blockStatusString.Length > 0)
                    {                        
                        blockStatus = bool.Parse(blockStatusString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string hasBlockedImagesString = reader.ReadString();

                    if (hasBlockedImagesString != null && hasBlockedImagesString.Length > 0)
                    {                        
                        hasBlockedImages = bool.Parse(hasBlockedImagesString);
                    }
                }   
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    textBody = new Body(reader, "TextBody");
                }      
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string iconIndexString = reader.ReadString();

                    if (iconIndexString != null && iconIndexString.Length > 0)
                    {
                        iconIndex = EnumUtil.ParseIconIndex(iconIndexString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // A property is matched only when its path is a PropertyTag and both tag and
                    // type equal those of a known MAPI constant; a named or differently typed
                    // property is only added to the list.
                    ExtendedProperty property = new ExtendedProperty(reader);

                    if (property.PropertyPath is PropertyTag)
                    {
                        PropertyTag propertyTag = (PropertyTag)property.PropertyPath;

                        if (propertyTag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && propertyTag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            displayName = property.Value;                            
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && propertyTag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            entryId = property.Value;                            
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && propertyTag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            searchKey = property.Value;                            
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_HTML.Tag && propertyTag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // When an HTML Body has already been parsed, its text wins and the
                            // property's value is ignored.
                            if (body != null && body.Type == Independentsoft.Exchange.BodyType.Html)
                            {
                                bodyHtmlText = body.Text;                            
                            }
                            else
                            {
                                string bodyHtmlTextUnicode = property.Value;

                                if (bodyHtmlTextUnicode != null && bodyHtmlTextUnicode.Length > 0)
                                {
                                    // Otherwise the value is treated as base64 and decoded as
                                    // UTF-8; text that is not valid base64 makes
                                    // Convert.FromBase64String throw and aborts the parse.
                                    byte[] content = Convert.FromBase64String(bodyHtmlTextUnicode);
                                    bodyHtmlText = System.Text.Encoding.UTF8.GetString(content, 0, content.Length);
                                }
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_BODY.Tag && propertyTag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            bodyPlainText = property.Value;                            
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_COMMENT.Tag && propertyTag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            comment = property.Value;                            
                        }                                                                                                
                    }

                    // Every extended property, matched or not, goes into extendedProperties, so a
                    // recognised one exists both there and in its convenience field.
                    extendedProperties.Add(property);
                }

                // Stops on the PostReplyItem end tag, or on its start tag when self-closing; a
                // nested element with another name never ends the loop.
                if (reader.LocalName == "PostReplyItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances exactly one node; the branches above must leave the reader on the last
                // node of what they consumed, or an element would be skipped or read twice.
                reader.Read();
            }
        }                
        
        /// <summary>
        /// Builds the fragment in a fixed element sequence; a new element has to be inserted at its
        /// place in that sequence. Free-text values go through Util.EncodeEscapeCharacters, and
        /// enums through EnumUtil.
        /// </summary>
        internal override string ToCreateXml()
        {
            string xml = "<t:PostReplyItem>";

            if (itemClass != null)
            {
                xml = xml + "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }

            if (subject != null)
            {
                xml = xml + "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
            }

            // The None value of Sensitivity and of Importance below means unset, so it is never
            // written.
            if (sensitivity != Independentsoft.Exchange.Sensitivity.None)
            {
                xml = xml + "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }            

            if (body != null)
            {
                xml = xml + body.ToXml();
            }

            // The wrapper is written whenever the list is non-empty, but null entries are skipped;
            // ["A", null, "B"] gives two String elements, and [null] gives an empty Categories
            // element.
            if (categories.Count > 0)
            {
                xml += "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] != null)
                    {
                        xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                xml += "</t:Categories>";
            }

            if (importance != Independentsoft.Exchange.Importance.None)
            {
                xml = xml + "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
            }

            // displayName and comment are written as extended properties built from the
            // PR_DISPLAY_NAME and PR_COMMENT tags, not as dedicated elements.
            if (displayName != null)
            {
                ExtendedProperty property = new ExtendedProperty((ExtendedPropertyPath)MapiPropertyTag.PR_DISPLAY_NAME, displayName);
                xml += property.ToString();
            }

            if (comment != null)
            {
                ExtendedProperty property = new ExtendedProperty((ExtendedPropertyPath)MapiPropertyTag.PR_COMMENT, comment);
                xml += property.ToString();
            }

            if (referenceItemId != null)
            {
                xml += referenceItemId.ToXml("t:ReferenceItemId");
            }

            // Uses ToNewBodyContentXml, not ToXml, so the new body comes out under the
            // NewBodyContent name rather than Body.
            if (newBody != null)
            {
                xml += newBody.ToNewBodyContentXml();
            }

            // Every stored extended property is written as is, after the reference id and new
            // body.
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
                // The element name is passed in because PolicyTag and ArchiveTag share the
                // RetentionTag type.
                xml += retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                xml += archiveTag.ToXml("ArchiveTag");
            }

            // DateTime.MinValue, the default, stands for unset; any later value is written.
            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                // Converts to UTC first and formats with the invariant culture, giving
                // milliseconds and a trailing Z whatever the current culture is.
                xml = xml + "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

            xml += "</t:PostReplyItem>";

            return xml;
        }  

        /// <summary>
        /// Shows the subject when it is set and falls back to the base implementation when it is
        /// null.
        /// </summary>
        public override string ToString()
        {
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }

        /// <summary>
        /// The setter stores the given Body reference as is; assigning null removes NewBodyContent
        /// from the next ToCreateXml.
        /// </summary>
        public Body NewBody
        {
            get { return newBody; }
            set { newBody = value; }        
        }                                                                         
    }           
}
