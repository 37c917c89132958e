using System;
using System.Xml;
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a recurrence pattern that is based on a task regeneration pattern for an task.
    /// </summary>
    public class YearlyRegeneratingPattern : TaskRecurrencePattern
    {
        private int interval;

        /// <summary>
        /// Initializes a new instance of the YearlyRegeneratingPattern class.
        /// </summary>
        public YearlyRegeneratingPattern()
        {
        }

        /// <summary>
        /// Initializes a new instance of the YearlyRegeneratingPattern class.
        /// </summary>
        /// <param name="interval">A positive integer that represents the number of years between occurrences.</param>
        public YearlyRegeneratingPattern(int interval)
        {
            this.interval = interval;
        }

        internal YearlyRegeneratingPattern(XmlTextReader reader)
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
                        // Int32.Parse throws on non-numeric or out-of-range text.
                        interval = Int32.Parse(intervalString);
                    }
                }

                // The self-closing test stops an empty element from reading past its parent.
                if (reader.LocalName == "YearlyRegeneration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns a String that represents the current YearlyRegeneratingPattern.
        /// </summary>
        /// <returns>A String that represents the current YearlyRegeneratingPattern.</returns>
        public override string ToString()
        {
            string xml = "<t:YearlyRegeneration>";

            // Only a positive interval is written; 0 or less gives an empty YearlyRegeneration
            // element.
            if (interval > 0)
            {
                xml += "<t:Interval>" + interval.ToString() + "</t:Interval>";
            }

            xml += "</t:YearlyRegeneration>";

            return xml;
        }

        /// <summary>
        /// A positive integer that represents the number of years between occurrences.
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
