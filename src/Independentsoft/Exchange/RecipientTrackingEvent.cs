/*
 * Builds a read-only record of one recipient's message-tracking event from XML. The reader
 * constructor hands the XmlTextReader to Parse. Parse walks forward node by node and fills a field
 * whenever it meets a matching child start element in the types namespace. It stops on the closing
 * or self-closed RecipientTrackingEvent element and leaves the reader there, so the caller moves
 * on from that node. Children with names it does not check for are read past without effect. The
 * getters only expose what Parse stored, so an instance made with the parameterless constructor
 * keeps every field default.
 */
using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Defines a recipient tracking event that returns sent notification information about an individual recipient of a message.
    /// </summary>
    public class RecipientTrackingEvent
    {
        private DateTime date;

        private Mailbox recipient;

        private MessageTrackingDeliveryStatus deliveryStatus;

        /// <summary>
        /// Stays Delivered when the EventDescription element is missing or empty, because Parse
        /// only overwrites it for non-empty text.
        /// </summary>
        private MessageTrackingEventDescription eventDescription=MessageTrackingEventDescription.Delivered;

        /// <summary>
        /// Created up front so EventData is never null for a parsed event; Parse appends one entry
        /// per String child and never clears the list.
        /// </summary>
        private System.Collections.Generic.IList<string> eventDataList=new System.Collections.Generic.List<string>();

        private string server;

        private string internalId;

        private bool bccRecipient;

        private bool hiddenRecipient;

        private string uniquePathId;

        internal RecipientTrackingEvent()
        {
        }

        /// <summary>
        /// The reader should be on or before the RecipientTrackingEvent start element, because
        /// Parse reads forward until that element's end.
        /// </summary>
        internal RecipientTrackingEvent(System.Xml.XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Each pass tests the current node against the child names, so at most one child is
        /// handled per pass. After ReadString the reader sits on that child's end tag, which the
        /// exit test ignores because its name differs, and Read then moves on.
        /// </summary>
        private void Parse(System.Xml.XmlTextReader reader)
        {
            while(true)
            {
                if(reader.IsStartElement() && reader.LocalName=="Date" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dateString=reader.ReadString();
                    date=Util.ParseDateTime(dateString);
                }
                else if(reader.IsStartElement() && reader.LocalName=="Recipient" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    recipient=new Mailbox(reader, "Recipient");
                }
                else if(reader.IsStartElement() && reader.LocalName=="DeliveryStatus" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string deliveryStatusString=reader.ReadString();

                    // Empty text keeps the earlier value instead of passing an empty string to the
                    // enum parser.
                    if(deliveryStatusString!=null && deliveryStatusString.Length>0)
                    {
                        deliveryStatus=EnumUtil.ParseMessageTrackingDeliveryStatus(deliveryStatusString);
                    }    
                }
                else if(reader.IsStartElement() && reader.LocalName=="EventDescription" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string descriptionString=reader.ReadString();

                    if(descriptionString!=null && descriptionString.Length>0)
                    {
                        eventDescription=EnumUtil.ParseMessageTrackingEventDescription(descriptionString);
                    }
                }
                else if(reader.IsStartElement() && reader.LocalName=="EventData" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Collects the text of each String child in document order, so two String
                    // elements give a list of two entries. It ends on the EventData end tag, or at
                    // once when EventData is self-closed, and the outer loop resumes from there.
                    while(true)
                    {
                        if(reader.IsStartElement() && reader.LocalName=="String" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")	                                                                                           
                        {
                            string eventDataString=reader.ReadString();
                            eventDataList.Add(eventDataString);
                        }

                        if(reader.LocalName=="EventData" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType==System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if(reader.IsStartElement() && reader.LocalName=="Server" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns an empty string, not null, for an empty element, so
                    // Server, InternalId and UniquePathId stay null only when their element is
                    // absent.
                    server=reader.ReadString();
                }
                else if(reader.IsStartElement() && reader.LocalName=="InternalId" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    internalId=reader.ReadString();
                }
                else if(reader.IsStartElement() && reader.LocalName=="BccRecipient" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string bccRecipientString=reader.ReadString();

                    if(bccRecipientString!=null && bccRecipientString.Length>0)
                    {
                        // Boolean.Parse accepts true or false in any letter case and throws
                        // FormatException on other text such as 1, which ends the whole parse.
                        bccRecipient=Boolean.Parse(bccRecipientString);
                    }
                }
                else if(reader.IsStartElement() && reader.LocalName=="HiddenRecipient" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string hiddenRecipientString=reader.ReadString();

                    if(hiddenRecipientString!=null && hiddenRecipientString.Length>0)
                    {
                        hiddenRecipient=Boolean.Parse(hiddenRecipientString);
                    }
                }
                else if(reader.IsStartElement() && reader.LocalName=="UniquePathId" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    uniquePathId=reader.ReadString();
                }

                // Testing IsEmptyElement as well lets a self-closed RecipientTrackingEvent end the
                // loop on the first pass without reading past it.
                if(reader.LocalName=="RecipientTrackingEvent" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType==System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets the UTC date and time on which the delivery-related events occurred for the recipient.
        /// </summary>
        public DateTime Date
        {
            get { return date; } 
        }

        /// <summary>
        /// Gets a Mailbox object that represents one of the message recipients.
        /// </summary>
        public Mailbox Recipient
        {
            get { return recipient; } 
        }

        /// <summary>
        /// Gets the delivery status of the recipient.
        /// </summary>
        public MessageTrackingDeliveryStatus DeliveryStatus
        {
            get { return deliveryStatus; } 
        }

        /// <summary>
        /// Gets the event description.
        /// </summary>
        public MessageTrackingEventDescription EventDescription
        {
            get { return eventDescription; } 
        }

        /// <summary>
        /// Gets the event data.
        /// </summary>
        public System.Collections.Generic.IList<string> EventData
        {
            // Returns the internal list itself, so changes made through it alter this event's
            // data.
            get { return eventDataList; } 
        }

        /// <summary>
        /// Gets the server on which the delivery-related events occurred.
        /// </summary>
        public string Server
        {
            get { return server; } 
        }

        /// <summary>
        /// Gets the exact message ID of the resulting message in the Sent Items folder of the sender.
        /// </summary>
        public string InternalId
        {
            get { return internalId; } 
        }

        /// <summary>
        /// Gets whether this recipient was on the Bcc list.
        /// </summary>
        public bool BccRecipient
        {
            get { return bccRecipient; } 
        }

        /// <summary>
        /// Gets whether this recipient was a message distribution list that was expanded.
        /// </summary>
        public bool HiddenRecipient
        {
            get { return hiddenRecipient; } 
        }

        /// <summary>
        /// Gets a unique identifier for this message and recipient combination.
        /// </summary>
        public string UniquePathId
        {
            get { return uniquePathId; } 
        }
    }
}
