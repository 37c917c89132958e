/*
 * Parses the whole response stream of an inbox rule update into the inherited Response fields and
 * a list of RuleOperationError objects. A single forward-only reader walks the stream. On reaching
 * the UpdateInboxRulesResponse element it reads the response class attribute, then loops over that
 * element's children, handing each RuleOperationError element to its constructor, which consumes
 * it on the same reader. Children of the response element are matched in Namespace.Messages,
 * while ServerVersionInfo and each RuleOperationError are matched in Namespace.Types.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;

using Independentsoft.Exchange;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Describes the response to the UpdateInboxRules operation
    /// </summary>
    public class RuleOperationResponse : Response
    {
        /// <summary>
        /// Always non-null; stays empty when the response carries no RuleOperationErrors element,
        /// and otherwise holds the errors in document order.
        /// </summary>
        private IList<RuleOperationError> errors = new List<RuleOperationError>();

        /// <summary>
        /// Private, so instances come only from a parsed stream.
        /// </summary>
        private RuleOperationResponse()
        {

        }

        internal RuleOperationResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            // The reader is created over the caller's stream and read to its end; nothing rewinds
            // the stream first, so it must be positioned at the start of the XML.
            XmlTextReader reader = new XmlTextReader(stream);

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == Namespace.Types)
                    {
                        // Assigns the inherited serverVersionInfo field; the ServerVersionInfo
                        // constructor consumes the element on this same reader.
                        serverVersionInfo = new ServerVersionInfo(reader);
                    }
                    else if (reader.LocalName == "UpdateInboxRulesResponse" && reader.NamespaceURI == Namespace.Messages)
                    {
                        // Read before the inner loop because the attribute belongs to the start
                        // node the loop begins on; an absent or empty attribute leaves the
                        // inherited responseClass unchanged.
                        string responseClassString = reader.GetAttribute("ResponseClass");

                        if (responseClassString != null && responseClassString.Length > 0)
                        {
                            responseClass = EnumUtil.ParseResponseClass(responseClassString);
                        }

                        // Inner loop bounded by the UpdateInboxRulesResponse end tag, so the outer
                        // Read loop resumes only after the whole response element.
                        while (true)
                        {
                            if (reader.IsStartElement())
                            {
                                if (reader.LocalName == "MessageText" && reader.NamespaceURI == Namespace.Messages)
                                {
                                    message = reader.ReadString();
                                }
                                else if (reader.LocalName == "ResponseCode" && reader.NamespaceURI == Namespace.Messages)
                                {
                                    string responseCodeString = reader.ReadString();

                                    // Passed to EnumUtil without an emptiness check, so an empty
                                    // ResponseCode element reaches ParseResponseCode as an empty
                                    // string.
                                    responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                                }

                                else if (reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == Namespace.Messages)
                                {
                                    descriptiveLinkKey = reader.ReadString();
                                }
                                else if (reader.LocalName == "MessageXml" && reader.NamespaceURI == Namespace.Messages)
                                {
                                    // ReadInnerXml keeps the element's children as raw markup and
                                    // leaves the reader on the node after the element, not on its
                                    // end tag.
                                    xmlMessage = reader.ReadInnerXml();
                                    continue;
                                }
                                else if (reader.LocalName == "RuleOperationErrors" && reader.NamespaceURI == Namespace.Messages)
                                {
                                    // Collects every RuleOperationError child until the
                                    // RuleOperationErrors end tag, or stops immediately when that
                                    // element is empty.
                                    while (true)
                                    {
                                        if (reader.IsStartElement())
                                        {
                                            if (reader.LocalName == "RuleOperationError" && reader.NamespaceURI == Namespace.Types)
                                            {
                                                RuleOperationError error = new RuleOperationError(reader);
                                                errors.Add(error);
                                            }
                                        }

                                        if (reader.LocalName == "RuleOperationErrors" && reader.NamespaceURI == Namespace.Messages)
                                        {
                                            if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                                            {
                                                break;
                                            }
                                        }

                                        reader.Read();
                                    }
                                }
                            }

                            if (reader.LocalName == "UpdateInboxRulesResponse" && reader.NamespaceURI == Namespace.Messages)
                            {
                                if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                                {
                                    break;
                                }
                            }

                            reader.Read();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a collection of RuleOperationError objects that contain information about a validation error of an InboxRule object.
        /// </summary>
        public IList<RuleOperationError> Errors
        {
            // Returns the live list, which is filled only during construction.
            get { return errors; }
        }
    }
}
