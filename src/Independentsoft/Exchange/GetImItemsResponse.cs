/*
 * Fills an IM-items response from an XmlTextReader that the caller has already placed on the
 * GetImItemsResponse start element, and reads until that element closes. Parse first takes the
 * ResponseClass attribute from the current node. It then walks forward one node at a time, copying
 * the status text, code and XML detail into fields of the Response base. Each ImGroup and Persona
 * element is handed to its own constructor, which reads from the same shared reader. The two
 * collections are filled only during construction and stay empty when their container elements are
 * missing. Parsing stops with the reader on the closing or self-closing response element.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents response related to IM groups and contact software.
    /// </summary>
    public class GetImItemsResponse : Response
    {
        /// <summary>
        /// Created empty so the Groups getter never returns null; gains one entry per ImGroup met
        /// inside Groups, in document order.
        /// </summary>
        private IList<ImGroup> groups = new List<ImGroup>();
        private IList<Persona> personas = new List<Persona>();

        /// <summary>
        /// Private, so every instance comes from the parsing constructor and is filled at creation.
        /// </summary>
        private GetImItemsResponse()
        {
        }

        internal GetImItemsResponse(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Read before the loop moves the reader, because attributes are only available while
            // it sits on the response start tag; an absent or empty attribute leaves responseClass
            // at its base value.
            string responseClassAttribute = reader.GetAttribute("ResponseClass");

            if (responseClassAttribute != null && responseClassAttribute.Length > 0)
            {
                responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
            }

            // Each pass tests at most one start-element branch, then the exit condition, then
            // advances one node.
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
                else if (reader.IsStartElement() && reader.LocalName == "Groups" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Walks the children of Groups. A self-closing <Groups/> meets the end test on
                    // the first pass, so nothing is added.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "ImGroup" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // ImGroup reads from the same reader, so the end test below runs on
                            // whatever node the constructor leaves the reader on.
                            ImGroup group = new ImGroup(reader, "http://schemas.microsoft.com/exchange/services/2006/types");
                            groups.Add(group);
                        }

                        if (reader.LocalName == "Groups" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Personas" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Persona" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Persona persona = new Persona(reader, "http://schemas.microsoft.com/exchange/services/2006/types");
                            personas.Add(persona);
                        }

                        // Same exit rule as Groups: the closing Personas tag, or a self-closing
                        // <Personas/> met on the first pass.
                        if (reader.LocalName == "Personas" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }

                // Also tested on the first pass, while the reader is still on the start tag, so a
                // self-closing <GetImItemsResponse/> ends parsing before any Read.
                if (reader.LocalName == "GetImItemsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets IM groups in the item query.
        /// </summary>
        public IList<ImGroup> Groups
        {
            // Returns the list instance the parser filled, not a copy.
            get { return groups; }
        }

        /// <summary>
        /// Gets persons relevant to the object.
        /// </summary>
        public IList<Persona> Personas
        {
            get { return personas; }
        }
    }
}
