/*
 * Describes a recurrence range that has a start date and no end. It can be built in code and
 * written out as a NoEndRecurrence XML fragment, or read back from that element by the internal
 * reader constructor.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents recurrence without an end date.
	/// </summary>
    public class NoEndRecurrenceRange : RecurrenceRange
	{
		/// <summary>
		/// DateTime.MinValue, the default, counts as unset, and ToString then leaves the StartDate
		/// element out.
		/// </summary>
		private DateTime startDate;

		public NoEndRecurrenceRange()
		{
		}

		public NoEndRecurrenceRange(DateTime startDate)
		{
			this.startDate = startDate;		
		}

        internal NoEndRecurrenceRange(XmlTextReader reader)
        {    
            Parse(reader);
        }

        /// <summary>
        /// Reads StartDate wherever it appears, and stops at the NoEndRecurrence end tag or at an
        /// empty NoEndRecurrence element.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "StartDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                	string startDateString = reader.ReadString();
                	
                	startDate = Util.ParseDateTime(startDateString);
                }

                if (reader.LocalName == "NoEndRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }        
        }

        public override string ToString()
        {
            string value = "<t:NoEndRecurrence>";
            
            // Only a date later than DateTime.MinValue is written, so a range built with the
            // parameterless constructor produces an empty <t:NoEndRecurrence></t:NoEndRecurrence>.
            if (this.startDate.CompareTo(DateTime.MinValue) > 0)
            {
                // Writes only year-month-day in the invariant culture, so any time of day in
                // startDate is dropped.
                value += ("<t:StartDate>" + this.startDate.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture) + "</t:StartDate>");            
            }

            value += "</t:NoEndRecurrence>";
            
            return value;            
        }
        
        /// <summary>
        /// The first occurrence of the recurrence.
        /// </summary>
        public DateTime StartDate 
        {
            get
            {
                return this.startDate;
            }
            set
            {
                this.startDate = value;
            }
        }
	}
}
