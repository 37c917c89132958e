/*
 * Read-only pair of an email address and a Position value, filled from an EmailAddressEntity
 * element of an extraction response. The public constructor yields an empty instance whose
 * properties cannot be set.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a email address entity.
	/// </summary>
	public class EmailAddressEntity
    {
        private string emailAddress = null;
        /// <summary>
        /// Stays Position.Other unless a non-empty Position element is found;
        /// EnumUtil.ParsePosition turns that text into the enum.
        /// </summary>
        private Position position = Position.Other;

        public EmailAddressEntity()
        {

        }

        internal EmailAddressEntity(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Position" && reader.NamespaceURI == Namespace.Types)
                {
                	String tmp;
                    tmp = reader.ReadString();
                    if (tmp != null && tmp.Length > 0)
                    {
                        position = EnumUtil.ParsePosition(tmp);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "EmailAddress" && reader.NamespaceURI == Namespace.Types)
                {
                    // An empty EmailAddress element stores the empty string, so ToString then
                    // returns an empty string rather than the type name.
                    emailAddress = reader.ReadString();
                }

                // Ends on this element's own end tag or empty form; list parsers such as
                // EntityExtractionResult continue from the node left here.
                if (reader.LocalName == "EmailAddressEntity" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public override string ToString()
        {
            if (emailAddress != null)
            {
                return emailAddress;
            }

            return base.ToString();
        }

        public Position Position
        {
            get
            {
                return position;
            }
        }

        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }
        }
    }
}
