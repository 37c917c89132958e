/*
 * Holds one refiner entry (name, value, count and token) read from Exchange XML. The internal
 * constructor passes the reader to Parse, which copies each recognized child's text into a field
 * until the enclosing Refiner element ends. The public properties are read-only, so an instance
 * built with the parameterless constructor keeps every field at its default.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a refiner object.
    /// </summary>
    public class RefinerItem
    {
        private string name;
        private string value;
        /// <summary>
        /// Stays 0 when the Count element is absent or empty.
        /// </summary>
        private int count;
        private string token;

        /// <summary>
        /// Initializes a new instance of the RefinerItem class.
        /// </summary>
        public RefinerItem()
        {

        }

        internal RefinerItem(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    name = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Value" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    value = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Count" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string countText = reader.ReadString();

                    if (countText != null && countText.Length > 0)
                    {
                        // Uses int.Parse without a culture argument; non-integer text throws
                        // FormatException.
                        count = int.Parse(countText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Token" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    token = reader.ReadString();
                }
                
                // The loop ends on an element named Refiner, not RefinerItem, so Parse returns
                // only when the reader is inside a Refiner element.
                if (reader.LocalName == "Refiner" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Converts this object to its equivalent string representation.
        /// </summary>
        /// <returns>String representation of the object.</returns>
        public override string ToString()
        {
            if (name != null)
            {
                // Shows the name when one was read; otherwise it falls back to object's ToString,
                // which gives the type name.
                return name;
            }

            return base.ToString();
        }
        
        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        public int Count
        {
            get { return count; }
        }

        public string Token
        {
            get { return token; }
        }
    }
}
