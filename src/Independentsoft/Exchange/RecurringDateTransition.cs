/*
 * Reads and writes one Exchange RecurringDateTransition element, which describes a transition to a
 * target on a fixed day of a given month with a time offset. The internal constructor hands an
 * XmlTextReader to Parse. Parse walks forward and fills the fields until the closing
 * RecurringDateTransition tag. ToString builds the matching t:-prefixed XML fragment from the same
 * fields. Unset values are marked by sentinels (a null offset, Month.None, day -1), and ToString
 * uses them to decide which child elements to leave out.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a transition based on the date within a specific month.
    /// </summary>
    public class RecurringDateTransition : Transition
    {
        /// <summary>
        /// Stays null unless it is set or read from a non-empty TimeOffset element; while it is
        /// null, no TimeOffset element is written.
        /// </summary>
        private Duration timeOffset;
        private Month month = Month.None;
        /// <summary>
        /// -1 marks "no day". ToString writes Day for any value above -1, so a Day of 0 would still
        /// be emitted.
        /// </summary>
        private int day = -1;

        /// <summary>
        /// Initializes a new instance of the RecurringDateTransition class.
        /// </summary>
        public RecurringDateTransition()
        {

        }

        /// <summary>
        /// Expects the reader on the RecurringDateTransition start tag. On return the reader sits
        /// on that element's end tag, or still on the start tag when the element is self-closing.
        /// </summary>
        internal RecurringDateTransition(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "To" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Kind has to be read before ReadString, because ReadString moves the reader
                    // off the start tag. An absent or empty Kind leaves the inherited target
                    // unchanged.
                    string kindText = reader.GetAttribute("Kind");

                    if (kindText != null && kindText.Length > 0)
                    {
                        target = EnumUtil.ParseTransitionTarget(kindText);
                    }

                    //<t:To>01:00</t:To>
                    targetDescription = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TimeOffset" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string timeOffsetText = reader.ReadString();

                    if (timeOffsetText != null && timeOffsetText.Length > 0)
                    {
                        // An empty TimeOffset element is skipped, so timeOffset stays null and is
                        // not written back.
                        timeOffset = Duration.Parse(timeOffsetText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Month" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string monthText = reader.ReadString();

                    if (monthText != null && monthText.Length > 0)
                    {
                        month = EnumUtil.ParseMonth(monthText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Day" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dayText = reader.ReadString();

                    if (dayText != null && dayText.Length > 0)
                    {
                        // Parsed with the invariant culture; text that is not an integer throws
                        // FormatException and ends the parse.
                        day = int.Parse(dayText, CultureInfo.InvariantCulture);
                    }
                }

                // Checked after every step, including one where a child was just read. After
                // ReadString the reader sits on the child's end tag, and that tag's different
                // local name lets the loop continue.
                if (reader.LocalName == "RecurringDateTransition" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances one node, so each child element is matched when the loop reaches its
                // start tag.
                reader.Read();
            }
        }

        /// <summary>
        /// Converts this object to its equivalent string representation.
        /// </summary>
        /// <returns>String representation of the object.</returns>
        public override string ToString()
        {
            string xml = "<t:RecurringDateTransition>";

            // The To element is always written, even when targetDescription is null, in which case
            // it is empty. Only its text goes through Util.EncodeEscapeCharacters; the other
            // values come from enum helpers and numbers.
            xml += "<t:To Kind=\"" + EnumUtil.ParseTransitionTarget(target) + "\">";

            if (targetDescription != null)
            {
                xml += Util.EncodeEscapeCharacters(targetDescription);
            }

            xml += "</t:To>";

            if (timeOffset != null)
            {
                xml += "<t:TimeOffset>" + timeOffset.ToString() + "</t:TimeOffset>";
            }

            if (month != Month.None)
            {
                xml += "<t:Month>" + EnumUtil.ParseMonth(month) + "</t:Month>";
            }

            // Example: Day = 15 gives <t:Day>15</t:Day>, while the default -1 writes nothing.
            if (day > -1)
            {
                xml += "<t:Day>" + day.ToString() + "</t:Day>";
            }

            xml += "</t:RecurringDateTransition>";
            return xml;
        }

        /// <summary>
        /// Gets or sets offset from the time zone's standard time to daylight saving time.
        /// </summary>
        public Duration TimeOffset
        {
            get { return timeOffset; }
            set { timeOffset = value; }
        }

        /// <summary>
        /// Gets or sets number that represents the ordinal month.
        /// </summary>
        public Month Month
        {
            get { return month; }
            set { month = value; }
        }

        /// <summary>
        /// Gets or sets day number within the month.
        /// </summary>
        public int Day
        {
            get { return day; }
            set { day = value; }
        }
    }
}
