/*
 * Recurs every Interval months on one day of the month (AbsoluteMonthlyRecurrence).
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class AbsoluteMonthlyRecurrencePattern : RecurrencePattern, TaskRecurrencePattern
    {
        private int interval;
        private int dayOfMonth;

        public AbsoluteMonthlyRecurrencePattern()
        {
        }

        public AbsoluteMonthlyRecurrencePattern(int interval, int dayOfMonth)
        {
            this.interval = interval;
            this.dayOfMonth = dayOfMonth;
        }

        /// <summary>
        /// Reads Interval and DayOfMonth in either order until the end of
        /// AbsoluteMonthlyRecurrence. A missing child leaves its field at 0.
        /// </summary>
        internal AbsoluteMonthlyRecurrencePattern(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement("Interval", Namespace.Types))
                {
                    // Int32.Parse with no culture given uses the current culture; text that isn't
                    // a number throws FormatException.
                    interval = Int32.Parse(reader.ReadString());
                }
                else if (reader.IsStartElement("DayOfMonth", Namespace.Types))
                {
                    dayOfMonth = Int32.Parse(reader.ReadString());
                }

                // The loop ends on the closing tag, or at once on an empty element, of
                // AbsoluteMonthlyRecurrence in the types namespace.
                if (reader.LocalName == "AbsoluteMonthlyRecurrence" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public override string ToString()
        {
            // Writes the values as stored, with no range check. For example, interval 2 and
            // dayOfMonth 15 give Interval 2 followed by DayOfMonth 15 inside one
            // AbsoluteMonthlyRecurrence element.
            return "<t:AbsoluteMonthlyRecurrence><t:Interval>" + interval.ToString() + "</t:Interval><t:DayOfMonth>" + dayOfMonth.ToString() + "</t:DayOfMonth></t:AbsoluteMonthlyRecurrence>";
        }

        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        public int DayOfMonth
        {
            get { return dayOfMonth; }
            set { dayOfMonth = value; }
        }
    }
}
