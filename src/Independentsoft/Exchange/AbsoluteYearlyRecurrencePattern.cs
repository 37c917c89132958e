/*
 * Recurs every year on one day of one month (AbsoluteYearlyRecurrence).
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class AbsoluteYearlyRecurrencePattern : RecurrencePattern, TaskRecurrencePattern
    {
        private int dayOfMonth;
        /// <summary>
        /// Month.None stays the value until a constructor, the reader or the setter gives another.
        /// </summary>
        private Month month = Month.None;

        public AbsoluteYearlyRecurrencePattern()
        {
        }

        public AbsoluteYearlyRecurrencePattern(int dayOfMonth, Month month)
        {
            this.dayOfMonth = dayOfMonth;
            this.month = month;
        }

        /// <summary>
        /// Reads DayOfMonth and Month in either order until the end of AbsoluteYearlyRecurrence. A
        /// missing DayOfMonth stays 0, and a missing Month stays None.
        /// </summary>
        internal AbsoluteYearlyRecurrencePattern(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement("DayOfMonth", Namespace.Types))
                {
                    dayOfMonth = Int32.Parse(reader.ReadString());
                }
                else if (reader.IsStartElement("Month", Namespace.Types))
                {
                    // EnumUtil.ParseMonth turns the element text into a Month value. The overload
                    // taking a Month turns it back into text when writing.
                    month = EnumUtil.ParseMonth(reader.ReadString());
                }

                // The loop ends on the closing tag, or at once on an empty element, of
                // AbsoluteYearlyRecurrence in the types namespace.
                if (reader.LocalName == "AbsoluteYearlyRecurrence" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public override string ToString()
        {
            // DayOfMonth is written before Month, as stored, with no check that the day exists in
            // that month.
            return "<t:AbsoluteYearlyRecurrence><t:DayOfMonth>" + dayOfMonth.ToString() + "</t:DayOfMonth><t:Month>" + EnumUtil.ParseMonth(month) + "</t:Month></t:AbsoluteYearlyRecurrence>";
        }

        public int DayOfMonth
        {
            get { return dayOfMonth; }
            set { dayOfMonth = value; }
        }

        public Month Month
        {
            get { return month; }
            set { month = value; }
        }
    }
}
