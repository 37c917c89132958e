/*
 * Reads one export-items response message from a reader already positioned on it. It captures the
 * response status fields, the exported item's identity, and its exported data as text. Parsing
 * happens in the constructor and stops at the message's closing tag, leaving the reader there for
 * the caller to continue.
 */
using System.Xml;
using System.Security.Cryptography.X509Certificates;

namespace Independentsoft.Exchange
{
	public class ExportItemsResponse : Response
	{
		private ItemId itemId;
		private string data;

		private ExportItemsResponse()
		{

		}

		internal ExportItemsResponse(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
            // Read before the loop, because GetAttribute finds the attribute only while the reader
            // is still on the message's start element.
            string responseClassValue = reader.GetAttribute("ResponseClass");

            if (responseClassValue != null && responseClassValue.Length > 0)
            {
                responseClass = EnumUtil.ParseResponseClass(responseClassValue);
            }

            while (true)
            {
                if (reader.IsStartElement("MessageText", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement("ResponseCode", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    string code = reader.ReadString();
                    responseCode = EnumUtil.ParseResponseCode(code);
                }
                else if (reader.IsStartElement("DescriptiveLinkKey", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement("MessageXml", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement("ItemId", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // The id and change key come only from attributes; either one is null when its
                    // attribute is absent.
                    this.itemId = new ItemId();
                    this.itemId.id = reader.GetAttribute("Id");
                    this.itemId.changeKey = reader.GetAttribute("ChangeKey");
                }
                else if (reader.IsStartElement("Data", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // Kept as the encoded string from the reply; nothing here decodes it.
                    data = reader.ReadString();
                }

                // A self-closing message element also ends the loop, right after its attributes
                // are read.
                if (reader.LocalName == "ExportItemsResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

		public ItemId ItemId
		{
			get{return itemId;}
		}

		/// <summary>
		/// Gets base64Binary encoded pst data.
		/// </summary>
		public string Data
		{
			get{return data;}
		}
	}
}
