/*
 * Parses the reply to a Subscribe request from a stream into the inherited Response fields plus
 * the new subscription's ID and watermark. Because the parameterless constructor is private,
 * instances come only from the internal stream constructor, which parses at once. Parse scans
 * every node to the end of the stream. It picks up ServerVersionInfo and, inside each
 * SubscribeResponseMessage, the message text, the codes, the subscription ID and the watermark.
 */
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response of the Subscribe method.
    /// </summary>
    public class SubscribeResponse : Response
    {
        private string subscriptionId;
        private string watermark;

        private SubscribeResponse()
        {

        }

        internal SubscribeResponse(Stream stream)
        {
            Parse(stream);
        }

        /// <summary>
        /// This loop has no envelope check and runs until Read returns false, so the stream is read
        /// to its end; the caller keeps ownership of the stream, since nothing here closes it.
        /// </summary>
        private void Parse(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            reader.DtdProcessing = DtdProcessing.Prohibit;
            
            while(reader.Read())
            {
                if(reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if(reader.IsStartElement() && reader.LocalName == "SubscribeResponseMessage" && reader.NamespaceURI == Namespace.XMLNS_M)
                {
                    // ResponseClass is read once, from the message start tag; a missing or empty
                    // attribute keeps the inherited value.
                    string resposeClassValue = reader.GetAttribute("ResponseClass");

                    if(resposeClassValue != null && resposeClassValue.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(resposeClassValue);
                    }

                    // The loop starts on the message start tag itself, so an empty
                    // SubscribeResponseMessage element ends it on the first pass with only the
                    // response class read.
                    while(true)
                    {
                        if(reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            message = reader.ReadString();
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            string value = reader.ReadString();

                            responseCode = EnumUtil.ParseResponseCode(value);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            descriptiveLinkKey = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            xmlMessage = reader.ReadInnerXml();
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "SubscriptionId" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            subscriptionId = reader.ReadString();
                        }
                        else if(reader.IsStartElement() && reader.LocalName == "Watermark" && reader.NamespaceURI == Namespace.XMLNS_M)
                        {
                            watermark = reader.ReadString();
                        }
                        
                        // Leaves the reader on the message end tag, so the outer Read moves past
                        // it to the next node.
                        if(reader.LocalName == "SubscribeResponseMessage" && reader.NamespaceURI == Namespace.XMLNS_M && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }
        
        /// <summary>
        /// Gets the ID of the created subscription.
        /// </summary>
        public string SubscriptionId
        {
            get
            {
                return subscriptionId;
            }
        }

        /// <summary>
        /// Gets the watermark that identifies the current bookmark in the event queue.
        /// </summary>
        public string Watermark
        {
            get
            {
                return watermark;
            }
        }
    }
}
