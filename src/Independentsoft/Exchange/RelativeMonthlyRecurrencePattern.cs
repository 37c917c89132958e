using System;
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an item that recurs on a monthly basis, but does not always occur on the same calendar day.
    /// </summary>
    public class RelativeMonthlyRecurrencePattern : RecurrencePattern, TaskRecurrencePattern
    {
        private int interval;
        /// <summary>
        /// Starts as an empty list so the reader and ToString can use it without a null check.
        /// </summary>
        private IList<DayOfWeek> days = new List<DayOfWeek>();
        private DayOfWeekIndex dayIndex = DayOfWeekIndex.None;

        /// <summary>
        /// Initializes a new instance of the RelativeMonthlyRecurrencePattern class.
        /// </summary>
        public RelativeMonthlyRecurrencePattern()
        {

        }

        /// <summary>
        /// Initializes a new instance of the RelativeMonthlyRecurrencePattern class using the specified interval, list of weekdays, and relative ordinal as parameters.
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="days"></param>
        /// <param name="dayIndex"></param>
        public RelativeMonthlyRecurrencePattern(int interval, IList<DayOfWeek> days, DayOfWeekIndex dayIndex)
        {
            this.interval = interval;
            // Stores the caller's list without copying it, so later changes to it show up in Days;
            // null makes ToString fail on days.Count.
            this.days = days;
            this.dayIndex = dayIndex;
        }

        internal RelativeMonthlyRecurrencePattern(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads child elements until the closing RelativeMonthlyRecurrence tag, or stops at once
        /// when that element is empty.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Interval" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string intervalText = reader.ReadString();

                    if (intervalText != null && intervalText.Length > 0)
                    {
                        // An empty Interval element leaves interval at 0, which ToString then
                        // leaves out.
                        interval = int.Parse(intervalText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DaysOfWeek" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string daysOfWeekText = reader.ReadString();

                    if (daysOfWeekText != null && daysOfWeekText.Length > 0)
                    {
                        // DaysOfWeek holds names separated by spaces; empty pieces left by
                        // repeated spaces are skipped.
                        string[] parts = daysOfWeekText.Split(' ');

                        for (int i = 0; i < parts.Length; i++)
                        {
                            if (parts[i] != null && parts[i].Length > 0)
                            {
                                // Days are added to the existing list, so a second DaysOfWeek
                                // element adds to the first rather than replacing it.
                                days.Add(EnumUtil.ParseDayOfWeek(parts[i]));
                            }
                        }
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DayOfWeekIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dayOfWeekIndexText = reader.ReadString();

                    if (dayOfWeekIndexText != null && dayOfWeekIndexText.Length > 0)
                    {
                        dayIndex = EnumUtil.ParseDayOfWeekIndex(dayOfWeekIndexText);
                    }
                }

                // Checked after each branch so an empty element or the end tag ends the loop
                // before Read moves on.
                if (reader.LocalName == "RelativeMonthlyRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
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
            string xml = "<t:RelativeMonthlyRecurrence>";

            // Zero or a negative interval leaves the Interval element out.
            if (interval > 0)
            {
                xml += "<t:Interval>" + interval.ToString() + "</t:Interval>";
            }

            if (days.Count > 0)
            {
                xml += "<t:DaysOfWeek>";

                // Days are joined with one space and no trailing space, for example two days give
                // "Monday Wednesday".
                for (int i = 0; i < days.Count; i++)
                {
                    xml += EnumUtil.ParseDayOfWeek(days[i]);

                    if (i < days.Count - 1)
                    {
                        xml += " ";
                    }
                }

                xml += "</t:DaysOfWeek>";
            }

            // DayOfWeekIndex.None marks "not set" and leaves the element out.
            if (dayIndex != DayOfWeekIndex.None)
            {
                xml += "<t:DayOfWeekIndex>" + EnumUtil.ParseDayOfWeekIndex(dayIndex) + "</t:DayOfWeekIndex>";
            }

            xml += "</t:RelativeMonthlyRecurrence>";
            return xml;
        }

        /// <summary>
        /// Gets or sets a number that represents the interval with which the month changes. A value of 1 means that the monthly item occurs every month.
        /// </summary>
        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        /// <summary>
        /// Gets a list of week days.
        /// </summary>
        public IList<DayOfWeek> Days
        {
            get { return days; }
        }

        /// <summary>
        /// Gets or sets a numeric value that specifies the chronological position of the days of the week within the month. The chronological position specified must be a valid index that matches a day of week specified in the DaysOfWeek element.
        /// </summary>
        public DayOfWeekIndex DayIndex
        {
            get { return dayIndex; }
            set { dayIndex = value; }
        }
    }
}
