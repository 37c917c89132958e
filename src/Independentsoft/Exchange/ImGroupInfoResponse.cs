/*
 * Parses one response message that carries an ImGroup, filling the inherited Response fields and
 * the group. The reader arrives on the response element named by localName; its ResponseClass
 * attribute is read first, and the loop stops at that element's end.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class ImGroupInfoResponse : Response
	{
		private ImGroup imGroup;

		private ImGroupInfoResponse()
		{
		}
        
		/// <summary>
		/// The reader's current node must be the response element itself. GetAttribute is called
		/// before the reader moves, so on any other node the ResponseClass would not be found.
		/// </summary>
		internal ImGroupInfoResponse(XmlTextReader reader, string localName)
        {
			Parse(reader, localName);
        }
		
		private void Parse(XmlTextReader reader, string localName)
        {
			string attribute = reader.GetAttribute("ResponseClass");

            if (attribute != null && attribute.Length > 0)
            {
                responseClass = EnumUtil.ParseResponseClass(attribute);
            }

			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					message = reader.ReadString();
				}
        		else if(reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
        		{
					string responseCodeString = reader.ReadString();
        			responseCode = EnumUtil.ParseResponseCode(responseCodeString);
        		}
				else if(reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					descriptiveLinkKey = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					xmlMessage = reader.ReadInnerXml();
				}
				else if (reader.IsStartElement() && reader.LocalName == "ImGroup" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					// Passes the messages namespace because this ImGroup element sits in that
					// namespace. ImGroup's parse then stops at this element's end tag, while its
					// children are read from the types namespace.
					imGroup = new ImGroup(reader, "http://schemas.microsoft.com/exchange/services/2006/messages");
				}

				// An empty response element ends the loop at once after the attribute read.
				// Otherwise the loop ends on the response end tag and leaves the reader there.
				if(reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break; 
				}

				reader.Read();
			}
		}
		
		public ImGroup ImGroup
		{
			// Null if the response contained no ImGroup element.
			get
			{
				return imGroup;
			}
		}
	}
}
