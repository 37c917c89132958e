/*
 * Reads one DomainSettingError element of a 2010 discovery reply into an error code, a message and
 * a setting name, which are then exposed read-only. The internal constructor expects the reader on
 * the element's start tag. It returns with the reader on the element's closing tag, or still on
 * the start tag if the element was empty, so the caller's own loop moves on from there.
 */
using Independentsoft.Exchange;
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
    public class DomainSettingError
    {
        private ErrorCode errorCode;
        private string errorMessage;
        private string settingName;

        public DomainSettingError()
        {
           
        }

        internal DomainSettingError(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Tests the current node before reading, so the start tag itself gets the termination
        /// test. ReadString leaves the reader on a child's end tag, and the Read at the bottom
        /// steps past it.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    string errorCodeString = reader.ReadString();

                    // An empty ErrorCode leaves errorCode at the enum's default value; a repeated
                    // one overwrites the earlier value.
                    if (errorCodeString != null && errorCodeString.Length > 0)
                    {
                        errorCode = EnumUtil.ParseErrorCode(errorCodeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ErrorMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    this.errorMessage = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "SettingName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    settingName = reader.ReadString();                  
                }

                if (reader.LocalName == "DomainSettingError" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public ErrorCode ErrorCode
        {
            get { return errorCode; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
        }

        public string SettingName
        {
            get { return settingName; }
        }       
    }
}
