/*
 * Represents one mail address entry: name, address, routing type, mailbox type, item id and
 * original display name. It can be read from XML and written back to XML. The constructors fill a
 * leading subset of the fields or take only an item id, and the reader constructors parse children
 * until the named element closes. ToXml writes each set field as a t: child inside a wrapper whose
 * name the caller passes, and ToString uses t:Mailbox as that wrapper.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class Mailbox
	{
		private string name;
		private string emailAddress;
		private string routingType;
		/// <summary>
		/// None means no mailbox type, and ToXml leaves the element out in that case.
		/// </summary>
		private MailboxType type = MailboxType.None;
		private ItemId itemId;
		private string originalDisplayName;

		public Mailbox(){}

		public Mailbox(string emailAddress)
		{
			this.emailAddress = emailAddress;
		}

		public Mailbox(string emailAddress, string name)
		{
			this.emailAddress = emailAddress;
			this.name = name;
		}
		
		public Mailbox(string emailAddress, string name, string routingType)
		{
			this.emailAddress = emailAddress;
			this.name = name;
			this.routingType = routingType;
		}

		public Mailbox(string emailAddress, string name, string routingType, MailboxType type)
		{
			this.emailAddress = emailAddress;
			this.name = name;
			this.routingType = routingType;
			this.type = type;
		}

		public Mailbox(ItemId itemId)
		{
			this.itemId = itemId;
		}

		internal Mailbox(XmlTextReader reader)
        {
            // Uses Mailbox as the default wrapper name. Other callers pass their own element name,
            // for example Value.
            Parse(reader, "Mailbox");
        }

		internal Mailbox(XmlTextReader reader, string startLocalName)
        {
            Parse(reader, startLocalName);
        }

		/// <summary>
		/// Reads child elements in any order until an end tag or empty element named startLocalName
		/// appears in the types namespace, and passes over children it does not know. An empty
		/// wrapper element ends the loop on the first pass with every field left unset.
		/// </summary>
		private void Parse(XmlTextReader reader, string startLocalName)
        {
            while (true)
            {
				if (reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    name = reader.ReadString();
                }
				else if (reader.IsStartElement() && reader.LocalName == "EmailAddress" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    emailAddress = reader.ReadString();
                }                
                else if (reader.IsStartElement() && reader.LocalName == "RoutingType" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    routingType = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MailboxType" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    string value = reader.ReadString();

                    // An empty MailboxType element keeps the type at None.
                    if (value != null && value.Length > 0)
                    {
                        type = EnumUtil.ParseMailboxType(value); 
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == Message.TypesNamespace)
                {
					// Parsing of this subtree is handed to ItemId while the reader sits on this
					// element.
					itemId = new ItemId(reader, "ItemId");
                }
				else if (reader.IsStartElement() && reader.LocalName == "OriginalDisplayName" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    originalDisplayName = reader.ReadString();
                }
                
                if (reader.LocalName == startLocalName && reader.NamespaceURI == Message.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }
		
		/// <summary>
		/// localName is written exactly as given, with no prefix added, so callers include t:
		/// themselves, while the children always carry t:. Text values are escaped, and the order
		/// is fixed: Name, EmailAddress, RoutingType, MailboxType, ItemId, OriginalDisplayName. For
		/// example, a mailbox with only an address set gives a wrapper around a single EmailAddress
		/// child.
		/// </summary>
		internal string ToXml(string localName)
        {
            string xml =  "<" + localName + ">";
            
            if (name != null)              
            {
                xml = xml + "<t:Name>" + Util.EncodeEscapeCharacters(name) + "</t:Name>";
            }

            if (emailAddress != null)              
            {
                xml = xml + "<t:EmailAddress>" + Util.EncodeEscapeCharacters(emailAddress) + "</t:EmailAddress>";
            }

			if (routingType != null)              
            {
                xml = xml + "<t:RoutingType>" + Util.EncodeEscapeCharacters(routingType) + "</t:RoutingType>";
            }

			if (type != MailboxType.None)
			{
				xml = xml + "<t:MailboxType>" + EnumUtil.ParseMailboxType(type) + "</t:MailboxType>";
			}

			if (itemId != null)
			{
				xml += itemId.ToXml();
			}

			if (originalDisplayName != null)              
            {
                xml = xml + "<t:OriginalDisplayName>" + Util.EncodeEscapeCharacters(originalDisplayName) + "</t:OriginalDisplayName>";
            }

			xml = xml + "</" + localName + ">";
            
            return xml;
        }

        /// <summary>
        /// Returns XML, not a readable name.
        /// </summary>
        public override string ToString() 
		{
			return ToXml ("t:Mailbox");
		}

		public string Name
		{
			get{return name;}
			set{name = value;}
		}

		public string EmailAddress
		{
			get{return emailAddress;}
			set{emailAddress = value;}
		}

		public string RoutingType
		{
			get{return routingType;}
			set{routingType = value;}
		}

		public MailboxType Type
		{
			get{return type;}
			set{type = value;}
		}

		public ItemId ItemId
		{
			get{return itemId;}
			set{itemId = value;}
		}

		public string OriginalDisplayName
		{
			get{return originalDisplayName;}
			set{originalDisplayName = value;}
		}
	}
}
