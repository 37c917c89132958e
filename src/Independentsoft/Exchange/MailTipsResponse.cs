/*
 * Parses one mail-tips response message. Parse first takes the ResponseClass attribute, then scans
 * the element's children for the status fields held by Response and for a nested MailTips. It
 * stops at the closing MailTipsResponseMessageType element.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class MailTipsResponse : Response
    {
        private MailTips mailTips;

        private MailTipsResponse()
        {
          
        }

        internal MailTipsResponse(XmlTextReader reader)
		{
            Parse(reader);			
		}

        private void Parse(XmlTextReader reader)
		{
            // Read before the loop because attributes are reachable only while the reader is still
            // on the start element. A missing or empty attribute leaves responseClass unchanged.
            string attValue = reader.GetAttribute("ResponseClass");

            if (attValue != null && attValue.Length > 0)
            {
                responseClass = EnumUtil.ParseResponseClass(attValue);
            }

			while (true)
			{
                if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == WebServiceNamespace.Messages)
                {
                    base.message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == WebServiceNamespace.Messages)
                {
                    string value = reader.ReadString();
                    responseCode = EnumUtil.ParseResponseCode(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == WebServiceNamespace.Messages)
                {
                    this.descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == WebServiceNamespace.Messages)
                {
                    // ReadInnerXml returns the element's child markup as a string and moves the
                    // reader past the element's end tag.
                    base.xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MailTips" && reader.NamespaceURI == WebServiceNamespace.Messages)
                {
                    // MailTips parses up to its own closing element, so control returns here on
                    // that node. The end test below does not match it, and Read continues. A later
                    // MailTips element would replace this one.
                    mailTips = new MailTips(reader);
                }

                if (reader.LocalName == "MailTipsResponseMessageType" && reader.NamespaceURI == WebServiceNamespace.Messages && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

        /// <summary>
        /// Gets mail tips of the response.
        /// </summary>
        public MailTips MailTips
        {
            get { return mailTips; }
        }
    }
}
