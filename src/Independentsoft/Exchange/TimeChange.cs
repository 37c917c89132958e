using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents the change in the time of instance of a date.
	/// </summary>
	public class TimeChange
	{
        private string timeZone;
        /// <summary>
        /// A null offset is left out when writing XML.
        /// </summary>
        private Duration offset;
        private Time time;
        private TimeChangePattern pattern;

        /// <summary>
        /// Initializes a new instance of the TimeChange class.
        /// </summary>
        public TimeChange()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TimeChange class.
        /// </summary>
        /// <param name="offset">The time change offset.</param>
        public TimeChange(Duration offset)
        {
            this.offset = offset;
        }

        /// <summary>
        /// Initializes a new instance of the TimeChange class.
        /// </summary>
        /// <param name="offsetHours">The time change hours.</param>
        public TimeChange(int offsetHours) : this(offsetHours, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TimeChange class.
        /// </summary>
        /// <param name="offsetHours">The time change hours.</param>
        /// <param name="offsetMinutes">The time change minutes.</param>
        public TimeChange(int offsetHours, int offsetMinutes)
        {
            // The sign is taken from the hours, or from the minutes when the hours are zero; for
            // -5, -30 the result is a negative 5 h 30 min, and for 0, -30 a negative 30 min.
            offset = new Duration();

            if (offsetHours < 0 || (offsetHours == 0 && offsetMinutes < 0))
            {
                offset.IsNegative = true;
            }

            // Stored parts are always non-negative, with direction held only in IsNegative.
            offsetHours = Math.Abs(offsetHours);
            offsetMinutes = Math.Abs(offsetMinutes);

            offset.Hours = offsetHours;
            offset.Minutes = offsetMinutes;
        }

        /// <summary>
        /// Reads a time change element; the name of the enclosing element is given because the same
        /// shape appears under more than one element name.
        /// </summary>
        internal TimeChange(XmlTextReader reader, string startLocalName)
        {
            Parse(reader, startLocalName);
        }

        private void Parse(XmlTextReader reader, string startLocalName)
        {
            // The attribute must be read while the reader is still on the start tag, before the
            // loop moves it.
            timeZone = reader.GetAttribute("TimeZoneName");

            while(true)
            {
                if(reader.IsStartElement() && reader.LocalName == "Offset" && reader.NamespaceURI == Namespace.Types)
                {
                    string offsetString = reader.ReadString();

                    if(offsetString != null && offsetString.Length >0)
                    {
                        offset = Duration.Parse(offsetString);
                    }
                }
                else if(reader.IsStartElement() && reader.LocalName == "Time" && reader.NamespaceURI == Namespace.Types)
                {
                    string timeString = reader.ReadString();

                    if (timeString != null && timeString.Length > 0)
                    {
                        time = new Time(timeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "RelativeYearlyRecurrence" && reader.NamespaceURI == Namespace.Types)
                {
                    // The recurrence pattern and the absolute date share one field, so whichever
                    // appears last in the input wins.
                    pattern = new RelativeYearlyRecurrencePattern(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "AbsoluteDate" && reader.NamespaceURI == Namespace.Types)
                {
                    pattern = new AbsoluteDate(reader);
                }

                // The loop stops only at the element whose name was passed in; passing the wrong
                // name runs the reader past this element.
                if(reader.LocalName == startLocalName && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement ))
                {
                    break;
                }
                reader.Read(); 
            }
        }

        internal string ToXml(string startLocalName)
        {
            string parameters = "";

            if (timeZone != null)
            {
                parameters += " TimeZoneName=\"" + Util.EncodeEscapeCharacters(timeZone) + "\"";
            }

            string xml = "<t:" + startLocalName + parameters + ">";

            // Children are written in the order offset, pattern, time, whatever order they were
            // read in.
            if (offset != null)
            {
                xml += "<t:Offset>" + offset.ToString() + "</t:Offset>";
            }

            if (pattern != null)
            {
                xml += pattern.ToString();
            }

            if (time != null)
            {
                xml += time.ToString();
            }

            xml += "</t:" + startLocalName + ">";

            return xml;
        }

        /// <summary>
        /// Gets or sets the time zone of the time change.
        /// </summary>
        public string TimeZone
        {
            get
            {
                return timeZone;
            }
            set
            {
                timeZone = value;
            }
        }

        /// <summary>
        /// Gets or sets the offset of the time change.
        /// </summary>
        public Duration Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        /// <summary>
        /// Gets or sets the time of the time change.
        /// </summary>
        public Time Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }

        /// <summary>
        /// Gets or sets the recurrence pattern of the time change.
        /// </summary>
        public TimeChangePattern Pattern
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
    }
}
