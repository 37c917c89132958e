/*
 * Reads the reply of GetDelegate, AddDelegate, UpdateDelegate or RemoveDelegate from a stream: the
 * overall status, one DelegateUserResponse per delegate in document order, and the mailbox's
 * DeliverMeetingRequests setting (None when the reply has none).
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Built once from a whole reply stream; every field is filled in a single pass and none can be
    /// changed afterwards.
    /// </summary>
    public class DelegateResponse : Response
    {
        /// <summary>
        /// Filled in document order, one entry per DelegateUserResponseMessageType element; stays
        /// empty when the reply has none.
        /// </summary>
        private IList<DelegateUserResponse> delegateUserResponses = new List<DelegateUserResponse>();
        private DeliverMeetingRequests deliverMeetingRequests = DeliverMeetingRequests.None;

        /// <summary>
        /// startLocalName is the local name of the response message element whose ResponseClass
        /// attribute gives the overall status; the caller passes the one that matches the operation
        /// being answered.
        /// </summary>
        internal DelegateResponse(Stream stream, string startLocalName)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            // With DTD processing prohibited, a reply that contains a DOCTYPE makes the reader
            // throw instead of processing it.
            reader.DtdProcessing = DtdProcessing.Prohibit;

            // Each nested parser below stops on its own element's end tag, so the next Read here
            // moves past that element; a MessageText or ResponseCode inside a per-delegate reply
            // therefore fills that reply's object, not the fields of this one.
            while (reader.Read())
            {
                if (reader.IsStartElement("ServerVersionInfo", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement(startLocalName, "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    string responseClassValue = reader.GetAttribute("ResponseClass");

                    // A missing or empty attribute leaves responseClass at the default it
                    // inherits.
                    if (responseClassValue != null && responseClassValue.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassValue);
                    }
                }
                else if (reader.IsStartElement("MessageText", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement("ResponseCode", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    responseCode = EnumUtil.ParseResponseCode(reader.ReadString());
                }
                else if (reader.IsStartElement("MessageXml", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement("DelegateUserResponseMessageType", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    delegateUserResponses.Add(new DelegateUserResponse(reader));
                }
                else if (reader.IsStartElement("DeliverMeetingRequests", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    deliverMeetingRequests = EnumUtil.ParseDeliverMeetingRequests(reader.ReadString());
                }
            }
        }

        public IList<DelegateUserResponse> DelegateUserResponses
        {
            get { return delegateUserResponses; }
        }

        public DeliverMeetingRequests DeliverMeetingRequests
        {
            get { return deliverMeetingRequests; }
        }
    }
}
