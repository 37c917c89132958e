/*
 * Reads one SendNotificationResponseMessage from a reader that the caller has already positioned
 * on that element. The ResponseClass attribute is taken first. A loop then walks the element's
 * children, fills the inherited message fields and the Notification, and stops on the element's
 * end tag. The shared reader is left there for the caller to continue from.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class SendNotificationResponse : Response
    {
        private Notification notification;


        private SendNotificationResponse()
        {
        }

        /// <summary>
        /// The reader is shared with the caller. This constructor expects to start on the
        /// SendNotificationResponseMessage start tag and returns with the reader on its end tag, or
        /// on the element itself if it is self-closing.
        /// </summary>
        internal SendNotificationResponse(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            string responseClassString = reader.GetAttribute("ResponseClass");

            if (responseClassString != null && responseClassString.Length > 0)
            {
                responseClass = EnumUtil.ParseResponseClass(responseClassString);
            }

            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string responseCodeString = reader.ReadString();
                    responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Notification" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    notification = new Notification(reader);
                }
                // This check is a separate if rather than an else branch. It therefore tests the
                // node the reader reached after any branch above, including wherever
                // Notification's constructor left it.
                if (reader.LocalName == "SendNotificationResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" &&
                    (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }

        public Notification Notification
        {
            get { return notification; }
        }
    }
}
