/*
 * Reads one per-setting error element into an error code, a message and the name of the setting it
 * concerns. The loop runs from the opening UserSettingError tag to its closing tag, which is where
 * UserResponse expects the reader to be on return.
 */
namespace Independentsoft.Exchange.Autodiscover
{
    using System.Xml;

	public class UserSettingError
	{
		private ErrorCode errorCode;
		private string errorMessage;
		private string settingName;

		public UserSettingError()
		{
		}

        internal UserSettingError(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // A later duplicate of any child element overwrites the earlier value, and unknown
            // elements are passed over by the Read below.
            do
            {
                if(reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    string errorCodeString = reader.ReadString();

                    // An empty ErrorCode element is not parsed, leaving errorCode at the enum's
                    // default value.
                    if ((errorCodeString != null) && (errorCodeString.Length > 0))
                    {
                        errorCode = EnumUtil.ParseErrorCode(errorCodeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ErrorMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    errorMessage = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "SettingName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    settingName = reader.ReadString();
                }

                // Also stops on an empty <UserSettingError/>, leaving all three fields at their
                // defaults.
                if (reader.LocalName == "UserSettingError" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();

            } while (true);
        }

		public ErrorCode ErrorCode
		{
			get
			{
				return errorCode;
			}
		}

		public string ErrorMessage
		{
            get
            {
                return errorMessage;
            }
		}

		public string SettingName
		{
			get
			{
				return settingName;
			}
		}
	}
}
