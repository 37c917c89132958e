using System.Xml;


namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the out of office settings.
    /// </summary>
    public class OutOfOffice
    {
        private TimeDuration duration;
        private ReplyBody internalReply;
        private ReplyBody externalReply;
        /// <summary>
        /// Defaults mean a new object enables replies for all outside senders unless changed.
        /// </summary>
        private OutOfOfficeState state = OutOfOfficeState.Enabled;
        private ExternalAudience externalAudience = ExternalAudience.All;

        /// <summary>
        /// Initializes a new instance of the OutOfOffice class.
        /// </summary>
        public OutOfOffice()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OutOfOffice class.
        /// </summary>
        public OutOfOffice(OutOfOfficeState state)
        {
            this.state = state;
        }

        internal OutOfOffice(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Runs until the end of OofSettings, the element name in the server reply, although
            // ToXml writes UserOofSettings.
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "OofState" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        state = EnumUtil.ParseOutOfOfficeState(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExternalAudience" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        externalAudience = EnumUtil.ParseExternalAudience(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Duration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // TimeDuration and ReplyBody read their own element and leave the reader on
                    // its end, so the end check below sees that node.
                    duration = new TimeDuration(reader, "Duration");
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternalReply" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    internalReply = new ReplyBody(reader, "InternalReply");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExternalReply" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    externalReply = new ReplyBody(reader, "ExternalReply");
                }

                if (reader.LocalName == "OofSettings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }

        internal string ToXml()
        {
            // State and audience are always written; duration and replies only when set.
            string xml = "<t:UserOofSettings>";

            xml += "<t:OofState>" + EnumUtil.ParseOutOfOfficeState(state) + "</t:OofState>";
            xml += "<t:ExternalAudience>" + EnumUtil.ParseExternalAudience(externalAudience) + "</t:ExternalAudience>";

            if (duration != null)
            {
                xml += duration.ToXml("Duration", true);
            }

            if (internalReply != null)
            {
                xml += internalReply.ToXml("InternalReply");
            }

            if (externalReply != null)
            {
                xml += externalReply.ToXml("ExternalReply");
            }

            xml += "</t:UserOofSettings>";

            return xml;
        }

        /// <summary>
        /// Gets or sets a value that specifies whether the OOF state is enabled or disabled.
        /// </summary>
        public OutOfOfficeState State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether OOF messages should be sent to senders outside the organization.
        /// </summary>
        public ExternalAudience ExternalAudience
        {
            get { return externalAudience; }
            set { externalAudience = value; }
        }

        /// <summary>
        /// Gets or sets the duration when the user is away from the office and out of the office settings are active.
        /// </summary>
        public TimeDuration Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        /// <summary>
        /// Gets or sets the message that's automatically sent to people who are inside the organization.
        /// </summary>
        public ReplyBody InternalReply
        {
            get { return internalReply; }
            set { internalReply = value; }
        }

        /// <summary>
        /// Gets or sets the message that's automatically sent to people who are outside the organization.
        /// </summary>
        public ReplyBody ExternalReply
        {
            get { return externalReply; }
            set { externalReply = value; }
        }
    }
}
