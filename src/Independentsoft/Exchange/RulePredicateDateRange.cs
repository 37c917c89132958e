/*
 * Holds a start and end date for a rule condition, reads them from a WithinDateRange element and
 * writes them back as one. A value equal to DateTime.MinValue, which is also the default, means
 * unset and is left out of the XML, so either bound can be sent alone.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Specifies the date range for the RulePredicates class.
	/// </summary>
	public class RulePredicateDateRange
	{
        private DateTime startDate;
        private DateTime endDate;

        public RulePredicateDateRange()
        {

        }

        /// <summary>
        /// The reader must be on the WithinDateRange start element; parsing stops on its end tag
        /// or, if the element is empty, on the element itself.
        /// </summary>
        internal RulePredicateDateRange(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == "StartDateTime" && reader.NamespaceURI == Message.Namespace)
                    {
                        string value = reader.ReadString();
                        startDate = Util.ParseDateTime(value);
                    }
                    else if (reader.LocalName == "EndDateTime" && reader.NamespaceURI == Message.Namespace)
                    {
                        string value = reader.ReadString();
                        endDate = Util.ParseDateTime(value);
                    }
                }

                if (reader.LocalName == "WithinDateRange" && reader.NamespaceURI == Message.Namespace)
                {
                    if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                    {
                        break;
                    }
                }

                reader.Read();
            }
        }

        internal string ToXml()
        {
            // The t prefix is not declared here, so this fragment is only valid inside a request
            // that binds t.
            string value = "<t:WithinDateRange>";

            // CompareTo against MinValue skips a bound that was never set; a range with neither
            // bound yields just the two WithinDateRange tags.
            if (startDate.CompareTo(DateTime.MinValue) > 0)
            {
                // Converted to UTC and written with milliseconds and a trailing Z; ToUniversalTime
                // treats a value of unspecified kind as local time.
                value += "<t:StartDateTime>" + startDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:StartDateTime>";
            }
            if (endDate.CompareTo(DateTime.MinValue) > 0)
            {
                value += "<t:EndDateTime>" + endDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:EndDateTime>";
            }

            value += "</t:WithinDateRange>";

            return value;
        }

		/// <summary>
		/// Gets and sets the start date for the range.
		/// </summary>
		public DateTime StartDate
		{
			get { return startDate; }
			set { startDate = value; }
		}

		/// <summary>
		/// Gets and sets the end date for the range.
		/// </summary>
		public DateTime EndDate
		{
			get { return endDate; }
			set { endDate = value; }
		}
	}
}
