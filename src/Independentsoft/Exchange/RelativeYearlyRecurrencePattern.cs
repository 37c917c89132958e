using System;
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an item that recurs on a yearly basis on the same month and week day within a month.
    /// </summary>
    public class RelativeYearlyRecurrencePattern : RecurrencePattern, TaskRecurrencePattern, TimeChangePattern
    {
        /// <summary>
        /// Starts as an empty list so parsing and ToString need no null check.
        /// </summary>
        private IList<DayOfWeek> days = new List<DayOfWeek>();
        private DayOfWeekIndex dayIndex = DayOfWeekIndex.None;
        private Month month = Month.None;

        /// <summary>
        /// Initializes a new instance of the RelativeYearlyRecurrencePattern class.
        /// </summary>
        public RelativeYearlyRecurrencePattern()
        {

        }

        /// <summary>
        /// Initializes a new instance of the RelativeYearlyRecurrencePattern class using the specified month of the year, list of weekdays, and relative ordinal as parameters.
        /// </summary>
        /// <param name="month"></param>
        /// <param name="days"></param>
        /// <param name="dayIndex"></param>
        public RelativeYearlyRecurrencePattern(Month month, IList<DayOfWeek> days, DayOfWeekIndex dayIndex)
        {
            this.month = month;
            // The caller's list is kept by reference and not copied; null makes ToString fail on
            // days.Count.
            this.days = days;
            this.dayIndex = dayIndex;
        }

        internal RelativeYearlyRecurrencePattern(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads child elements until the closing RelativeYearlyRecurrence tag, or stops at once
        /// when that element is empty.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "DaysOfWeek" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string daysOfWeekText = reader.ReadString();

                    if (daysOfWeekText != null && daysOfWeekText.Length > 0)
                    {
                        // Names are separated by spaces, and the length check drops empty pieces
                        // left by doubled spaces.
                        string[] parts = daysOfWeekText.Split(' ');

                        for (int i = 0; i < parts.Length; i++)
                        {
                            if (parts[i] != null && parts[i].Length > 0)
                            {
                                // Entries add to any days already in the list, whether from the
                                // constructor or an earlier element.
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
                else if (reader.IsStartElement() && reader.LocalName == "Month" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string monthText = reader.ReadString();

                    if (monthText != null && monthText.Length > 0)
                    {
                        // Month is parsed by name here, and ToString writes it back with the
                        // matching ParseMonth.
                        month = EnumUtil.ParseMonth(monthText);
                    }
                }

                // Checked after each branch so the end tag or an empty element stops the loop
                // before Read.
                if (reader.LocalName == "RelativeYearlyRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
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
            string xml = "<t:RelativeYearlyRecurrence>";

            // Days are written first, then DayOfWeekIndex, then Month; this order is the sequence
            // the XML output has.
            if (days.Count > 0)
            {
                xml += "<t:DaysOfWeek>";

                // Joined with single spaces and no trailing space, for example "Sunday Saturday".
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

            if (dayIndex != DayOfWeekIndex.None)
            {
                xml += "<t:DayOfWeekIndex>" + EnumUtil.ParseDayOfWeekIndex(dayIndex) + "</t:DayOfWeekIndex>";
            }

            // Month.None marks "not set" and leaves the Month element out.
            if (month != Month.None)
            {
                xml += "<t:Month>" + EnumUtil.ParseMonth(month) + "</t:Month>";
            }

            xml += "</t:RelativeYearlyRecurrence>";
            return xml;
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

        /// <summary>
        /// Gets or sets a numeric value that specifies the month of the year on which the yearly recurrence pattern takes place. A value of 1 means January and a value of 12 means December.
        /// </summary>
        public Month Month
        {
            get { return month; }
            set { month = value; }
        }
    }
}
