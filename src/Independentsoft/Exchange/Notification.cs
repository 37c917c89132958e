/*
 * Reads one notification for an event subscription from the reader. It collects the subscription
 * id, the previous watermark, the more-events flag, and one typed Event object for each event
 * element, kept in document order. Each event constructor reads its own element and leaves the
 * reader on its end tag, after which this loop carries on. Parsing ends only at the Notification
 * end tag in the messages namespace, while its children are matched in the types namespace.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a Notification object.
	/// </summary>
    public class Notification
	{
		private string subscriptionId;
        private string previousWatermark;
        /// <summary>
        /// Stays false when MoreEvents is missing or empty. Text other than "true" or "false", in
        /// any letter case, makes Boolean.Parse throw.
        /// </summary>
        private bool hasMoreEvents;
        /// <summary>
        /// Created along with the object, so Events is never null, and it is empty when the
        /// notification has no events. The same list is handed out, so changes made by callers are
        /// kept.
        /// </summary>
        private IList<Event> events = new List<Event>();

		public Notification()
		{
		}

        internal Notification(XmlTextReader reader)
        {    
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "SubscriptionId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     subscriptionId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PreviousWatermark" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     previousWatermark = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MoreEvents" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                	string hasMoreEventsString = reader.ReadString();

                    if (hasMoreEventsString != null && hasMoreEventsString.Length > 0)
                    {
                        hasMoreEvents = Boolean.Parse(hasMoreEventsString);
                     }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CopiedEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     // Each event type is built by its own constructor from the current reader
                     // position. Control comes back here with the reader on that event's end tag,
                     // which matches no branch, and Read then moves past it.
                     CopiedEvent copiedEvent = new CopiedEvent(reader);
                     events.Add(copiedEvent);
                }
                else if (reader.IsStartElement() && reader.LocalName == "CreatedEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     CreatedEvent createdEvent = new CreatedEvent(reader);
                     events.Add(createdEvent); 
                }
                else if (reader.IsStartElement() && reader.LocalName == "DeletedEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     DeletedEvent deletedEvent = new DeletedEvent(reader);
                     events.Add(deletedEvent); 
                }
                else if (reader.IsStartElement() && reader.LocalName == "ModifiedEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     ModifiedEvent modifiedEvent = new ModifiedEvent(reader);
                     events.Add(modifiedEvent);  
                }
                else if (reader.IsStartElement() && reader.LocalName == "MovedEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     MovedEvent movedEvent = new MovedEvent(reader);
                     events.Add(movedEvent);
                }
                else if (reader.IsStartElement() && reader.LocalName == "NewMailEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     NewMailEvent newMailEvent = new NewMailEvent(reader);
                     events.Add(newMailEvent);
                }
                else if (reader.IsStartElement() && reader.LocalName == "StatusEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     StatusEvent statusEvent = new StatusEvent(reader);
                     events.Add(statusEvent);
                }
                else if (reader.IsStartElement() && reader.LocalName == "FreeBusyChangedEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     FreeBusyChangedEvent freeBusyChangedEvent = new FreeBusyChangedEvent(reader);
                     events.Add(freeBusyChangedEvent);
                }

                // Notification itself is in the messages namespace, unlike its children. A
                // types-namespace element named Notification would therefore not end the loop.
                if (reader.LocalName == "Notification" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// The identifier of the subscription that triggered the notification.
        /// </summary>
		public string SubscriptionId 
		{
			get
			{
				return this.subscriptionId;
			}
		}

        /// <summary>
        /// The last event bookmark that was sent in the same subscription for a previous notification.
        /// </summary>
        public string PreviousWatermark 
        {
            get
            {
                return this.previousWatermark;
            }
        }

        /// <summary>
        /// The value of true indicates there are more events available beyond the value of PreviousWatermark.
        /// </summary>
        public bool HasMoreEvents 
        {
            get
            {
                return this.hasMoreEvents;
            }
        }

        /// <summary>
        /// The list of events for the notification.
        /// </summary>
        public IList<Event> Events 
        {
            get
            {
                return this.events;
            }
        }
	}
}
