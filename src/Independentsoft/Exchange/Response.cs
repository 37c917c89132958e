/*
 * Reads one response element of the server's messages namespace from a forward-only XML reader
 * into read-only fields. The constructor hands over the reader, already positioned on the
 * response's start element, to Parse. Parse walks forward one node at a time, copying the class,
 * code, message text, link key and raw message XML. It stops on the end tag, or the empty form, of
 * the element named by startLocalName. ServerVersionInfo is never read here; other code assigns it
 * through its setter.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a response to a SOAP request.
	/// </summary>
	public class Response
	{
        /// <summary>
        /// Set from the ResponseClass attribute of the starting element, then overwritten by each
        /// nested ResponseMessage element that carries one, so the last value seen wins.
        /// </summary>
        internal ResponseClass responseClass;
        internal ResponseCode responseCode;
        internal string message;
        internal string xmlMessage;
        internal string descriptiveLinkKey;
        internal ServerVersionInfo serverVersionInfo;

		/// <summary>
		/// Leaves every field at its default for callers that fill the fields directly.
		/// </summary>
		internal Response()
		{
		}

        internal Response(XmlTextReader reader, string startLocalName)
		{
			Parse(reader, startLocalName);
		}

        private void Parse(XmlTextReader reader, string startLocalName)
        {  
            // Read before any call to Read, so it comes from the node the reader is on when the
            // constructor is called; a missing or empty attribute leaves the default.
            string attribute = reader.GetAttribute("ResponseClass");

            if (attribute != null && attribute.Length > 0)
            {
                responseClass = EnumUtil.ParseResponseClass(attribute);
            }

            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "ResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    attribute = reader.GetAttribute("ResponseClass");

                    if (attribute != null && attribute.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(attribute);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // ReadString moves the reader past the text, so the end check below runs on
                    // the node that follows.
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string responceCodeString = reader.ReadString();
                    responseCode = EnumUtil.ParseResponseCode(responceCodeString);

                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Keeps the child markup as an unparsed string rather than interpreting it.
                    xmlMessage = reader.ReadInnerXml();
                }

                // Both name and namespace must match, so a same-named element from another
                // namespace does not end the loop; an empty start element ends it on the first
                // pass.
                if (reader.LocalName == startLocalName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                        break;
                }

                reader.Read();
            }
        }

		/// <summary>
		/// Specifies the response class.
		/// </summary>
		public ResponseClass ResponseClass
		{
			get{return responseClass;}
		}

		/// <summary>
		/// Specifies the response code.
		/// </summary>
		public ResponseCode ResponseCode
		{
			get{return responseCode;}
		}

		/// <summary>
		/// Specifies the message text describing the response.
		/// </summary>
		public string Message
		{
			get{return message;}
		}

		/// <summary>
		/// Specifies the message xml describing the response.
		/// </summary>
		public string XmlMessage
		{
			get{return xmlMessage;}
		}

        /// <summary>
        /// Specifies the message descriptive link key.
        /// </summary>
        public string DescriptiveLinkKey
        {
            get { return descriptiveLinkKey; }
        }

		/// <summary>
		/// Specifies the server version.
		/// </summary>
        public ServerVersionInfo ServerVersionInfo
		{
			get{return serverVersionInfo;}
            set { serverVersionInfo = value; }
		}
	}
}
