namespace Independentsoft.Exchange
{
    /// <summary>  
    /// Represents a time zone transition (for example, the change to or from Daylight Saving Time).  
    /// </summary>  
    public class SerializableTimeZoneTime
    {
        private int offset;
        private Time time = new Time();
        private DayOrder dayOrder;
        private Month month=Independentsoft.Exchange.Month.None;
        private DayOfWeek dayOfWeek=Independentsoft.Exchange.DayOfWeek.Monday;
        private string year;

        /// <summary>  
        /// Creates a new SerializableTimeZoneTime object  
        /// </summary>  
        public SerializableTimeZoneTime()
        {

        }

        /// <summary>  
        /// Creates a new SerializableTimeZoneTime object with specific parameters  
        /// </summary>  
        /// <param name="offset">The time zone difference from Coordinated Universal Time (UTC), in minutes. If the time zone is negative UTC offset, the number is positive, and if the time zone is positive UTC offset, the number is negative.</param>  
        /// <param name="time">A time of day, in (24) hour format</param>  
        /// <param name="dayOrder">The offset day of a week within a month</param>  
        /// <param name="month">A month</param>  
        /// <param name="dayOfWeek">A day of the week</param>  
        public SerializableTimeZoneTime(int offset, Time time, DayOrder dayOrder, Month month, DayOfWeek dayOfWeek)
        {
            this.offset = offset;
            this.time = time;
            this.dayOrder = dayOrder;
            this.month = month;
            this.dayOfWeek = dayOfWeek;
        }

        /// <summary>  
        /// Creates a new SerializableTimeZoneTime object with specific parameters  
        /// </summary>  
        /// <param name="offset">The time zone difference from Coordinated Universal Time (UTC), in minutes. If the time zone is negative UTC offset, the number is positive, and if the time zone is positive UTC offset, the number is negative.</param>  
        /// <param name="time">A time of day, in 24-hour format</param>  
        /// <param name="dayOrder">The offset day of a week within a month</param>  
        /// <param name="month">A month</param>  
        /// <param name="dayOfWeek">A day of the week</param>  
        /// <param name="year">A year</param>  
        public SerializableTimeZoneTime(int offset, Time time, DayOrder dayOrder, Month month, DayOfWeek dayOfWeek, string year)
        {
            this.offset = offset;
            this.time = time;
            this.dayOrder = dayOrder;
            this.month = month;
            this.dayOfWeek = dayOfWeek;
            this.year = year;
        }

        /// <summary>
        /// Builds the rule from XML. The reader is left on the closing tag named by localName, or
        /// on that element itself when it is empty, so the caller decides whether to advance past
        /// it.
        /// </summary>
        internal SerializableTimeZoneTime(System.Xml.XmlTextReader reader, string localName)
        {
            Parse(reader, localName);
        }

        private void Parse(System.Xml.XmlTextReader reader, string localName)
        {
            // Scans forward until the end of the localName element in the types namespace.
            // Elements not listed below are stepped over one node at a time. If that end tag never
            // appears, the loop runs until the reader reaches end of input.
            while (true)
            {
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == "Bias" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                    {
                        // ReadString returns the text content and moves the reader to the
                        // element's end tag. An empty element yields an empty string, which leaves
                        // the field at its default value.
                        string innerText = reader.ReadString();

                        if (innerText != null && innerText.Length > 0)
                        {
                            // int.Parse throws on non-numeric text, so a malformed Bias aborts the
                            // whole parse. Positive values mean the zone is behind UTC, for
                            // example 300 for five hours behind.
                            offset = int.Parse(innerText);
                        }
                    }
                    else if (reader.LocalName == "Time" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                    {
                        string innerText = reader.ReadString();

                        if (innerText != null && innerText.Length > 0)
                        {
                            time = new Time(innerText);
                        }
                    }
                    else if (reader.LocalName == "DayOrder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                    {
                        string innerText = reader.ReadString();

                        if (innerText != null && innerText.Length > 0)
                        {
                            dayOrder = EnumUtil.ParseDayOrder(innerText);
                        }
                    }
                    else if (reader.LocalName == "Month" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                    {
                        string innerText = reader.ReadString();

                        if (innerText != null && innerText.Length > 0)
                        {
                            // Month is read as a number in the XML, for example "3", and ToXml
                            // writes it back as a number, so parsing and writing stay symmetric.
                            month = EnumUtil.ParseMonthAsInt(innerText);
                        }
                    }
                    else if (reader.LocalName == "DayOfWeek" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                    {
                        string innerText = reader.ReadString();

                        if (innerText != null && innerText.Length > 0)
                        {
                            dayOfWeek = EnumUtil.ParseDayOfWeek(innerText);
                        }
                    }
                }

                // The end check also runs after a start element has been handled. An empty
                // localName element matches here before any child is read, which leaves all fields
                // at their defaults.
                if (reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
                    (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Writes the elements with the "t:" prefix, so the enclosing request must declare that
        /// prefix for the types namespace. Element order follows the service schema: Bias, Time,
        /// DayOrder, Month, DayOfWeek, then the optional Year.
        /// </summary>
        internal string ToXml(string localName)
        {
            string xml = "<t:" + localName + ">";

            xml += "<t:Bias>" + offset + "</t:Bias>";
            // Time writes its own element markup. A null Time omits the element instead of writing
            // an empty tag.
            if (time != null) xml += time.ToString();

            xml += "<t:DayOrder>" + EnumUtil.ParseDayOrder(dayOrder) + "</t:DayOrder>";
            xml += "<t:Month>" + EnumUtil.ParseMonthAsInt(month) + "</t:Month>";
            xml += "<t:DayOfWeek>" + EnumUtil.ParseDayOfWeek(dayOfWeek) + "</t:DayOfWeek>";

            // Year is written only when it is set. Parse never reads a Year element, so a parsed
            // rule always has a null Year.
            if (year != null)
            {
                // Year is the only free text in this rule, so it is the only value that is
                // escaped. The other values are numbers or enum names.
                xml += "<t:Year>" + Util.EncodeEscapeCharacters(year) + "</t:Year>";
            }

            xml += "</t:" + localName + ">";

            return xml;
        }

        /// <summary>  
        /// The time zone difference from Coordinated Universal Time (UTC), in minutes. If the time zone is negative UTC offset, the number is positive, and if the time zone is positive UTC offset, the number is negative.  
        /// </summary>  
        public int Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        /// <summary>  
        /// A time of day in (24) hour format.  
        /// </summary>  
        public Time Time
        {
            get { return time; }
            set { time = value; }
        }

        /// <summary>  
        /// The offset day of a week within a month.  
        /// </summary>  
        public DayOrder DayOrder
        {
            get { return dayOrder; }
            set { dayOrder = value; }
        }

        /// <summary>  
        /// A month.  
        /// </summary>  
        public Month Month
        {
            get { return month; }
            set { month = value; }
        }

        /// <summary>  
        /// A day of the week.  
        /// </summary>  
        public DayOfWeek DayOfWeek
        {
            get { return dayOfWeek; }
            set { dayOfWeek = value; }
        }

        /// <summary>  
        /// A year.  
        /// </summary>  
        public string Year
        {
            get { return year; }
            set { year = value; }
        }
    }
}
