/*
 * A time change that happens on one fixed date (AbsoluteDate in a TimeChange).
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class AbsoluteDate : TimeChangePattern
    {
        private DateTime date;

        public AbsoluteDate()
        {
        }

        public AbsoluteDate(DateTime date)
        {
            this.date = date;
        }

        internal AbsoluteDate(XmlTextReader reader)
        {
            // Reads the element's text and parses it with the invariant culture, so any date and
            // time text is accepted; text that isn't a date throws FormatException.
            date = DateTime.Parse(reader.ReadString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            // Writes only the date part as yyyy-MM-dd; the time of day and the Kind of the stored
            // value are dropped.
            return "<t:AbsoluteDate>" + date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "</t:AbsoluteDate>";
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
    }
}
