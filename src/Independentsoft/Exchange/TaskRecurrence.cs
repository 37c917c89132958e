/*
 * Holds a task's recurrence as one pattern and one range, reads them from a service Recurrence
 * element, and writes them back as XML. The reader constructor walks the element node by node. It
 * hands each recognised child to the matching pattern or range class, which reads that child from
 * the same shared reader. ToString joins the pattern's and range's own XML inside a t:Recurrence
 * wrapper.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class TaskRecurrence
    {
		/// <summary>
		/// Both stay null until they are set or parsed. A null part is simply left out of the XML.
		/// </summary>
		private TaskRecurrencePattern pattern;
		private RecurrenceRange range;

        public TaskRecurrence()
        {
        }

        public TaskRecurrence(TaskRecurrencePattern pattern)
        {
            this.pattern = pattern;
        }

        public TaskRecurrence(TaskRecurrencePattern pattern, RecurrenceRange range)
        {
            this.pattern = pattern;
			this.range = range;
        }

		/// <summary>
		/// Expects the reader at or inside the Recurrence element. It returns with the reader on
		/// that element's end tag, or on the element itself when the element is empty.
		/// </summary>
		internal TaskRecurrence(XmlTextReader reader)
        {
            Parse(reader);
        }

		/// <summary>
		/// Pattern and range each keep only the last child that matched. If two pattern elements
		/// appear, the second replaces the first. The ten pattern names and the three range names
		/// are checked in a fixed sequence, and at most one branch runs per node.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				// Both the local name and the types namespace must match, so an element with the
				// same name in another namespace is passed over.
				if(reader.IsStartElement() && reader.LocalName == "RelativeYearlyRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new RelativeYearlyRecurrencePattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "AbsoluteYearlyRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new AbsoluteYearlyRecurrencePattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "YearlyRegeneration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new YearlyRegeneratingPattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "RelativeMonthlyRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new RelativeMonthlyRecurrencePattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "AbsoluteMonthlyRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new AbsoluteMonthlyRecurrencePattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "MonthlyRegeneration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new MonthlyRegeneratingPattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "WeeklyRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new WeeklyRecurrencePattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "WeeklyRegeneration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new WeeklyRegeneratingPattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "DailyRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new DailyRecurrencePattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "DailyRegeneration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					pattern = new DailyRegeneratingPattern(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "NoEndRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					range = new NoEndRecurrenceRange(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "EndDateRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					range = new EndDateRecurrenceRange(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "NumberedRecurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					range = new NumberedRecurrenceRange(reader);
				}
				
				// This exit test runs after the dispatch. An empty Recurrence element ends the
				// loop at once; otherwise the loop stops on the matching end tag. Elements that
				// are not recognised are just stepped over by the Read below.
				if(reader.LocalName == "Recurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && ( reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

                reader.Read();
			}
		}

		public TaskRecurrencePattern Pattern
		{
			get 
			{ 
				return pattern; 
			}
			set 
			{ 
				pattern = value; 
			}
		}

		public RecurrenceRange Range
		{
			get 
			{ 
				return range; 
			}
			set 
			{ 
				range = value; 
			}
		}

		/// <summary>
		/// Built by string concatenation with the t: prefix, so the enclosing request must bind
		/// that prefix to the types namespace. Example: a pattern plus a NoEnd range gives
		/// "&lt;t:Recurrence&gt;", then the pattern XML, then the range XML, then
		/// "&lt;/t:Recurrence&gt;". With both null the result is only the empty wrapper.
		/// </summary>
		public override string ToString()
		{
			string str = "<t:Recurrence>";

			if(pattern != null)
			{
				str += pattern.ToString();
			}

			if(range != null)
			{
				str += range.ToString();
			}

			str += "</t:Recurrence>";

			return str;
		}
    }
}
