/*
 * Reads one MarkAsJunk response message from an XML stream into a response object. It fills the
 * inherited response class, message text, response code, link key and raw message XML, plus the
 * moved item's identifier. The internal constructor runs Parse on a reader placed at the response
 * message element. Parse then steps node by node until that element's end tag, or stops at once if
 * the element is empty.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class MarkAsJunkResponse : Response
	{		
		private ItemId movedItemId;

		private MarkAsJunkResponse()
		{
		}

		internal MarkAsJunkResponse(XmlTextReader reader)
		{
			Parse(reader);
		}
		
		private void Parse(XmlTextReader reader)
		{			
			// This attribute is read before the reader moves, so the reader must start on the
			// response message element; an absent or empty attribute keeps the inherited value.
			string responseClassAttribute = reader.GetAttribute("ResponseClass");

			if (responseClassAttribute != null && responseClassAttribute.Length > 0)
			{
				responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
			}

			while (true)
			{					
                if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string responseCodeText = reader.ReadString();
                    responseCode = EnumUtil.ParseResponseCode(responseCodeText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    descriptiveLinkKey = reader.ReadString();
				}
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    xmlMessage = reader.ReadInnerXml();
				}
				else if (reader.IsStartElement() && reader.LocalName == "MovedItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					// Only the Id and ChangeKey attributes are copied, and a missing one stays
					// null; if several MovedItemId elements occur, the last one wins.
					movedItemId = new ItemId();

					movedItemId.id = reader.GetAttribute("Id");
					movedItemId.changeKey = reader.GetAttribute("ChangeKey");	
				}

                if (reader.LocalName == "MarkAsJunkResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

				reader.Read();
			}			
		}

		/// <summary>
		/// Null when the response had no MovedItemId element.
		/// </summary>
		public ItemId MovedItemId
		{
			get
			{
				return movedItemId;
			}
		}
	}
}
