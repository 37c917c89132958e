using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a recurrence pattern that is based on a weekly frequency for an task.
    /// </summary>
    public class WeeklyRecurrencePattern : RecurrencePattern, TaskRecurrencePattern
    {
        private int interval;
        /// <summary>
        /// Never null unless a caller passes null to the two-argument constructor.
        /// </summary>
        private IList<DayOfWeek> days = new List<DayOfWeek>();

        /// <summary>
        /// Initializes a new instance of the WeeklyRecurrencePattern class.
        /// </summary>
        public WeeklyRecurrencePattern()
        {
        }

        /// <summary>
        /// Initializes a new instance of the WeeklyRecurrencePattern class.
        /// </summary>
        /// <param name="interval">A nonnegative integer that is equal to the number of weeks in each interval.</param>
        public WeeklyRecurrencePattern(int interval)
        {
            this.interval = interval;
        }

        /// <summary>
        /// Initializes a new instance of the WeeklyRecurrencePattern class.
        /// </summary>
        /// <param name="interval">A nonnegative integer that is equal to the number of weeks in each interval.</param>
        /// <param name="days">The days of the week on which the event occurs.</param>
        public WeeklyRecurrencePattern(int interval, IList<DayOfWeek> days)
        {
            this.interval = interval;
            // The caller's list is stored, not copied, so later changes to it show through Days
            // and ToString.
            this.days = days;
        }

        internal WeeklyRecurrencePattern(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // Only elements in the types namespace are taken; an Interval from another
                // namespace is skipped.
                if (reader.IsStartElement() && reader.LocalName == "Interval" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string intervalString = reader.ReadString();

                    // An empty Interval element leaves the interval unchanged, which is 0 on a new
                    // instance.
                    if (intervalString != null && intervalString.Length > 0)
                    {
                        // Int32.Parse throws on non-numeric or out-of-range text, and that
                        // exception ends parsing.
                        interval = Int32.Parse(intervalString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DaysOfWeek" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string daysString = reader.ReadString();

                    if (daysString != null && daysString.Length > 0)
                    {
                        // Days are space separated; splitting on one space leaves empty parts for
                        // doubled spaces, and those are skipped below.
                        string[] parts = daysString.Split(' ');

                        for (int i = 0; i < parts.Length; i++)
                        {
                            if (parts[i] != null && parts[i].Length > 0)
                            {
                                // Days are appended to the list, so repeated DaysOfWeek elements
                                // accumulate and duplicates are kept.
                                days.Add(EnumUtil.ParseDayOfWeek(parts[i]));
                            }
                        }
                    }
                }

                // A self-closing WeeklyRecurrence also ends the loop, so it yields an empty
                // pattern rather than reading past its parent.
                if (reader.LocalName == "WeeklyRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns a String that represents the current WeeklyRecurrencePattern.
        /// </summary>
        /// <returns>A String that represents the current WeeklyRecurrencePattern.</returns>
        public override string ToString()
        {
            string xml = "<t:WeeklyRecurrence>";

            // A zero or negative interval is left out of the XML instead of being written.
            if (interval > 0)
            {
                xml += "<t:Interval>" + interval.ToString() + "</t:Interval>";
            }

            // An empty day list writes no DaysOfWeek element at all.
            if (days.Count > 0)
            {
                xml += "<t:DaysOfWeek>";

                for (int i = 0; i < days.Count; i++)
                {
                    // Days are joined with single spaces, for example Monday and Friday give
                    // "Monday Friday".
                    xml += EnumUtil.ParseDayOfWeek(days[i]);

                    if (i < days.Count - 1)
                    {
                        xml += " ";
                    }
                }

                xml += "</t:DaysOfWeek>";
            }

            xml += "</t:WeeklyRecurrence>";

            return xml;
        }

        /// <summary>
        /// A nonnegative integer that is equal to the number of weeks in each interval.
        /// </summary>
        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
            }
        }

        /// <summary>
        /// The days of the week on which the event occurs.
        /// </summary>
        public IList<DayOfWeek> Days
        {
            // Returns the live list; callers add or remove days through it, since there is no
            // setter.
            get
            {
                return days;
            }
        }
    }
}
