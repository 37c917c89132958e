/*
 * Reads a FindMessageTrackingReport response from a stream into the server version info, the
 * status fields, a list of diagnostic strings and a list of message tracking search results. Parse
 * wraps the stream in its own XmlTextReader and scans every node. The
 * FindMessageTrackingReportResponse element in the messages namespace starts an inner loop, which
 * in turn starts a nested loop for each of the two list containers. Each nested loop stops on its
 * container's closing or empty tag. The inner loop stops on the closing or empty response element,
 * after which the outer scan carries on to the end of input.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents response for FindMessageTrackingReport service operation.
    /// </summary>
    public class FindMessageTrackingReportResponse : Response
    {
        /// <summary>
        /// Holds the text of each String element under Diagnostics, in document order. The list is
        /// never null, so callers can iterate without a check.
        /// </summary>
        private System.Collections.Generic.IList<string> diagnostics = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Holds one entry per MessageTrackingSearchResult element, in document order.
        /// </summary>
        private System.Collections.Generic.IList<MessageTrackingSearchResult> messageTrackingSearchResults = new System.Collections.Generic.List<MessageTrackingSearchResult>();

        private FindMessageTrackingReportResponse()
        {
        }

        /// <summary>
        /// Consumes the stream to its end during construction.
        /// </summary>
        internal FindMessageTrackingReportResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);

            // This outer scan covers the whole document, and Read returns false at the end of
            // input.
            while(reader.Read())
            {
                if(reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if(reader.IsStartElement() && reader.LocalName == "FindMessageTrackingReportResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    //response
                    string responseClassString = reader.GetAttribute("ResponseClass");

                    // A missing or empty ResponseClass leaves responseClass unchanged.
                    if (responseClassString != null && responseClassString.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassString);
                    }

                    //FindMessageTrackingReport reply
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
                        else if (reader.IsStartElement() && reader.LocalName == "Diagnostics" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            // For <Diagnostics><String>a</String><String>b</String></Diagnostics>,
                            // the list gains a and then b. An empty <Diagnostics/> breaks the loop
                            // on its first pass.
                            while (true)
                            {
                                if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                                {
                                    // An empty String element yields an empty string, which is
                                    // still added to the list.
                                    string diagnostic = reader.ReadString();
                                    diagnostics.Add(diagnostic);
                                }

                                if (reader.LocalName == "Diagnostics" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MessageTrackingSearchResults" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            while (true)
                            {
                                // Each result reads its own contents from the shared reader before
                                // the end test below looks at the current node.
                                if (reader.IsStartElement() && reader.LocalName == "MessageTrackingSearchResult" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                                {
                                    MessageTrackingSearchResult searchResult = new MessageTrackingSearchResult(reader);
                                    messageTrackingSearchResults.Add(searchResult);
                                }

                                if (reader.LocalName == "MessageTrackingSearchResults" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            }
                        }

                        // This test runs after every branch. The end tags of Diagnostics and
                        // MessageTrackingSearchResults do not match it and fall through to the
                        // Read below.
                        if (reader.LocalName == "FindMessageTrackingReportResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Any diagnostic messages that were generated during the process of searching a mailbox for tracking results.
        /// </summary>
        public System.Collections.Generic.IList<string> Diagnostics
        {
            // Returns the live list, so changes made through it persist on this response.
            get
            {
                return diagnostics;
            }
        }

        /// <summary>
        /// A collection of message tracking search result.
        /// </summary>
        public System.Collections.Generic.IList<MessageTrackingSearchResult> MessageTrackingSearchResults
        {
            // Returns the live list of results, not a copy.
            get
            {
                return messageTrackingSearchResults;
            }
        }
    }
}
