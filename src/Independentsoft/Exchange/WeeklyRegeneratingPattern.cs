using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a recurrence pattern that is based on a task regeneration pattern for an task.
    /// </summary>
    public class WeeklyRegeneratingPattern : TaskRecurrencePattern
    {
        private int interval;

        /// <summary>
        /// Initializes a new instance of the WeeklyRegeneratingPattern class.
        /// </summary>
        public WeeklyRegeneratingPattern()
        {
        }

        /// <summary>
        /// Initializes a new instance of the WeeklyRegeneratingPattern class.
        /// </summary>
        /// <param name="interval">A positive integer that represents the number of weeks between occurrences.</param>
        public WeeklyRegeneratingPattern(int interval)
        {
            this.interval = interval;
        }

        internal WeeklyRegeneratingPattern(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Interval" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string intervalString = reader.ReadString();

                    // An empty Interval keeps the current value, which is 0 on a new instance.
                    if (intervalString != null && intervalString.Length > 0)
                    {
                        // Non-numeric or out-of-range text makes Int32.Parse throw, and parsing
                        // stops there.
                        interval = Int32.Parse(intervalString);
                    }
                }

                // The self-closing test stops an empty element from reading past its parent.
                if (reader.LocalName == "WeeklyRegeneration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns a String that represents the current WeeklyRegeneratingPattern.
        /// </summary>
        /// <returns>A String that represents the current WeeklyRegeneratingPattern.</returns>
        public override string ToString()
        {
            string xml = "<t:WeeklyRegeneration>";

            // Only a positive interval is written; 0 or less gives an empty WeeklyRegeneration
            // element.
            if (interval > 0)
            {
                xml += "<t:Interval>" + interval.ToString() + "</t:Interval>";
            }

            xml += "</t:WeeklyRegeneration>";

            return xml;
        }

        /// <summary>
        /// A positive integer that represents the number of weeks between occurrences.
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
    }
}
