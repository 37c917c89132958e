/*
 * Reads one Error element of the 2006 discovery response schema into read-only fields. It takes
 * the Id and Time attributes first, then the text of the ErrorCode, Message and DebugData
 * children. The internal constructor must be called with the reader on the Error start tag,
 * because the attributes can only be reached there.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
    public class Error
    {
        private DateTime time;
        private string id;
        private string code;
        private string message;
        private string debugData;

        public Error()
        {
           
        }

        internal Error(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Attributes are taken before the first Read; once the reader moves into the children
            // they are no longer available.
            this.id = reader.GetAttribute("Id");
            string timeValue = reader.GetAttribute("Time");
            this.time = Util.ParseDateTime(timeValue);

            // Reads before testing, since the start tag has already been used. Stops at the Error
            // end tag or, failing that, at the end of the stream.
            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006")
                {
                    // A repeated child overwrites the earlier value, so the last one wins.
                    code = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Message" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006")
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DebugData" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006")
                {
                    debugData = reader.ReadString();
                }

                if (reader.LocalName == "Error" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }
            }
        }

        public DateTime Time
        {
            get { return time; }
        }

        public string Id
        {
            get { return id; }
        }

        public string Code
        {
            get { return code; }
        }

        public string Message
        {
            get { return message; }
        }

        public string DebugData
        {
            get { return debugData; }
        }
    }
}
