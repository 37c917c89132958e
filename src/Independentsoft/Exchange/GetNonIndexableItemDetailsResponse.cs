/*
 * Builds a non-indexable-item-details response from a stream with one flat loop that reads every
 * node until the stream ends. Unlike the nested-loop responses, the status elements, Items and
 * FailedMailboxes are matched wherever they occur in the document. The
 * GetNonIndexableItemDetailsResponse start tag supplies only the ResponseClass attribute. Each
 * NonIndexableItemDetail and FailedMailbox element is given to its own constructor on the shared
 * reader. The results are appended to two lists, which the getters return as they are.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response to a request for details about non-indexable items.
    /// </summary>
    public class GetNonIndexableItemDetailsResponse : Response
    {
        /// <summary>
        /// One entry per NonIndexableItemDetail inside Items; empty, never null, when none is
        /// found.
        /// </summary>
        private IList<NonIndexableItemDetail> items = new List<NonIndexableItemDetail>();
        /// <summary>
        /// One entry per FailedMailbox inside FailedMailboxes, kept in document order.
        /// </summary>
        private IList<FailedMailbox> failedMailboxes = new List<FailedMailbox>();

        /// <summary>
        /// Private, so instances come only from the stream constructor, which parses at once.
        /// </summary>
        private GetNonIndexableItemDetailsResponse()
        {
        }
        
        internal GetNonIndexableItemDetailsResponse(Stream stream)
        {
            Parse(stream);
        }
        
        private void Parse(Stream stream)
        {
            // Wraps the caller's stream; nothing here closes it.
            XmlTextReader reader = new XmlTextReader(stream);
            
            // Ends only when Read reports no more nodes, so every node in the stream is examined,
            // including any after the response element closes.
            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetNonIndexableItemDetailsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Only the attribute is taken here. The response's children are reached on
                    // later passes of this same loop.
                    string responseClassAttribute = reader.GetAttribute("ResponseClass");
                    
                    if (responseClassAttribute != null && responseClassAttribute.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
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
                else if (reader.IsStartElement() && reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Inner walk over Items, ended by its closing tag, or on the first pass by a
                    // self-closing <Items/>.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "NonIndexableItemDetail" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Reads from the shared reader; the Items end test then runs on the
                            // node the constructor leaves it on.
                            NonIndexableItemDetail item = new NonIndexableItemDetail(reader);
                            items.Add(item);
                        }

                        if (reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        
                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "FailedMailboxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same walk for FailedMailboxes; container and children are both matched in
                    // the types namespace.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FailedMailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Consumes from the shared reader before the end test below.
                            FailedMailbox failedMailbox = new FailedMailbox(reader);
                            failedMailboxes.Add(failedMailbox);
                        }

                        if (reader.LocalName == "FailedMailboxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        
                        reader.Read();
                    } while (true);
                }
            }
        }

        /// <summary>
        /// Gets information about mailbox items that could not be indexed by the search service that supports Exchange Web Services (EWS).
        /// </summary>
        public IList<NonIndexableItemDetail> Items
        {
            // Returns the filled list itself, not a copy.
            get { return items; }
        }

        /// <summary>
        /// Gets information about the mailboxes that could not be processed for non-indexable
        /// items.
        /// </summary>
        public IList<FailedMailbox> FailedMailboxes
        {
            // Empty when the response listed no failed mailboxes.
            get { return failedMailboxes; }
        }
    }
}
