/*
 * Reads a whole FindMailboxStatisticsByKeywords response from a stream: the server version info
 * and, inside the response message, the class, status fields and a mailbox statistics search
 * result. Parse opens its own XmlTextReader over the stream and scans every node to the end. When
 * it meets the response message, it switches to an inner loop that consumes nodes up to that
 * message's end tag, after which the outer scan resumes.
 */
using System.IO;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents response for FindMailboxStatisticsByKeywords service operation.
    /// </summary>
    public class FindMailboxStatisticsByKeywordsResponse : Response
    {
        /// <summary>
        /// Holds the last MailboxStatisticsSearchResult read, and stays null when the response
        /// contains none.
        /// </summary>
        private MailboxStatisticsSearchResult result;

        private FindMailboxStatisticsByKeywordsResponse()
        {
        }

        /// <summary>
        /// Reads the stream from its current position to the end during construction, so the object
        /// is filled only once all input has been consumed.
        /// </summary>
        internal FindMailboxStatisticsByKeywordsResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);

            // Read returns false at the end of input, which ends the scan. ServerVersionInfo is
            // matched wherever it appears, before or after the response message.
            while(reader.Read())
            {
                if(reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if(reader.IsStartElement() && reader.LocalName == "FindMailboxStatisticsByKeywordsResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    //response
                    string responseClassString = reader.GetAttribute("ResponseClass");

                    // A missing or empty ResponseClass leaves responseClass unchanged.
                    if (responseClassString != null && responseClassString.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassString);
                    }

                    //FindMailboxStatisticsByKeywords reply
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            message = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            string responseCodeString = reader.ReadString();
                            this.responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            descriptiveLinkKey = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            xmlMessage = reader.ReadInnerXml();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MailboxStatisticsSearchResult" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The result is assigned rather than added, so a second result element
                            // would replace the first.
                            result = new MailboxStatisticsSearchResult(reader);
                        }

                        // Accepting IsEmptyElement lets a self-closing response message end the
                        // inner loop on its first pass.
                        if (reader.LocalName == "FindMailboxStatisticsByKeywordsResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// A mailbox statistics search result.
        /// </summary>
        public MailboxStatisticsSearchResult Result
        {
            get
            {
                return result;
            }
        }
    }
}
