/*
 * Pairs a PersonaPostalAddress with its attribution strings, read from a types-namespace
 * PostalAddressAttributedValue element. Parse passes the Value child to PersonaPostalAddress with
 * Value as its end marker. It gathers each Attribution text under Attributions in document order
 * and stops at the closing PostalAddressAttributedValue tag, or at once if that element is
 * self-closing.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class PersonaPostalAddressAttributedValue
	{
		private PersonaPostalAddress value;		
		/// <summary>
		/// The list is allocated with the object, so Attributions is never null. It stays empty
		/// when the XML has no Attribution children, and the getter returns this same list.
		/// </summary>
		private IList<string> attributions = new List<string>();

		public PersonaPostalAddressAttributedValue()
		{			
		}

		internal PersonaPostalAddressAttributedValue(XmlTextReader reader)
		{
			Parse(reader);
		}
	
		private void Parse(  XmlTextReader  reader  ) 
		{
			while(true)
			{				
				if(reader.IsStartElement() && reader.LocalName == "Value" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// PersonaPostalAddress reads until the closing Value tag, so after this call
					// the outer exit test does not match and the loop continues with the next
					// sibling.
					value = new PersonaPostalAddress(reader, "Value");										
				}
				else if(reader.IsStartElement() && reader.LocalName == "Attributions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "Attribution" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							string attribution = reader.ReadString();
							attributions.Add(attribution);
						}

						if(reader.LocalName == "Attributions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
				
						reader.Read();
					}							
				}
				
				// The exit test checks the fixed name PostalAddressAttributedValue, so the
				// constructor expects the reader on an element with exactly that name.
				if(reader.LocalName == "PostalAddressAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				
				reader.Read();
			}
		}

		public PersonaPostalAddress Value
		{
			get
			{
				return value;
			}
		}

		public IList<string> Attributions
		{
			get
			{
				return attributions;
			}
		}
	}
}
