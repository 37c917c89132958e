/*
 * Holds a URL and its position, read from a UrlEntity element in the types namespace and exposed
 * read-only. Parse fills the Position and Url children and stops on the closing or empty UrlEntity
 * element. ToString returns the URL itself when one was read.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a UrlEntity complex type.
    /// </summary>
    public class UrlEntity
    {
        private string url;
        /// <summary>
        /// Starts as Position.Other, which stays when the Position element is missing or empty.
        /// </summary>
        private Position position = Position.Other;
        
        /// <summary>
        /// With no setters, an instance made here keeps a null url and Position.Other.
        /// </summary>
        public UrlEntity()
        {
        }

        internal UrlEntity(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if ((reader.IsStartElement()) 
                && (reader.LocalName == "Position") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();

                    // Blank text is skipped so the default position survives.
                    if ((value != null) && (value.Length > 0))
                    {
                        position = EnumUtil.ParsePosition(value);
                    }
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "Url") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // A missing Url element leaves url null, which ToString handles.
                    url = reader.ReadString();
                }

                if ((reader.LocalName == "UrlEntity") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types") 
                && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns the UrlEntity in string format
        /// </summary>
        public override string ToString()
        {
            // A null url falls back to object.ToString, which gives the full type name
            // Independentsoft.Exchange.UrlEntity.
            if (url != null)
            {
                return url;
            }
            
            return base.ToString();
        }

        /// <summary>
        /// Gets the Position element of the UrlEntity complex type
        /// </summary>
        public Position Position
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Gets the Url element of the UrlEntity complex type
        /// </summary>
        public string Url
        {
            get
            {
                return url;
            }
        }
    }
}
