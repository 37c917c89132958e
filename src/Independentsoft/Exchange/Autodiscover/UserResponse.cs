/*
 * Turns one user's reply element into an object holding a top-level error code and message, a
 * redirect target, a list of per-setting errors and a list of returned settings. The internal
 * constructor runs Parse, which walks the shared XmlTextReader forward. Parse hands the reader to
 * the UserSettingError and UserSetting constructors for their child elements, and each of those
 * returns with the reader on its own closing tag. The public constructor leaves every field at its
 * default, and the properties return the stored references, so callers can change both lists in
 * place.
 */
namespace Independentsoft.Exchange.Autodiscover
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

	public class UserResponse
	{
        private ErrorCode errorCode;
        private string errorMessage;
        private string redirectTarget; 
        private IList<UserSettingError> userSettingErrors = new List<UserSettingError>();
        private UserSettingList userSettings = new UserSettingList();

		public UserResponse()
		{
		}

        /// <summary>
        /// Expects the reader on the opening UserResponse tag. On return the reader sits on that
        /// element's closing tag, or on the tag itself when the element is empty, so the caller's
        /// next Read moves past it.
        /// </summary>
        internal UserResponse(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Matches elements by local name and namespace only, so prefixes do not matter.
            // Unmatched nodes are passed over by the Read at the bottom, and a repeated element
            // overwrites the earlier value.
            do
            {
                if(reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    string errorCodeString = reader.ReadString();

                    // An empty ErrorCode element leaves errorCode at the enum's default value
                    // instead of passing an empty string to the parser.
                    if ((errorCodeString != null) && (errorCodeString.Length > 0))
                    {
                        errorCode = EnumUtil.ParseErrorCode(errorCodeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ErrorMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    errorMessage = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "RedirectTarget" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    redirectTarget = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UserSettingErrors" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    // Starts on the UserSettingErrors tag itself; if that is an empty element, the
                    // loop breaks at once with no errors added.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "UserSettingError" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                        {
                            // The constructor consumes the whole UserSettingError element and
                            // leaves the reader on its closing tag, which the following Read steps
                            // past.
                            UserSettingError userSettingError = new UserSettingError(reader);

                            userSettingErrors.Add(userSettingError);
                        }

                        if (reader.LocalName == "UserSettingErrors" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();

                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "UserSettings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "UserSetting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                        {
                            UserSetting userSetting = new UserSetting(reader);
                            userSettings.Add(userSetting);
                        }

                        if (reader.LocalName == "UserSettings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();

                    } while (true);
                }

                // Checked after every branch, so an empty <UserResponse/> ends parsing on the very
                // first pass.
                if (reader.LocalName == "UserResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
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

		public string RedirectTarget
		{
			get
			{
				return redirectTarget;
			}
		}

		public IList<UserSettingError> UserSettingErrors
		{
			get
			{
				return userSettingErrors;
			}
		}

		public UserSettingList UserSettings
		{
			get
			{
                return userSettings;
			}
		}
	}
}
