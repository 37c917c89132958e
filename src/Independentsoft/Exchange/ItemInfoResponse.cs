/*
 * Holds the outcome of one item-level operation: status fields inherited from Response and a list
 * of items. Instances come either from the internal reader constructor, which passes the expected
 * element name to Parse, or from the protected constructors, which wrap a single item with a
 * success or error status. Parse reads ResponseClass from the current node and scans forward,
 * filling the message text, code, link key and raw XML. It turns each recognized child of Items
 * into a typed object chosen by element name, and rewraps plain Item and Message elements as
 * Journal or Note when their ItemClass says so. Scanning ends on the closing or empty element
 * named by startLocalName.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an item info response.
    /// </summary>
    public class ItemInfoResponse : Response
    {
        /// <summary>
        /// May hold Item and its derived types, in the order they appear in the response.
        /// </summary>
        private IList<Item> items = new List<Item>();

        /// <summary>
        /// This is the end of the : this() chain. The items list is already created before any
        /// constructor body runs, because field initializers run first.
        /// </summary>
        private ItemInfoResponse()
        {

        }

        /// <summary>
        /// startLocalName lets one parser serve responses whose wrapper elements have different
        /// names. It must match the element the reader is on, in the messages namespace, or the
        /// stop test never matches that element.
        /// </summary>
        internal ItemInfoResponse(XmlTextReader reader, string startLocalName)
        {
            Parse(reader, startLocalName);
        }

        /// <summary>
        /// Initializes a new successful instance of the ItemInfoResponse class with the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="message">The response message.</param>
        /// <param name="xmlMessage">The response message as XML.</param>
        /// <param name="info">The server version information.</param>
        protected ItemInfoResponse(Item item, string message, string xmlMessage, ServerVersionInfo info) : this()
        {
            // Every field is set directly here. The error constructors below reuse this
            // constructor and then overwrite responseClass and responseCode.
            this.responseClass = Exchange.ResponseClass.Success;
            this.responseCode = Exchange.ResponseCode.NoError;
            this.message = message;
            this.xmlMessage = xmlMessage;
            this.serverVersionInfo = info;
            // The item is added as given, with no null check, so Items holds exactly one entry
            // afterwards.
            items.Add(item);
        }

        /// <summary>
        /// Initializes a new error instance of the ItemInfoResponse class from a service request exception.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="ex">The service request exception.</param>
        protected ItemInfoResponse(Item item, ServiceRequestException ex) : this(item, ex.Message, ex.XmlMessage, ex.ServerVersionInfo)
        {
            // These lines run after the chained constructor has set Success and NoError, so the
            // exception's status replaces those values. ex is dereferenced in the chain call
            // itself, so a null ex throws before this body runs.
            this.responseClass = Exchange.ResponseClass.Error;
            this.responseCode = EnumUtil.ParseResponseCode(ex.ResponseCode);
        }

        /// <summary>
        /// Initializes a new instance of the ItemInfoResponse class with the specified item, message and response code.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="message">The response message.</param>
        /// <param name="responseCode">The response code.</param>
        protected ItemInfoResponse(Item item, string message, ResponseCode responseCode) : this(item, message, null, null)
        {
            // The status follows the code: NoError gives Success and any other code gives Error,
            // replacing the values set by the chained constructor. xmlMessage and the server
            // version stay null.
            this.responseClass = responseCode == Exchange.ResponseCode.NoError ? Exchange.ResponseClass.Success : Exchange.ResponseClass.Error;
            this.responseCode = responseCode;
        }

        private void Parse(XmlTextReader reader, string startLocalName)
        {
            // A missing or empty attribute keeps responseClass at the value Response gave it.
            string responseClassValue = reader.GetAttribute("ResponseClass");

            if (responseClassValue != null && responseClassValue.Length > 0)
            {
                this.responseClass = EnumUtil.ParseResponseClass(responseClassValue);
            }

            while (true)
            {
                // These elements are in the messages namespace, while item content uses the
                // types namespace.
                if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // ReadString returns the element's text and leaves the reader on its end tag.
                    // No branch matches that tag, so the next Read passes it.
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string value = reader.ReadString();

                    this.responseCode = EnumUtil.ParseResponseCode(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // ReadInnerXml returns the MessageXml children as one raw XML string.
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Loops until the Items end tag; each item constructor consumes its own
                    // element, and other nodes are stepped over.
                    while (true)
                    {
                        if(reader.IsStartElement() && reader.LocalName == "Item" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Item reads its own element, and the ItemClass test then decides the
                            // stored type. Matching is exact and case-sensitive: ItemClass
                            // "IPM.StickyNote" stores a Note built from the item, while
                            // "IPM.StickyNote.Custom" or "ipm.stickynote" stays a plain Item.
                            Item item = new Item(reader);

                            if(item.ItemClass == "IPM.Activity")
                            {
                                Journal journal = new Journal(item);
                                // The Journal is built from the parsed Item and takes its place in
                                // the list, so the plain Item is not stored as well.
                                items.Add(journal);
                            }
                            else if(item.ItemClass == "IPM.StickyNote")
                            {
                                Note wrote = new Note(item);
                                items.Add(wrote);
                            }
                            else
                            {
                                items.Add(item);
                            }
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "Message" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // This local hides the inherited message field inside this branch, so
                            // the response text read earlier is left untouched. As with Item,
                            // ItemClass "IPM.Activity" turns the result into a Journal and
                            // "IPM.StickyNote" into a Note; any other class keeps the Message.
                            Message message = new Message(reader);

                            if (message.ItemClass == "IPM.Activity")
                            {
                                Journal journal = new Journal(message);
                                items.Add(journal);
                            }
                            else if (message.ItemClass == "IPM.StickyNote")
                            {
                                Note note = new Note(message);
                                items.Add(note);
                            }
                            else
                            {
                                items.Add(message);
                            }
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "CalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // From here on each element name maps to one class with no ItemClass
                            // test, so a CalendarItem always becomes an Appointment whatever its
                            // ItemClass.
                            Appointment appointment = new Appointment(reader);
                            items.Add(appointment);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "Contact" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Contact contact = new Contact(reader);
                            items.Add(contact);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "DistributionList" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            DistributionList distributionList = new DistributionList(reader);
                            items.Add(distributionList);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "MeetingMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MeetingMessage meetingMessage = new MeetingMessage(reader);
                            items.Add(meetingMessage);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "MeetingRequest" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MeetingRequest meetingRequest = new MeetingRequest(reader);
                            items.Add(meetingRequest);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "MeetingResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MeetingResponse meetingResponse = new MeetingResponse(reader);
                            items.Add(meetingResponse);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "MeetingCancellation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MeetingCancellation meetingCancellation = new MeetingCancellation(reader);
                            items.Add(meetingCancellation);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "Task" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Task task = new Task(reader);
                            items.Add(task);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "PostItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Post post = new Post(reader);
                            items.Add(post);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "ReplyToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Element names and class names differ in some branches: ReplyToItem
                            // becomes ReplyItem, ReplyAllToItem becomes ReplyAllItem,
                            // CancelCalendarItem becomes CancelItem and PostItem becomes Post.
                            ReplyItem replyItem = new ReplyItem(reader);
                            items.Add(replyItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "ForwardItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ForwardItem forwardItem = new ForwardItem(reader);
                            items.Add(forwardItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "ReplyAllToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ReplyAllItem replyAllItem = new ReplyAllItem(reader);
                            items.Add(replyAllItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "AcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            AcceptItem acceptItem = new AcceptItem(reader);
                            items.Add(acceptItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "TentativelyAcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            TentativelyAcceptItem tentativeAcceptItem = new TentativelyAcceptItem(reader);
                            items.Add(tentativeAcceptItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "DeclineItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            DeclineItem declineItem = new DeclineItem(reader);
                            items.Add(declineItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "CancelCalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            CancelItem cancelItem = new CancelItem(reader);
                            items.Add(cancelItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "RemoveItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            RemoveItem removeItem = new RemoveItem(reader);
                            items.Add(removeItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "SuppressReadReceipt" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // SuppressReadReceipt is stored in Items like the others, so entries
                            // are not limited to mail, calendar or contact items.
                            SuppressReadReceipt suppressReadReceiptItem = new SuppressReadReceipt(reader);
                            items.Add(suppressReadReceiptItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "PostReplyItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PostReplyItem postReplyItem = new PostReplyItem(reader);
                            items.Add(postReplyItem);
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "AcceptSharingInvitation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            AcceptSharingInvitation acceptSharingInvitation = new AcceptSharingInvitation(reader);
                            items.Add(acceptSharingInvitation);
                        }

                        // An empty Items element also ends the loop, leaving the list empty.
                        if (reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // Read advances one node at a time, so an element under Items that matches
                        // no branch adds nothing and is stepped through node by node.
                        reader.Read();
                    }
                }

                // The outer loop also falls through here after the Items block, so the reader
                // can sit on the Items end tag at this point; it then reads on.
                if (reader.LocalName == startLocalName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    // Stops on the closing tag, or on the start tag when the response element is
                    // empty, so the caller's reader is left on that node.
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets a list of items.
        /// </summary>
        public IList<Item> Items
        {
            // Returns the live list typed as Item. Callers test or cast entries to reach subclass
            // members such as those of Appointment or Note.
            get { return this.items; }
        }
    }
}
