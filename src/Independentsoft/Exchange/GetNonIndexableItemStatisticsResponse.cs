/*
 * Builds a non-indexable-item-statistics response from a stream with a single loop that runs until
 * the reader reaches the end of input. The GetNonIndexableItemStatisticsResponse start tag
 * provides the ResponseClass attribute. The status elements fill the inherited fields wherever
 * they appear. Each NonIndexableItemStatistic under NonIndexableItemStatistics becomes one entry
 * in the statistics list.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response to a request for statistics about non-indexable items.
    /// </summary>
    public class GetNonIndexableItemStatisticsResponse : Response
    {
        /// <summary>
        /// Starts empty; entries keep document order.
        /// </summary>
        private IList<NonIndexableItemStatistic> statistics = new List<NonIndexableItemStatistic>();
      

        /// <summary>
        /// Private, so every instance is created by parsing a stream.
        /// </summary>
        private GetNonIndexableItemStatisticsResponse()
        {
        }
        
        internal GetNonIndexableItemStatisticsResponse(Stream stream)
        {
            Parse(stream);
        }
        
        private void Parse(Stream stream)
        {
            // Wraps the caller's stream without closing it.
            XmlTextReader reader = new XmlTextReader(stream);
            
            // Flat loop: it does not stop at the response's closing tag, only at the end of the
            // stream.
            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetNonIndexableItemStatisticsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Taken while the reader sits on the start tag, since attributes are read from
                    // the current node; empty or missing values are ignored.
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
                else if (reader.IsStartElement() && reader.LocalName == "NonIndexableItemStatistics" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // The container is matched in the messages namespace while its
                    // NonIndexableItemStatistic children are matched in the types namespace; a
                    // child in any other namespace is passed over.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "NonIndexableItemStatistic" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Reads from the shared reader, so the end test below checks wherever
                            // it stops.
                            NonIndexableItemStatistic statistic = new NonIndexableItemStatistic(reader);
                            statistics.Add(statistic);
                        }  

                        // A self-closing <NonIndexableItemStatistics/> meets this test on the
                        // first pass, adding nothing.
                        if (reader.LocalName == "NonIndexableItemStatistics" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        
                        reader.Read();
                    } while (true);
                }
            }
        }

        /// <summary>
        /// Gets a collection of statistics about mailbox items that could not be indexed by the search
        /// service.
        /// </summary>
        public IList<NonIndexableItemStatistic> Statistics
        {
            // The same list the parser filled; empty when no statistics were found.
            get { return statistics; }
        }
    }
}
