/*
 * The reply for one attachment of CreateAttachment: the status fields and the attachment the
 * server created, whose AttachmentId names it from then on.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class CreateAttachmentResponse : Response
    {
        private Attachment attachment;

        internal CreateAttachmentResponse(XmlTextReader reader)
        {
            // Read before the loop moves the reader, because the attribute belongs to the start
            // element the reader is on when the constructor runs. An empty or missing value leaves
            // responseClass at its default.
            string responseClassValue = reader.GetAttribute("ResponseClass");

            if (responseClassValue != null && responseClassValue.Length > 0)
            {
                responseClass = EnumUtil.ParseResponseClass(responseClassValue);
            }

            // Each pass checks the current node. ReadString and ReadInnerXml consume their
            // element's content, and anything unrecognised is stepped over one node at a time.
            while (true)
            {
                if (reader.IsStartElement("MessageText", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement("ResponseCode", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    responseCode = EnumUtil.ParseResponseCode(reader.ReadString());
                }
                else if (reader.IsStartElement("MessageXml", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // MessageXml is kept as raw inner markup, not parsed.
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement("FileAttachment", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // If more than one attachment element appears, the later one replaces the
                    // earlier. Attachment stays null when the reply holds none.
                    attachment = new FileAttachment(reader);
                }
                else if (reader.IsStartElement("ItemAttachment", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    attachment = new ItemAttachment(reader);
                }

                // Checked after the branches so an empty CreateAttachmentResponseMessage element
                // ends the loop at once.
                if (reader.LocalName == "CreateAttachmentResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public Attachment Attachment
        {
            get { return attachment; }
        }
    }
}
