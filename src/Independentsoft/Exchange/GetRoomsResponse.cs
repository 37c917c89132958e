/*
 * Builds a response listing the rooms of a room list from a stream. An outer loop picks up
 * ServerVersionInfo and finds the GetRoomsResponse element. An inner loop, bounded by that
 * element, fills the status fields and turns each Room element inside Rooms into a Mailbox. The
 * result is a list of mailboxes that stays empty if the response holds no Room elements.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response to a request for the rooms of a room list.
    /// </summary>
    public class GetRoomsResponse : Response
    {
        /// <summary>
        /// One Mailbox per Room element under Rooms, in document order.
        /// </summary>
        private IList<Mailbox> mailboxes = new List<Mailbox>();

        /// <summary>
        /// Private, so every instance is created by parsing.
        /// </summary>
        private GetRoomsResponse()
        {
        }

        internal GetRoomsResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            // Wraps the caller's stream; this method leaves it open.
            XmlTextReader reader = new XmlTextReader(stream);

            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetRoomsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Taken from the start tag before the inner loop advances; an empty or missing
                    // attribute is ignored.
                    string responseClassAttribute = reader.GetAttribute("ResponseClass");

                    if (responseClassAttribute != null && responseClassAttribute.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
                    }

                    // Each pass tries one start-element branch, then tests for the end of the
                    // response element, then reads one node.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            message = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            string value = reader.ReadString();
                            responseCode = EnumUtil.ParseResponseCode(value);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            descriptiveLinkKey = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            xmlMessage = reader.ReadInnerXml();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Rooms" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            // Walks the children of Rooms; the container is in the messages
                            // namespace, and its Room children are in the types namespace.
                            do
                            {
                                if (reader.IsStartElement() && reader.LocalName == "Room" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                                {
                                    // Reads from the shared reader with the element name "Room";
                                    // the end test then checks the node it leaves the reader on.
                                    Mailbox mailbox = new Mailbox(reader, "Room");
                                    mailboxes.Add(mailbox);
                                }

                                // A self-closing <Rooms/> meets this test on the first pass, so
                                // the list stays empty.
                                if (reader.LocalName == "Rooms" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            } while (true);
                        }

                        //End of Response element
                        if (reader.LocalName == "GetRoomsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Gets an array of room mailboxes.
        /// </summary>
        public IList<Mailbox> Mailboxes
        {
            // Returns the filled list itself rather than a copy.
            get { return mailboxes; }
        }
    }
}
