/*
 * Reads one attributed mailbox value from a response: a Mailbox plus the list of attribution
 * strings that go with it. Parsing starts at the wrapper, hands the Value element to Mailbox, and
 * collects each Attribution text until the wrapper closes. The public constructor leaves Value
 * null and the list empty.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class MailboxAttributedValue
	{
		private Mailbox value;
		private IList<string> attributions = new List<string>(); 		

		public MailboxAttributedValue()
		{
		}

		internal MailboxAttributedValue(XmlTextReader reader)
        {
            Parse(reader);
        }

		private void Parse(XmlTextReader reader)
        {
            while (true)
            {
				if (reader.IsStartElement() && reader.LocalName == "Value" && reader.NamespaceURI == Message.TypesNamespace)
                {
					// Passing Value as the end name makes Mailbox stop at this element's end tag
					// instead of waiting for a Mailbox one.
					value = new Mailbox(reader, "Value");
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attributions" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    // Collects each Attribution text in document order until Attributions closes
                    // or turns out to be empty. Duplicate texts are kept.
                    while (true)
                    {
						if (reader.IsStartElement() && reader.LocalName == "Attribution" && reader.NamespaceURI == Message.TypesNamespace)
                        {
							string attribution = reader.ReadString();
							attributions.Add(attribution);
                        }

                        if (reader.LocalName == "Attributions" && reader.NamespaceURI == Message.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // The outer loop ends only on an EmailAddressAttributedValue end tag or empty
                // element in the types namespace.
                if (reader.LocalName == "EmailAddressAttributedValue" && reader.NamespaceURI == Message.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }
		     
        public Mailbox Value
        {
			get{return value;}
        }

		public IList<string> Attributions
        {
            get { return attributions; }
        }
	}
}
