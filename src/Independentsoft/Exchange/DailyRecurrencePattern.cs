using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class DailyRecurrencePattern : RecurrencePattern, TaskRecurrencePattern
    {
        private int interval;

        /// <summary>
        /// Initializes a new instance of the DailyRecurrencePattern class.
        /// </summary>
        public DailyRecurrencePattern()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DailyRecurrencePattern class, specifying the interval for this recurrence pattern.
        /// </summary>
        /// <param name="interval">The interval between days for the DailyRecurrencePattern object.</param>
        public DailyRecurrencePattern(int interval)
        {
            this.interval = interval;
        }

        /// <summary>
        /// Gets or sets the interval between days for this recurrence pattern.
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

        internal DailyRecurrencePattern(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads the Interval child until the closing DailyRecurrence tag. An empty or missing
        /// Interval leaves interval at 0.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Interval" && reader.NamespaceURI == Util.typeNamespace)
                {
                    string temp = reader.ReadString();

                    if (temp != null && temp.Length > 0)
                    {
                        // Non-numeric text makes Int32.Parse throw FormatException.
                        interval = Int32.Parse(temp);
                    }
                }

                if (reader.LocalName == "DailyRecurrence" && reader.NamespaceURI == Util.typeNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns the XML representation of the recurrence pattern.
        /// </summary>
        public override string ToString()
        {
            // ToString returns the XML of the element, not a display string.
            string returnString = "<t:DailyRecurrence>";

            // A zero or negative interval writes no Interval child, so the service receives an
            // empty DailyRecurrence element. For example, an interval of 3 gives
            // "<t:DailyRecurrence><t:Interval>3</t:Interval></t:DailyRecurrence>".
            if (interval > 0)
            {
                returnString = returnString + "<t:Interval>" + interval.ToString() + "</t:Interval>";
            }

            returnString = returnString + "</t:DailyRecurrence>";

            return returnString;
        }
    }
}
