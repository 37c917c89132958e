/*
 * Holds a phone number and its type text read from the types namespace. Parse collects the Number
 * and Type children and stops at the closing tag named by the caller, such as Value when
 * PersonaPhoneNumberAttributedValue creates it. Both properties are get-only, so an instance from
 * the public constructor keeps null values.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class PersonaPhoneNumber
	{
		private string number;
		private string type;		

		public PersonaPhoneNumber()
		{			
		}

		internal PersonaPhoneNumber(XmlTextReader reader, string startLocalName)
		{
			Parse(reader, startLocalName);
		}

		private void Parse(XmlTextReader reader, string startLocalName)
		{
			while(true)
			{				
				if(reader.IsStartElement() && reader.LocalName == "Number" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					number = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "Type" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					type = reader.ReadString();					
				}
							
				if(reader.LocalName == startLocalName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				
				reader.Read();
			}
		}

		public string Number
		{
			get
			{
				return number;
			}
		}

		public string Type
		{
			get
			{
				return type;
			}
		}
	}
}
