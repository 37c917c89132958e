/*
 * Reads one node of a conversation thread: its Internet message id, the id of its parent message,
 * and every item it holds. The reader arrives positioned on the ConversationNode element, and
 * Parse walks forward until that element's end tag, leaving the reader there for the caller.
 * Inside Items, each child element name picks the item class to build. Plain Item and Message
 * elements are further sorted by their ItemClass value into Journal or Note wrappers. All results
 * go into one list of the common Item type, in document order, so callers check the runtime type
 * to reach class-specific data.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Information about a conversation node. 
	/// </summary>
	public class ConversationNode
	{
        /// <summary>
        /// Null when the node has no InternetMessageId element.
        /// </summary>
        private string internetMessageId;
		/// <summary>
		/// Null when the node has no ParentInternetMessageId element.
		/// </summary>
		private string parentInternetMessageId;
		/// <summary>
		/// Never null. It holds the node's items in the order read and stays empty when Items is
		/// missing or has no recognized children.
		/// </summary>
		private IList<Item> items = new List<Item>();

        /// <summary>
        /// Private, so a node exists only as the result of parsing.
        /// </summary>
        private ConversationNode()
        {

        }

        internal ConversationNode(XmlTextReader reader)	
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
            // Stops only on the node's end tag. Elements with other names at this level are read
            // past without being stored.
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "InternetMessageId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.internetMessageId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentInternetMessageId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.parentInternetMessageId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Each pass tests the current node against the known item element names, and
                    // at most one branch matches. A child whose name matches none is passed over
                    // by the Read at the bottom of the loop.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Item" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // A generic Item element is first read in full and then re-typed by
                            // its class string, because the element name alone does not separate a
                            // journal entry or a note from other items.
                            Item item = new Item(reader);

                            // The comparison is exact and case-sensitive. For example,
                            // "IPM.Activity.X" or "ipm.activity" does not match, and such an item
                            // is kept as a plain Item.
                            if (item.ItemClass == "IPM.Activity")
                            {
                                // The Journal is built from the parsed Item, and only the wrapper
                                // goes into the list, not the Item it was built from.
                                Journal journal = new Journal(item);
                                this.items.Add(journal);
                            }
                            else if (item.ItemClass == "IPM.StickyNote")
                            {
                                Note note = new Note(item);
                                this.items.Add(note);
                            }
                            else
                            {
                                // Any other class value, including a null ItemClass, keeps the
                                // generic Item.
                                this.items.Add(item);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Message" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Message elements get the same class-based re-typing as Item
                            // elements, so a journal or note delivered as a Message still comes
                            // out as Journal or Note rather than Message.
                            Message message = new Message(reader);
                            
                            if (message.ItemClass == "IPM.Activity")
                            {
                                Journal journal = new Journal(message);
                                this.items.Add(journal);
                            }
                            else if (message.ItemClass == "IPM.StickyNote")
                            {
                                Note note = new Note(message);
                                this.items.Add(note);
                            }
                            else
                            {
                                this.items.Add(message);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "CalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // From here on the element name alone selects the class, and no
                            // ItemClass check is made.
                            Appointment appointment = new Appointment(reader);
                            this.items.Add(appointment);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Contact" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Contact contact = new Contact(reader);
                            this.items.Add(contact);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DistributionList" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            DistributionList distributionList = new DistributionList(reader);
                            this.items.Add(distributionList);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MeetingMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MeetingMessage meetingMessage = new MeetingMessage(reader);
                            this.items.Add(meetingMessage);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MeetingRequest" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MeetingRequest meetingRequest = new MeetingRequest(reader);
                            this.items.Add(meetingRequest);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MeetingResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MeetingResponse meetingResponse = new MeetingResponse(reader);
                            this.items.Add(meetingResponse);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MeetingCancellation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MeetingCancellation meetingCancellation = new MeetingCancellation(reader);
                            this.items.Add(meetingCancellation);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Task" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Task here is constructed from the reader like the other item types,
                            // not a threading task.
                            Task task = new Task(reader);
                            this.items.Add(task);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "PostItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Post post = new Post(reader);
                            this.items.Add(post);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Several element names differ from the class built: ReplyToItem
                            // becomes ReplyItem, ReplyAllToItem becomes ReplyAllItem,
                            // CancelCalendarItem becomes CancelItem and PostItem becomes Post.
                            ReplyItem replyItem = new ReplyItem(reader);
                            this.items.Add(replyItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ForwardItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ForwardItem forwardItem = new ForwardItem(reader);
                            this.items.Add(forwardItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyAllToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ReplyAllItem replyAllItem = new ReplyAllItem(reader);
                            this.items.Add(replyAllItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            AcceptItem acceptItem = new AcceptItem(reader);
                            this.items.Add(acceptItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "TentativelyAcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            TentativelyAcceptItem tentativelyAcceptItem = new TentativelyAcceptItem(reader);
                            this.items.Add(tentativelyAcceptItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DeclineItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            DeclineItem declineItem = new DeclineItem(reader);
                            this.items.Add(declineItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "CancelCalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            CancelItem cancelItem = new CancelItem(reader);
                            this.items.Add(cancelItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "RemoveItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            RemoveItem removeItem = new RemoveItem(reader);
                            this.items.Add(removeItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "SuppressReadReceipt" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            SuppressReadReceipt suppressReadReceipt = new SuppressReadReceipt(reader);
                            this.items.Add(suppressReadReceipt);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "PostReplyItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PostReplyItem postReplyItem = new PostReplyItem(reader);
                            this.items.Add(postReplyItem);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AcceptSharingInvitation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            AcceptSharingInvitation acceptSharingInvitation = new AcceptSharingInvitation(reader);
                            this.items.Add(acceptSharingInvitation);
                        }

                        // Tested after each child is handled. An empty Items element ends the loop
                        // at once with nothing added.
                        if (reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        
                        reader.Read();
                    }
                }

                // Ends the whole node at its end tag, or at once when the ConversationNode element
                // is empty. In the empty case both ids stay null and the item list stays empty.
                if (reader.LocalName == "ConversationNode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances one node, so text, whitespace and the end tags of already-read children
                // pass through here.
                reader.Read();
            }
		}

		/// <summary>
        /// Gets the mail item's Internet message Id.
        /// </summary>
        public string InternetMessageId
        {
			get
			{
                return internetMessageId;
			}
        }

		/// <summary>
        /// Gets the parent mail item's Internet message Id.
        /// </summary>
        public string ParentInternetMessageId
        {
			get
			{
				return parentInternetMessageId;
			}
        }

		/// <summary>
        /// Gets a collection of items.
        /// </summary>
        public IList<Item> Items
		{
			get
			{
                // Returns the list itself, so changes made through it are seen by every holder of
                // this node.
                return items;
			}
        }
    }
}
