/*
 * Reads and writes the EWS AcceptSharingInvitation element, a response item that accepts the
 * sharing invitation held by the item named in ReferenceItemId. Parsing walks the reader forward
 * and fills the inherited item fields from recognised children in the types namespace, stopping on
 * the closing or empty AcceptSharingInvitation node. ExtendedProperty children are kept in a list.
 * When their tag and type match one of several MAPI tags, they are also copied into dedicated
 * fields such as displayName and comment. Writing emits a smaller set of fields as a t:-prefixed
 * fragment, with displayName and comment turned back into extended properties.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Accepts the sharing invitation in the reference item.
	/// </summary>
	public class AcceptSharingInvitation : ResponseItem
	{
		/// <summary>
		/// Default ctor.
		/// </summary>
		public AcceptSharingInvitation()
		{
		}

		/// <summary>
		/// Creates an AcceptSharingInvitation for the specified reference item.
		/// </summary>
		/// <param name="referenceItemId">ID of the item that holds the sharing invitation.</param>
		public AcceptSharingInvitation(ItemId referenceItemId)
		{
			this.referenceItemId = referenceItemId;
		}

		/// <summary>
		/// When Parse returns, the reader sits on the closing AcceptSharingInvitation node, or on
		/// the empty element itself.
		/// </summary>
		internal AcceptSharingInvitation(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// Each pass matches the current node against one child name, then tests for the end of
			// AcceptSharingInvitation, then advances one node. A node matching no name is passed
			// over by that Read.
			while (true)
			{
				// IsStartElement moves to content first, skipping whitespace and comments, so the
				// name checks and the exit test see the same content node.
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
					itemClass = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					subject = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// The element's raw text, as returned by ReadString, is passed to MimeContent.
					mimeContent = new MimeContent(reader.ReadString());
				}
				else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{					
					string str = reader.ReadString();

					// Empty text keeps the prior value instead of handing an empty string to the
					// parser. The same guard protects the other enum, bool and int fields below.
					if (str != null && str.Length > 0)
					{
						sensitivity = EnumUtil.ParseSensitivity(str);
					}					
				}
				else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					body = new Body(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Collects file and item attachments in document order until the Attachments
					// end tag. An empty <t:Attachments/> ends the loop at once, because
					// IsEmptyElement is true on that start tag.
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							FileAttachmentInfo fileAttachment = new FileAttachmentInfo(reader);
							attachments.Add(fileAttachment);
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
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						// int.Parse uses the current culture. It throws a FormatException for
						// non-numeric text and an OverflowException above the Int32 range, for
						// example 3000000000.
						size = int.Parse(str);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					while (true)
					{
						// Each String child becomes one category. An empty String element adds an
						// empty string.
						if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							String value = reader.ReadString();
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
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						importance = EnumUtil.ParseImportance(str);
					}
				}	
				else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					// Unlike the guarded fields, date text goes to Util.ParseDateTime even when it
					// is empty, so that helper decides what an empty value yields. The same holds
					// for the other date fields.
					createdTime = Util.ParseDateTime(str);
				}				
				else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{					
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						// bool.Parse accepts only true or false, ignoring case and surrounding
						// whitespace. Any other text throws a FormatException out of Parse.
						hasAttachments = bool.Parse(str);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{	
					culture = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					reminderDueBy = Util.ParseDateTime(str);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						reminderIsSet = bool.Parse(str);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						reminderMinutesBeforeStart = int.Parse(str);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "ReferenceItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					referenceItemId = new ItemId(reader, "ReferenceItemId");
				}
				else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{					
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						isAssociated = bool.Parse(str);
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
					// ConversationId is read with the ItemId type, passing its own element name.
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
					string str = reader.ReadString();

					lastModifiedTime = Util.ParseDateTime(str);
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
					// PolicyTag and ArchiveTag share the RetentionTag type but are kept in
					// separate fields. ToCreateXml writes them back under these two names.
					retentionTag = new RetentionTag(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					archiveTag = new RetentionTag(reader);
				}	
				else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();
                    retentionDate = Util.ParseDateTime(str);
				}	
				else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					preview = reader.ReadString();
				}	
				else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						// NextPredictedAction and GroupingAction are both parsed by
						// ParsePredictedMessageAction.
						nextPredictedAction = EnumUtil.ParsePredictedMessageAction(str);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						groupingAction = EnumUtil.ParsePredictedMessageAction(str);
					}
				}	
				else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						blockStatus = bool.Parse(str);
					}
				}	
				else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						hasBlockedImages = bool.Parse(str);
					}
				}	
				else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					textBody = new Body(reader, "TextBody");
				}
				else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						iconIndex = EnumUtil.ParseIconIndex(str);
					}
				}				
				else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Every ExtendedProperty child is added to extendedProperties whatever its
					// path. Only a PropertyTag path is also checked against the MAPI tags below.
					ExtendedProperty property = new ExtendedProperty(reader);	

					if (property.PropertyPath is PropertyTag)
					{
						PropertyTag tempPropertyTag = (PropertyTag)property.PropertyPath;
						// A match needs both the tag and the type to equal the constant's. The
						// same tag with a different type is kept only in the list.
						if (tempPropertyTag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && tempPropertyTag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
						{
							displayName = property.Value;
						}
						else if (tempPropertyTag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && tempPropertyTag.Type == MapiPropertyTag.PR_ENTRYID.Type)
						{
							entryId = property.Value;
						}
						else if (tempPropertyTag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && tempPropertyTag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
						{
							searchKey = property.Value;
						}
						else if (tempPropertyTag.Tag == MapiPropertyTag.PR_HTML.Tag && tempPropertyTag.Type == MapiPropertyTag.PR_HTML.Type)
						{
							// If an HTML Body has already been read, its text is used and the
							// property value is ignored. This depends on Body coming before the
							// ExtendedProperty in the stream; otherwise the base64 path runs.
							if (body != null && body.Type == BodyType.HTML)
							{
								bodyHtmlText = body.Text;
							}
							else
							{
								string htmlStr = property.Value;
								if (htmlStr != null && htmlStr.Length > 0)
								{
									// The value is base64 text decoded as UTF-8, so PGI+ becomes
									// <b>. Malformed base64 throws a FormatException out of Parse.
									byte[] bytes = System.Convert.FromBase64String(htmlStr);
									bodyHtmlText = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
								}
							}
						}							
						else if (tempPropertyTag.Tag == MapiPropertyTag.PR_BODY.Tag && tempPropertyTag.Type == MapiPropertyTag.PR_BODY.Type)
						{
							bodyPlainText = property.Value;
						}	
						else if (tempPropertyTag.Tag == MapiPropertyTag.PR_COMMENT.Tag && tempPropertyTag.Type == MapiPropertyTag.PR_COMMENT.Type)
						{
							comment = property.Value;
						}	
					}

					extendedProperties.Add(property);
				}

				// The exit test runs after the child checks on the same node. An empty
				// <t:AcceptSharingInvitation/> therefore ends the loop on its first pass.
				if (reader.LocalName == "AcceptSharingInvitation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}
        
		/// <summary>
		/// The t: prefix is not declared here, so the enclosing request must bind it. Subject, item
		/// class and categories are escaped with Util.EncodeEscapeCharacters.
		/// </summary>
		internal override string ToCreateXml()
		{	
			string retVal = "<t:AcceptSharingInvitation>";
			
			if (itemClass != null)
			{			
				retVal += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";		
			}
	
			if (subject != null)
			{			
				retVal += "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";				
			}
			
			if (sensitivity != Sensitivity.None)
			{ 
				retVal += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
			}
				
			if (body != null)
			{ 
				retVal += body.ToXml();
			}

			// The Categories wrapper is written when the list has entries, but null entries are
			// skipped. A list holding only nulls therefore yields an empty Categories element.
			if (categories.Count > 0)
			{
				retVal += "<t:Categories>";

				for (int i = 0; i < categories.Count; i++)
				{
					if (categories[i] != null)
					{
						retVal += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
					}
				}

				retVal += "</t:Categories>";			
			}

			// Importance.None means unset and emits nothing, like Sensitivity.None above.
			if (importance != Importance.None)
			{			
				retVal += "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
			}
	
			// displayName and comment are written as extended properties keyed by PR_DISPLAY_NAME
			// and PR_COMMENT, mirroring how Parse picked them out of ExtendedProperty children.
			if (displayName != null)
			{			
				ExtendedProperty displayNameProperty = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
				retVal += displayNameProperty.ToString();
			}

			if (comment != null)
			{			
				ExtendedProperty commentProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
				retVal += commentProperty.ToString();
			}

			if (referenceItemId != null)
			{
				retVal += referenceItemId.ToXml("t:ReferenceItemId");
			}

			// Stored extended properties follow the reference ID and are rendered by
			// ExtendedProperty.ToString.
			for (int i = 0; i < extendedProperties.Count; i++)
			{
				retVal += extendedProperties[i].ToString();
			}

			if (flag != null)
			{
				retVal += flag.ToXml();
			}

			if (retentionTag != null)
			{
				// PolicyTag and ArchiveTag are passed without a t: prefix, so RetentionTag.ToXml
				// decides the final markup.
				retVal += retentionTag.ToXml("PolicyTag");
			}

			if (archiveTag != null)
			{
				retVal += archiveTag.ToXml("ArchiveTag");
			}

            // DateTime.MinValue means unset, so only a later date is written. ToUniversalTime
            // treats a value of Kind Unspecified as local time. The invariant format keeps
            // milliseconds and a Z suffix, ending for example in T14:05:09.250Z.
            if (retentionDate > DateTime.MinValue)
            {
                retVal += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

			retVal += "</t:AcceptSharingInvitation>";
				
			return retVal;
		}
	}
}
