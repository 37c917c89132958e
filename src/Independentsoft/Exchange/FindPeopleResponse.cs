/*
 * Reads one FindPeople response message from an XML reader into the status fields, the total
 * number of people in the view and a list of personas. The internal constructor expects the reader
 * on the FindPeopleResponse start element and reads ResponseClass there. It then loops node by
 * node until that element's closing or empty tag, leaving the reader on it. Each Persona reads its
 * own contents from the same reader and is given the types namespace string.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents response for FindPeople service operation.
    /// </summary>
    public class FindPeopleResponse : Response
    {
        /// <summary>
        /// Stays 0 when TotalNumberOfPeopleInView is absent or empty.
        /// </summary>
        private int totalNumberOfPeopleInView = 0;
        private System.Collections.Generic.IList<Persona> personas = new System.Collections.Generic.List<Persona>();

        private FindPeopleResponse()
        {
        }

        internal FindPeopleResponse(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // ResponseClass is read from the current node before the loop moves on, so the reader
            // must start on FindPeopleResponse.
            string responseClassString = reader.GetAttribute("ResponseClass");

            if (responseClassString != null && responseClassString.Length > 0)
            {
                responseClass = EnumUtil.ParseResponseClass(responseClassString);
            }

            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string responseCodeString = reader.ReadString();
                    responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TotalNumberOfPeopleInView" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // ReadString returns an empty string for an empty element, and the check below
                    // then keeps the value at 0. Non-numeric text makes Int32.Parse throw.
                    string totalNumberOfPeopleInViewString = reader.ReadString();

                    if (totalNumberOfPeopleInViewString != null && totalNumberOfPeopleInViewString.Length > 0)
                    {
                        totalNumberOfPeopleInView = Int32.Parse(totalNumberOfPeopleInViewString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "People" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Each Persona in the types namespace is added in document order. An empty
                    // <People/> ends the loop on its first pass.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Persona" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Persona persona = new Persona(reader, "http://schemas.microsoft.com/exchange/services/2006/types");
                            personas.Add(persona);
                        }

                        if (reader.LocalName == "People" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // Only the closing or empty FindPeopleResponse ends parsing. The People end tag
                // falls through to the Read below.
                if (reader.LocalName == "FindPeopleResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets a total number of people.
        /// </summary>
        public int TotalNumberOfPeopleInView
        {
            // This total is parsed from its own element and is independent of Personas.Count.
            get
            {
                return totalNumberOfPeopleInView;
            }
        }

        /// <summary>
        /// A collection of  people.
        /// </summary>
        public System.Collections.Generic.IList<Persona> Personas
        {
            // Returns the live list rather than a copy.
            get
            {
                return personas;
            }
        }
    }
}
