/*
 * Reads one reply to an ID conversion request: the status fields inherited from Response plus the
 * converted identifier. The reader arrives on the reply message element. Parse scans forward
 * matching elements by local name in the messages namespace and hands AlternateId to that type's
 * reader-based constructor. It stops on the ConvertIdResponseMessage end tag.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Information about a response to a batch of ConvertId operation.
	/// </summary>
	public class ConvertIdResponse : Response
	{
        /// <summary>
        /// Null when the reply carries no AlternateId element, as in a reply with only status. If
        /// several appear, the last one read replaces the earlier ones.
        /// </summary>
        private AlternateId alternateId;

		/// <summary>
		/// Private, so instances come only from parsing a reply.
		/// </summary>
		private ConvertIdResponse()
        {

        }

        internal ConvertIdResponse(XmlTextReader reader)	
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// Read from the reply element's attribute before the reader moves on. An absent or
			// empty attribute leaves the inherited value as it was.
			string responseClassString = reader.GetAttribute("ResponseClass");

			if (responseClassString != null && responseClassString.Length > 0)
			{
				this.responseClass = EnumUtil.ParseResponseClass(responseClassString);
			}
			
            while (true)
            {

                if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    this.message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string responseCodeString = reader.ReadString();
                    this.responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    this.descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Keeps the raw inner markup of MessageXml as a string instead of parsing it
                    // further.
                    this.xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement() && reader.LocalName == "AlternateId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    this.alternateId = new AlternateId(reader);
                }

                // An empty reply element ends parsing on the first pass; otherwise only its end
                // tag does. Unknown elements are passed over by the Read below.
                if (reader.LocalName == "ConvertIdResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
		}

        /// <summary>
        /// Gets the results of an ID conversion operation.
        /// </summary>
        public AlternateId AlternateId
		{
			get
			{
                return alternateId;
			}
        }
    }
}
