/*
 * Reads one response message for a persona request. It takes the ResponseClass attribute, puts the
 * status children (message text, response code, link key and raw message XML) into fields
 * inherited from Response, and reads an optional Persona. Parse moves node by node until the
 * closing element whose name the caller passes in, so one parser serves any wrapper name the
 * response uses.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class PersonaInfoResponse : Response
	{
		private Persona persona;

		private PersonaInfoResponse()
		{			 
		}

		internal PersonaInfoResponse(XmlTextReader reader, string startLocalName)
		{
			Parse(reader, startLocalName);			
		}

		private void Parse(XmlTextReader reader, string localName)
		{
			// The attribute is read before the loop moves the reader, so the constructor must be
			// called while the reader is on the response's start element. A missing or empty
			// attribute leaves responseClass unchanged.
			string value = reader.GetAttribute("ResponseClass");					 
			
			if(value != null && value.Length > 0)
			{	
				responseClass = EnumUtil.ParseResponseClass(value);
			}

			while(true)
			{
				
				if(reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					message = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					string temp = reader.ReadString();
					responseCode = EnumUtil.ParseResponseCode(temp);
				}							
				else if(reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					descriptiveLinkKey = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					// ReadInnerXml keeps the child markup as a raw string and does not interpret
					// it.
					xmlMessage = reader.ReadInnerXml();
				}
				else if(reader.IsStartElement() && reader.LocalName == "Persona" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					// Persona is given the messages namespace, the namespace this Persona element
					// is in.
					persona = new Persona(reader, "http://schemas.microsoft.com/exchange/services/2006/messages");
				}				
			
				if(reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				
				reader.Read();
			}
		}

		public Persona Persona
		{
			get
			{
				return persona;
			}
		}
	}
}
