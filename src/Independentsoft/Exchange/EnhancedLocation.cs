using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A meeting location given by display name, annotation and an optional postal address; null
    /// members are left out when written.
    /// </summary>
    public class EnhancedLocation
    {
        private String displayName = null;
        private String annotation = null;
        private PersonaPostalAddress postalAddress = null;
        
        /// <summary>
        /// Initializes a new instance of the EnhancedLocation class.
        /// </summary>
        public EnhancedLocation()
        {

        }
        
        /// <param name="displayName">A display name of location</param>
        public EnhancedLocation(String displayName)
        {
            this.displayName = displayName;
        }

        /// <param name="displayName">A display name of location</param>
        /// <param name="annotation">An annontation of location</param>
        public EnhancedLocation(String displayName, String annotation)
        {
            this.displayName = displayName;
            this.annotation = annotation;
        }
        /// <param name="displayName">A display name of location</param>
        /// <param name="annotation">An annotation of location</param>
        /// <param name="postalAddress">A postal address of location</param>
        public EnhancedLocation(String displayName, String annotation, PersonaPostalAddress postalAddress)
        {
            this.displayName = displayName;
            this.annotation = annotation;
            this.postalAddress = postalAddress;
        }

        internal EnhancedLocation(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == Namespace.Types)
                {
                    displayName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Annotation" && reader.NamespaceURI == Namespace.Types)
                {
                    annotation = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PostalAddress" && reader.NamespaceURI == Namespace.Types)
                {
                    // The nested reader gets the element name PostalAddress so that it stops at
                    // its own end tag before this loop carries on.
                    postalAddress = new PersonaPostalAddress(reader, "PostalAddress");
                }

                // This check also sees the end of PostalAddress; it does not match because the
                // local name differs.
                if (reader.LocalName == "EnhancedLocation" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Writes the children in the order DisplayName, Annotation, PostalAddress; the two strings
        /// are escaped here and the address writes its own XML.
        /// </summary>
        internal String ToXml()
        {
            String xml = "<t:EnhancedLocation>";

            if (displayName != null)
            {
                xml += "<t:DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</t:DisplayName>";
            }

            if (annotation != null)
            {
                xml += "<t:Annotation>" + Util.EncodeEscapeCharacters(annotation) + "</t:Annotation>";
            }

            if (postalAddress != null)
            {
                xml += postalAddress.ToXml("PostalAddress");
            }

            xml += "</t:EnhancedLocation>";

            return xml;
        }
        /// <summary>
		/// Gets or sets value of display name of location
		/// </summary>
        public String DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }
        /// <summary>
		/// Gets or sets value of annotation of location
		/// </summary>
        public String Annotation
        {
            get
            {
                return annotation;
            }
            set
            {
                annotation = value;
            }
        }
        /// <summary>
		/// Gets or sets value of postal address of location
		/// </summary>
        public PersonaPostalAddress PostalAddress
        {
            get
            {
                return postalAddress;
            }
            set
            {
                postalAddress = value;
            }
        }
    }
}
