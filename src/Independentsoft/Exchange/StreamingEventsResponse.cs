/*
 * Reads a SOAP envelope from a stream into the inherited Response fields, plus a connection
 * status, a list of notifications and the subscription IDs listed under ErrorSubscriptionIds.
 * Parse walks the XML forward only. It picks up ServerVersionInfo and, for each
 * GetStreamingEventsResponseMessage element, runs a nested loop that reads the scalar children.
 * Each Notification element is handed to the Notification constructor, which reads it in place.
 * The lists are exposed live, so edits made through the properties change the stored response.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response of the GetStreamingEvents method.    
    /// </summary>
    public class StreamingEventsResponse : Response
    {
        /// <summary>
        /// Stays at the enum default when no ConnectionStatus element is read, or when the only one
        /// read is empty.
        /// </summary>
        private ConnectionStatus connectionStatus;
        private IList<Notification> notifications = new List<Notification>();
        private IList<string> errorSubscriptionIds = new List<string>();

        public StreamingEventsResponse()
        {

        }

        public StreamingEventsResponse(Stream stream)
        {
            Parse(stream);
        }

        /// <summary>
        /// Walks the whole SOAP envelope and stops at its end tag, so the stream must hold one
        /// complete envelope. A stream that ends without the envelope end tag, such as a reply
        /// that is not a SOAP envelope, stops the parse at the end of the stream. Collections are
        /// appended to, not cleared, when Parse runs twice.
        /// </summary>
        public void Parse(Stream stream)
        {
            // The reader is never closed here, so the caller keeps ownership of the stream. With
            // DTDs prohibited, a DOCTYPE in the reply makes the reader throw XmlException.
            XmlTextReader reader = new XmlTextReader(stream);
            reader.DtdProcessing = DtdProcessing.Prohibit;
            
            while(true)
            {
                if(reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if(reader.IsStartElement() && reader.LocalName == "GetStreamingEventsResponseMessage" && reader.NamespaceURI == Namespace.XMLNS_M)
                {
                    while (true)
                    {
                        // This check runs on every node inside the message, not only on its start
                        // tag; nodes without the attribute return null and leave responseClass as
                        // it was.
                        string responseClassValue = reader.GetAttribute("ResponseClass");
                        
                        if (responseClassValue != null && responseClassValue.Length > 0)
                        {
                            responseClass = EnumUtil.ParseResponseClass(responseClassValue);
                        }

                        // When one envelope holds several response messages, the scalar fields end
                        // up with the last message's values, while notifications and error IDs are
                        // collected from all of them.
                        if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            message = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            // Unlike ConnectionStatus, this value is passed to EnumUtil even when
                            // it is empty.
                            string value = reader.ReadString();

                            responseCode = EnumUtil.ParseResponseCode(value);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ConnectionStatus" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            string value = reader.ReadString();

                            if (value != null && value.Length > 0)
                            {
                                connectionStatus = EnumUtil.ParseConnectionStatus(value);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            descriptiveLinkKey = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            // ReadInnerXml returns the child markup as a string and moves the
                            // reader past the MessageXml end tag.
                            xmlMessage = reader.ReadInnerXml();
                        } 
                        else if (reader.IsStartElement() && reader.LocalName == "ErrorSubscriptionIds" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            // Collects each SubscriptionId text in document order; the loop ends
                            // at the collection's end tag, on an empty ErrorSubscriptionIds
                            // element, or at the end of the stream.
                            while (true)
                            {
                                if (reader.IsStartElement() && reader.LocalName == "SubscriptionId" && reader.NamespaceURI == Namespace.XMLNS_T)
                                {
                                    string value = reader.ReadString();

                                    errorSubscriptionIds.Add(value);
                                }
                                
                                if (reader.LocalName == "ErrorSubscriptionIds" && reader.NamespaceURI == Namespace.XMLNS_M && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                if (!reader.Read()) break;
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Notifications" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            // Each Notification element becomes one entry, in document order,
                            // parsed by the Notification constructor from the current reader
                            // position.
                            while (true)
                            {
                                if (reader.IsStartElement() && reader.LocalName == "Notification" && reader.NamespaceURI == Namespace.XMLNS_M)
                                {
                                    Notification notification = new Notification(reader);
                                    notifications.Add(notification);
                                }

                                if (reader.LocalName == "Notifications" && reader.NamespaceURI == Namespace.XMLNS_M && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                if (!reader.Read()) break;
                            }
                        }
                        
                        // Ends the message loop on its end tag, or right away for an empty message
                        // element, whose ResponseClass has already been read above.
                        if (reader.LocalName == "GetStreamingEventsResponseMessage" && reader.NamespaceURI == Namespace.XMLNS_M && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        if (!reader.Read()) break;
                    }                    
                }

                if (reader.LocalName == "Envelope" && reader.NamespaceURI == Namespace.XMLNS_SOAP && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }
                
                // A false Read means the end of the stream, and that ends the whole parse even in
                // the middle of a message.
                if (!reader.Read()) break;
            }
        }

        /// <summary>
        /// Gets a collection of event notifications generated on the Exchange server.    
        /// </summary>
        public IList<Notification> Notifications
        {
            get
            {
                return notifications;
            }
        }

        /// <summary>
        /// Gets a collection of subscription IDs for which errors have occurred.    
        /// </summary>
        public IList<string> ErrorSubscriptionIds
        {
            get
            {
                return errorSubscriptionIds;
            }
        }

        /// <summary>
        /// Gets the status of the connection between the client and the server.    
        /// </summary>
        public ConnectionStatus ConnectionStatus
        {
            get
            {
                return connectionStatus;
            }
        }
    }
}
