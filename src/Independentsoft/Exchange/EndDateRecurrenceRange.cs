using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a meeting recurrence that has a specified end date.
	/// </summary>
	public class EndDateRecurrenceRange : RecurrenceRange
    {
        /// <summary>
        /// DateTime.MinValue stands for "not set" in both fields and leaves that element out of the
        /// output.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;
        
        /// <summary>
		/// Initializes a new instance of the EndDateRecurrenceRange class.
		/// </summary>
        public EndDateRecurrenceRange()
        {
        }
        /// <param name="startDate">A end recurrence start date</param>
        /// <param name="endDate">A end recurrence end date</param>
		/// <summary>
		/// Initializes a new instance of the EndDateRecurrenceRange class using specified recurrence start and end date.
		/// </summary>
        public EndDateRecurrenceRange(DateTime startDate, DateTime endDate)
        {
            this.startDate = startDate;
            this.endDate = endDate;
        }

        internal EndDateRecurrenceRange(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// The loop ends at the EndDateRecurrence tag, not at the name of this class.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "StartDate" && reader.NamespaceURI == Namespace.Types)
                {
                    string tmp = reader.ReadString();
                    // Util.ParseDateTime receives the raw text, including an empty string when the
                    // element has no content.
                    startDate = Util.ParseDateTime(tmp);
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndDate" && reader.NamespaceURI == Namespace.Types)
                {
                    string tmp = reader.ReadString();
                    endDate = Util.ParseDateTime(tmp);
                }

                if (reader.LocalName == "EndDateRecurrence" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Writes the request XML instead of a readable description; only the date part is sent,
        /// for example 2024-03-05 14:30 gives "2024-03-05".
        /// </summary>
        public override String ToString()
        {
            String outString = "<t:EndDateRecurrence>";

            // Only strictly later dates are written, so a value equal to MinValue is never sent.
            if (startDate.CompareTo(DateTime.MinValue) > 0)
            {
                outString += "<t:StartDate>" + startDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "</t:StartDate>";
            }

            if (endDate.CompareTo(DateTime.MinValue) > 0)
            {
                outString += "<t:EndDate>" + endDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "</t:EndDate>";
            }

            outString += "</t:EndDateRecurrence>";

            return outString;
        }
        /// <summary>
		/// Gets or sets value of start date from range
		/// </summary>
		public DateTime StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                startDate = value;
            }
        }
        /// <summary>
		/// Gets or sets value of end date from range
		/// </summary>
		public DateTime EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                endDate = value;
            }
        }
    }
}
