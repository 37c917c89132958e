using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Net.Security;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of messages.
    /// </summary>
    public class  MessageCollection : ICollection
    {
        /// <summary>
        /// Adds a message to the end of the MessageCollection.
        /// </summary>
        /// <param name="message">The Message to be added to the end of the MessageCollection.
        /// The value can not be a null reference (Nothing in Visual Basic).</param>
        /// <returns>The MessageCollection index at which the value has been added.</returns>
        public int Add(Message message)
        {
            // The ArrayList accepts null, so nothing enforces the non-null rule in the comment
            // above.
            return list.Add(message);
        }

        /// <summary>
        /// Copies the elements of a specified message array to the end of the MessageCollection.
        /// </summary>
        /// <param name="message">An array whose elements should be added to the end of the MessageCollection.
        /// The array itself can not be a null reference (Nothing in Visual Basic), but it can contain elements that are.</param>
        public void Add(Message[] message)
        {
            // A null array throws NullReferenceException before anything is added.
            for (int i = 0; i < message.Length; i++)
            {
                list.Add(message[i]);
            }
        }

        /// <summary>
        /// Copies the elements of a specified messages collection to the end of the MessageCollection.
        /// </summary>
        /// <param name="collection">The MessageCollection whose elements should be added to the end of the MessageCollection.
        /// The MessageCollection itself can not be a null reference (Nothing in Visual Basic), but it can contain elements that are.</param>
        public void Add(MessageCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Gets or sets the message at the specified index.
        /// </summary>
        public Message this[int index]
        {
            get
            {
                // The cast throws InvalidCastException only if the list holds a non-Message, which
                // cannot happen through the typed members.
                return (Message)list[index];
            }
            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the MessageCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements that the MessageCollection can contain.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }

            set
            {
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a value in the MessageCollection.
        /// </summary>
        /// <param name="message">The Message to locate in the MessageCollection.
        /// The value can be null reference (Nothing in Visual Basic).</param>
        /// <returns>The zero-based index of the first occurrence of value within the entire MessageCollection, if found; otherwise, -1.</returns>
        public int IndexOf(Message message)
        {
            return list.IndexOf(message);
        }

        /// <summary>
        /// Inserts an element into the MessageCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="message">The Message to insert. The value can be a null reference (Nothing in Visual Basic).</param>
        public void Insert(int index, Message message)
        {
            list.Insert(index, message);
        }

        /// <summary>
        /// Removes the first occurrence of a specific Message from the MessageCollection.
        /// </summary>
        /// <param name="message">The Message to remove from the MessageCollection.
        /// The value can be a null reference (Nothing in Visual Basic).</param>
        public void Remove(Message message)
        {
            list.Remove(message);
        }

        /// <summary>
        /// Removes the element at the specified index of the MessageCollection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the MessageCollection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the MessageCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a Message is in the MessageCollection.
        /// </summary>
        /// <param name="message">The Message to locate in the MessageCollection.
        /// The value can be null reference (Nothing in Visual Basic).</param>
        /// <returns>true if value exists in the MessageCollection; otherwise, false.</returns>
        public bool Contains(Message message)
        {
            return list.Contains(message);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the MessageCollection.
        /// </summary>
        /// <returns>An IEnumerator for the entire MessageCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the MessageCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire MessageCollection to a compatible one-dimensional Array, starting at the beginning of the target array.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire MessageCollection to a one-dimensional Message array, starting at the specified index of the target array.
        /// </summary>
        public void CopyTo(Message[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of the MessageCollection to a new Message array.
        /// </summary>
        /// <returns>An Message array containing copies of the elements of the MessageCollection.</returns>
        public Message[] ToArray()
        {
            // Type.GetType with a bare name resolves only within this assembly or mscorlib. Here
            // that is this assembly, which defines Message. ToArray throws InvalidCastException if
            // a stored element is not a Message.
            return (Message[])list.ToArray(Type.GetType("Independentsoft.Exchange.Message"));
        }

        /// <summary>
        /// Returns the fully qualified type name of this instance.
        /// </summary>
        /// <returns>A System.String containing a fully qualified type name.</returns>
        public override string ToString()
        {
            return "Independentsoft.Exchange.MessageCollection";
        }

        /// <summary>
        /// Always false: the ArrayList is not wrapped, so callers must lock on SyncRoot themselves.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                // Callers lock on the collection instance itself.
                return this;
            }
        }

        private ArrayList list = new ArrayList();
    }

}
namespace Independentsoft.Exchange {
	/// <summary>
    /// Represents a built-in property path for an item.
    /// </summary>
    public class MessagePropertyPath : ItemPropertyPath
    {
        internal MessagePropertyPath()
        {
        }
        /// <summary>
        /// Gets a read-only collection of built-in property paths for items.
        /// </summary>
        public static IList<PropertyPath> AllPropertyPaths {
            // Returns a new list on every call, so callers can change their copy without touching
            // the shared static list.
            get {
                IList<PropertyPath> list = new List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    list.Add(propertyPathsList[i]);
                }

                return list;
            }
        }

        /// <summary>
        /// Gets the Received property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath ReceivedTime = new UnindexedPropertyPath("item:DateTimeReceived");

        /// <summary>
        /// Gets the InReplyTo property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath InReplyTo = new UnindexedPropertyPath("item:InReplyTo");

        /// <summary>
        /// Gets the IsSubmitted property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath IsSubmitted = new UnindexedPropertyPath("item:IsSubmitted");

        /// <summary>
        /// Gets the IsDraft property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath IsDraft = new UnindexedPropertyPath("item:IsDraft");

        /// <summary>
        /// Gets the IsFromMe property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath IsFromMe = new UnindexedPropertyPath("item:IsFromMe");

        /// <summary>
        /// Gets the IsResend property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath IsResend = new UnindexedPropertyPath("item:IsResend");
        /// <summary>
        /// Gets the IsUnmodified property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath IsUnmodified = new UnindexedPropertyPath("item:IsUnmodified");

        /// <summary>
        /// Gets the InternetMessageHeaders property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath InternetMessageHeaders = new UnindexedPropertyPath("item:InternetMessageHeaders");

        /// <summary>
        /// Gets the Sent property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath SentTime = new UnindexedPropertyPath("item:DateTimeSent");

        /// <summary>
        /// Gets the ResponseObjects property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath ResponseItems = new UnindexedPropertyPath("item:ResponseObjects");

        /// <summary>
        /// Gets the DisplayCc property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath DisplayCc = new UnindexedPropertyPath("item:DisplayCc");

        /// <summary>
        /// Gets the DisplayTo property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath DisplayTo = new UnindexedPropertyPath("item:DisplayTo");

        /// <summary>
        /// Gets the Sender property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath Sender = new UnindexedPropertyPath("message:Sender");

        /// <summary>
        /// Gets the ToRecipients property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath ToRecipients = new UnindexedPropertyPath("message:ToRecipients");

        /// <summary>
        /// Gets the CcRecipients property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath CcRecipients = new UnindexedPropertyPath("message:CcRecipients");

        /// <summary>
        /// Gets the BccRecipients property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath BccRecipients = new UnindexedPropertyPath("message:BccRecipients");

        /// <summary>
        /// Gets the IsReadReceiptRequested property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath IsReadReceiptRequested = new UnindexedPropertyPath("message:IsReadReceiptRequested");

        /// <summary>
        /// Gets the IsDeliveryReceiptRequested property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath IsDeliveryReceiptRequested = new UnindexedPropertyPath("message:IsDeliveryReceiptRequested");

        /// <summary>
        /// Gets the ConversationIndex property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath ConversationIndex = new UnindexedPropertyPath("message:ConversationIndex");

        /// <summary>
        /// Gets the ConversationTopic property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath ConversationTopic = new UnindexedPropertyPath("message:ConversationTopic");

        /// <summary>
        /// Gets the From property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath From = new UnindexedPropertyPath("message:From");

        /// <summary>
        /// Gets the InternetMessageId property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath InternetMessageId = new UnindexedPropertyPath("message:InternetMessageId");

        /// <summary>
        /// Gets the IsRead property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath IsRead= new UnindexedPropertyPath("message:IsRead");

        /// <summary>
        /// Gets the IsResponseRequested property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath IsResponseRequested = new UnindexedPropertyPath("message:IsResponseRequested");

        /// <summary>
        /// Gets the References property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath References = new UnindexedPropertyPath("message:References");

        /// <summary>
        /// Gets the ReplyTo property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath ReplyTo = new UnindexedPropertyPath("message:ReplyTo");

        /// <summary>
        /// Gets the ReceivedBy property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath ReceivedBy = new UnindexedPropertyPath("message:ReceivedBy");

        /// <summary>
        /// Gets the ReceivedRepresenting property as PropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath ReceivedRepresenting = new UnindexedPropertyPath("message:ReceivedRepresenting");
        /// <summary>
        /// Gets the PR_LAST_VERB_EXECUTED as PropertyPath.
        /// </summary>
        public static readonly PropertyTag LastVerbExecuted = MapiPropertyTag.PR_LAST_VERB_EXECUTED;

        /// <summary>
        /// Gets the PR_IN_REPLY_TO_ID as PropertyPath.
        /// </summary>
        public static readonly PropertyTag InReplyToId = MapiPropertyTag.PR_IN_REPLY_TO_ID;

        /// <summary>
        /// Gets the PR_FLAG_STATUS as PropertyPath.
        /// </summary>
        public static readonly PropertyTag FlagStatus = MapiPropertyTag.PR_FLAG_STATUS;

        /// <summary>
        /// Gets the PR_FLAG_ICON as PropertyPath.
        /// </summary>
        public static readonly PropertyTag FlagIcon = MapiPropertyTag.PR_FLAG_ICON;

        /// <summary>
        /// Gets the PR_FLAG_COMPLETE as PropertyPath.
        /// </summary>
        public static readonly PropertyTag FlagCompleteTime = MapiPropertyTag.PR_FLAG_COMPLETE;

        /// <summary>
        /// Gets the FlagRequest as PropertyPath.
        /// </summary>
        public static readonly PropertyId FlagRequest = new PropertyId(34096, StandardPropertySet.Common, MapiPropertyType.String);

        /// <summary>
        /// Gets the HideAttachments as PropertyPath.
        /// </summary>
        public static readonly PropertyId HideAttachments = new PropertyId(34068, StandardPropertySet.Common, MapiPropertyType.Boolean);

        /// <summary>
        /// Gets the VotingOptions as PropertyPath.
        /// </summary>
        public static readonly PropertyId VotingOptions = new PropertyId(34080, StandardPropertySet.Common, MapiPropertyType.Binary);

        /// <summary>
        /// Gets the VotingResponse as PropertyPath.
        /// </summary>
        public static readonly PropertyId VotingResponse = new PropertyId(34084, StandardPropertySet.Common, MapiPropertyType.String);

        /// <summary>
        /// Gets the DeferredDeliveryTime as PropertyPath.
        /// </summary>
        public static readonly PropertyTag DeferredDeliveryTime = MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME;

        /// <summary>
        /// Gets the DeferredSendTime as PropertyPath.
        /// </summary>
        public static readonly PropertyTag DeferredSendTime = MapiPropertyTag.PR_DEFERRED_SEND_TIME;

        /// <summary>
        /// Gets the StartDate as PropertyPath.
        /// </summary>
        public static readonly PropertyId StartDate = new PropertyId(33028, StandardPropertySet.Task, MapiPropertyType.SystemTime);

        /// <summary>
        /// Gets the DueDate as PropertyPath.
        /// </summary>
        public static readonly PropertyId DueDate = new PropertyId(33029, StandardPropertySet.Task, MapiPropertyType.SystemTime);

        /// <summary>
        /// Gets the MessageFlags as PropertyPath.
        /// </summary>
        public static readonly PropertyTag MessageFlags = MapiPropertyTag.PR_MESSAGE_FLAGS;

        /// <summary>
        /// Gets the BodyRTF property as PropertyPath.
        /// </summary>
        public static readonly PropertyTag BodyRtf = MapiPropertyTag.PR_RTF_COMPRESSED;

        private static IList<PropertyPath> propertyPathsList;

        /// <summary>
        /// Builds the list once per process. The static fields above are initialized before this
        /// body runs, so none of the added paths is null. The item paths are copied first, and the
        /// message paths follow in a fixed order.
        /// </summary>
        static MessagePropertyPath()
        {
            propertyPathsList = new List<PropertyPath>();

            for (int i = 0; i < ItemPropertyPath.AllPropertyPaths.Count; i++)
            {
                propertyPathsList.Add(ItemPropertyPath.AllPropertyPaths[i]);
            }

            // These four item paths are added explicitly, after the general item list, so that
            // message listings contain them.
            propertyPathsList.Add(ItemPropertyPath.MimeContent);
            propertyPathsList.Add(ItemPropertyPath.ReminderDueBy);
            propertyPathsList.Add(ItemPropertyPath.ReminderIsSet);
            propertyPathsList.Add(ItemPropertyPath.ReminderMinutesBeforeStart);
            propertyPathsList.Add(ReceivedTime);
            propertyPathsList.Add(InReplyTo);
            propertyPathsList.Add(IsSubmitted);
            propertyPathsList.Add(IsDraft);
            propertyPathsList.Add(IsFromMe);
            propertyPathsList.Add(IsResend);
            propertyPathsList.Add(IsUnmodified);
            propertyPathsList.Add(InternetMessageHeaders);
            propertyPathsList.Add(SentTime);
            propertyPathsList.Add(ResponseItems);
            propertyPathsList.Add(DisplayCc);
            propertyPathsList.Add(DisplayTo);
            propertyPathsList.Add(Sender);
            propertyPathsList.Add(ToRecipients);
            propertyPathsList.Add(CcRecipients);
            propertyPathsList.Add(BccRecipients);
            propertyPathsList.Add(IsReadReceiptRequested);
            propertyPathsList.Add(IsDeliveryReceiptRequested);
            propertyPathsList.Add(ConversationIndex);
            propertyPathsList.Add(ConversationTopic);
            propertyPathsList.Add(From);
            propertyPathsList.Add(InternetMessageId);
            propertyPathsList.Add(IsRead);
            propertyPathsList.Add(IsResponseRequested);
            propertyPathsList.Add(References);
            propertyPathsList.Add(ReplyTo);
            propertyPathsList.Add(LastVerbExecuted);
            propertyPathsList.Add(InReplyToId);
            propertyPathsList.Add(FlagStatus);
            propertyPathsList.Add(FlagIcon);
            propertyPathsList.Add(FlagCompleteTime);
            propertyPathsList.Add(FlagRequest);
            propertyPathsList.Add(HideAttachments);
            propertyPathsList.Add(VotingOptions);
            propertyPathsList.Add(VotingResponse);
            propertyPathsList.Add(DeferredDeliveryTime);
            propertyPathsList.Add(DeferredSendTime);
            propertyPathsList.Add(StartDate);
            propertyPathsList.Add(DueDate);
            propertyPathsList.Add(MessageFlags);
            propertyPathsList.Add(ReceivedBy);
            propertyPathsList.Add(ReceivedRepresenting);
            propertyPathsList.Add(BodyRtf);
        }
    }
}
namespace Independentsoft.Exchange {
	/// <summary>
	/// Base class for replies and forwards. The recipient lists are created empty and exposed
	/// directly, so callers fill them through the getters.
	/// </summary>
	public abstract class MessageResponse : ResponseItem
    {
        internal bool isReadReceiptRequested;
        internal bool isDeliveryReceiptRequested;
        internal Body newBody;
        internal Mailbox from;
        internal Mailbox receivedBy;
        internal Mailbox receivedRepresenting;
        internal IList<Mailbox> toRecipients = new List<Mailbox>();
        internal IList<Mailbox> ccRecipients = new List<Mailbox>();
        internal IList<Mailbox> bccRecipients = new List<Mailbox>();

        public IList<Mailbox> ToRecipients
        {
            get
            {
                return toRecipients;
            }
        }

        public IList<Mailbox> CcRecipients
        {
            get
            {
                return ccRecipients;
            }
        }

        public IList<Mailbox> BccRecipients
        {
            get
            {
                return bccRecipients;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sender of an item requests a read receipt.
        /// </summary>
        public bool IsReadReceiptRequested
        {
            get
            {
                return isReadReceiptRequested;
            }
            set
            {
                isReadReceiptRequested = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sender of an item requests a delivery receipt.
        /// </summary>
        public bool IsDeliveryReceiptRequested
        {
            get
            {
                return isDeliveryReceiptRequested;
            }
            set
            {
                isDeliveryReceiptRequested = value;
            }
        }

        public Body NewBody
        {
            get
            {
                return newBody;
            }
            set
            {
                newBody = value;
            }
        }

        public Mailbox From
        {
            get
            {
                return from;
            }
            set
            {
                from = value;
            }
        }

        /// <summary>
        /// ReceivedBy and ReceivedRepresenting have no setters here. Only code in this assembly
        /// that writes the internal fields can set them.
        /// </summary>
        public Mailbox ReceivedBy
        {
            get
            {
                return receivedBy;
            }
        }

        public Mailbox ReceivedRepresenting
        {
            get
            {
                return receivedRepresenting;
            }
        }
    }
}
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a tracking report for a single message.
    /// </summary>
    public class MessageTrackingReport
    {
        private Mailbox sender;
        private Mailbox purportedSender;
        private string subject;
        private DateTime submittedTime;
        private IList<Mailbox> originalRecipients = new List<Mailbox>();
        private IList<RecipientTrackingEvent> recipientTrackingEvents = new List<RecipientTrackingEvent>();

        internal MessageTrackingReport()
        {
        }

        internal MessageTrackingReport(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Gets the sender of the message.
        /// </summary>
        public Mailbox Sender
        {
            get
            {
                return sender;
            }
        }

        /// <summary>
        /// Gets the purported sender of the message.
        /// </summary>
        public Mailbox PurportedSender
        {
            get
            {
                return purportedSender;
            }
        }

        /// <summary>
        /// Gets the subject of the message.
        /// </summary>
        public string Subject
        {
            get
            {
                return subject;
            }
        }

        /// <summary>
        /// Gets the submitted time of the message.
        /// </summary>
        public DateTime SubmittedTime
        {
            get
            {
                return submittedTime;
            }
        }

        /// <summary>
        /// Gets a list of original recipients of the message.
        /// </summary>
        public IList<Mailbox> OriginalRecipients
        {
            get
            {
                return originalRecipients;
            }
        }

        /// <summary>
        /// Gets a list of message tracking events that are related to the message.
        /// </summary>
        public IList<RecipientTrackingEvent> RecipientTrackingEvents
        {
            get
            {
                return recipientTrackingEvents;
            }
        }

        /// <summary>
        /// Walks the reader forward from the current node until the closing MessageTrackingReport
        /// tag in the message namespace. Each branch reads a child element in the type namespace,
        /// and unknown elements are skipped one node at a time. The end test is checked on every
        /// pass, even right after a branch consumed a child, so the loop stops as soon as the
        /// reader sits on the closing tag.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == Util.typeNamespace)
                {
                    sender = new Mailbox(reader, "Sender");
                }
                else if (reader.IsStartElement() && reader.LocalName == "PurportedSender" && reader.NamespaceURI == Util.typeNamespace)
                {
                    purportedSender = new Mailbox(reader, "PurportedSender");
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == Util.typeNamespace)
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "SubmittedTime" && reader.NamespaceURI == Util.typeNamespace)
                {
                    // An empty SubmittedTime is passed to Util.ParseDateTime as it stands.
                    String temp = reader.ReadString();
                    submittedTime = Util.ParseDateTime(temp);
                }
                else if (reader.IsStartElement() && reader.LocalName == "OriginalRecipients" && reader.NamespaceURI == Util.typeNamespace)
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == Util.typeNamespace)
                        {
                            Mailbox mailbox = new Mailbox(reader, "Address");
                            originalRecipients.Add(mailbox);
                        }

                        // Stops on the list's end tag, or on a self-closing empty list, so an
                        // empty OriginalRecipients adds nothing and does not run past its parent.
                        if (reader.LocalName == "OriginalRecipients" && reader.NamespaceURI == Util.typeNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "RecipientTrackingEvents" && reader.NamespaceURI == Util.typeNamespace)
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "RecipientTrackingEvent" && reader.NamespaceURI == Util.typeNamespace)
                        {
                            RecipientTrackingEvent recipientTrackingEvent = new RecipientTrackingEvent(reader);
                            recipientTrackingEvents.Add(recipientTrackingEvent);
                        }

                        // Same end test as for OriginalRecipients. The reader stays on the list's
                        // end node, and the outer loop's Read moves past it.
                        if (reader.LocalName == "RecipientTrackingEvents" && reader.NamespaceURI == Util.typeNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // The closing tag is matched in the message namespace, while the children are
                // matched in the type namespace. Matching the wrong namespace here would let the
                // loop read past the report and into sibling elements.
                if (reader.LocalName == "MessageTrackingReport" && reader.NamespaceURI == Util.messageNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }
    }

    /// <summary>
    /// Represents a message and related tracking data.
    /// </summary>
    public class MessageTrackingSearchResult
    {
        private string subject;
        private Mailbox sender;
        private Mailbox purportedSender;
        private IList<Mailbox> recipients = new List<Mailbox>();
        private DateTime submittedTime;
        private string messageTrackingReportId;
        private string previousHopServer;

        internal MessageTrackingSearchResult()
        {
        }

        internal MessageTrackingSearchResult(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Gets the subject of the message.
        /// </summary>
        public string Subject
        {
            get
            {
                return subject;
            }
        }

        /// <summary>
        /// Gets the sender of the message.
        /// </summary>
        public Mailbox Sender
        {
            get
            {
                return sender;
            }
        }

        /// <summary>
        /// Gets the purported sender of the message.
        /// </summary>
        public Mailbox PurportedSender
        {
            get
            {
                return purportedSender;
            }
        }

        /// <summary>
        /// Gets a list of recipients to who the message was sent.
        /// </summary>
        public IList<Mailbox> Recipients
        {
            get
            {
                return recipients;
            }
        }

        /// <summary>
        /// Gets the time when the message was submitted.
        /// </summary>
        public DateTime SubmittedTime
        {
            get
            {
                return submittedTime;
            }
        }

        /// <summary>
        /// Gets the message tracing Id for the message.  The message tracking Id can be used for the GetMessageTrackingReport method.
        /// </summary>
        public string MessageTrackingReportId
        {
            get
            {
                return messageTrackingReportId;
            }
        }

        /// <summary>
        /// Gets the internal host that handed the message off to this server.
        /// </summary>
        public string PreviousHopServer
        {
            get
            {
                return previousHopServer;
            }
        }

        /// <summary>
        /// Same scan as the report parser. Here the closing MessageTrackingSearchResult tag is
        /// matched in the type namespace, and recipients are read from Mailbox children of
        /// Recipients.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == Util.typeNamespace)
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == Util.typeNamespace)
                {
                    sender = new Mailbox(reader, "Sender");
                }
                else if (reader.IsStartElement() && reader.LocalName == "PurportedSender" && reader.NamespaceURI == Util.typeNamespace)
                {
                    purportedSender = new Mailbox(reader, "PurportedSender");
                }
                else if (reader.IsStartElement() && reader.LocalName == "Recipients" && reader.NamespaceURI == Util.typeNamespace)
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == Util.typeNamespace)
                        {
                            Mailbox mailbox = new Mailbox(reader, "Mailbox");
                            recipients.Add(mailbox);
                        }

                        // Ends the recipient scan on the closing Recipients tag or a self-closing
                        // one.
                        if (reader.LocalName == "Recipients" && reader.NamespaceURI == Util.typeNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "SubmittedTime" && reader.NamespaceURI == Util.typeNamespace)
                {
                    // SubmittedTime stays DateTime.MinValue when the element is missing.
                    String temp = reader.ReadString();
                    submittedTime = Util.ParseDateTime(temp);
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageTrackingReportId" && reader.NamespaceURI == Util.typeNamespace)
                {
                    messageTrackingReportId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PreviousHopServer" && reader.NamespaceURI == Util.typeNamespace)
                {
                    previousHopServer = reader.ReadString();
                }

                if (reader.LocalName == "MessageTrackingSearchResult" && reader.NamespaceURI == Util.typeNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }
    }
}
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of message tracking search results.
    /// </summary>
    public class  MessageTrackingSearchResultCollection : ICollection
    {
        /// <summary>
        /// Adds a message tracking search result to the end of the MessageTrackingSearchResultCollection.
        /// </summary>
        /// <param name="result">The MessageTrackingSearchResult to be added to the end of the MessageTrackingSearchResultCollection.
        /// The value can not be a null reference (Nothing in Visual Basic).</param>
        /// <returns>The MessageTrackingSearchResultCollection index at which the value has been added.</returns>
        public int Add(MessageTrackingSearchResult result)
        {
            return list.Add(result);
        }

        /// <summary>
        /// Copies the elements of a specified message tracking search result array to the end of the MessageTrackingSearchResultCollection.
        /// </summary>
        /// <param name="result">An array whose elements should be added to the end of the MessageTrackingSearchResultCollection.
        /// The array itself can not be a null reference (Nothing in Visual Basic), but it can contain elements that are.</param>
        public void Add(MessageTrackingSearchResult[] result)
        {
            for (int i = 0; i < result.Length; i++)
            {
                list.Add(result[i]);
            }
        }

        /// <summary>
        /// Copies the elements of a specified message tracking search results collection to the end of the MessageTrackingSearchResultCollection.
        /// </summary>
        /// <param name="collection">The MessageTrackingSearchResultCollection whose elements should be added to the end of the MessageTrackingSearchResultCollection.
        /// The MessageTrackingSearchResultCollection itself can not be a null reference (Nothing in Visual Basic), but it can contain elements that are.</param>
        public void Add(MessageTrackingSearchResultCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Gets or sets the message tracking search result at the specified index.
        /// </summary>
        public MessageTrackingSearchResult this[int index]
        {
            get
            {
                return (MessageTrackingSearchResult)list[index];
            }
            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the MessageTrackingSearchResultCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements that the MessageTrackingSearchResultCollection can contain.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }

            set
            {
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a value in the MessageTrackingSearchResultCollection.
        /// </summary>
        /// <param name="result">The MessageTrackingSearchResult to locate in the MessageTrackingSearchResultCollection.
        /// The value can be null reference (Nothing in Visual Basic).</param>
        /// <returns>The zero-based index of the first occurrence of value within the entire MessageTrackingSearchResultCollection, if found; otherwise, -1.</returns>
        public int IndexOf(MessageTrackingSearchResult result)
        {
            return list.IndexOf(result);
        }

        /// <summary>
        /// Inserts an element into the MessageTrackingSearchResultCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="result">The MessageTrackingSearchResult to insert. The value can be a null reference (Nothing in Visual Basic).</param>
        public void Insert(int index, MessageTrackingSearchResult result)
        {
            list.Insert(index, result);
        }

        /// <summary>
        /// Removes the first occurrence of a specific MessageTrackingSearchResult from the MessageTrackingSearchResultCollection.
        /// </summary>
        /// <param name="result">The MessageTrackingSearchResult to remove from the MessageTrackingSearchResultCollection.
        /// The value can be a null reference (Nothing in Visual Basic).</param>
        public void Remove(MessageTrackingSearchResult result)
        {
            list.Remove(result);
        }

        /// <summary>
        /// Removes the element at the specified index of the MessageTrackingSearchResultCollection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the MessageTrackingSearchResultCollection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the MessageTrackingSearchResultCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a MessageTrackingSearchResult is in the MessageTrackingSearchResultCollection.
        /// </summary>
        /// <param name="result">The MessageTrackingSearchResult to locate in the MessageTrackingSearchResultCollection.
        /// The value can be null reference (Nothing in Visual Basic).</param>
        /// <returns>true if value exists in the MessageTrackingSearchResultCollection; otherwise, false.</returns>
        public bool Contains(MessageTrackingSearchResult result)
        {
            return list.Contains(result);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the MessageTrackingSearchResultCollection.
        /// </summary>
        /// <returns>An IEnumerator for the entire MessageTrackingSearchResultCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the MessageTrackingSearchResultCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire MessageTrackingSearchResultCollection to a compatible one-dimensional Array, starting at the beginning of the target array.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire MessageTrackingSearchResultCollection to a one-dimensional MessageTrackingSearchResult array, starting at the specified index of the target array.
        /// </summary>
        public void CopyTo(MessageTrackingSearchResult[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of the MessageTrackingSearchResultCollection to a new MessageTrackingSearchResult array.
        /// </summary>
        /// <returns>An MessageTrackingSearchResult array containing copies of the elements of the MessageTrackingSearchResultCollection.</returns>
        public MessageTrackingSearchResult[] ToArray()
        {
            // Same lookup by name as in MessageCollection. A stored element of another type makes
            // ToArray throw InvalidCastException.
            return (MessageTrackingSearchResult[])list.ToArray(Type.GetType("Independentsoft.Exchange.MessageTrackingSearchResult"));
        }

        /// <summary>
        /// Returns the fully qualified type name of this instance.
        /// </summary>
        /// <returns>A System.String containing a fully qualified type name.</returns>
        public override string ToString()
        {
            return "Independentsoft.Exchange.MessageTrackingSearchResultCollection";
        }

        /// <summary>
        /// Always false: there is no internal locking.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        private ArrayList list = new ArrayList();
    }

}
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the parameters that define supplementary information to a MIME message.
    /// </summary>
    public class MimeContent
    {
        private string text;
        private string characterSet = "utf-8";

        /// <summary>
        /// Initializes a new instance of the MimeContent class.
        /// </summary>
        public MimeContent()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MimeContent class with the specified text.
        /// </summary>
        /// <param name="text">The text to initialize with.</param>
        public MimeContent(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Initializes a new instance of the MimeContent class with the specified text and character set.
        /// </summary>
        /// <param name="text">The text to initialize with.</param>
        /// <param name="characterSet">The character set to initialize with.</param>
        public MimeContent(string text, string characterSet)
        {
            this.text = text;
            this.characterSet = characterSet;
        }

        /// <summary>
        /// Gets or sets the text associated with the mime message.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the character set used to set the encoding of the other mime message parameters.
        /// </summary>
        public string CharacterSet
        {
            get
            {
                return characterSet;
            }
            set
            {
                characterSet = value;
            }
        }

        internal MimeContent(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads a MimeContent element whose text is base64 of the MIME bytes in the CharacterSet
        /// encoding. A missing CharacterSet attribute leaves characterSet null until text is found,
        /// and then it falls back to "utf-8". An empty element leaves text unset and characterSet
        /// null, which overrides the "utf-8" field default.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // GetAttribute returns null when the attribute is missing.
            characterSet = reader.GetAttribute("CharacterSet");

            // ReadString must come after GetAttribute, because it moves the reader off the start
            // element and the attribute could no longer be read there.
            string temp = reader.ReadString();

            // Decoding runs only for non-empty content, so an empty element never reaches
            // Convert.FromBase64String or Encoding.GetEncoding.
            if (temp != null && temp.Length > 0)
            {
                if (characterSet == null)
                {
                    characterSet = "utf-8";
                }

                // Throws FormatException when the content is not valid base64.
                byte[] bytes = Convert.FromBase64String(temp);
                // Encoding.GetEncoding throws ArgumentException for a character set name the
                // framework does not know.
                Encoding encoding = Encoding.GetEncoding(characterSet);
                text = encoding.GetString(bytes, 0, bytes.Length);
            }

            // Advances to the closing MimeContent tag, or stays on a self-closing one, so the
            // caller resumes after this element.
            while (true)
            {
                if (reader.LocalName == "MimeContent" && reader.NamespaceURI == Util.typeNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Builds the element from Text: for example "Hi" in utf-8 gives the bytes 48 69, written
        /// as "SGk=". GetBytes throws when Text is null.
        /// </summary>
        internal string ToXml()
        {
            // A null character set is replaced by "utf-8" and kept in the field, so this call can
            // change CharacterSet.
            if (characterSet == null)
            {
                characterSet = "utf-8";
            }

            byte[] bytes = Encoding.GetEncoding(characterSet).GetBytes(text);
            String temp = Convert.ToBase64String(bytes, 0, bytes.Length);

            string attributes = "";

            // This test always passes because characterSet was set just above, so the attribute is
            // always written.
            if (characterSet != null)
            {
                // The character set name is escaped because it is placed inside a double-quoted
                // XML attribute.
                attributes = attributes + " CharacterSet=\"" + Util.EncodeEscapeCharacters(characterSet) + "\"";
            }

            return "<t:MimeContent" + attributes + ">" + temp + "</t:MimeContent>";
        }
    }
}
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an event that occurs when an item or folder is modified.
    /// </summary>
    public class ModifiedEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the ModifiedEvent class.
        /// </summary>
        public ModifiedEvent()
        {
        }

        internal ModifiedEvent(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Gets the TimeStamp of the modified event.
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return timeStamp;
            }
        }

        /// <summary>
        /// Gets the item or folder that was modified.
        /// </summary>
        public Id Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Gets the item's parent folder ID if the modified event is on an item.
        /// </summary>
        public FolderId ParentFolderId
        {
            get
            {
                return parentFolderId;
            }
        }

        /// <summary>
        /// Gets the number of unread items in the parent folder.
        /// </summary>
        public int UnreadCount
        {
            get
            {
                return unreadCount;
            }
        }

        /// <summary>
        /// Reads the children of a ModifiedEvent until its closing tag. Id takes whichever of
        /// FolderId and ItemId comes last, so it tells folder changes from item changes by its
        /// runtime type.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Watermark" && reader.NamespaceURI == Util.typeNamespace)
                {
                    // The watermark field is set here but belongs to the base Event class.
                    watermark = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TimeStamp" && reader.NamespaceURI == Util.typeNamespace)
                {
                    String temp = reader.ReadString();
                    timeStamp = Util.ParseDateTime(temp);
                }
                else if (reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == Util.typeNamespace)
                {
                    id = new FolderId(reader, "FolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == Util.typeNamespace)
                {
                    id = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == Util.typeNamespace)
                {
                    parentFolderId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "UnreadCount" && reader.NamespaceURI == Util.typeNamespace)
                {
                    string temp = reader.ReadString();

                    // An empty UnreadCount leaves the count at 0. Non-numeric text makes
                    // Int32.Parse throw FormatException.
                    if (temp != null && temp.Length > 0)
                    {
                        // The count is parsed with the current culture's number rules.
                        unreadCount = Int32.Parse(temp);
                    }
                }

                if (reader.LocalName == "ModifiedEvent" && reader.NamespaceURI == Util.typeNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        private DateTime timeStamp;
        private Id id;
        private FolderId parentFolderId;
        private int unreadCount;
    }
}
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a recurrence pattern that defines an item that regenerates a specified number of months after it is first created.
    /// </summary>
    public class MonthlyRegeneratingPattern : TaskRecurrencePattern
    {
        private int interval;

        /// <summary>
        /// Initializes a new instance of the MonthlyRegeneratingPattern class.
        /// </summary>
        public MonthlyRegeneratingPattern()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MonthlyRegeneratingPattern class, specifying the interval for this recurrence pattern.
        /// </summary>
        /// <param name="interval">The interval between months for the MonthlyRegeneratingPattern object.</param>
        public MonthlyRegeneratingPattern(int interval)
        {
            this.interval = interval;
        }

        /// <summary>
        /// Gets or sets the interval between months for this recurrence pattern.
        /// </summary>
        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
            }
        }

        internal MonthlyRegeneratingPattern(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads the Interval child until the closing MonthlyRegeneration tag. An empty or missing
        /// Interval leaves interval at 0.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Interval" && reader.NamespaceURI == Util.typeNamespace)
                {
                    string temp = reader.ReadString();

                    if (temp != null && temp.Length > 0)
                    {
                        // Non-numeric text makes Int32.Parse throw FormatException.
                        interval = Int32.Parse(temp);
                    }
                }

                if (reader.LocalName == "MonthlyRegeneration" && reader.NamespaceURI == Util.typeNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns the XML representation of the recurrence pattern.
        /// </summary>
        public override string ToString()
        {
            // ToString returns the XML of the element, not a display string.
            string returnString = "<t:MonthlyRegeneration>";

            // A zero or negative interval writes no Interval child, so the service receives an
            // empty MonthlyRegeneration element. For example, an interval of 3 gives
            // "<t:MonthlyRegeneration><t:Interval>3</t:Interval></t:MonthlyRegeneration>".
            if (interval > 0)
            {
                returnString = returnString + "<t:Interval>" + interval.ToString() + "</t:Interval>";
            }

            returnString = returnString + "</t:MonthlyRegeneration>";

            return returnString;
        }
    }
}
