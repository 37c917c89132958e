/*
 * Reads a t:StringAttributedValue element into a string value plus the ordered list of Attribution
 * texts that came with it. An instance made with the public constructor has a null value and no
 * attributions.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{    
    public class StringAttributedValue
    {
        private string value;
        private IList<string> attributions = new List<string>();

        public StringAttributedValue()
        {
            
        }

        internal StringAttributedValue(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Leaves the reader on the StringAttributedValue end tag, or on the element itself when it
        /// is empty. A repeated Value element overwrites the earlier one.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Value" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    value = reader.ReadString();                    
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attributions" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    // Appends each Attribution text in document order until the Attributions end
                    // tag is reached, or stops at once if that element is empty.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Attribution" && reader.NamespaceURI == Namespace.XMLNS_T)
                        {
                            string attribution = reader.ReadString();
                            attributions.Add(attribution);
                        }

                        if (reader.LocalName == "Attributions" && reader.NamespaceURI == Namespace.XMLNS_T && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                if (reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == Namespace.XMLNS_T && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }
        
        public string Value
        {
            get
            {
                return value;
            }
        }

        /// <summary>
        /// Returns the live list, so callers can change the parsed attributions in place.
        /// </summary>
        public IList<string> Attributions
        {
            get
            {
                return attributions;
            }
        }
    }
}
