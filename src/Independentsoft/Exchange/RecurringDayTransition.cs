/*
 * Reads and writes one Exchange RecurringDayTransition element, which describes a transition to a
 * target on the nth occurrence of a weekday in a given month, with a time offset. Parsing goes
 * through the internal reader constructor, which consumes nodes until the closing
 * RecurringDayTransition tag. ToString emits the same fields back as a t:-prefixed XML fragment.
 * Each optional child is written only when its field differs from its sentinel: a null offset,
 * Month.None, DayOfWeek.None or occurrence -2.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a transition based on an occurrence of a day within a given month.
    /// </summary>
    public class RecurringDayTransition : Transition
    {
        private Duration timeOffset;
        private Month month = Month.None;
        /// <summary>
        /// This is not System.DayOfWeek, which has no None member; None marks the weekday as unset.
        /// </summary>
        private DayOfWeek dayOfWeek = DayOfWeek.None;
        /// <summary>
        /// -2 marks "no occurrence", and every value from -1 upward is written. Example: Occurrence
        /// = -1 produces &lt;t:Occurrence&gt;-1&lt;/t:Occurrence&gt;, while the default -2 leaves
        /// the element out.
        /// </summary>
        private int occurrence = -2;

        /// <summary>
        /// Initializes a new instance of the RecurringDayTransition class.
        /// </summary>
        public RecurringDayTransition()
        {

        }

        /// <summary>
        /// Parse starts on the wrapper's start tag and ends on its end tag, or stays on the start
        /// tag when the wrapper is self-closing.
        /// </summary>
        internal RecurringDayTransition(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "To" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Read before ReadString consumes the element. An empty or absent Kind keeps
                    // the inherited target as it was.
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
                        timeOffset = Duration.Parse(timeOffsetText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Month" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string monthText = reader.ReadString();

                    if (monthText != null && monthText.Length > 0)
                    {
                        // Month goes through EnumUtil.ParseMonthAsInt both here and in ToString,
                        // whereas RecurringDateTransition uses ParseMonth. The read and write
                        // calls must stay paired so that a parsed month round-trips.
                        month = EnumUtil.ParseMonthAsInt(monthText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DayOfWeek" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dayOfWeekText = reader.ReadString();

                    if (dayOfWeekText != null && dayOfWeekText.Length > 0)
                    {
                        // Absent or empty DayOfWeek text keeps DayOfWeek.None, so ToString then
                        // skips the element.
                        dayOfWeek = EnumUtil.ParseDayOfWeek(dayOfWeekText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Occurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string occurrenceText = reader.ReadString();

                    if (occurrenceText != null && occurrenceText.Length > 0)
                    {
                        // Invariant-culture parse; non-integer text throws FormatException and
                        // aborts the whole Parse.
                        occurrence = int.Parse(occurrenceText, CultureInfo.InvariantCulture);
                    }
                }

                // Requires an exact name match, so child elements never end the loop; only the
                // wrapper's closing or self-closing tag does.
                if (reader.LocalName == "RecurringDayTransition" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Converts this object to its equivalent string representation.
        /// </summary>
        /// <returns>String representation of the object.</returns>
        public override string ToString()
        {
            string xml = "<t:RecurringDayTransition>";

            // To is emitted unconditionally, with Kind taken from the inherited target and an
            // escaped description that is empty when null.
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
                // Values from the enum helpers and int.ToString are appended without escaping;
                // only the description text is escaped.
                xml += "<t:Month>" + EnumUtil.ParseMonthAsInt(month) + "</t:Month>";
            }

            if (dayOfWeek != DayOfWeek.None)
            {
                xml += "<t:DayOfWeek>" + EnumUtil.ParseDayOfWeek(dayOfWeek) + "</t:DayOfWeek>";
            }

            if (occurrence > -2)
            {
                xml += "<t:Occurrence>" + occurrence.ToString() + "</t:Occurrence>";
            }

            xml += "</t:RecurringDayTransition>";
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
        /// Gets or sets day of week within the month.
        /// </summary>
        public DayOfWeek DayOfWeek
        {
            get { return dayOfWeek; }
            set { dayOfWeek = value; }
        }

        /// <summary>
        /// Gets or sets a number that represents the nth occurence of the day of week.
        /// </summary>
        public int Occurrence
        {
            get { return occurrence; }
            set { occurrence = value; }
        }
    }
}
