/*
 * Turns one FindItem response message from XML into typed results: the response class, status text
 * and code, highlight terms, paging attributes of the root folder, and the found items and groups.
 * The internal constructor takes an XmlTextReader already positioned on the
 * FindItemResponseMessage start element and reads ResponseClass from it. It then walks node by
 * node until that element's closing or empty tag, leaving the reader there for the caller. Nested
 * items, groups and terms are handed to constructors that read from the same reader, and the
 * results are appended to three lists that the read-only properties expose directly.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents response for FindItem service operation.
    /// </summary>
    public class FindItemResponse : Response
    {
        /// <summary>
        /// These paging values come from the RootFolder attributes. Each int stays 0 when its
        /// attribute is absent or empty, because only non-empty attribute text is parsed.
        /// </summary>
        private int indexedPagingOffset;
        private int numeratorOffset;
        private int absoluteDenominator;
        /// <summary>
        /// This stays false when IncludesLastItemInRange is absent or empty.
        /// </summary>
        private bool includesLastItemInRange;
        private int totalItemsInView;
        /// <summary>
        /// Holds the found items in document order. Item and Message entries may be stored as
        /// Journal or Note objects depending on ItemClass, so callers should test the runtime type
        /// of each entry.
        /// </summary>
        private System.Collections.Generic.IList<Item> items = new System.Collections.Generic.List<Item>();
        /// <summary>
        /// Holds one Group per GroupedItems element under Groups, in document order. The list stays
        /// empty when no Groups element appears.
        /// </summary>
        private System.Collections.Generic.IList<Group> groups = new System.Collections.Generic.List<Group>();
        /// <summary>
        /// Holds the terms from HighlightTerms in document order. The list is created here and
        /// never reassigned, so the property never returns null.
        /// </summary>
        private System.Collections.Generic.IList<HighlightTerm> highlightTerms = new System.Collections.Generic.List<HighlightTerm>();

        /// <summary>
        /// This constructor is private, so the only way to get an instance is the internal
        /// reader-based constructor.
        /// </summary>
        private FindItemResponse()
        {
        }

        /// <summary>
        /// The reader must be on the FindItemResponseMessage start element, because ResponseClass
        /// is read from the current node before any move. On return, the reader sits on that
        /// element's end tag, or on the element itself if it is empty.
        /// </summary>
        internal FindItemResponse(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // GetAttribute returns null when the attribute is missing. The check below therefore
            // leaves responseClass unchanged when the attribute is missing or empty.
            string responseClassString = reader.GetAttribute("ResponseClass");

            if(responseClassString != null && responseClassString.Length > 0)
            {
                responseClass = EnumUtil.ParseResponseClass(responseClassString);
            }

            // Each pass tests the current node against the known children, then either stops on
            // the closing FindItemResponseMessage or advances one node. IsStartElement also calls
            // MoveToContent, which skips white space, comments and processing instructions before
            // the name tests run.
            while(true)
            {
                if(reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // ReadString leaves the reader on the MessageText end tag. That tag matches
                    // none of the tests, so the following Read moves past it.
                    message = reader.ReadString();
                }
                else if(reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string responseCodeString = reader.ReadString();
                    // The code text is passed on exactly as read, without the emptiness check that
                    // ResponseClass gets above.
                    this.responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                }
                else if(reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if(reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // ReadInnerXml keeps the raw markup of the element's children as one string
                    // instead of parsing them.
                    xmlMessage = reader.ReadInnerXml();
                }
                else if(reader.IsStartElement() && reader.LocalName == "HighlightTerms" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Each Term in the types namespace becomes a HighlightTerm, and the loop exits
                    // on the closing tag or when HighlightTerms is itself empty. For example, with
                    // <HighlightTerms/> the first pass finds no Term, IsEmptyElement is true, and
                    // the loop breaks without reading further.
                    while(true)
                    {
                        if(reader.IsStartElement() && reader.LocalName == "Term" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // HighlightTerm reads from the shared reader, so the end test below
                            // runs against wherever that constructor leaves it.
                            HighlightTerm highlightTerm = new HighlightTerm(reader);
                            highlightTerms.Add(highlightTerm);
                        }
                        
                        // Both EndElement and IsEmptyElement are accepted, because an empty
                        // element has no separate end tag to wait for.
                        if (reader.LocalName == "HighlightTerms" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if(reader.IsStartElement() && reader.LocalName == "RootFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // All five paging attributes are read while the reader is still on RootFolder.
                    // Once the loop below moves to child nodes, GetAttribute would no longer see
                    // them.
                    string indexedPagingOffsetAttibuteString = reader.GetAttribute("IndexedPagingOffset");
                    string numeratorOffsetAttibuteString = reader.GetAttribute("NumeratorOffset");
                    string absoluteDenominatorAttibuteString = reader.GetAttribute("AbsoluteDenominator");
                    string includesLastItemInRangeAttibuteString = reader.GetAttribute("IncludesLastItemInRange");
                    string totalItemsInViewAttibuteString = reader.GetAttribute("TotalItemsInView");

                    if(indexedPagingOffsetAttibuteString != null && indexedPagingOffsetAttibuteString.Length > 0)
                    {
                        // Int32.Parse throws FormatException for non-numeric text and
                        // OverflowException for values outside the int range. Either exception
                        // propagates out of the constructor.
                        indexedPagingOffset = Int32.Parse(indexedPagingOffsetAttibuteString);
                    }

                    if(numeratorOffsetAttibuteString != null && numeratorOffsetAttibuteString.Length > 0)
                    {
                        numeratorOffset = Int32.Parse(numeratorOffsetAttibuteString);
                    }

                    if(absoluteDenominatorAttibuteString != null && absoluteDenominatorAttibuteString.Length > 0)
                    {
                        absoluteDenominator = Int32.Parse(absoluteDenominatorAttibuteString);
                    }

                    if(includesLastItemInRangeAttibuteString != null && includesLastItemInRangeAttibuteString.Length > 0)
                    {
                        // Boolean.Parse accepts only true or false, ignoring case and surrounding
                        // white space. Any other text throws FormatException.
                        includesLastItemInRange = Boolean.Parse(includesLastItemInRangeAttibuteString);
                    }

                    if (totalItemsInViewAttibuteString != null && totalItemsInViewAttibuteString.Length > 0)
                    {
                        totalItemsInView = Int32.Parse(totalItemsInViewAttibuteString);
                    }

                    // This loop looks for the Items and Groups containers and stops on the closing
                    // or empty RootFolder. For example, with <RootFolder TotalItemsInView="0"/>
                    // the attributes are taken above, the first pass breaks at once, and the item
                    // and group lists stay empty.
                    while(true)
                    {
                        if(reader.IsStartElement() && reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each child is dispatched by element name to its own type and
                            // appended in document order. Elements with none of the listed names
                            // are stepped over one node at a time.
                            while(true)
                            {
                                if(reader.IsStartElement() && reader.LocalName == "Item" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                                {
                                    // A plain Item is built first so that its ItemClass can decide
                                    // whether it is stored as a Journal, a Note or itself.
                                    Item item = new Item(reader);
                                    
                                    // The comparison is exact and case-sensitive. An ItemClass of
                                    // IPM.Activity becomes a Journal, while a different case or a
                                    // longer class name keeps the plain Item.
                                    if(item.ItemClass == "IPM.Activity")
                                    {
                                        Journal journal = new Journal(item);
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
                                    // Message elements get the same ItemClass check as Item
                                    // elements. For example, a message whose class is
                                    // IPM.StickyNote is stored as a Note built from that Message.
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
                                    // From here on, each element name maps to exactly one type
                                    // with no ItemClass check. For example, CalendarItem always
                                    // yields an Appointment and PostItem always yields a Post.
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
                                    // The element ReplyToItem is stored as a ReplyItem. The
                                    // element name and the type name also differ for
                                    // CancelCalendarItem, which is stored as a CancelItem.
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

                                // This test runs after every branch, so an empty <Items/> breaks
                                // on its first pass, and the Items start tag is never treated as
                                // one of its own children.
                                if (reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            }
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "Groups" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each GroupedItems element becomes one Group, which reads its own
                            // contents from the shared reader.
                            while (true)
                            {
                                if (reader.IsStartElement() && reader.LocalName == "GroupedItems" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                                {
                                    Group group = new Group(reader);
                                    groups.Add(group);
                                }

                                if (reader.LocalName == "Groups" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            }
                        }

                         // RootFolder ends this loop only on its own closing or empty tag. The end
                         // tags of Items and Groups fall through to the Read below.
                         if(reader.LocalName == "RootFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                         {
                             break;
                         }

                        reader.Read();
                    }
                }

                // Only the closing or empty FindItemResponseMessage stops parsing. The reader is
                // left on that node for the caller.
                if(reader.LocalName == "FindItemResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advancing one node per pass is how the loop reaches the children. Branches that
                // read element text rely on this Read to step past the end tag they stop on.
                reader.Read();
            }
        }

        /// <summary>
        /// Returns the offset within the VirtualNumerator at which the first item in the results should be placed.<br />
        /// </summary>
        public int IndexedPagingOffset
        {
            // Returns the IndexedPagingOffset attribute value, or 0 when that attribute was absent
            // or empty.
            get
            {
                return indexedPagingOffset;
            }
        }

        /// <summary>
        /// Returns the offset within the VirtualNumerator for the first item in the results.<br />
        /// </summary>
        public int NumeratorOffset
        {
            // Returns the NumeratorOffset attribute value, or 0 when that attribute was absent or
            // empty.
            get
            {
                return numeratorOffset;
            }
        }

        /// <summary>
        /// Returns the absolute denominator of a virtual folder.<br />
        /// </summary>
        public int AbsoluteDenominator
        {
            // Returns the AbsoluteDenominator attribute value, or 0 when that attribute was absent
            // or empty.
            get
            {
                return absoluteDenominator;
            }
        }

        /// <summary>
        /// Indicates whether the last item in the range has been returned.<br />
        /// </summary>
        public bool IncludesLastItemInRange
        {
            // Returns false when the attribute was absent or empty.
            get
            {
                return includesLastItemInRange;
            }
        }

        /// <summary>
        /// Gets the total number of non-filtered items in the virtual folder<br />
        /// </summary>
        public int TotalItemsInView
        {
            // Returns the TotalItemsInView attribute value, which is independent of Items.Count,
            // or 0 when the attribute was absent or empty.
            get
            {
                return totalItemsInView;
            }
        }

        /// <summary>
        /// A collection of all items from folder.<br />
        /// </summary>
        public System.Collections.Generic.IList<Item> Items
        {
            // Returns the live list, not a copy, so changes made through it are seen by every
            // later caller.
            get
            {
                return items;
            }
        }

        /// <summary>
        /// A collection of all groups from folder.<br />
        /// </summary>
        public System.Collections.Generic.IList<Group> Groups
        {
            // Returns the live list of groups, not a copy.
            get
            {
                return groups;
            }
        }

        /// <summary>
        /// A collection of all highlight terms from folder.<br />
        /// </summary>
        public System.Collections.Generic.IList<HighlightTerm> HighlightTerms
        {
            // Returns the live list of terms, not a copy.
            get
            {
                return highlightTerms;
            }
        }
    }
}
