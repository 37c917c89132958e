/*
 * Models a mailbox as a name, an address and a routing type, set by callers or read from XML and
 * written back out. Parse and ToXml both take the wrapping element name, so one class serves any
 * parent element whose children are Name, Address and RoutingType in the types namespace.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class EmailAddress
    {
        private string name = null;
        private string address = null;
        private string routingType = null;

        public EmailAddress()
        {

        }

        public EmailAddress(string address)
        {
            this.address = address;
        }

        public EmailAddress(string address, string name)
        {
            this.address = address;
            this.name = name;
        }

        public EmailAddress(string address, string name, string routingType)
        {
            this.address = address;
            this.name = name;
            this.routingType = routingType;
        }

        internal EmailAddress(XmlTextReader reader, string localName)
        {
            Parse(reader, localName);
        }

        /// <summary>
        /// The localName passed in must match the wrapper the reader is on, because only the end
        /// tag or empty form of that name ends the loop.
        /// </summary>
        private void Parse(XmlTextReader reader, string localName)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == Namespace.Types)
                {
                    // There is no empty check here: an empty Name element sets name to the empty
                    // string, not null.
                    name = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == Namespace.Types)
                {
                    address = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "RoutingType" && reader.NamespaceURI == Namespace.Types)
                {
                    routingType = reader.ReadString();
                }

                if (reader.LocalName == localName && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }
        /// <summary>
        /// Builds the XML by string concatenation with the t: prefix, always in the order Name,
        /// Address, RoutingType. Null fields are left out, while empty strings still produce an
        /// empty child. Values pass through Util.EncodeEscapeCharacters, but localName is inserted
        /// as given. For example, with only address set and localName Mailbox, the result is a
        /// t:Mailbox element holding a single t:Address child.
        /// </summary>
        internal String ToXml(string localName)
        {
            String request = "<t:" + localName + ">";


            if (name != null)
            {
                request += "<t:Name>" + Util.EncodeEscapeCharacters(name) + "</t:Name>";
            }

            if (address != null)
            {
                request += "<t:Address>" + Util.EncodeEscapeCharacters(address) + "</t:Address>";
            }

            if (routingType != null)
            {
                request += "<t:RoutingType>" + Util.EncodeEscapeCharacters(routingType) + "</t:RoutingType>";
            }

            request += "</t:" + localName + ">";

            return request;
        }

        /// <summary>
        /// Returns the type's full name when no address is set; the name field is never used here.
        /// </summary>
        public override string ToString()
        {
            if (address != null)
            {
                return address;
            }

            return base.ToString();
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        public string RoutingType
        {
            get
            {
                return routingType;
            }
            set
            {
                routingType = value;
            }
        }
    }
}
