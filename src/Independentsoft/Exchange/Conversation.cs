/*
 * Builds a read-only snapshot of one conversation from an XML stream. The internal constructor
 * hands an XmlTextReader to Parse, which walks the nodes one at a time. It matches start elements
 * in the types namespace by local name, storing scalar values in fields or appending child values
 * to lists, until it reaches the end of the Conversation element. Most values come in pairs, a
 * plain one and a Global one, which are read the same way from elements with and without the
 * Global prefix. The public constructor leaves every field at its default, and the properties only
 * expose what Parse stored.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents conversation. 
	/// </summary>
	public class Conversation
	{
		/// <summary>
		/// Stays null unless a ConversationId element is read. It is then filled directly from the
		/// Id and ChangeKey attributes rather than through an ItemId reader constructor.
		/// </summary>
		private ItemId id;
		private string topic;
		/// <summary>
		/// Each DateTime field keeps default(DateTime), which is DateTime.MinValue, when its
		/// element is absent.
		/// </summary>
		private DateTime lastDeliveryTime;
		private DateTime globalLastDeliveryTime;
		/// <summary>
		/// These two fields have no initializer, so they keep the enum's zero value unless a
		/// non-empty FlagStatus or GlobalFlagStatus element is parsed.
		/// </summary>
		private FlagStatus flagStatus;
		private FlagStatus globalFlagStatus;
		private bool hasAttachments;
		private bool globalHasAttachments;
		/// <summary>
		/// Every list field is created here and is never reassigned, so the list properties never
		/// return null. Parse only appends to the lists, in document order.
		/// </summary>
		private IList<string> uniqueRecipients = new List<string>();
		private IList<string> globalUniqueRecipients = new List<string>();
		private IList<string> uniqueUnreadSenders = new List<string>();
		private IList<string> globalUniqueUnreadSenders = new List<string>();
		private IList<string> uniqueSenders = new List<string>();
		private IList<string> globalUniqueSenders = new List<string>();
		private IList<string> categories = new List<string>();
		private IList<string> globalCategories = new List<string>();
		/// <summary>
		/// The counts and sizes start at -1 so a caller can tell a missing or empty element from a
		/// real zero. Parse overwrites them only when the element has non-empty text.
		/// </summary>
		private int messageCount = -1;
		private int globalMessageCount = -1;
		private int unreadCount = -1;
		private int globalUnreadCount = -1;
		private int size = -1;
		private int globalSize = -1;
		private IList<string> itemClasses = new List<string>();
		private IList<string> globalItemClasses = new List<string>();
		/// <summary>
		/// Importance and IconIndex start at None and stay there when the element is missing or
		/// empty.
		/// </summary>
		private Importance importance = Independentsoft.Exchange.Importance.None;
		private Importance globalImportance = Independentsoft.Exchange.Importance.None;
		private IList<ItemId> itemIds = new List<ItemId>();
		private IList<ItemId> globalItemIds = new List<ItemId>();
		private DateTime lastModifiedTime;
		/// <summary>
		/// The plain string fields stay null when their element is missing. They become an empty
		/// string when the element is present but has no text.
		/// </summary>
		private string instanceKey;
		private string preview;
		/// <summary>
		/// Like the flag fields, the two predicted-action fields have no initializer and keep the
		/// enum's zero value unless non-empty text is parsed.
		/// </summary>
		private PredictedMessageAction nextPredictedAction;
		private PredictedMessageAction groupingAction;
		private IconIndex iconIndex = Independentsoft.Exchange.IconIndex.None;
		private IconIndex globalIconIndex = Independentsoft.Exchange.IconIndex.None;
		private IList<ItemId> draftItemIds = new List<ItemId>();

		/// <summary>
		/// Initializes a new instance of the Conversation class. 
		/// </summary>		
		public Conversation()
		{			
		}

		/// <summary>
		/// Expects the reader at or before the Conversation element. Parsing stops with the reader
		/// left on the closing or self-closing Conversation node, so the caller must read past it.
		/// </summary>
		internal Conversation(XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Each pass tests the current node against the known element names, and at most one branch
		/// runs. After that, the end-of-conversation check looks at whatever node the branch left
		/// the reader on, and only then does the loop call Read. Elements with other names fall
		/// through untouched and are skipped one node at a time.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{
			while(true)
			{								
				// Only attributes are read here, so the reader stays on the ConversationId start
				// element and the closing Read moves past it.
				if(reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					id = new ItemId();
					id.id = reader.GetAttribute("Id");
					id.changeKey = reader.GetAttribute("ChangeKey");
				}
				else if(reader.IsStartElement() && reader.LocalName == "ConversationTopic" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// ReadString returns the element's text and leaves the reader on its end tag.
					// An empty element gives an empty string, not null.
					topic = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "UniqueRecipients" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Collects the text of each String child. The exit test runs on the same node
					// as the String test. On entry it sees the list element itself, so a
					// self-closing list breaks at once with nothing added. For example, two String
					// children "a" and "b" yield ["a", "b"]. Repeated values are kept, because Add
					// does no deduplication.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							uniqueRecipients.Add(st);								
						}

						// Breaks on the list's own end tag, or on the list start element when it
						// is self-closing. The reader is left on that node for the outer
						// end-of-conversation check.
						if((reader.LocalName == "UniqueRecipients") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalUniqueRecipients" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Same collection pattern as UniqueRecipients, writing to the global list and
					// stopping on the GlobalUniqueRecipients boundary.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							globalUniqueRecipients.Add(st);								
						}

						if((reader.LocalName == "GlobalUniqueRecipients") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "UniqueUnreadSenders" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Same string-list pattern for the unread senders. Each list loop tests only
					// its own element name, so nested lists with other names would not end it.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							uniqueUnreadSenders.Add(st);								
						}

						if((reader.LocalName == "UniqueUnreadSenders") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalUniqueUnreadSenders" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							globalUniqueUnreadSenders.Add(st);								
						}

						if((reader.LocalName == "GlobalUniqueUnreadSenders") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "UniqueSenders" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Same string-list pattern, stopping on the UniqueSenders end tag or on an
					// empty UniqueSenders element.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							uniqueSenders.Add(st);								
						}

						if((reader.LocalName == "UniqueSenders") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalUniqueSenders" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							globalUniqueSenders.Add(st);								
						}

						if((reader.LocalName == "GlobalUniqueSenders") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "LastDeliveryTime" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Unlike LastModifiedTime below, this branch has no empty-text guard, so the
					// text is always passed to Util.ParseDateTime.
					String dateTime = reader.ReadString();
					lastDeliveryTime = Util.ParseDateTime(dateTime);					
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalLastDeliveryTime" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Same unguarded pattern as LastDeliveryTime, storing into the global field.
					String dateTime = reader.ReadString();
					globalLastDeliveryTime = Util.ParseDateTime(dateTime);					
				}
				else if(reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Category strings are appended as read. An empty String child adds an empty
					// string entry.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							categories.Add(st);								
						}

						if((reader.LocalName == "Categories") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalCategories" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							globalCategories.Add(st);								
						}

						if((reader.LocalName == "GlobalCategories") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "FlagStatus" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// The guard leaves the field at its default when the element is empty. Only
					// non-empty text reaches ParseFlagStatus2.
					String status = reader.ReadString();
					
					if (status != null && status.Length > 0)
					{										
						flagStatus = EnumUtil.ParseFlagStatus2(status);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalFlagStatus" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					String status = reader.ReadString();
					
					if (status != null && status.Length > 0)
					{										
						globalFlagStatus = EnumUtil.ParseFlagStatus2(status);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Boolean.Parse accepts "true" or "false" in any letter case, with surrounding
					// whitespace. Any other spelling, such as "1", throws FormatException and ends
					// parsing.
					String flag = reader.ReadString();
					
					if (flag != null && flag.Length > 0)
					{										
						hasAttachments = System.Boolean.Parse(flag);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalHasAttachments" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					String flag = reader.ReadString();
					
					if (flag != null && flag.Length > 0)
					{										
						globalHasAttachments = System.Boolean.Parse(flag);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "MessageCount" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Int32.Parse turns "12" into 12. Non-numeric text throws FormatException, and
					// values beyond the int range throw OverflowException. An empty element keeps
					// the -1 default.
					String messageCountValue = reader.ReadString();
					
					if (messageCountValue != null && messageCountValue.Length > 0)
					{										
						messageCount = System.Int32.Parse(messageCountValue);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalMessageCount" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					String messageCountValue = reader.ReadString();
					
					if (messageCountValue != null && messageCountValue.Length > 0)
					{										
						globalMessageCount = System.Int32.Parse(messageCountValue);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "UnreadCount" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Same guarded integer parse as MessageCount. The local variable name is
					// reused even though this is the unread count.
					String messageCountValue = reader.ReadString();
					
					if (messageCountValue != null && messageCountValue.Length > 0)
					{										
						unreadCount = System.Int32.Parse(messageCountValue);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalUnreadCount" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					String messageCountValue = reader.ReadString();
					
					if (messageCountValue != null && messageCountValue.Length > 0)
					{										
						globalUnreadCount = System.Int32.Parse(messageCountValue);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Size is held in an int, so a total above Int32.MaxValue throws
					// OverflowException here rather than being stored.
					String messageCountValue = reader.ReadString();
					
					if (messageCountValue != null && messageCountValue.Length > 0)
					{										
						size = System.Int32.Parse(messageCountValue);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalSize" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					String messageCountValue = reader.ReadString();
					
					if (messageCountValue != null && messageCountValue.Length > 0)
					{										
						globalSize = System.Int32.Parse(messageCountValue);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "ItemClasses" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Same string-list pattern, collecting item class strings into itemClasses.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							itemClasses.Add(st);								
						}

						if((reader.LocalName == "ItemClasses") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalItemClasses" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							String st = reader.ReadString();
							globalItemClasses.Add(st);								
						}

						if((reader.LocalName == "GlobalItemClasses") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Only non-empty text reaches ParseImportance. Otherwise Importance stays
					// None.
					String st = reader.ReadString();
					
					if (st != null && st.Length > 0)
					{										
						importance = EnumUtil.ParseImportance(st);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalImportance" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					String st = reader.ReadString();
					
					if (st != null && st.Length > 0)
					{										
						globalImportance = EnumUtil.ParseImportance(st);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "ItemIds" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Each child of the list is handed to the constructor for its element kind.
					// OccurrenceItemId and RecurringMasterItemId values are stored in the same
					// IList<ItemId>, so they must be assignable to ItemId. Child elements with any
					// other name are stepped over.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							// The ItemId constructor takes the reader at the child element. The
							// list's exit test then runs on whatever node that constructor leaves
							// the reader on.
							ItemId item = new ItemId(reader, "ItemId");
							itemIds.Add(item);
						}
						else if(reader.IsStartElement() && reader.LocalName == "OccurrenceItemId" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							OccurrenceItemId item = new OccurrenceItemId(reader);
							itemIds.Add(item);
						}
						else if(reader.IsStartElement() && reader.LocalName == "RecurringMasterItemId" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							RecurringMasterItemId item = new RecurringMasterItemId(reader);
							itemIds.Add(item);
						}

						if((reader.LocalName == "ItemIds") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalItemIds" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Same three-way dispatch as ItemIds, filling globalItemIds and stopping on
					// the GlobalItemIds boundary.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							ItemId item = new ItemId(reader, "ItemId");
							globalItemIds.Add(item);
						}
						else if(reader.IsStartElement() && reader.LocalName == "OccurrenceItemId" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							OccurrenceItemId item = new OccurrenceItemId(reader);
							globalItemIds.Add(item);
						}
						else if(reader.IsStartElement() && reader.LocalName == "RecurringMasterItemId" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							RecurringMasterItemId item = new RecurringMasterItemId(reader);
							globalItemIds.Add(item);
						}

						if((reader.LocalName == "GlobalItemIds") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					String st = reader.ReadString();
					
					// Guarded, unlike the delivery times: an empty LastModifiedTime element leaves
					// the field at DateTime.MinValue.
					if (st != null && st.Length > 0)
					{										
						lastModifiedTime = Util.ParseDateTime(st);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Stored as the raw element text with no conversion.
					instanceKey = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					preview = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Guarded like the other enum fields. The same parser is used for
					// GroupingAction below.
					String st = reader.ReadString();
					
					if (st != null && st.Length > 0)
					{										
						nextPredictedAction = EnumUtil.ParsePredictedMessageAction(st);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					String st = reader.ReadString();
					
					if (st != null && st.Length > 0)
					{										
						groupingAction = EnumUtil.ParsePredictedMessageAction(st);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Only non-empty text reaches ParseIconIndex. Otherwise the field stays None.
					String st = reader.ReadString();
					
					if (st != null && st.Length > 0)
					{										
						iconIndex = EnumUtil.ParseIconIndex(st);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "GlobalIconIndex" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					String st = reader.ReadString();
					
					if (st != null && st.Length > 0)
					{										
						globalIconIndex = EnumUtil.ParseIconIndex(st);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "DraftItemIds" && reader.NamespaceURI == Constants.TypesNamespace)
				{
					// Same three-way dispatch for draft identifiers, stopping on the DraftItemIds
					// end tag or an empty DraftItemIds element.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							ItemId item = new ItemId(reader, "ItemId");
							draftItemIds.Add(item);
						}
						else if(reader.IsStartElement() && reader.LocalName == "OccurrenceItemId" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							OccurrenceItemId item = new OccurrenceItemId(reader);
							draftItemIds.Add(item);
						}
						else if(reader.IsStartElement() && reader.LocalName == "RecurringMasterItemId" && reader.NamespaceURI == Constants.TypesNamespace)
						{
							RecurringMasterItemId item = new RecurringMasterItemId(reader);
							draftItemIds.Add(item);
						}

						if((reader.LocalName == "DraftItemIds") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					}
				}
				
				// Runs after every branch. It ends parsing on the Conversation end tag, or at once
				// on a self-closing Conversation element, in which case every field keeps its
				// default.
				if ((reader.LocalName == "Conversation") && reader.NamespaceURI == Constants.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				reader.Read();
			}
		}

		/// <summary>
		/// Gets conversation Id.
		/// </summary>
		public ItemId Id
		{
			// Null unless a ConversationId element was parsed. No property in this class has a
			// setter.
			get{ return id;}
		}

		/// <summary>
		/// Gets topic.
		/// </summary>
		public string Topic
		{
			get{ return topic;}
		}

		/// <summary>
		/// Gets unique recipients of messages, validated for uniqueness on the email address.
		/// </summary>
		public IList<string> UniqueRecipients
		{
			// Returns the stored list itself, so changes made by a caller alter this object's
			// state.
			get{ return uniqueRecipients;}
		}

		/// <summary>
		/// Gets global unique recipients of messages, validated for uniqueness on the email address.
		/// </summary>
		public IList<string> GlobalUniqueRecipients
		{
			get{ return globalUniqueRecipients;}
		}

		/// <summary>
		/// Gets unique senders of unread messages, validated for uniqueness on the email address.
		/// </summary>
		public IList<string> UniqueUnreadSenders
		{
			get{ return uniqueUnreadSenders;}
		}

		/// <summary>
		/// Gets global unique senders of unread messages, validated for uniqueness on the email address.
		/// </summary>
		public IList<string> GlobalUniqueUnreadSenders
		{
			get{ return globalUniqueUnreadSenders;}
		}

		/// <summary>
		/// Gets unique senders of messages, validated for uniqueness on the email address.
		/// </summary>
		public IList<string> UniqueSenders
		{
			get{ return uniqueSenders;}
		}

		/// <summary>
		/// Gets global unique senders of messages, validated for uniqueness on the email address.
		/// </summary>
		public IList<string> GlobalUniqueSenders
		{
			get{ return globalUniqueSenders;}
		}

		/// <summary>
		/// Gets the delivery time of the latest message in this conversation.
		/// </summary>
		public DateTime LastDeliveryTime
		{
			// Returns DateTime.MinValue when the element was absent.
			get{ return lastDeliveryTime;}
		}

		/// <summary>
		/// Gets the delivery time of the latest message in this conversation.
		/// </summary>
		public DateTime GlobalLastDeliveryTime
		{
			get{ return globalLastDeliveryTime;}
		}

		/// <summary>
		/// Gets categories for the item.
		/// </summary>
		public IList<string> Categories
		{
			get{ return categories;}
		}

		/// <summary>
		/// Gets categories for the item.
		/// </summary>
		public IList<string> GlobalCategories
		{
			get{ return globalCategories;}
		}

		/// <summary>
		/// Gets status for flag on message. 
		/// </summary>
		public FlagStatus FlagStatus
		{
			get{ return flagStatus;}
		}

		/// <summary>
		/// Gets status for flag on message. 
		/// </summary>
		public FlagStatus GlobalFlagStatus
		{
			get{ return globalFlagStatus;}
		}

		/// <summary>
		/// Gets if is true if any messages in the conversation have attachments.
		/// </summary>
		public bool HasAttachments
		{
			get{ return hasAttachments;}
		}

		/// <summary>
		/// Gets if is true if any messages in the conversation have attachments.
		/// </summary>
		public bool GlobalHasAttachments
		{
			get{ return globalHasAttachments;}
		}

		/// <summary>
		/// Gets the number of messages in the conversation.
		/// </summary>
		public int MessageCount
		{
			// A value of -1 means the MessageCount element was absent or empty.
			get{ return messageCount;}
		}

		/// <summary>
		/// Gets the number of messages in the conversation.
		/// </summary>
		public int GlobalMessageCount
		{
			get{ return globalMessageCount;}
		}

		/// <summary>
		/// Gets the number of unread messages in the conversation.
		/// </summary>
		public int UnreadCount
		{
			get{ return unreadCount;}
		}

		/// <summary>
		/// Gets the number of unread messages in the conversation.
		/// </summary>
		public int GlobalUnreadCount
		{
			get{ return globalUnreadCount;}
		}

		/// <summary>
		/// Gets the total size of the unique messages.
		/// </summary>
		public int Size
		{
			// -1 when Size was absent or empty; otherwise the parsed int.
			get{ return size;}
		}

		/// <summary>
		/// Gets the total size of the unique messages.
		/// </summary>
		public int GlobalSize
		{
			get{ return globalSize;}
		}

		/// <summary>
		/// Gets item classes of all unique messages associated with this conversation.
		/// </summary>
		public IList<string> ItemClasses
		{
			get{ return itemClasses;}
		}

		/// <summary>
		/// Gets item classes of all unique messages associated with this conversation.
		/// </summary>
		public IList<string> GlobalItemClasses
		{
			get{ return globalItemClasses;}
		}

		/// <summary>
		/// Gets the importance of the conversation.
		/// </summary>
		public Importance Importance
		{
			get{ return importance;}
		}

		/// <summary>
		/// Gets the importance of the conversation.
		/// </summary>
		public Importance GlobalImportance
		{
			get{ return globalImportance;}
		}

		/// <summary>
		/// Gets the list of item identifiers in the conversation.
		/// </summary>
		public IList<ItemId> ItemIds
		{
			// Holds entries parsed from ItemId, OccurrenceItemId and RecurringMasterItemId
			// elements, in document order.
			get{ return itemIds;}
		}

		/// <summary>
		/// Gets the list of global item identifiers in the conversation.
		/// </summary>
		public IList<ItemId> GlobalItemIds
		{
			get{ return globalItemIds;}
		}

		/// <summary>
		/// Gets the last modified time of the conversation item.
		/// </summary>
		public DateTime LastModifiedTime
		{
			get{ return lastModifiedTime;}
		}

		/// <summary>
		/// Gets conversation instance key.
		/// </summary>
		public string InstanceKey
		{
			get{ return instanceKey;}
		}

		/// <summary>
		/// Gets the conversation item preview.
		/// </summary>
		public string Preview
		{
			get{ return preview;}
		}
		
		/// <summary>
		/// Gets the next predicted action.
		/// </summary>
		public PredictedMessageAction NextPredictedAction
		{
			get{ return nextPredictedAction;}
		}

		/// <summary>
		/// Gets the grouping action.
		/// </summary>
		public PredictedMessageAction GroupingAction
		{
			get{ return groupingAction;}
		}

		/// <summary>
		/// Gets icon index.
		/// </summary>
		public IconIndex IconIndex
		{
			get{ return iconIndex;}
		}

		/// <summary>
		/// Gets global icon index.
		/// </summary>
		public IconIndex GlobaIconIndex
		{
			// Exposes globalIconIndex, which is parsed from the GlobalIconIndex element.
			get{ return globalIconIndex;}
		}

		/// <summary>
		/// Gets the list of item identifiers of draft messages in the conversation.
		/// </summary>
		public IList<ItemId> DraftItemIds
		{
			// Returns the live list of draft identifiers. It is empty, not null, when DraftItemIds
			// was absent.
			get{ return draftItemIds;}
		}
	}
}
