/*
 * The reply for one delegate in a delegate response (DelegateUserResponseMessageType): the status
 * fields read by Response, plus the delegate the server returned, if any.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class DelegateUserResponse : Response
    {
        /// <summary>
        /// Stays null when the reply carries no DelegateUser element.
        /// </summary>
        private DelegateUser delegateUser;

        /// <summary>
        /// Expects the reader on the DelegateUserResponseMessageType start tag and leaves it on
        /// that element's end tag, or on the start tag if it is empty, so the caller's next Read
        /// carries on after it.
        /// </summary>
        internal DelegateUserResponse(XmlTextReader reader)
        {
            // The attribute is read first, while the reader still sits on the start tag; once Read
            // moves on it is no longer reachable.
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
                    responseCode = EnumUtil.ParseResponseCode(reader.ReadString());
                }
                else if (reader.IsStartElement("DescriptiveLinkKey", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement("MessageXml", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement("DelegateUser", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // DelegateUser stops on its own end tag, whose local name does not match this
                    // loop's stop test, so the Read below goes on to the remaining children.
                    delegateUser = new DelegateUser(reader);
                }

                if (reader.LocalName == "DelegateUserResponseMessageType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public DelegateUser DelegateUser
        {
            get { return delegateUser; }
        }
    }
}
