/*
 * Holds the out-of-office reply text and time window reported for a recipient; both constructors
 * are internal and the properties are read-only, so instances come from parsing rather than from
 * callers.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents out of office info for a recipient.
    /// </summary>
    public class OutOfOfficeMailTip
    {
        private ReplyBody replyBody;
        private TimeDuration duration;
        internal OutOfOfficeMailTip()
        {
        }

        internal OutOfOfficeMailTip(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Walks forward from the reader's current node and hands ReplyBody and Duration children
        /// to their own parsers, which consume them by the element name passed in; either field
        /// stays null when its element is absent. The loop ends on the closing or self-closing
        /// OutOfOffice element and leaves the reader there for the caller.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "ReplyBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    replyBody = new ReplyBody(reader, "ReplyBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "Duration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    duration = new TimeDuration(reader, "Duration");
                }

                if (reader.LocalName == "OutOfOffice" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets reply body of out of office.
        /// </summary>
        public ReplyBody ReplyBody
        {
            get { return replyBody; }
        }

        /// <summary>
        /// Gets time duration of out of office.
        /// </summary>
        public TimeDuration Duration
        {
            get { return duration; }
        }
    }
}
