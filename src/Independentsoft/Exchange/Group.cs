/*
 * Parses one group of a grouped result: an optional GroupIndex string and an Items element whose
 * children become typed item objects. The internal constructor hands an XmlTextReader to Parse,
 * which walks forward one node at a time and dispatches on the element's local name in the
 * Exchange types namespace. Each recognized child is built by the matching type's own reader
 * constructor and stored as an Item. Plain Item and Message elements are also tested on their item
 * class, so activities become Journal and sticky notes become Note. The index and the list are
 * exposed through getters only.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// The only other constructor is internal, so code outside this assembly cannot create a Group;
	/// instances are built from a reader.
	/// </summary>
	public class Group
	{
		/// <summary>
		/// Text of the GroupIndex element; stays null when the element is absent.
		/// </summary>
		private string index;
		/// <summary>
		/// Holds items in document order, each stored under its base type Item. It starts empty, so
		/// a group without Items yields an empty list, not null.
		/// </summary>
		private IList<Item> items = new List<Item>();

		private Group()
		{

		}

		/// <summary>
		/// The reader must be at or inside a GroupedItems element. The constructor returns once
		/// that element's end tag, or an empty GroupedItems, is the current node.
		/// </summary>
		internal Group(XmlTextReader reader)
        {
			Parse(reader);
        }
		
		private void Parse(XmlTextReader reader)
		{
			// The loop ends only through the GroupedItems end check below. Every pass that does
			// not break advances one node, so unrecognized nodes are stepped through.
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "GroupIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// ReadString returns the element's text content and moves the reader past it.
					index = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
                    // This loop starts on the Items start tag itself, which matches no branch. It
                    // then reads child by child until the Items end tag.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Item" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Item item = new Item(reader);

                            
                            // ItemClass is compared exactly and case-sensitively. "IPM.Activity"
                            // becomes a Journal and "IPM.StickyNote" becomes a Note, both built
                            // from the Item already parsed. Any other class, such as
                            // "IPM.Activity.X", stays a plain Item.
                            if (item.ItemClass == "IPM.Activity")
                            {
                                Journal journal = new Journal(item);
                                items.Add(journal as Item);
                            }
                            else if (item.ItemClass == "IPM.StickyNote")
                            {
                                Note note = new Note(item);
                                items.Add(note as Item);
                            }
                            else
                            {
                                items.Add(item);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Message" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // A Message goes through the same item class test. One carrying an
                            // activity or sticky note class is stored as a Journal or Note instead
                            // of a Message.
                            Message message = new Message(reader);

                            if (message.ItemClass == "IPM.Activity")
                            {
                                Journal journal = new Journal(message as Item);
                                items.Add(journal as Item);
                            }
                            else if (message.ItemClass == "IPM.StickyNote")
                            {
                                Note note = new Note(message as Item);
                                items.Add(note as Item);
                            }
                            else
                            {
                                items.Add(message as Item);
                            }
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "CalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	Appointment appointment = new Appointment(reader);
			            	items.Add(appointment as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "Contact" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	Contact contact = new Contact(reader);
			            	items.Add(contact as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "DistributionList" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	DistributionList distributionList = new DistributionList(reader);
			            	items.Add(distributionList as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "MeetingMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	MeetingMessage meetingMessage = new MeetingMessage(reader);
			            	items.Add(meetingMessage as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "MeetingRequest" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	MeetingRequest meetingRequest = new MeetingRequest(reader);
			            	items.Add(meetingRequest as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "MeetingResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	MeetingResponse meetingResponse = new MeetingResponse(reader);
			            	items.Add(meetingResponse as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "MeetingCancellation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	MeetingCancellation meetingCancellation = new MeetingCancellation(reader);
			            	items.Add(meetingCancellation as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "Task" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	Task task = new Task(reader);
			            	items.Add(task as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "PostItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	// Element names and class names differ in several branches: PostItem
			            	// yields Post, ReplyToItem yields ReplyItem, ReplyAllToItem yields
			            	// ReplyAllItem, and CancelCalendarItem yields CancelItem.
			            	Post post = new Post(reader);
			            	items.Add(post as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "ReplyToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	ReplyItem replyItem = new ReplyItem(reader);
			            	items.Add(replyItem as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "ForwardItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
                            ForwardItem forwardItem = new ForwardItem(reader);
			            	items.Add(forwardItem as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "ReplyAllToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	ReplyAllItem replyAllItem = new ReplyAllItem(reader);
			            	items.Add(replyAllItem as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "AcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	AcceptItem acceptItem = new AcceptItem(reader);
			            	items.Add(acceptItem as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "TentativelyAcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	TentativelyAcceptItem tentativelyAcceptItem = new TentativelyAcceptItem(reader);
			            	items.Add(tentativelyAcceptItem as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "DeclineItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	DeclineItem declineItem = new DeclineItem(reader);
			            	items.Add(declineItem as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "CancelCalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	CancelItem cancelItem = new CancelItem(reader);
			            	items.Add(cancelItem as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "RemoveItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	RemoveItem removeItem = new RemoveItem(reader);
			            	items.Add(removeItem as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "SuppressReadReceipt" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	SuppressReadReceipt suppressReadReceipt = new SuppressReadReceipt(reader);
			            	items.Add(suppressReadReceipt as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "PostReplyItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	PostReplyItem postReplyItem = new PostReplyItem(reader);
			            	items.Add(postReplyItem as Item);
						}
                        else if(reader.IsStartElement() && reader.LocalName == "AcceptSharingInvitation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
			            	AcceptSharingInvitation acceptSharingInvitation = new AcceptSharingInvitation(reader);
			            	items.Add(acceptSharingInvitation as Item);
						}

                        // This check runs after dispatch and before Read. An empty <Items/>
                        // therefore ends the inner loop on its first pass with no items added.
                        if(reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break; 
                        }

						// Unknown elements are not skipped as a whole. The reader walks into them
						// node by node, so a recognized item element nested inside one would still
						// be parsed and added.
						reader.Read();
					}
				}

				// The same end test applies to the whole group. An empty GroupedItems element, or
				// its end tag, ends parsing and keeps whatever was collected.
				if(reader.LocalName == "GroupedItems" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break; 
				}

				reader.Read();
			}
		}

		/// <summary>
		/// Null when the group had no GroupIndex element.
		/// </summary>
		public string Index
		{
			get
			{
				return index;
			}
		}

		/// <summary>
		/// Returns the live list, not a copy, so additions or removals by the caller change this
		/// group.
		/// </summary>
		public IList<Item> Items
		{
			get
			{
				return items;
			}
		}
	}
}
