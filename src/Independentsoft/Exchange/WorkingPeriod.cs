/*
 * Reads one working period: the days it covers and its start and end times, given as minutes from
 * midnight. The internal constructor's Parse walks the reader from inside a WorkingPeriod element.
 * It splits the space-separated DayOfWeek text into values through EnumUtil and turns each minute
 * count into a Time of hours and minutes. It stops on the WorkingPeriod end tag or empty element.
 * The public constructor leaves the days empty and both times unset, and all properties are
 * read-only.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a time period in which a mailbox is available for the associated days of the week.
	/// </summary>
	public class WorkingPeriod
	{
        private Time startTime;
        private Time endTime;
        /// <summary>
        /// The Days getter returns this same list, so callers see and can change the parsed days.
        /// </summary>
        private IList<DayOfWeek> days = new List<DayOfWeek>();
		
		/// <summary>
		/// Initializes a new instance of the WorkingPeriod class.
		/// </summary>
		public WorkingPeriod()
		{
        }

		
		internal WorkingPeriod(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "DayOfWeek" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string daysString = reader.ReadString();

                    if (daysString != null && daysString.Length > 0)
                    {
                        // Splitting on single spaces yields empty parts for doubled or trailing
                        // spaces, and the length check skips them, so "Monday  Friday" gives two
                        // days; repeated names are kept.
                        string[] parts = daysString.Split(' ');

                        for (int i = 0; i < parts.Length; i++)
                        {
                            if (parts[i] != null && parts[i].Length > 0)
                            {
                                days.Add(EnumUtil.ParseDayOfWeek(parts[i]));
                            }
                        }
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "StartTimeInMinutes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string startTimeInMinutesString = reader.ReadString();

                    if (startTimeInMinutesString != null && startTimeInMinutesString.Length > 0)
                    {                        
                        // Non-numeric text makes Int32.Parse throw, which stops parsing of the
                        // whole period.
                        int startTimeInMinutes = Int32.Parse(startTimeInMinutesString);
                        // Whole hours, then the remaining minutes: 510 gives hour 8, minute 30,
                        // and 1440 gives hour 24, minute 0, which is passed to Time unchanged.
                        int hour = startTimeInMinutes / 60;
                        int minute = startTimeInMinutes - hour * 60;

                        startTime = new Time(hour, minute);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndTimeInMinutes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string endTimeInMinutesString = reader.ReadString();

                    if (endTimeInMinutesString != null && endTimeInMinutesString.Length > 0)
                    {
                        int endTimeInMinutes = Int32.Parse(endTimeInMinutesString);
                        // Uses the same conversion as the start time, so 1020 gives 17:00.
                        int hour = endTimeInMinutes / 60;
                        int minute = endTimeInMinutes - hour * 60;

                        endTime = new Time(hour, minute);
                    }
                }
                               
                // This check runs after the element tests, so the reader is left on the
                // WorkingPeriod end tag for the caller's next Read.
                if (reader.LocalName == "WorkingPeriod" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Represents the days of the week that are assigned to this time period.
        /// </summary>
        public IList<DayOfWeek> Days
        {
            get
            {
                return days;
            }
        }

        /// <summary>
        /// Represents the starting time of the time period, in minutes from midnight.
        /// </summary>
        public Time StartTime
        {
            get
            {
                return startTime;
            }
        }

        /// <summary>
        /// Represents the ending time of the time period, in minutes from midnight.
        /// </summary>
        public Time EndTime
        {
            get
            {
                return endTime;
            }
        }
	}
}
