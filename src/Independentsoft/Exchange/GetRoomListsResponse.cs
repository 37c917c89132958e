/*
 * Builds a room-lists response from a stream with an outer loop that reads to the end and an inner
 * loop bounded by the GetRoomListsResponse element. Inside that element the status fields are
 * filled. Every Address element under RoomLists is turned into a Mailbox and appended to the list.
 * GetRoomsResponse follows the same pattern with Rooms and Room.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response to a request for room lists.
    /// </summary>
    public class GetRoomListsResponse : Response
    {
        /// <summary>
        /// One Mailbox per Address element under RoomLists, in document order; empty when there are
        /// none.
        /// </summary>
        private IList<Mailbox> mailboxes = new List<Mailbox>();

        /// <summary>
        /// Private, so instances only come from parsing a stream.
        /// </summary>
        private GetRoomListsResponse()
        {
        }

        internal GetRoomListsResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            // Wraps the caller's stream without closing it.
            XmlTextReader reader = new XmlTextReader(stream);

            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Only found outside the response element, because the inner loop does not
                    // test for it.
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetRoomListsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Read on the start tag, the only node where the attribute is available.
                    string responseClassAttribute = reader.GetAttribute("ResponseClass");

                    if (responseClassAttribute != null && responseClassAttribute.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
                    }

                    // Runs until the response element closes or is self-closing, advancing one
                    // node per pass after the end test.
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
                        else if (reader.IsStartElement() && reader.LocalName == "RoomLists" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            // Walks the children of RoomLists; a self-closing <RoomLists/> meets
                            // the end test on the first pass and adds nothing.
                            do
                            {
                                // Only Address elements in the types namespace are turned into
                                // mailboxes; other children are skipped.
                                if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                                {
                                    // The element name is passed along with the shared reader;
                                    // GetRoomsResponse passes "Room" for its entries.
                                    Mailbox mailbox = new Mailbox(reader, "Address");
                                    mailboxes.Add(mailbox);
                                }

                                if (reader.LocalName == "RoomLists" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            } while (true);
                        }

                        //End of Response element
                        if (reader.LocalName == "GetRoomListsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Gets an array of room list mailboxes.
        /// </summary>
        public IList<Mailbox> Mailboxes
        {
            // The same list the parser filled, not a copy.
            get { return mailboxes; }
        }
    }
}
