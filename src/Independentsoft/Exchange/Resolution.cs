/*
 * Holds one name-lookup match as read from the server: the matching mailbox, the matching contact,
 * or both. The internal constructor parses a Resolution element in the types namespace, and the
 * properties expose the result read-only. A Resolution built with the public constructor keeps
 * both values null.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Contains either an e-mail address and its routing type (Mailbox) or information about a contact that resolves to the search criteria (Contact).
	/// </summary>
	public class Resolution
	{
		private Mailbox mailbox;   				
		private Contact contact;

        /// <summary>
        /// Creates a new resolution.
        /// </summary>
		public Resolution()
		{			
		}

	    internal Resolution(XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Children other than Mailbox and Contact are skipped, and a missing child leaves its
		/// field null. The loop stops at the Resolution closing tag or at an empty Resolution
		/// element.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI ==Message.typesNamespace)
				{
					this.mailbox = new Mailbox(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "Contact" && reader.NamespaceURI == Message.typesNamespace)
				{
					this.contact = new Contact(reader);
				}
					
				if(reader.LocalName == "Resolution" && reader.NamespaceURI == Message.typesNamespace&& (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}
		
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (mailbox != null)
            {
                return mailbox.ToString();
            }

            return base.ToString();
        }

		/// <summary>
		/// The mailbox information of the e-mail message.
		/// </summary>
		public Mailbox Mailbox
		{
			get
			{
				return mailbox;
			}
		}

		/// <summary>
		/// The contact information of the contact.
		/// </summary>
		public Contact Contact
		{
			get
			{
				return contact;
			}
		}
	}
}
