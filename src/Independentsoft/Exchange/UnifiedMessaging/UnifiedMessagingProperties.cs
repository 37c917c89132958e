/*
 * Holds the unified messaging settings read from a GetUMProperties reply: out-of-office status,
 * missed-call notification, play-on-phone dial string, telephone access numbers and telephone
 * access folder email. The public constructor leaves every field at its default (false or null).
 * The internal constructor takes an XmlTextReader positioned on the response element and fills the
 * read-only properties by walking forward until that element closes. Only elements in the messages
 * namespace with the expected local names are taken, and every other node is stepped over.
 */
using System.Xml;

namespace Independentsoft.Exchange.UnifiedMessaging
{
    public class UnifiedMessagingProperties
    {
        private bool outOfOfficeEnabled;
        private bool missedCallNotificationEnabled;
        private string playOnPhoneDialString;
        private string telephoneAccessNumbers;
        private string telephoneAccessFolderEmail;

        public bool OutOfOfficeEnabled
        {
            get { return outOfOfficeEnabled; }
        }

        public bool MissedCallNotificationEnabled
        {
            get { return missedCallNotificationEnabled; }
        }

        public string PlayOnPhoneDialString
        {
            get { return playOnPhoneDialString; }
        }

        public string TelephoneAccessNumbers
        {
            get { return telephoneAccessNumbers; }
        }

        public string TelephoneAccessFolderEmail
        {
            get { return telephoneAccessFolderEmail; }
        }

        public UnifiedMessagingProperties()
        {
        }

        /// <summary>
        /// Consumes the reader in place. On return the reader sits on the closing
        /// GetUMPropertiesResponse tag, or on that element itself if it was empty, so the caller's
        /// loop continues from there.
        /// </summary>
        internal UnifiedMessagingProperties(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "OofStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string value = reader.ReadString();

                    // An empty OofStatus leaves outOfOfficeEnabled false. bool.Parse accepts
                    // "true" or "false" in any letter case and throws FormatException for anything
                    // else, such as "1".
                    if (value != null && value.Length > 0)
                    {
                        outOfOfficeEnabled = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MissedCallNotificationEnabled" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        missedCallNotificationEnabled = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PlayOnPhoneDialString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // ReadString returns the element's text and leaves the reader on its end tag,
                    // so an empty element yields an empty string, not null.
                    playOnPhoneDialString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TelephoneAccessNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    telephoneAccessNumbers = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TelephoneAccessFolderEmail" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    telephoneAccessFolderEmail = reader.ReadString();
                }

                // This exit test runs after every step, including the first. If the reader starts
                // on an empty <GetUMPropertiesResponse/>, the loop breaks at once and all fields
                // keep their defaults.
                if (reader.LocalName == "GetUMPropertiesResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // After a matched element, ReadString has already left the reader on that
                // element's end tag, so this step moves on to the node after it.
                reader.Read();
            }
        }
    }
}
