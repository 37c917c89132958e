/*
 * Holds the lobby bypass, access level and presenters options of an online meeting. The values are
 * set by a caller through the properties, or parsed from a reader positioned in response XML, and
 * ToXml writes them back as a t:OnlineMeetingSettings element. Each option starts as None, and
 * None also marks "not set": parsing leaves a field at None when its value is missing or empty,
 * and ToXml omits any field still at None.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents settings for an online meeting.
    /// </summary>
    public class OnlineMeetingSettings
    {
        /// <summary>
        /// None is the starting value for all three options and means unset, so ToXml writes no
        /// child element for it.
        /// </summary>
        private LobbyBypass lobbyBypass = LobbyBypass.None;
        private OnlineMeetingAccessLevel accessLevel = OnlineMeetingAccessLevel.None;
        private Presenters presenters = Presenters.None;

        /// <summary>
        /// Initializes a new instance of the OnlineMeetingSettings class.
        /// </summary>
        public OnlineMeetingSettings()
        {
        }

        /// <summary>
        /// Used when reading a response; the reader should be on the OnlineMeetingSettings element
        /// so that its attributes can be read before the child loop moves the reader on.
        /// </summary>
        internal OnlineMeetingSettings(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // GetAttribute looks only at the current node, so these values come from the element
            // the reader is on at entry; once the loop below calls Read they are out of reach.
            string lobbyBypassString = reader.GetAttribute("LobbyBypass");
            string accessLevelString = reader.GetAttribute("AccessLevel");
            string presentersString = reader.GetAttribute("Presenters");

            if (lobbyBypassString != null && lobbyBypassString.Length > 0)
            {
                lobbyBypass = EnumUtil.ParseLobbyBypass(lobbyBypassString);
            }

            if (accessLevelString != null && accessLevelString.Length > 0)
            {
                accessLevel = EnumUtil.ParseOnlineMeetingAccessLevel(accessLevelString);
            }

            if (presentersString != null && presentersString.Length > 0)
            {
                presenters = EnumUtil.ParsePresenters(presentersString);
            }

            // Child elements are read after the attributes, so when both forms carry a value the
            // child element's value wins. ReadString leaves the reader on the child's end tag,
            // which the next Read steps past.
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "LobbyBypass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        lobbyBypass = EnumUtil.ParseLobbyBypass(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AccessLevel" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        accessLevel = EnumUtil.ParseOnlineMeetingAccessLevel(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Presenters" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        presenters = EnumUtil.ParsePresenters(value);
                    }
                }

                // Stops on the closing OnlineMeetingSettings tag, or right away when the element
                // is self-closing and has no children to visit.
                if (reader.LocalName == "OnlineMeetingSettings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// With only Presenters set, the output is the opening tag, one t:Presenters child and the
        /// closing tag; with all three at None it is just the empty pair of tags.
        /// </summary>
        internal string ToXml()
        {
            string xml = "<t:OnlineMeetingSettings>";

            if (lobbyBypass != LobbyBypass.None)
            {
                xml += "<t:LobbyBypass>" + EnumUtil.ParseLobbyBypass(lobbyBypass) + "</t:LobbyBypass>";
            }

            if (accessLevel != OnlineMeetingAccessLevel.None)
            {
                xml += "<t:AccessLevel>" + EnumUtil.ParseOnlineMeetingAccessLevel(accessLevel) + "</t:AccessLevel>";
            }

            if (presenters != Presenters.None)
            {
                xml += "<t:Presenters>" + EnumUtil.ParsePresenters(presenters) + "</t:Presenters>";
            }

            xml += "</t:OnlineMeetingSettings>";
            return xml;
        }

        /// <summary>
        /// Gets or sets the LobbyBypass property specifies who can bypass the meeting lobby.
        /// </summary>
        public LobbyBypass LobbyBypass
        {
            get { return lobbyBypass; }
            set { lobbyBypass = value; }
        }

        /// <summary>
        /// Gets or sets the AccessLevel property specifies the group of users that have reduced permissions in the meeting and therefore fewer abilities.
        /// </summary>
        public OnlineMeetingAccessLevel AccessLevel
        {
            get { return accessLevel; }
            set { accessLevel = value; }
        }

        /// <summary>
        /// Gets or sets the Presenters property specifies who are designated as presenters in the meeting.
        /// </summary>
        public Presenters Presenters
        {
            get { return presenters; }
            set { presenters = value; }
        }
    }
}
