/*
 * Parses a PerformReminderAction reply stream into the inherited Response fields plus a list of
 * updated item ids. The internal constructor runs Parse at once. Parse walks the whole document
 * with one reader and matches each start element by local name and namespace. Server version info
 * comes from the types namespace; the response class, message text, response code, descriptive
 * link key and message XML come from the messages namespace. Item ids inside UpdatedItemIds are
 * collected in document order and exposed through ItemIds, which returns the live list rather than
 * a copy.
 */
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.IO;

namespace Independentsoft.Exchange
{
    public class PerformReminderActionResponse : Response
    {
        /// <summary>
        /// Starts empty, so ItemIds is never null even when the reply has no UpdatedItemIds
        /// element.
        /// </summary>
        private IList<ItemId> itemIds = new List<ItemId>();

        /// <summary>
        /// Private, so instances come only from a reply stream inside the assembly.
        /// </summary>
        private PerformReminderActionResponse()
        {
        }

        internal PerformReminderActionResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);

            while (reader.Read())
            {
                if ((reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == Namespace.Types))
                {
                    this.serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if ((reader.IsStartElement() && reader.LocalName == "PerformReminderActionResponse" && reader.NamespaceURI == Namespace.Messages))
                {
                    // A missing or empty ResponseClass attribute leaves responseClass at whatever
                    // value it already held.
                    string responseClassString = reader.GetAttribute("ResponseClass");

                    if (responseClassString != null && responseClassString.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassString);
                    }
                }
                else if ((reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == Namespace.Messages))
                {
                    message = reader.ReadString();
                }
                else if ((reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == Namespace.Messages))
                {
                    string responseCodeString = reader.ReadString();
                    // The code text is converted to the enum by EnumUtil, and any failure there
                    // comes out of the constructor.
                    responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                }
                else if ((reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == Namespace.Messages))
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if ((reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == Namespace.Messages))
                {
                    // ReadInnerXml keeps the child markup of MessageXml as a string, not just its
                    // text.
                    xmlMessage = reader.ReadInnerXml();
                }
                else if ((reader.IsStartElement() && reader.LocalName == "UpdatedItemIds" && reader.NamespaceURI == Namespace.Messages))
                {
                    // Each ItemId constructor consumes its own element from the shared reader, and
                    // this loop then goes on from wherever that leaves the reader. The loop ends
                    // on the UpdatedItemIds end tag, and the outer loop resumes from there.
                    while (true)
                    {
                        if ((reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == Namespace.Types))
                        {
                            ItemId itemId = new ItemId(reader, "ItemId");
                            this.itemIds.Add(itemId);
                        }

                        // This test also runs on the first pass, while the reader is still on the
                        // UpdatedItemIds start tag, so a self-closed <UpdatedItemIds/> ends the
                        // loop at once with no ids added.
                        if (reader.LocalName == "UpdatedItemIds" && reader.NamespaceURI == Namespace.Messages && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        public IList<ItemId> ItemIds
        {
            get
            {
                return itemIds;
            }
        }
    }
}
