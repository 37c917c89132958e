/*
 * Holds one Exchange item's fields, filled either by public constructors and setters for items the
 * caller builds, or by an internal constructor that walks an XmlTextReader through an Item element
 * in the Types namespace. Parse dispatches on each child element's local name and leaves any field
 * it doesn't meet at its default. It routes ExtendedProperty elements both into named fields
 * (display name, HTML and plain body, journal and note values) and into the extendedProperties
 * list. ToCreateXml goes the other way, concatenating the settable fields into a t:Item XML
 * string. BodyRtf wraps raw RTF in a header before storing it in rtfCompressed, and decompresses
 * that field on read.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Within this class, fields whose property has only a getter are assigned only by Parse, so on
	/// a locally built item they keep their defaults.
	/// </summary>
	public class Item 
	{
		internal ItemId                 itemId;
		internal FolderId               parentId;
		internal string                 itemClass;
		internal string                 subject;
		internal MimeContent            mimeContent;
		/// <summary>
		/// None means not set: ToCreateXml leaves Sensitivity out when it is None, and Parse
		/// replaces it only when the element has text.
		/// </summary>
		internal Sensitivity            sensitivity = Sensitivity.None;
		internal Body                   body;
		/// <summary>
		/// Filled by Parse from FileAttachment and ItemAttachment children; the Attachments getter
		/// returns this same list instance.
		/// </summary>
		internal IList<AttachmentInfo>  attachments = new List<AttachmentInfo>();
		internal int                    size;
		internal IList<string>          categories = new List<string>();
		internal Importance             importance = Importance.None;
		internal DateTime               createdTime;
		internal bool                   hasAttachments;
		internal string                 culture;
		internal DateTime               reminderDueBy;
		internal bool                   reminderIsSet;
		/// <summary>
		/// -1 is the value left when no ReminderMinutesBeforeStart element with text has been
		/// parsed.
		/// </summary>
		internal int                    reminderMinutesBeforeStart = -1;
		internal EffectiveRights        effectiveRights;
		internal string                 displayName;
		internal string                 entryId;
		internal string                 lastModifierName;
		internal DateTime               lastModifiedTime;
		internal string                 searchKey;
		/// <summary>
		/// Set by Parse from the PR_HTML extended property, or from Body when Body was already
		/// parsed as HTML.
		/// </summary>
		internal string                 bodyHtmlText;
		internal string                 bodyPlainText;
		internal bool                   isHidden;
		internal bool                   isAssociated;
		internal string                 webClientReadFormQueryString;
		internal string                 webClientEditFormQueryString;
		internal ItemId                 conversationId;
		internal string                 storeEntryId;
		internal Body                   uniqueBody;
		internal string                 comment;
		internal byte[]                 rtfCompressed;
		internal IconIndex              iconIndex = IconIndex.None;
		internal Flag                   flag;
		internal string                 instanceKey;
		internal RetentionTag           retentionTag;
		internal RetentionTag           archiveTag;
		internal DateTime               retentionDate;
		internal string                 preview;
		internal PredictedMessageAction nextPredictedAction;
		internal PredictedMessageAction groupingAction;
		internal bool                   blockStatus;
		internal bool                   hasBlockedImages;
		internal Body                   textBody;
		internal EntityExtractionResult entityExtractionResult;

		/// <summary>
		/// The journal fields are filled only from extended properties that Parse matches by id,
		/// property set and type; no public property exposes them here.
		/// </summary>
		internal DateTime               journalStartTime;
		internal DateTime               journalEndTime;
		internal string                 journalType;
		internal string                 journalTypeDescription;
		internal int                    journalDuration;
		internal bool                   journalIsPrivate;
		internal IList<string>          journalCompanies = new List<string>();
		internal IList<string>          journalContacts = new List<string>();
		internal DateTime               journalCommonStartTime;
		internal DateTime               journalCommonEndTime;

		/// <summary>
		/// The note fields likewise come only from extended properties in Parse; noteIconColor is
		/// derived from PR_ACTION rather than from a note property set.
		/// </summary>
		internal int                    noteWidth;
		internal int                    noteHeight;
		internal NoteColor              noteColor = NoteColor.None;
		internal IList<string>          noteContacts = new List<string>();
		internal int                    noteLeft;
		internal int                    noteTop;
		internal NoteColor              noteIconColor = NoteColor.None;

		/// <summary>
		/// Receives every parsed ExtendedProperty, including those also copied into named fields,
		/// and is written back in full by ToCreateXml.
		/// </summary>
		internal ExtendedPropertyList   extendedProperties = new ExtendedPropertyList();

		public Item()
		{
		}

		public Item(string subject)
		{
			this.subject = subject;
		}

		public Item(string subject, string itemClass)
		{
			this.subject = subject;
			this.itemClass = itemClass;
		}

		public Item(MimeContent mimeContent)
		{
			this.mimeContent = mimeContent;
		}

		/// <summary>
		/// The reader must be on or inside the Item element, since Parse stops only at Item's end
		/// tag or at an empty Item element.
		/// </summary>
		internal Item(XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Each branch consumes its element (through ReadString or a child constructor), then the
		/// shared check at the bottom decides whether Item has ended; otherwise Read advances one
		/// node. Elements that match no branch are stepped over node by node and their text is
		/// ignored.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{
			while (true)
			{
				if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == Namespace.Types) 
				{
					itemId = new ItemId(reader, "ItemId");
				}
				else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == Namespace.Types) 
				{
					parentId = new FolderId(reader, "ParentFolderId");
				}
				else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == Namespace.Types)
				{
					itemClass = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == Namespace.Types) 
				{
					subject = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == Namespace.Types)
				{
					// MimeContent keeps the element's text as read; no decoding happens here.
					mimeContent = new MimeContent(reader.ReadString());
				}
				else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == Namespace.Types) 
				{
					// Empty text leaves the default None in place, so an empty element is never
					// passed to EnumUtil; the same guard is used for the other enum, number and
					// bool elements below.
					string tmpSensitivity = reader.ReadString();

					if (tmpSensitivity != null && tmpSensitivity.Length > 0)
					{
						sensitivity = EnumUtil.ParseSensitivity(tmpSensitivity);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == Namespace.Types) 
				{
					body = new Body(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == Namespace.Types) 
				{
					// Reads attachment children until Attachments' end tag; an empty Attachments
					// element is caught by IsEmptyElement on the first pass and leaves the list
					// empty. Children of any other name are skipped.
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == Namespace.Types)
						{
							FileAttachmentInfo fileAttachment = new FileAttachmentInfo(reader);
							attachments.Add(fileAttachment);
						}
						else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == Namespace.Types)
						{
							ItemAttachmentInfo itemAttachment = new ItemAttachmentInfo(reader);
							attachments.Add(itemAttachment);
						}

						if (reader.LocalName == "Attachments" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == Namespace.Types) 
				{
					string tmpSize = reader.ReadString();

					if (tmpSize != null && tmpSize.Length > 0)
					{
						// int.Parse throws on non-numeric text; only empty text is guarded
						// against.
						size = int.Parse(tmpSize);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == Namespace.Types) 
				{
					// Collects each String child in document order; duplicates are kept as
					// separate entries.
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Namespace.Types) 
						{
							string category = reader.ReadString();
							categories.Add(category);
						}

						if (reader.LocalName == "Categories" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == Namespace.Types) 
				{
					string tmpImportance =  reader.ReadString();

					if (tmpImportance != null && tmpImportance.Length > 0)
					{
						importance = EnumUtil.ParseImportance(tmpImportance);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == Namespace.Types) 
				{
					string tmpCreatedTime = reader.ReadString();
					// Unlike the enum and number fields, the date text is passed to
					// Util.ParseDateTime without an empty-text check.
					createdTime = Util.ParseDateTime(tmpCreatedTime);
				}
				else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == Namespace.Types) 
				{
					string tmpHasAttachments = reader.ReadString();

					if (tmpHasAttachments != null && tmpHasAttachments.Length > 0)
					{
						// bool.Parse accepts "true" or "false" in any letter case and throws on
						// anything else.
						hasAttachments = bool.Parse(tmpHasAttachments);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == Namespace.Types)
				{
					culture = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == Namespace.Types) 
				{
					string tmpReminderDueBy = reader.ReadString();
					reminderDueBy = Util.ParseDateTime(tmpReminderDueBy);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == Namespace.Types) 
				{
					string tmpReminderIsSet = reader.ReadString();

					if (tmpReminderIsSet != null && tmpReminderIsSet.Length > 0)
					{
						reminderIsSet = bool.Parse(tmpReminderIsSet);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == Namespace.Types)
				{
					string tmpReminderMinutesBeforeStart = reader.ReadString();

					if (tmpReminderMinutesBeforeStart != null && tmpReminderMinutesBeforeStart.Length > 0)
					{
						reminderMinutesBeforeStart = int.Parse(tmpReminderMinutesBeforeStart);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == Namespace.Types) 
				{
					string tmpIsAssociated = reader.ReadString();

					if (tmpIsAssociated != null && tmpIsAssociated.Length > 0)
					{
						isAssociated = bool.Parse(tmpIsAssociated);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == Namespace.Types) 
				{
					webClientEditFormQueryString = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == Namespace.Types) 
				{
					webClientReadFormQueryString = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == Namespace.Types)
				{
					// ConversationId is read with the same ItemId parser, given the element name
					// that closes it.
					conversationId = new ItemId(reader, "ConversationId");
				}
				else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == Namespace.Types)
				{
					storeEntryId = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == Namespace.Types)
				{
					// The second argument names the element Body stops at; the plain Body element
					// above uses the constructor without it.
					uniqueBody = new Body(reader, "UniqueBody");
				}
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == Namespace.Types) 
				{
					effectiveRights = new EffectiveRights(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == Namespace.Types) 
				{
					lastModifierName = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == Namespace.Types) 
				{
					string tmpLastModifiedTime = reader.ReadString();
					lastModifiedTime = Util.ParseDateTime(tmpLastModifiedTime);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Flag" && reader.NamespaceURI == Namespace.Types) 
				{
					flag = new Flag(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == Namespace.Types)
				{
					instanceKey = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == Namespace.Types)
				{
					// The PolicyTag element fills retentionTag, and ToCreateXml writes it back
					// under the same PolicyTag name.
					retentionTag = new RetentionTag(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == Namespace.Types)
				{
					archiveTag = new RetentionTag(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == Namespace.Types)
				{
					string tmpRetentionDate = reader.ReadString();
					retentionDate = Util.ParseDateTime(tmpRetentionDate);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == Namespace.Types)
				{
					preview = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == Namespace.Types)
				{
					string tmpNextPredictedAction = reader.ReadString();

					if (tmpNextPredictedAction != null && tmpNextPredictedAction.Length > 0)
					{
						// NextPredictedAction and GroupingAction share one EnumUtil parser and one
						// PredictedMessageAction type.
						nextPredictedAction = EnumUtil.ParsePredictedMessageAction(tmpNextPredictedAction);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == Namespace.Types)
				{
					string tmpGroupingAction = reader.ReadString();

					if (tmpGroupingAction != null && tmpGroupingAction.Length > 0)
					{
						groupingAction = EnumUtil.ParsePredictedMessageAction(tmpGroupingAction);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == Namespace.Types)
				{
					string tmpBlockStatus = reader.ReadString();

					if (tmpBlockStatus != null && tmpBlockStatus.Length > 0)
					{
						blockStatus = bool.Parse(tmpBlockStatus);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == Namespace.Types)
				{
					string tmpHasBlockedImages = reader.ReadString();

					if (tmpHasBlockedImages != null && tmpHasBlockedImages.Length > 0)
					{
						hasBlockedImages = bool.Parse(tmpHasBlockedImages);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == Namespace.Types) 
				{
					textBody = new Body(reader, "TextBody");
				}
				else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == Namespace.Types)
				{
					string tmpIconIndex = reader.ReadString();

					if (tmpIconIndex != null && tmpIconIndex.Length > 0)
					{
						iconIndex = EnumUtil.ParseIconIndex(tmpIconIndex);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "EntityExtractionResult" && reader.NamespaceURI == Namespace.Types) 
				{
					entityExtractionResult = new EntityExtractionResult(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == Namespace.Types) 
				{
					// Each ExtendedProperty is parsed once, then matched by the kind of its
					// PropertyPath: PropertyTag against MapiPropertyTag constants, PropertyId
					// against StandardPropertySet.Common ids, and CustomPropertyId against ids in
					// string-named sets. Every path falls through to the list add at the end.
					ExtendedProperty property = new ExtendedProperty(reader);

					if (property.PropertyPath is PropertyTag)
					{
						PropertyTag tag = (PropertyTag)property.PropertyPath;

						// A tag matches only when both its tag number and its type equal the
						// MapiPropertyTag constant.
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
						else if (tag.Tag == MapiPropertyTag.PR_HTML.Tag && tag.Type == MapiPropertyTag.PR_HTML.Type)
						{
							// Depends on element order: if Body came earlier and is HTML, its text
							// is used and this property's value is ignored; if Body comes later or
							// isn't HTML, the value is Base64-decoded and read as UTF-8. Example:
							// the value "PGI+" decodes to the three bytes of "<b>".
							if (body != null && body.Type == BodyType.HTML)
							{
								bodyHtmlText = body.Text;
							}
							else
							{
								string value = property.Value;
								
								if (value != null && value.Length > 0)
								{
									// Convert.FromBase64String throws FormatException when the
									// value isn't valid Base64.
									byte[] html = Convert.FromBase64String(value);
									bodyHtmlText = Encoding.UTF8.GetString(html, 0, html.Length);
								}
							}
						}
						else if (tag.Tag == MapiPropertyTag.PR_BODY.Tag && tag.Type == MapiPropertyTag.PR_BODY.Type)
						{
							bodyPlainText = property.Value;
						}
						else if (tag.Tag == MapiPropertyTag.PR_COMMENT.Tag && tag.Type == MapiPropertyTag.PR_COMMENT.Type)
						{
							comment = property.Value;
						}
						else if (tag.Tag == MapiPropertyTag.PR_ACTION.Tag && tag.Type == MapiPropertyTag.PR_ACTION.Type)
						{
							if (property.Value != null && property.Value.Length > 0)
							{
                                // The stored number is shifted down by 768 before mapping to a
                                // NoteColor: a value of "771" becomes 3 and reaches
                                // EnumUtil.ParseNoteColor as "3".
                                int noteStandardColor = int.Parse(property.Value);
                                noteStandardColor -= 768;
                                noteIconColor = EnumUtil.ParseNoteColor(noteStandardColor.ToString());
                            }
						}
					}
					else if (property.PropertyPath is PropertyId)
					{
						PropertyId propertyId = (PropertyId)property.PropertyPath;

						// The type must match as well as the id and set, so the same id with
						// another type is kept only in extendedProperties.
						if (propertyId.Id == 0x8539 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.StringArray)
						{
							// Values carries the multi-valued form; each entry is appended, so
							// repeated properties accumulate in the list.
							if (property.Values != null)
							{
								for (int i = 0; i < property.Values.Count; i++)
								{
									journalCompanies.Add(property.Values[i]);
								}
							}
						}
						else if (propertyId.Id == 0x853A && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.StringArray)
						{
							if (property.Values != null)
							{
								for (int i = 0; i < property.Values.Count; i++)
								{
									journalContacts.Add(property.Values[i]);
								}
							}
						}
						else if (propertyId.Id == 0x8506 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
						{
							if (property.Value != null && property.Value.Length > 0)
							{
								journalIsPrivate = bool.Parse(property.Value);
							}
						}
						else if (propertyId.Id == 0x8516 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
						{
							// No empty-text check before ParseDateTime here, unlike the Boolean
							// branch above.
							journalCommonStartTime = Util.ParseDateTime(property.Value);
						}
						else if (propertyId.Id == 0x8517 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
						{
							journalCommonEndTime = Util.ParseDateTime(property.Value);
						}
					}
					else if (property.PropertyPath is CustomPropertyId)
					{
						CustomPropertyId propertyId = (CustomPropertyId)property.PropertyPath;

						// Property sets are compared as exact, case-sensitive strings, so set text
						// with different letter case won't match.
						if (propertyId.Id == 0x8706 && propertyId.Set == "0006200a-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.SystemTime)
						{
							journalStartTime = Util.ParseDateTime(property.Value);
						}
						else if (propertyId.Id == 0x8708 && propertyId.Set == "0006200a-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.SystemTime)
						{
							journalEndTime = Util.ParseDateTime(property.Value);
						}
						else if (propertyId.Id == 0x8700 && propertyId.Set == "0006200a-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.String)
						{
							journalType = property.Value;
						}
						else if (propertyId.Id == 0x8712 && propertyId.Set == "0006200a-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.String)
						{
							journalTypeDescription = property.Value;
						}
						else if (propertyId.Id == 0x8707 && propertyId.Set == "0006200a-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.Integer)
						{
							if (property.Value != null && property.Value.Length > 0)
							{
								journalDuration = int.Parse(property.Value);
							}
						}
                        else if (propertyId.Id == 0x8B02 && propertyId.Set == "0006200e-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                noteWidth = int.Parse(property.Value);
                            }
                        }
                        else if (propertyId.Id == 0x8B03 && propertyId.Set == "0006200e-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                noteHeight = int.Parse(property.Value);
                            }
                        }
                        else if (propertyId.Id == 0x8B04 && propertyId.Set == "0006200e-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                noteLeft = int.Parse(property.Value);
                            }
                        }
                        else if (propertyId.Id == 0x8B05 && propertyId.Set == "0006200e-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                noteTop = int.Parse(property.Value);
                            }
                        }
                        else if (propertyId.Id == 0x8B00 && propertyId.Set == "0006200e-0000-0000-c000-000000000046" && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                // Unlike PR_ACTION above, this color value goes to ParseNoteColor
                                // without the 768 shift.
                                noteColor = EnumUtil.ParseNoteColor(property.Value);
                            }
                        }
                    }

					// Added after matching, so a recognized property appears both in its named
					// field and in this list.
					extendedProperties.Add(property);
				}
				
				// Checked after every branch, including when none matched; IsEmptyElement covers a
				// self-closing Item, which has no end tag to wait for.
				if (reader.LocalName == "Item" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				reader.Read();
			}
		}
	
		/// <summary>
		/// Concatenates the element in a fixed order, omitting null references, None enums, an
		/// empty category list and an unset retention date. Text values go through
		/// Util.EncodeEscapeCharacters before insertion. Only settable fields are written;
		/// server-set fields such as ItemId are not. Subclasses can override it to emit their own
		/// element.
		/// </summary>
		internal virtual string ToCreateXml()
		{
			string xmlString = "<t:Item>";

			if (mimeContent != null)
			{
				xmlString += mimeContent.ToXml();
			}

			if (itemClass != null)
			{
				xmlString += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
			}

			if (subject != null)
			{
				xmlString += "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
			}

			if (sensitivity != Sensitivity.None)
			{
				xmlString += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
			}

			if (body != null)
			{
				xmlString += body.ToXml();
			}

			if (categories.Count > 0)
			{
				xmlString += "<t:Categories>";

				for (int i = 0; i < categories.Count; i++)
				{
					// Null entries are skipped, so a list holding only nulls still yields an empty
					// Categories element.
					if (categories[i] != null)
					{
						xmlString += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
					}
				}

				xmlString += "</t:Categories>";
			}

			if (importance != Importance.None)
			{
				xmlString += "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
			}

			// displayName and comment are sent as MAPI extended properties rather than as elements
			// of their own.
			if (displayName != null)
			{
				ExtendedProperty property = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
				xmlString += property.ToString();
			}

			if (comment != null)
			{
				ExtendedProperty property = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
				xmlString += property.ToString();
			}

			// Written in list order, after the two tag properties above.
			for (int i = 0; i < extendedProperties.Count; i++)
			{
				xmlString += extendedProperties[i].ToString();
			}

			if (flag != null)
			{
				xmlString += flag.ToXml();
			}

			if(retentionTag != null)
			{
				xmlString += retentionTag.ToXml("PolicyTag");
			}

			if (archiveTag != null)
			{
				xmlString += archiveTag.ToXml("ArchiveTag");
			}

			// DateTime.MinValue, the field default, means unset. Example: 13:30 local time at
			// UTC+1 is written with the time part 12:30:00.000Z.
			if (retentionDate.CompareTo(DateTime.MinValue) > 0)
			{
				xmlString += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:RetentionDate>";
			}

			xmlString += "</t:Item>";

			return xmlString;
		}

		/// <summary>
		/// Returns the subject when set; otherwise the default Object.ToString, which gives the
		/// type name.
		/// </summary>
		public override string ToString()
		{
			if (subject != null)
			{
				return subject;
			}

			return base.ToString();
		}

		public ItemId ItemId
		{
			get
			{
				return itemId;
			}
		}

		public FolderId ParentId
		{
			get
			{
				return parentId;
			}
		}

		public string ItemClass
		{
			get
			{
				return itemClass;
			}
			set
			{
				itemClass = value;
			}
		}

		public string Subject
		{
			get
			{
				return subject;
			}
			set
			{
				subject = value;
			}
		}

		public MimeContent MimeContent
		{
			get
			{
				return mimeContent;
			}
			set
			{
				mimeContent = value;
			}
		}

		public Sensitivity Sensitivity 
		{
			get
			{
				return sensitivity;
			}
			set
			{
				sensitivity = value;
			}
		}

		public Body Body
		{
			get
			{
				return body;
			}
			set
			{
				body = value;
			}
		}

		/// <summary>
		/// Raw stored bytes in header-plus-data form; BodyRtf reads and writes through this same
		/// field.
		/// </summary>
		public byte[] RtfCompressed
		{
			get
			{
				return rtfCompressed;
			}
			set
			{
				rtfCompressed = value;
			}
		}

		public byte[] BodyRtf
		{
			get
			{
				// Anything 16 bytes or shorter yields null instead of being handed to
				// Util.DecompressRtfBody.
				if (rtfCompressed != null && rtfCompressed.Length > 16)
				{
					return Util.DecompressRtfBody(rtfCompressed);
				}

				return null;
			}
			set
			{
				if (value != null)
				{
					// Stores the raw RTF behind a header: value.Length + 12, then the raw length,
					// a fixed int, and a CRC over the raw bytes; the payload follows uncompressed.
					// Example: 100 bytes of RTF give a first field of 112 and a second of 100.
					using (MemoryStream stream = new MemoryStream(value.Length))
					{
						BinaryWriter writer = new BinaryWriter(stream);

						// The uint casts make BinaryWriter write both length fields as 4-byte
						// little-endian values.
						writer.Write((uint)(value.Length + 12));
						writer.Write((uint)value.Length);
						writer.Write(1095517517);

						Crc crc = new Crc();
						crc.Update(value, 0, value.Length);

						writer.Write(crc.Value);

						writer.Write(value);

						rtfCompressed = new byte[stream.Length];
						// GetBuffer can return a buffer longer than the written data, so only
						// stream.Length bytes are copied.
						Array.Copy(stream.GetBuffer(), 0, rtfCompressed, 0, rtfCompressed.Length);
					}
				}
				else
				{
					// Null clears the stored bytes, which also makes the getter return null.
					rtfCompressed = null;
				}
			}
		}

		public DateTime ReminderDueBy
		{
			get
			{
				return reminderDueBy;
			}
			set
			{
				reminderDueBy = value;
			}
		}

		public bool ReminderIsSet
		{
			get
			{
				return reminderIsSet;
			}
			set
			{
				reminderIsSet = value;
			}
		}

		/// <summary>
		/// Returns -1 when the value was never set or parsed.
		/// </summary>
		public int ReminderMinutesBeforeStart
		{
			get
			{
				return reminderMinutesBeforeStart;
			}
			set
			{
				reminderMinutesBeforeStart = value;
			}
		}

		/// <summary>
		/// Returns the live list, so callers' changes stay on the item; ToCreateXml does not write
		/// attachments.
		/// </summary>
		public IList<AttachmentInfo> Attachments
		{
			get
			{
				return attachments;
			}
		}

		public int Size 
		{
			get
			{
				return size;
			}
		}

		/// <summary>
		/// Live list: adding to it is how categories are set, and ToCreateXml writes its non-null
		/// entries.
		/// </summary>
		public IList<string> Categories 
		{
			get
			{
				return categories;
			}
		}

		public Importance Importance 
		{
			get
			{
				return importance;
			}
			set
			{
				importance = value;
			}
		}

		public DateTime CreatedTime 
		{
			get
			{
				return createdTime;
			}
		}

		public bool HasAttachments 
		{
			get
			{
				return hasAttachments;
			}
		}
		
		public string Culture
		{
			get
			{
				return culture;
			}
		}

		public EffectiveRights EffectiveRights
		{
			get
			{
				return effectiveRights;
			}
            set
            {
                effectiveRights = value;
            }
		}

		/// <summary>
		/// When not null, ToCreateXml adds a PR_DISPLAY_NAME extended property carrying this value.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				displayName = value;
			}
		}

		public string EntryId
		{
			get
			{
				return entryId;
			}
		}

		public string LastModifierName
		{
			get
			{
				return lastModifierName;
			}
		}

		public DateTime LastModifiedTime
		{
			get
			{
				return lastModifiedTime;
			}
		}

		public string SearchKey
		{
			get
			{
				return searchKey;
			}
		}

		/// <summary>
		/// Null unless Parse met a PR_HTML extended property.
		/// </summary>
		public string BodyHtmlText
		{
			get
			{
				return bodyHtmlText;
			}
		}

		/// <summary>
		/// Null unless Parse met a PR_BODY extended property.
		/// </summary>
		public string BodyPlainText
		{
			get
			{
				return bodyPlainText;
			}
		}

		/// <summary>
		/// isHidden is neither assigned by Parse nor written by ToCreateXml; only this setter
		/// changes it.
		/// </summary>
		public bool IsHidden
		{
			get
			{
				return isHidden;
			}
			set
			{
				isHidden = value;
			}
		}

		public bool IsAssociated
		{
			get
			{
				return isAssociated;
			}
		}

		public string WebClientReadFormQueryString
		{
			get
			{
				return webClientReadFormQueryString;
			}
		}

		public string WebClientEditFormQueryString
		{
			get
			{
				return webClientEditFormQueryString;
			}
		}

		public ItemId ConversationId
		{
			get
			{
				return conversationId;
			}
		}

		public string StoreEntryId
		{
			get
			{
				return storeEntryId;
			}
		}

		public Body UniqueBody
		{
			get
			{
				return uniqueBody;
			}
		}

		/// <summary>
		/// When not null, ToCreateXml adds a PR_COMMENT extended property carrying this value.
		/// </summary>
		public string Comment
		{
			get
			{
				return comment;
			}
			set
			{
				comment = value;
			}
		}
		
		public Flag Flag
		{
			get
			{
				return flag;
			}
			set
			{
				flag = value;
			}
		}

		public string InstanceKey
		{
			get
			{
				return instanceKey;
			}
		}

		public RetentionTag RetentionTag
		{
			get
			{
				return retentionTag;
			}
			set
			{
				retentionTag = value;
			}
		}

		public RetentionTag ArchiveTag
		{
			get
			{
				return archiveTag;
			}
			set
			{
				archiveTag = value;
			}
		}

		/// <summary>
		/// Leaving it at DateTime.MinValue keeps RetentionDate out of ToCreateXml.
		/// </summary>
		public DateTime RetentionDate
		{
			get
			{
				return retentionDate;
			}
			set
			{
				retentionDate = value;
			}
		}

		public string Preview
		{
			get
			{
				return preview;
			}
		}

		public PredictedMessageAction NextPredictedAction
		{
			get
			{
				return nextPredictedAction;
			}
		}

		public PredictedMessageAction GroupingAction
		{
			get
			{
				return groupingAction;
			}
		}

		public bool BlockStatus
		{
			get
			{
				return blockStatus;
			}
		}

		public bool HasBlockedImages
		{
			get
			{
				return hasBlockedImages;
			}
		}

		public Body TextBody
		{
			get
			{
				return textBody;
			}
		}

		public IconIndex IconIndex
		{
			get
			{
				return iconIndex;
			}
		}

		public EntityExtractionResult EntityExtractionResult
		{
			get
			{
				return entityExtractionResult;
			}
		}

		/// <summary>
		/// Live list; entries added here are written by ToCreateXml along with any that were
		/// parsed.
		/// </summary>
		public ExtendedPropertyList ExtendedProperties
		{
			get
			{
				return extendedProperties;
			}
		}
	}
}
