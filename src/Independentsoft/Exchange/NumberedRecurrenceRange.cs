/*
 * Describes a recurrence range that ends after a set number of occurrences. It can be built in
 * code and written out as a NumberedRecurrence XML fragment, or read back from that element by the
 * internal reader constructor. ToString leaves out any value still at its default, so a partly
 * filled range writes only the parts it has.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a numbered recurrence range.
	/// </summary>
    public class NumberedRecurrenceRange : RecurrenceRange
	{
		private DateTime startDate;
		/// <summary>
		/// Neither the constructor nor the setter checks this value. Zero or a negative number is
		/// left out by ToString, and values above 999 are written as given.
		/// </summary>
		private int occurrenceCount;

		public NumberedRecurrenceRange()
		{
		}

		public NumberedRecurrenceRange(DateTime startDate, int occurrenceCount)
		{
			this.startDate = startDate;		
			this.occurrenceCount = occurrenceCount;
		}

        internal NumberedRecurrenceRange(XmlTextReader reader)
        {    
            Parse(reader);
        }

        /// <summary>
        /// Reads StartDate and NumberOfOccurrences from wherever they appear inside the element. An
        /// empty NumberOfOccurrences leaves the count at 0, so ToString later leaves it out.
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
                else if (reader.IsStartElement() && reader.LocalName == "NumberOfOccurrences" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     string occurrenceCountString = reader.ReadString();

                    if (occurrenceCountString != null && occurrenceCountString.Length > 0)
                    {
                        // Int32.Parse throws on text that is not an integer, which ends the parse.
                        occurrenceCount = Int32.Parse(occurrenceCountString);
                    }
                }

                // Stops at the NumberedRecurrence end tag, or at once when the element is empty,
                // in which case both values keep their defaults.
                if (reader.LocalName == "NumberedRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }        
        }

        public override string ToString()
        {
            string value = "<t:NumberedRecurrence>";
            
            if (this.startDate.CompareTo(DateTime.MinValue) > 0)
            {
                // Only the date part is written, in the invariant culture, so any time of day is
                // lost.
                value += ("<t:StartDate>" + this.startDate.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture) + "</t:StartDate>");            
            }
            if (this.occurrenceCount > 0)
            {
                // A count of 10, for example, gives
                // <t:NumberOfOccurrences>10</t:NumberOfOccurrences>.
                value += ("<t:NumberOfOccurrences>" + this.occurrenceCount + "</t:NumberOfOccurrences>");            
            }

            value += "</t:NumberedRecurrence>";
            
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

        /// <summary>
        /// The number of occurrences. Must be a non-zero number between 1 and 999, inclusive.
        /// </summary>
        public int OccurrenceCount 
        {
            get
            {
                return this.occurrenceCount;
            }
            set
            {
                this.occurrenceCount = value;
            }
        }
	}
}
