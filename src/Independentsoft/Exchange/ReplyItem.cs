/*
 * Holds the fields of a reply to an existing message and moves them between the client and the
 * server's XML. The internal reader constructor walks the elements of a reply item and fills
 * fields inherited from MessageResponse. ToCreateXml writes the subset of those fields that a
 * create request carries, wrapped in a t:ReplyToItem element. The reference item id given to the
 * public constructor ties the reply to the message it answers, and it is written out as
 * t:ReferenceItemId. Parsing and writing use the same fields, so a parsed reply can be written
 * again, but only the fields ToCreateXml knows are sent.
 */
using System;
using System.Xml;
using System.Text;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a reply item.
	/// </summary>
	public class ReplyItem : MessageResponse
	{	
		/// <summary>
        /// Creates a new reply item.
        /// </summary>
		public ReplyItem()
		{
		}

        /// <summary>
        /// Creates a new reply item.
        /// </summary>
        /// <param name="referenceItemId">Reference item id.</param>
		public ReplyItem(ItemId referenceItemId)
		{
			// Only this field is set here. ToCreateXml writes it as t:ReferenceItemId, and it
			// writes other elements only when their fields hold values it treats as set.
			this.referenceItemId = referenceItemId;
		}

	    /// <summary>
	    /// Takes a reader positioned at or inside a ReplyToItem element in the types namespace. On
	    /// return the reader rests on that element's closing tag, or on the element itself when it
	    /// is empty.
	    /// </summary>
	    internal ReplyItem(XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Reads node by node until the ReplyToItem element ends, matching each start element in
		/// the types namespace by local name and storing its value. Unmatched nodes are stepped
		/// through one Read at a time, so the children of an unknown element are still visited and
		/// can match a name below. The end check runs after the branches on every pass, so an empty
		/// ReplyToItem stops the loop on the first pass without filling anything.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{		
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI ==Message.typesNamespace)
				{
					this.itemId = new ItemId(reader, "ItemId");
				}
				else if(reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == Message.typesNamespace)
				{
					this.parentId = new FolderId(reader, "ParentFolderId");
				}
				else if(reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == Message.typesNamespace)
				{
					// ReadString returns the element's text content. An empty element gives an
					// empty string, which is stored as it is.
					this.itemClass = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == Message.typesNamespace)
				{
					this.subject = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == Message.typesNamespace)
				{
					// MimeContent is built from the element's text alone, so attributes on the
					// element are not read here.
					this.mimeContent = new MimeContent(reader.ReadString());
				}
				else if(reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringSensitivity = reader.ReadString();
                   
                    // Empty text leaves sensitivity at its earlier value instead of passing an
                    // empty string to EnumUtil.ParseSensitivity. The same length guard is used for
                    // the enum, number and Boolean elements below.
                    if (stringSensitivity != null && stringSensitivity.Length > 0)
                    {
                        this.sensitivity = EnumUtil.ParseSensitivity(stringSensitivity);
                    }
				}
				else if(reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == Message.typesNamespace)
				{
					this.body = new Body(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == Message.typesNamespace)
				{
					// Walks the children of Attachments until its own closing tag, keeping only
					// FileAttachment and ItemAttachment entries in document order; anything else
					// inside is stepped over by the Read at the bottom. An empty Attachments
					// element ends the loop on its first pass because IsEmptyElement is true.
					while(true)
					{	
						if(reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == Message.typesNamespace)
						{
							FileAttachmentInfo tempAttachment = new FileAttachmentInfo(reader);
							this.attachments.Add(tempAttachment);
						}
						else if(reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == Message.typesNamespace)
						{
							ItemAttachmentInfo tempAttachment = new ItemAttachmentInfo(reader);
							this.attachments.Add(tempAttachment);
						}

						if(reader.LocalName == "Attachments" && reader.NamespaceURI == Message.typesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}	
				else if(reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringSize = reader.ReadString();
					
					// Int32.Parse uses the current culture. It throws FormatException for
					// non-numeric text and OverflowException beyond the Int32 range, so a size of
					// 3000000000 aborts the parse. An empty element leaves size unchanged.
					if(stringSize != null && stringSize.Length > 0)
					{
						size = Int32.Parse(stringSize);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == Message.typesNamespace)
				{
					while(true)
					{	
						// Each String child adds one category, duplicates included, so two String
						// elements that both hold Red give a list of two.
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Message.typesNamespace)
						{
							string tempCategory = reader.ReadString();
							
							this.categories.Add(tempCategory);	
						}
						
						if(reader.LocalName == "Categories" && reader.NamespaceURI == Message.typesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}	
				else if(reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringImportance = reader.ReadString();
					
					if(stringImportance != null && stringImportance.Length > 0)
					{
						this.importance = EnumUtil.ParseImportance(stringImportance);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringCreatedTime = reader.ReadString();
					this.createdTime = Util.ParseDateTime(stringCreatedTime);
				}
				else if(reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringHasAttachments = reader.ReadString();
					
					if(stringHasAttachments != null && stringHasAttachments.Length > 0)
					{
						// Boolean.Parse accepts true or false in any letter case, with surrounding
						// white space. It throws FormatException for other text such as 1, and
						// that exception propagates out of the constructor.
						this.hasAttachments = Boolean.Parse(stringHasAttachments);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == Message.typesNamespace)
				{
					this.culture = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringReminderDueBy = reader.ReadString();
					this.reminderDueBy = Util.ParseDateTime(stringReminderDueBy);
				}
				else if(reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringReminderIsSet = reader.ReadString();
					
					if(stringReminderIsSet != null && stringReminderIsSet.Length > 0)
					{
						this.reminderIsSet = Boolean.Parse(stringReminderIsSet);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringReminderMinutesBeforeStart = reader.ReadString();
					
					if(stringReminderMinutesBeforeStart != null && stringReminderMinutesBeforeStart.Length > 0)
					{
						this.reminderMinutesBeforeStart = Int32.Parse(stringReminderMinutesBeforeStart);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == Message.typesNamespace)
				{
					// The three recipient lists are read the same way. Each Mailbox child becomes
					// one entry in document order, and the loop ends on the list's own closing tag
					// or on an empty list element.
					while(true)
					{	
						if(reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == Message.typesNamespace)
						{
							Mailbox tempMailbox = new Mailbox(reader);
							this.toRecipients.Add(tempMailbox);
						}

						if(reader.LocalName == "ToRecipients" && reader.NamespaceURI == Message.typesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}	
				else if(reader.IsStartElement() && reader.LocalName == "CcRecipients" && reader.NamespaceURI == Message.typesNamespace)
				{
					while(true)
					{	
						if(reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == Message.typesNamespace)
						{
							Mailbox tempMailbox = new Mailbox(reader);
							this.ccRecipients.Add(tempMailbox);
						}

						if(reader.LocalName == "CcRecipients" && reader.NamespaceURI == Message.typesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}	
				else if(reader.IsStartElement() && reader.LocalName == "BccRecipients" && reader.NamespaceURI == Message.typesNamespace)
				{
					while(true)
					{	
						if(reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == Message.typesNamespace)
						{
							Mailbox tempMailbox = new Mailbox(reader);
							this.bccRecipients.Add(tempMailbox);
						}

						if(reader.LocalName == "BccRecipients" && reader.NamespaceURI == Message.typesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "IsReadReceiptRequested" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringIsReadReceiptRequested = reader.ReadString();
					
					if(stringIsReadReceiptRequested != null && stringIsReadReceiptRequested.Length > 0)
					{
						this.isReadReceiptRequested = Boolean.Parse(stringIsReadReceiptRequested);
					}
				}	
				else if(reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringIsDeliveryReceiptRequested = reader.ReadString();
					
					if(stringIsDeliveryReceiptRequested != null && stringIsDeliveryReceiptRequested.Length > 0)
					{
						this.isDeliveryReceiptRequested = Boolean.Parse(stringIsDeliveryReceiptRequested);
					}
				}	
				else if(reader.IsStartElement() && reader.LocalName == "NewBodyContent" && reader.NamespaceURI == Message.typesNamespace)
				{
					// NewBodyContent fills newBody, which ToCreateXml writes back with
					// ToNewBodyContentXml. Body fills the separate body field, which is written
					// with ToXml.
					this.newBody = new Body(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == Message.typesNamespace)
				{
					from = new Mailbox(reader);
				}	
				else if(reader.IsStartElement() && reader.LocalName == "ReceivedBy" && reader.NamespaceURI == Message.typesNamespace)
				{
					receivedBy = new Mailbox(reader);
				}	
				else if(reader.IsStartElement() && reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == Message.typesNamespace)
				{
					receivedRepresenting = new Mailbox(reader);
				}	
				else if(reader.IsStartElement() && reader.LocalName == "ReferenceItemId" && reader.NamespaceURI == Message.typesNamespace)
				{
					// A ReferenceItemId in the response overwrites any id given to the
					// constructor.
					referenceItemId = new ItemId(reader, "ReferenceItemId");
				}
				else if(reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringIsAssociated = reader.ReadString();
					
					if(stringIsAssociated != null && stringIsAssociated.Length > 0)
					{
						this.isAssociated = Boolean.Parse(stringIsAssociated);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == Message.typesNamespace)
				{
					this.webClientEditFormQueryString = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == Message.typesNamespace)
				{
					this.webClientReadFormQueryString = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == Message.typesNamespace)
				{
					// ConversationId is read with the same ItemId type as item ids, under its own
					// element name.
					conversationId = new ItemId(reader, "ConversationId");
				}		
				else if(reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == Message.typesNamespace)
				{
					this.storeEntryId = reader.ReadString();
				}	
				else if(reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == Message.typesNamespace)
				{
					uniqueBody = new Body(reader, "UniqueBody");
				}	
				else if(reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == Message.typesNamespace)
				{
					effectiveRights = new EffectiveRights(reader);
				}	
				else if(reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == Message.typesNamespace)
				{
					lastModifierName = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringLastModifiedDateTime = reader.ReadString();

                    lastModifiedTime = Util.ParseDateTime(stringLastModifiedDateTime);
				}	
				else if(reader.IsStartElement() && reader.LocalName == "Flag" && reader.NamespaceURI == Message.typesNamespace)
				{
                    flag = new Flag(reader);
				}	
				else if(reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == Message.typesNamespace)
				{
                    instanceKey = reader.ReadString();
				}	
				else if(reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == Message.typesNamespace)
				{
                    retentionTag = new RetentionTag(reader);
				}	
				else if(reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == Message.typesNamespace)
				{
                    archiveTag = new RetentionTag(reader);
				}	
				else if(reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringRetentionDate = reader.ReadString();

                    retentionDate = Util.ParseDateTime(stringRetentionDate);
				}
				else if(reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == Message.typesNamespace)
				{
                    preview = reader.ReadString();
				}	
				else if(reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == Message.typesNamespace)
				{                    
					string stringNextPredictedAction = reader.ReadString();

                    if (stringNextPredictedAction != null && stringNextPredictedAction.Length > 0)
					{
                        // NextPredictedAction and GroupingAction both go through
                        // ParsePredictedMessageAction, so they accept the same set of values.
                        nextPredictedAction = EnumUtil.ParsePredictedMessageAction(stringNextPredictedAction);
					}
				}	
				else if(reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringGroupingAction = reader.ReadString();
					
					if(stringGroupingAction != null && stringGroupingAction.Length > 0)
					{
						this.groupingAction = EnumUtil.ParsePredictedMessageAction(stringGroupingAction);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringBlockStatus = reader.ReadString();
					
					if(stringBlockStatus != null && stringBlockStatus.Length > 0)
					{
						this.blockStatus = Boolean.Parse(stringBlockStatus);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringHasBlockedImages = reader.ReadString();
					
					if(stringHasBlockedImages != null && stringHasBlockedImages.Length > 0)
					{
						this.hasBlockedImages = Boolean.Parse(stringHasBlockedImages);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == Message.typesNamespace)
				{
					textBody = new Body(reader, "TextBody");
				}	
				else if(reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == Message.typesNamespace)
				{
					string stringIconIndex = reader.ReadString();
					
					if(stringIconIndex != null && stringIconIndex.Length > 0)
					{
						this.iconIndex = EnumUtil.ParseIconIndex(stringIconIndex);
					}
				}					
				else if(reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == Message.typesNamespace)
				{
					// Every extended property is kept in extendedProperties. When its path is a
					// PropertyTag whose tag and type both match one of the known MAPI tags below,
					// its value is also copied to the matching field. A tag that matches on number
					// but not on type, or a path that is not a PropertyTag, is only stored in the
					// list.
					ExtendedProperty property = new ExtendedProperty(reader);
					
					if(property.PropertyPath is PropertyTag)
					{
						PropertyTag propertyTag1 = (PropertyTag)property.PropertyPath;
	
						// PR_DISPLAY_NAME
						if((propertyTag1.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag) && (propertyTag1.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type))
						{	
							displayName = property.Value;
						}	
						// PR_ENTRYID
						else if((propertyTag1.Tag == MapiPropertyTag.PR_ENTRYID.Tag) && (propertyTag1.Type == MapiPropertyTag.PR_ENTRYID.Type))
						{	
							entryId = property.Value;
						}		
						// PR_SEARCH_KEY
						else if((propertyTag1.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag) && (propertyTag1.Type == MapiPropertyTag.PR_SEARCH_KEY.Type))
						{	
							searchKey = property.Value;
						}	
						// PR_HTML
						else if((propertyTag1.Tag == MapiPropertyTag.PR_HTML.Tag) && (propertyTag1.Type == MapiPropertyTag.PR_HTML.Type))
						{	
							// If an HTML Body was already read, its text is used and the property
							// value is ignored. Elements are handled in arrival order, so a Body
							// that arrives after the property does not replace the decoded value.
							if(body != null && body.Type == BodyType.HTML)
							{
								bodyHtmlText = body.Text;
							}
							else
							{
								string stringHtml = property.Value;
								
								if(stringHtml != null && stringHtml.Length > 0)
								{
									// The value is Base64 text of UTF-8 bytes: PGI+ decodes to the
									// bytes 0x3C 0x62 0x3E and then to <b>. Text that is not valid
									// Base64 makes Convert.FromBase64String throw FormatException.
									byte[] htmlBytes = Convert.FromBase64String(stringHtml);
									bodyHtmlText = Encoding.UTF8.GetString(htmlBytes, 0, htmlBytes.Length);
								}
							}
						}	
						// PR_BODY
						else if((propertyTag1.Tag == MapiPropertyTag.PR_BODY.Tag) && (propertyTag1.Type == MapiPropertyTag.PR_BODY.Type))
						{	
							bodyPlainText = property.Value;
						}	
						// PR_COMMENT
						else if((propertyTag1.Tag == MapiPropertyTag.PR_COMMENT.Tag) && (propertyTag1.Type == MapiPropertyTag.PR_COMMENT.Type))
						{	
							comment = property.Value;
						}						
					}

					// The property is added after the tag checks, so a recognised property appears
					// both in its field and in the list.
					this.extendedProperties.Add(property);
				}
					
				// The loop ends only on the ReplyToItem element itself, either its closing tag or
				// an empty ReplyToItem; nested elements with other names never stop it.
				if(reader.LocalName == "ReplyToItem" && reader.NamespaceURI == Message.typesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		/// <summary>
		/// Builds the request element by string concatenation in a fixed order: item class,
		/// subject, sensitivity, body, categories, importance, display name and comment properties,
		/// recipients, receipt flags, sender, reference id, new body, stored extended properties,
		/// flag, retention tags and retention date. Null, zero-count, None and false values write
		/// nothing. The t: prefix is not declared here, so the fragment is well-formed only inside
		/// a document that binds it.
		/// </summary>
		internal override string ToCreateXml()
		{
			string xml = "<t:ReplyToItem>";

			if(itemClass != null) 
			{
				// Free text goes through Util.EncodeEscapeCharacters before it is placed between
				// tags. Enum values and recipients are written by their own converters.
				xml = xml + "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
			}

			if(subject != null) 
			{
				xml = xml + "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
			}
			
			// Sensitivity.None here, and Importance.None below, mean not set and write nothing.
			if(sensitivity != Sensitivity.None)
			{
				xml = xml + "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
			}
			
			if(body != null)
			{
				xml += body.ToXml();
			}
			
			// Null category entries are skipped, but the wrapper is written whenever the list is
			// not empty. A list holding only null gives an empty Categories element.
			if(categories.Count > 0)
			{
				xml += "<t:Categories>";
				
				for(int i = 0; i < categories.Count; i++)
				{
					if(categories[i] != null)
					{
						xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";;
					}
				}
		
				xml += "</t:Categories>";
			}
		
			if(importance != Importance.None)
			{
				xml = xml + "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
			}
			
			// displayName and comment are sent as MAPI extended properties rather than as elements
			// of their own.
			if(displayName != null)
			{
				ExtendedProperty displayNameProperty = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
				xml += displayNameProperty.ToString();
			}
			
			if(comment != null)
			{
				ExtendedProperty commentProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
				xml += commentProperty.ToString();
			}
			
			// Each recipient list is written only when it has entries, and every entry is written
			// as a t:Mailbox inside the list element.
			if(toRecipients.Count > 0)
			{
				xml += "<t:ToRecipients>";

				for(int i = 0; i < toRecipients.Count; i++)
				{
					xml += toRecipients[i].ToXml("t:Mailbox");
				}

				xml += "</t:ToRecipients>";
			}	
			
			if(ccRecipients.Count > 0)
			{
				xml += "<t:CcRecipients>";

				for(int i = 0; i < ccRecipients.Count; i++)
				{
					xml += ccRecipients[i].ToXml("t:Mailbox");
				}

				xml += "</t:CcRecipients>";
			}	
			
			if(bccRecipients.Count > 0)
			{
				xml += "<t:BccRecipients>";

				for(int i = 0; i < bccRecipients.Count; i++)
				{
					xml += bccRecipients[i].ToXml("t:Mailbox");
				}

				xml += "</t:BccRecipients>";
			}	
			
			// Receipt flags are written only when true; false is left out rather than written as
			// false.
			if(isReadReceiptRequested)
			{
				xml += "<t:IsReadReceiptRequested>true</t:IsReadReceiptRequested>";
			}
			
			if(isDeliveryReceiptRequested)
			{
				xml += "<t:IsDeliveryReceiptRequested>true</t:IsDeliveryReceiptRequested>";
			}
			
			if(from != null) 
			{
				// The sender is nested: t:From contains a t:Mailbox element.
				xml = xml + "<t:From>" + from.ToXml("t:Mailbox") + "</t:From>";
			}

			if(referenceItemId != null)
			{
				xml += referenceItemId.ToXml("t:ReferenceItemId");
			}

            if(newBody != null)
            {
                xml += newBody.ToNewBodyContentXml();
            }

			// Every property stored in extendedProperties is written as it is, after the display
			// name and comment properties above, except a display name or comment property that
			// those fields have already written.
			for(int i = 0; i < extendedProperties.Count; i++)
			{
				if(extendedProperties[i].PropertyPath is PropertyTag)
				{
					PropertyTag storedTag = (PropertyTag)extendedProperties[i].PropertyPath;

					if(displayName != null && storedTag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && storedTag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
					{
						continue;
					}

					if(comment != null && storedTag.Tag == MapiPropertyTag.PR_COMMENT.Tag && storedTag.Type == MapiPropertyTag.PR_COMMENT.Type)
					{
						continue;
					}
				}

				xml += extendedProperties[i].ToString();
			}

			if(flag != null)
			{
				xml += flag.ToXml();
			}

			if(retentionTag != null)
			{
				// One RetentionTag type serves both tags, and the element name passed in selects
				// PolicyTag or ArchiveTag.
				xml += retentionTag.ToXml("PolicyTag");
			}

			if(archiveTag != null)
			{
				xml += archiveTag.ToXml("ArchiveTag");
			}
			
			// A retention date is written only when it is later than DateTime.MinValue, the
			// default for an unset DateTime. It is converted to UTC and formatted with the
			// invariant culture to milliseconds, with a trailing Z. ToUniversalTime treats a value
			// of Unspecified kind as local time.
			if(retentionDate.CompareTo(DateTime.MinValue) > 0)
			{
				xml = xml + "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:RetentionDate>";
			}

			xml += "</t:ReplyToItem>";

			return xml;
		}

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns></returns>
		public override string ToString()
		{
            // Returns the subject whenever it is not null, even when it is empty; only a null
            // subject falls back to the base implementation.
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
		}
	}
}
