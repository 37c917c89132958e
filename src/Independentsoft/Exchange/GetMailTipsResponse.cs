/*
 * Builds a mail-tips response by opening its own XmlTextReader over the given stream and scanning
 * it to the end. The outer loop picks up a ServerVersionInfo element that lies outside the
 * response element. On the GetMailTipsResponse start tag, a nested loop reads the ResponseClass
 * attribute and the status fields. That loop also collects each MailTipsResponseMessageType inside
 * ResponseMessages. It stops on the closing or self-closing response element, and the outer loop
 * then reads on until the stream has no more nodes.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response to a request for mail tips.
    /// </summary>
    public class GetMailTipsResponse : Response
    {
        /// <summary>
        /// Starts empty; gains one MailTipsResponse per MailTipsResponseMessageType element, in
        /// document order.
        /// </summary>
        private IList<MailTipsResponse> mailTipsResponses = new List<MailTipsResponse>();

        /// <summary>
        /// Private, so instances exist only through the stream constructor, which parses
        /// immediately.
        /// </summary>
        private GetMailTipsResponse()
        {
        }

        internal GetMailTipsResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            // The reader wraps the caller's stream, and this method never closes it.
            XmlTextReader reader = new XmlTextReader(stream);

            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Only matched by the outer loop, so a ServerVersionInfo inside the
                    // GetMailTipsResponse element is not seen here.
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetMailTipsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string responseClassAttribute = reader.GetAttribute("ResponseClass");

                    if (responseClassAttribute != null && responseClassAttribute.Length > 0)
                    {
                        // Skipped when the attribute is absent or empty, leaving responseClass at
                        // its base value.
                        responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
                    }

                    // Bounded by the response element. Each pass tries one start-element branch,
                    // then the end test, then advances one node.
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
                            // ReadInnerXml leaves the reader on the node after MessageXml's end
                            // tag, while ReadString leaves it on the element's end tag.
                            xmlMessage = reader.ReadInnerXml();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ResponseMessages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            do
                            {
                                // Only MailTipsResponseMessageType elements in the messages
                                // namespace are collected; other children of ResponseMessages are
                                // stepped over node by node.
                                if (reader.IsStartElement() && reader.LocalName == "MailTipsResponseMessageType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                                {
                                    // Reads from the shared reader; the ResponseMessages end test
                                    // then checks the node it leaves the reader on.
                                    MailTipsResponse mailTipsResponse = new MailTipsResponse(reader);
                                    mailTipsResponses.Add(mailTipsResponse);
                                }

                                // A self-closing <ResponseMessages/> meets this test on the first
                                // pass, leaving the list empty.
                                if (reader.LocalName == "ResponseMessages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            } while (true);
                        }

                        //End of Response element
                        if (reader.LocalName == "GetMailTipsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a collection of MailTipsResponseMessageType elements
        /// </summary>
        public IList<MailTipsResponse> MailTipsResponses
        {
            // The same list instance the parser filled, not a copy.
            get { return mailTipsResponses; }
        }
    }
}
