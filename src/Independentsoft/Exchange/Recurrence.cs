using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Defines a recurrence for an event.
    /// </summary>
    public class Recurrence
    {
        private RecurrencePattern pattern;

        private RecurrenceRange range;

        /// <summary>
        /// Initializes a new instance of the Recurrence class.
        /// </summary>
        public Recurrence()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Recurrence class.
        /// </summary>
        /// <param name="pattern">The recurrence pattern that defines the recurring event.</param>
        public Recurrence(RecurrencePattern pattern)
        {
            this.pattern=pattern;
        }

        /// <summary>
        /// Initializes a new instance of the Recurrence class.
        /// </summary>
        /// <param name="pattern">The recurrence pattern that defines the recurring event.</param>
        /// <param name="range">The range of dates over which occurrences of the recurring event can occur.</param>
        public Recurrence(RecurrencePattern pattern, RecurrenceRange range)
        {
            this.pattern=pattern;
            this.range=range;
        }

        /// <summary>
        /// Expects the reader to be at the Recurrence element; it stops on its end tag, or on the
        /// element itself if it is self-closing.
        /// </summary>
        internal Recurrence(System.Xml.XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(System.Xml.XmlTextReader reader)
        {
            // At most one pattern and one range are kept. If the reply holds several of either,
            // the last one read wins.
            while(true)
            {
                // Unrecognised pattern or range element names are skipped, which leaves Pattern or
                // Range null.
                if(reader.IsStartElement() && reader.LocalName=="RelativeYearlyRecurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                 {
                     pattern=new RelativeYearlyRecurrencePattern(reader);
                 }
                 else if(reader.IsStartElement() && reader.LocalName=="AbsoluteYearlyRecurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                 {
                     pattern=new AbsoluteYearlyRecurrencePattern(reader);
                 }
                 else if(reader.IsStartElement() && reader.LocalName=="RelativeMonthlyRecurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                 {
                     pattern=new RelativeMonthlyRecurrencePattern(reader);
                 }
                 else if(reader.IsStartElement() && reader.LocalName=="AbsoluteMonthlyRecurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                 {
                     pattern=new AbsoluteMonthlyRecurrencePattern(reader);
                 }
                 else if(reader.IsStartElement() && reader.LocalName=="WeeklyRecurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                 {
                     pattern=new WeeklyRecurrencePattern(reader);
                 }
                 else if(reader.IsStartElement() && reader.LocalName=="DailyRecurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                 {
                     pattern=new DailyRecurrencePattern(reader);
                 }
                 else if(reader.IsStartElement() && reader.LocalName=="NoEndRecurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                 {
                     range=new NoEndRecurrenceRange(reader);
                 }
                 else if(reader.IsStartElement() && reader.LocalName=="EndDateRecurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                 {
                     range=new EndDateRecurrenceRange(reader);
                 }
                 else if(reader.IsStartElement() && reader.LocalName=="NumberedRecurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                 {
                     range=new NumberedRecurrenceRange(reader);
                 }


                // Child parsers are expected to stop on their own end tags, so this check fires
                // only on the closing Recurrence tag.
                if(reader.LocalName=="Recurrence" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType==System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }
                reader.Read();
            }
        }

        /// <summary>
        /// Returns a string that represents the current Recurrence object.
        /// </summary>
        /// <returns>A string that represents the current Recurrence object.</returns>
        public override String ToString()
        {
            // This serializes to the request XML rather than producing display text. The pattern
            // is written before the range, and a null part is simply left out.
            string xml="<t:Recurrence>";

            if(pattern!=null)
            {
                xml+=pattern.ToString();
            }

            if(range!=null)
            {
                xml+=range.ToString();
            }

            xml+="</t:Recurrence>";

            return xml;
        }

        /// <summary>
        /// Gets or sets the recurrence pattern that defines the recurring event.
        /// </summary>
        public RecurrencePattern Pattern
        {
            get { return pattern; } 
            set { pattern=value; }
        }

        /// <summary>
        /// Gets or sets the range of dates over which occurrences of the recurring event can occur.
        /// </summary>
        public RecurrenceRange Range
        {
            get { return range; } 
            set { range=value; }
        }
    }
}
