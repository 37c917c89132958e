/*
 * Builds a message-tracking report response from a stream, using the same two-level scan as
 * GetMailTipsResponse. The outer read-to-end loop picks up ServerVersionInfo. An inner loop is
 * bounded by the GetMessageTrackingReportResponse element and fills the inherited status fields.
 * It also passes a MessageTrackingReport element to that type's constructor on the shared reader.
 * The text of every String child under Diagnostics goes into one list, and under Warnings into
 * another. Sections that are absent leave the report null and the lists empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response to a request for a message tracking report.
    /// </summary>
    public class GetMessageTrackingReportResponse : Response
    {
        /// <summary>
        /// Stays null when the response has no MessageTrackingReport element in the messages
        /// namespace.
        /// </summary>
        private MessageTrackingReport messageTrackingReport;
        /// <summary>
        /// A String goes to this list only when met inside Diagnostics; Strings inside Warnings go
        /// to the warnings list instead.
        /// </summary>
        private IList<string> diagnostics = new List<string>();
        private IList<string> warnings = new List<string>();
        
        private GetMessageTrackingReportResponse()
        {
        }
        
        /// <summary>
        /// Parses the whole stream during construction, so an exception raised while reading XML
        /// propagates out of this constructor.
        /// </summary>
        internal GetMessageTrackingReportResponse(Stream stream)
        {
            Parse(stream);
        }
        
        private void Parse(Stream stream)
        {
            // Wraps the caller's stream; the method does not close it.
            XmlTextReader reader = new XmlTextReader(stream);
            
            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetMessageTrackingReportResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Read while the reader is on the response start tag, the only point where its
                    // attributes are available.
                    string responseClassAttribute = reader.GetAttribute("ResponseClass");
                    
                    if (responseClassAttribute != null && responseClassAttribute.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
                    }
                    
                    // Runs until the response element closes or is self-closing. The end test
                    // follows every branch, so it also checks the node each branch leaves the
                    // reader on.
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
                        else if (reader.IsStartElement() && reader.LocalName == "MessageTrackingReport" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            // The report's nested content is left to the MessageTrackingReport
                            // constructor, which reads from the shared reader.
                            messageTrackingReport = new MessageTrackingReport(reader);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Diagnostics" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            // String children are matched in the types namespace although
                            // Diagnostics is in the messages namespace. For example,
                            // <Diagnostics><t:String>a</t:String><t:String>b</t:String></Diagnostics>
                            // adds "a" then "b".
                            do
                            {
                                if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                                {
                                    // For a self-closing <t:String/>, ReadString returns an empty
                                    // string, and that empty string is still added.
                                    string value = reader.ReadString();
                                    diagnostics.Add(value);
                                }
                                
                                if (reader.LocalName == "Diagnostics" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }
                                
                                reader.Read();
                            } while (true);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Warnings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            // Same walk as Diagnostics, filling warnings instead; a self-closing
                            // <Warnings/> ends the walk on the first pass.
                            do
                            {
                                if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                                {
                                    string value = reader.ReadString();
                                    warnings.Add(value);
                                }
                                
                                if (reader.LocalName == "Warnings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }
                                
                                reader.Read();
                            } while (true);
                        }
                        
                        //End of Response element
                        if (reader.LocalName == "GetMessageTrackingReportResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }
                        
                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Gets report for a particular e-mail message.
        /// </summary>
        public MessageTrackingReport MessageTrackingReport
        {
            get { return messageTrackingReport; }
        }

        /// <summary>
        /// Gets diagnostic messages. May be absent.
        /// </summary>
        public IList<string> Diagnostics
        {
            // Never null: an empty list means there was no Diagnostics element, or no String
            // children inside it.
            get { return diagnostics; }
        }

        /// <summary>
        /// Gets warning message. May be absent.
        /// </summary>
        public IList<string> Warnings
        {
            // Never null; an empty list when the response carried no Warnings Strings.
            get { return warnings; }
        }        
    }
}
