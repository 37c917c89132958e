using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class DailyRegeneratingPattern : TaskRecurrencePattern
    {
        private int interval;

        /// <summary>
        /// Initializes a new instance of the DailyRegeneratingPattern class.
        /// </summary>
        public DailyRegeneratingPattern()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DailyRegeneratingPattern class, specifying the interval for this recurrence pattern.
        /// </summary>
        /// <param name="interval">The interval between days for the DailyRegeneratingPattern object.</param>
        public DailyRegeneratingPattern(int interval)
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

        internal DailyRegeneratingPattern(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads the Interval child until the closing DailyRegeneration tag. An empty or missing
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

                if (reader.LocalName == "DailyRegeneration" && reader.NamespaceURI == Util.typeNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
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
            string returnString = "<t:DailyRegeneration>";

            // A zero or negative interval writes no Interval child, so the service receives an
            // empty DailyRegeneration element. For example, an interval of 3 gives
            // "<t:DailyRegeneration><t:Interval>3</t:Interval></t:DailyRegeneration>".
            if (interval > 0)
            {
                returnString = returnString + "<t:Interval>" + interval.ToString() + "</t:Interval>";
            }

            returnString = returnString + "</t:DailyRegeneration>";

            return returnString;
        }
    }
}
