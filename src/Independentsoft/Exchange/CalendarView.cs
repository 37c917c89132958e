/*
 * Describes a date-range calendar query. It writes the query as a self-closing element, under the
 * name the caller supplies, with optional MaxEntriesReturned, StartDate and EndDate attributes.
 */
using System;
using System.Globalization;

namespace Independentsoft.Exchange
{
	public class CalendarView : View
	{
		/// <summary>
		/// DateTime.MinValue marks an unset bound, which ToXml leaves out.
		/// </summary>
		private DateTime startTime = DateTime.MinValue;
		private DateTime endTime = DateTime.MinValue;

        public CalendarView()
        {
        }

		public CalendarView(DateTime startTime, DateTime endTime)
		{
			this.startTime = startTime;
			this.endTime = endTime;
		}

		public CalendarView(DateTime startTime, DateTime endTime, int maxEntriesReturned)
		{
			this.startTime = startTime;
			this.endTime = endTime;
			this.maxEntriesReturned = maxEntriesReturned;
		}

		internal override string ToXml(string localName)
		{
			string xml = "<" + localName;
			// The count comes from View; zero or a negative value omits the attribute.
			if(maxEntriesReturned > 0)
			{
				xml = xml + " MaxEntriesReturned=\"" + maxEntriesReturned.ToString() + "\"";
			}
			if(startTime.CompareTo(DateTime.MinValue) > 0)
			{
				// Times are converted to UTC first, and a Local or Unspecified value is treated as
				// local time; for example, 10:00 local in a UTC+2 zone becomes "T08:00:00.000Z" on
				// the same date.
				xml = xml + " StartDate=\"" + startTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)  + "\"";
			}
			if(endTime.CompareTo(DateTime.MinValue) > 0)
			{
				xml = xml + " EndDate=\"" + endTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)  + "\"";
			}
			xml = xml + "/>";
			return xml;
		}

		public DateTime StartTime
		{
			get
			{
				return startTime;
			}
			set
			{
				startTime = value;
			}
		}

		public DateTime EndTime
		{
			get
			{
				return endTime;
			}
			set
			{
				endTime = value;
			}
		}
	}
}
