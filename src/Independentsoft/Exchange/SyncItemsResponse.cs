/*
 * Builds a folder-items sync result by reading an XML response stream once, forward only, while
 * the object is constructed. Parse records the server version and the status fields kept by the
 * base response, then the sync state, the last-in-range flag and four change lists. Nested loops
 * walk the nodes one at a time, pass each recognized start element to the constructor of the
 * matching item type, and leave each level at its own closing or self-closing tag. Item and
 * Message entries are wrapped again as Journal or Note when their item class calls for it. The
 * getters expose the parsed lists directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Describes reponse for SyncFolderItems method (EWS operation).
	/// </summary>
	public class SyncItemsResponse : Response
	{
		/// <summary>
		/// Opaque sync state from the SyncState element; it stays null when that element is absent.
		/// </summary>
		private string state;
		/// <summary>
		/// Stays false unless a non-empty IncludesLastItemInRange value parses to true.
		/// </summary>
		private bool includesLastItemInRange;
		/// <summary>
		/// Created and updated items keep every recognized item kind as Item, in document order;
		/// each keeps its runtime subtype, so callers can test for Appointment, Contact and so on.
		/// </summary>
		private IList<Item> createdItems = new List<Item>();
		private IList<Item> updatedItems = new List<Item>();
		/// <summary>
		/// Deletions carry only ids, one per ItemId element inside a Delete block.
		/// </summary>
		private IList<ItemId> deletedItems = new List<ItemId>();
		/// <summary>
		/// Read-state changes are kept apart from updates, one entry per ReadFlagChange element
		/// directly under Changes.
		/// </summary>
		private IList<ReadFlagChange> readFlagChangedItems = new List<ReadFlagChange>();


		/// <summary>
		/// Keeps outside code from creating an instance that has not been parsed.
		/// </summary>
		private SyncItemsResponse()
		{
		}

		/// <summary>
		/// Parsing finishes inside the constructor; the stream is not closed here, so the caller
		/// still owns it.
		/// </summary>
		internal SyncItemsResponse(Stream stream)
		{
			Parse(stream);
		}

		private void Parse(Stream stream)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			// A DOCTYPE in the stream makes the reader throw XmlException rather than process it.
			reader.DtdProcessing = DtdProcessing.Prohibit;

			// Reads every node, but handles just the ServerVersionInfo and
			// SyncFolderItemsResponseMessage start elements; other nodes, such as the SOAP
			// envelope, are passed over.
			while (reader.Read())
			{
				if(reader.IsStartElement("ServerVersionInfo", "http://schemas.microsoft.com/exchange/services/2006/types"))
				{
					// serverVersionInfo and the status fields assigned below are inherited from
					// the base class.
					serverVersionInfo = new ServerVersionInfo(reader);
				}		
				else if(reader.IsStartElement("SyncFolderItemsResponseMessage", "http://schemas.microsoft.com/exchange/services/2006/messages"))
				{
					string responseClassString = reader.GetAttribute("ResponseClass");

					// Without a non-empty ResponseClass attribute, the inherited value is left as
					// it was.
					if(responseClassString != null && responseClassString.Length > 0)
					{
						responseClass = EnumUtil.ParseResponseClass(responseClassString);
					}
										
					// Scans the message's children one node per pass, then checks for the
					// message's own end tag before reading on; a self-closing message element
					// stops the loop on its first pass.
					while (true)
					{
						if (reader.IsStartElement("MessageText", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							message = reader.ReadString();
						}
						else if (reader.IsStartElement("ResponseCode", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							string responseCodeString = reader.ReadString();
							responseCode = EnumUtil.ParseResponseCode(responseCodeString);
						}
						else if (reader.IsStartElement("DescriptiveLinkKey", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							descriptiveLinkKey = reader.ReadString();
						}
						else if (reader.IsStartElement("MessageXml", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							// Takes the inner markup as a string, not just the character content.
							xmlMessage = reader.ReadInnerXml();
						}
						else if (reader.IsStartElement("SyncState", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							state = reader.ReadString();
						}
						else if (reader.IsStartElement("IncludesLastItemInRange", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							string includesLastItemInRangeString = reader.ReadString();

							// An empty value keeps false. Boolean.Parse takes true or false in any
							// casing and throws FormatException otherwise, for example on 1.
							if (includesLastItemInRangeString != null && includesLastItemInRangeString.Length > 0)
							{
								includesLastItemInRange = Boolean.Parse(includesLastItemInRangeString);
							}
						}
						else if (reader.IsStartElement("Changes", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							// Create, Update, Delete and ReadFlagChange children may come in any
							// order and number; each fills its own list, and this loop runs until
							// the Changes end tag in the messages namespace.
							while (true)
							{
								// Create and Update map elements to types with the same table; a
								// change to one branch has to be repeated in the other for the two
								// lists to hold the same kinds.
								if (reader.IsStartElement("Create", "http://schemas.microsoft.com/exchange/services/2006/types"))
								{
									while(true)
									{
										// A generic Item element is parsed first and then
										// inspected. Item class IPM.Activity becomes a Journal
										// built from the parsed item, IPM.StickyNote becomes a
										// Note, and anything else is kept as Item. The == test is
										// ordinal and case-sensitive, so a class of ipm.activity
										// stays a plain Item.
										if (reader.IsStartElement("Item", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Item item = new Item(reader);
											
											if(item.ItemClass == "IPM.Activity")
											{
												Journal journal = new Journal(item);
												createdItems.Add(journal);
											}
											else if(item.ItemClass == "IPM.StickyNote")
											{
												Note note = new Note(item);
												createdItems.Add(note);
											}
											else
											{
												createdItems.Add(item);
											}
										}
										else if (reader.IsStartElement("Message", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											// Message elements go through the same item-class
											// check, so a Message whose class is IPM.StickyNote is
											// stored as a Note built from it, not as a Message.
											Message item = new Message(reader);

											if(item.ItemClass == "IPM.Activity")
											{
												Journal journal = new Journal(item);
												createdItems.Add(journal);
											}
											else if(item.ItemClass == "IPM.StickyNote")
											{
												Note note = new Note(item);
												createdItems.Add(note);
											}
											else
											{
												createdItems.Add(item);
											}
										}
										else if (reader.IsStartElement("CalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											// Several element names differ from the class they
											// create: CalendarItem gives Appointment, PostItem
											// gives Post, ReplyToItem gives ReplyItem,
											// ReplyAllToItem gives ReplyAllItem, and
											// CancelCalendarItem gives CancelItem.
											Appointment item = new Appointment(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("Contact", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Contact item = new Contact(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("DistributionList", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											DistributionList item = new DistributionList(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("MeetingMessage", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											MeetingMessage item = new MeetingMessage(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("MeetingRequest", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											MeetingRequest item = new MeetingRequest(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("MeetingResponse", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											MeetingResponse item = new MeetingResponse(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("MeetingCancellation", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											MeetingCancellation item = new MeetingCancellation(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("Task", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Task item = new Task(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("PostItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Post item = new Post(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("ReplyToItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											ReplyItem item = new ReplyItem(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("ForwardItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											ForwardItem item = new ForwardItem(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("ReplyAllToItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											ReplyAllItem item = new ReplyAllItem(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("AcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											AcceptItem item = new AcceptItem(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("TentativelyAcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											TentativelyAcceptItem item = new TentativelyAcceptItem(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("DeclineItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											DeclineItem item = new DeclineItem(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("CancelCalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											CancelItem item = new CancelItem(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("RemoveItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											RemoveItem item = new RemoveItem(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("SuppressReadReceipt", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											SuppressReadReceipt item = new SuppressReadReceipt(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("PostReplyItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											PostReplyItem item = new PostReplyItem(reader);
											createdItems.Add(item);
										}
										else if (reader.IsStartElement("AcceptSharingInvitation", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											AcceptSharingInvitation item = new AcceptSharingInvitation(reader);
											createdItems.Add(item);
										}

										// An element missing from the table is not added, and the
										// loop steps through it node by node. For <Create/>, the
										// IsEmptyElement test ends the block on the first pass
										// because no end tag follows.
										if (reader.LocalName == "Create" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
										{
											break;
										}

										reader.Read();
									}
								}
								else if (reader.IsStartElement("Update", "http://schemas.microsoft.com/exchange/services/2006/types"))
								{
									while(true)
									{
										// Same element-to-type table and item-class check as
										// Create, writing to updatedItems.
										if (reader.IsStartElement("Item", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Item item = new Item(reader);

											if(item.ItemClass == "IPM.Activity")
											{
												Journal journal = new Journal(item);
												updatedItems.Add(journal);
											}
											else if(item.ItemClass == "IPM.StickyNote")
											{
												Note note = new Note(item);
												updatedItems.Add(note);
											}
											else
											{
												updatedItems.Add(item);
											}
										}
										else if (reader.IsStartElement("Message", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Message item = new Message(reader);

											if(item.ItemClass == "IPM.Activity")
											{
												Journal journal = new Journal(item);
												updatedItems.Add(journal);
											}
											else if(item.ItemClass == "IPM.StickyNote")
											{
												Note note = new Note(item);
												updatedItems.Add(note);
											}
											else
											{
												updatedItems.Add(item);
											}
										}
										else if (reader.IsStartElement("CalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Appointment item = new Appointment(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("Contact", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Contact item = new Contact(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("DistributionList", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											DistributionList item = new DistributionList(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("MeetingMessage", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											MeetingMessage item = new MeetingMessage(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("MeetingRequest", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											MeetingRequest item = new MeetingRequest(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("MeetingResponse", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											MeetingResponse item = new MeetingResponse(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("MeetingCancellation", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											MeetingCancellation item = new MeetingCancellation(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("Task", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Task item = new Task(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("PostItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Post item = new Post(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("ReplyToItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											ReplyItem item = new ReplyItem(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("ForwardItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											ForwardItem item = new ForwardItem(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("ReplyAllToItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											ReplyAllItem item = new ReplyAllItem(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("AcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											AcceptItem item = new AcceptItem(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("TentativelyAcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											TentativelyAcceptItem item = new TentativelyAcceptItem(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("DeclineItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											DeclineItem item = new DeclineItem(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("CancelCalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											CancelItem item = new CancelItem(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("RemoveItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											RemoveItem item = new RemoveItem(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("SuppressReadReceipt", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											SuppressReadReceipt item = new SuppressReadReceipt(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("PostReplyItem", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											PostReplyItem item = new PostReplyItem(reader);
											updatedItems.Add(item);
										}
										else if (reader.IsStartElement("AcceptSharingInvitation", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											AcceptSharingInvitation item = new AcceptSharingInvitation(reader);
											updatedItems.Add(item);
										}

										if (reader.LocalName == "Update" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
										{
											break;
										}

										reader.Read();
									}
								}
								else if (reader.IsStartElement("Delete", "http://schemas.microsoft.com/exchange/services/2006/types"))
								{
									while(true)
									{
										// Only ItemId children are recorded; any other node inside
										// Delete is passed over.
										if (reader.IsStartElement("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											ItemId item = new ItemId(reader, "ItemId");
											deletedItems.Add(item);
										}

										if (reader.LocalName == "Delete" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
										{
											break;
										}

										reader.Read();
									}
								}
								else if (reader.IsStartElement("ReadFlagChange", "http://schemas.microsoft.com/exchange/services/2006/types"))
								{
									// ReadFlagChange has no wrapper block, so it is parsed
									// straight from the Changes level, and the pass goes on to the
									// Changes exit test.
									ReadFlagChange item = new ReadFlagChange(reader);
									readFlagChangedItems.Add(item);
								}

								// Changes is in the messages namespace while its children are in
								// the types namespace, so each exit test names the namespace of
								// the level it closes.
								if (reader.LocalName == "Changes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
								{
									break;
								}

								reader.Read();
							}
						}

						// Leaving here returns control to the outer loop, which keeps reading; a
						// second response message would be parsed into the same fields and lists.
						if (reader.LocalName == "SyncFolderItemsResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Gets a synchronization state.
		/// </summary>
		public string State
		{
			get
			{
				return state;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the final change in the range is included in the response.
		/// </summary>
		public bool IncludesLastItemInRange
		{
			get
			{
				return includesLastItemInRange;
			}
		}

		/// <summary>
		/// Gets a created items.
		/// </summary>
		public IList<Item> CreatedItems
		{
            get
            {
				// Returns the list itself, not a copy; edits made by a caller are seen by later
				// readers of this response.
				return createdItems;
			}
		}

		/// <summary>
		/// Gets a updated items.
		/// </summary>
		public IList<Item> UpdatedItems
		{
            get
            {
				return updatedItems;
			}
		}

		/// <summary>
		/// Gets a deleted items.
		/// </summary>
		public IList<ItemId> DeletedItems
		{
            get
            {
				// Also the stored list, so ids removed or added by a caller change what this
				// response reports.
				return deletedItems;
			}
		}

		/// <summary>
		/// Gets a read flag changed items.
		/// </summary>
		public IList<ReadFlagChange> ReadFlagChangedItems
		{
            get
            {
				// Also the stored list, filled only from ReadFlagChange elements under Changes.
				return readFlagChangedItems;
			}
		}
	}
}
