/*
 * Pairs a PersonaPhoneNumber with a list of attribution strings read from a types-namespace
 * PhoneNumberAttributedValue element. Parse hands the Value child to PersonaPhoneNumber. It then
 * runs an inner loop over Attributions that appends each Attribution text in document order,
 * keeping duplicates and empty strings, and ends on the closing PhoneNumberAttributedValue tag.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class PersonaPhoneNumberAttributedValue
	{
		private PersonaPhoneNumber value;		
		/// <summary>
		/// The list is created up front, so Attributions never returns null even when no
		/// Attributions element is present. The getter hands out this same list, so callers can
		/// change it.
		/// </summary>
		private IList<string> attributions = new List<string>();

		public PersonaPhoneNumberAttributedValue()
		{			
		}

		internal PersonaPhoneNumberAttributedValue(XmlTextReader reader)
		{
			Parse(reader);
		}
	
		private void Parse(  XmlTextReader  reader  ) 
		{
			while(true)
			{				
				if(reader.IsStartElement() && reader.LocalName == "Value" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					value = new PersonaPhoneNumber(reader, "Value");										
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

						// The inner loop ends on the closing Attributions tag or on a self-closing
						// Attributions element. The outer exit test then fails for that name, and
						// the outer Read moves on to the next sibling.
						if(reader.LocalName == "Attributions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
				
						reader.Read();
					}							
				}
				
				if(reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				
				reader.Read();
			}
		}

		public PersonaPhoneNumber Value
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
