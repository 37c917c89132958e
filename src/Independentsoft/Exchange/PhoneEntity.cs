using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a PhoneEntity complex type.
    /// </summary>
    public class PhoneEntity
    {
        private string originalPhoneString;
        private string phoneString;
        private string type;
        /// <summary>
        /// Position defaults to Other when the element is absent or empty.
        /// </summary>
        private Position position = Position.Other;
        
        public PhoneEntity()
        {
        }

        internal PhoneEntity(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // The children may come in any order; each is read with ReadString.
                if ((reader.IsStartElement()) 
                && (reader.LocalName == "Position") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();

                    if ((value != null) && (value.Length > 0))
                    {
                        position = EnumUtil.ParsePosition(value);
                    }
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "OriginalPhoneString") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    originalPhoneString = reader.ReadString();
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "PhoneString") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    phoneString = reader.ReadString();
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "Type") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    type = reader.ReadString();
                }

                // Stops at the PhoneEntity end tag, or at once if the element is empty.
                if ((reader.LocalName == "PhoneEntity") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types") 
                && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns the PhoneEntity in string format
        /// </summary>
        public override string ToString()
        {
            // Gives the phone number when one was read, else the type name from object.ToString.
            if (phoneString != null)
            {
                return phoneString;
            }
            
            return base.ToString();
        }

        /// <summary>
        /// Gets the Position element of the PhoneEntity complex type
        /// </summary>
        public Position Position
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Gets the OriginalPhoneString element of the PhoneEntity complex type
        /// </summary>
        public string OriginalPhoneString
        {
            get
            {
                return originalPhoneString;
            }
        }

        /// <summary>
        /// Gets the PhoneString element of the PhoneEntity complex type
        /// </summary>
        public string PhoneString
        {
            get
            {
                return phoneString;
            }
        }

        /// <summary>
        /// Gets the Type element of the PhoneEntity complex type
        /// </summary>
        public string Type
        {
            get
            {
                return type;
            }
        }
    }
}
