/*
 * Holds a flag status with optional start, due and complete dates, read from and written back to
 * Flag XML in the types namespace. The internal constructor fills the fields from a reader
 * positioned inside a Flag element and stops on its closing or empty tag. The public constructors
 * and setters let callers build a Flag by hand. ToXml, which ToString also uses, writes only the
 * parts that are set: a status other than None, and dates later than DateTime.MinValue.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Specifies flag associated with an item.
    /// </summary>
    public class Flag
    {
        /// <summary>
        /// The defaults, None and DateTime.MinValue, mean not set, and ToXml leaves such values
        /// out.
        /// </summary>
        private FlagStatus status;
        private DateTime startDate;
        private DateTime dueDate;
        private DateTime completeDate;

        public Flag()
        {
        }

        public Flag(FlagStatus status)
        {
            this.status = status;
        }

        internal Flag(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "FlagStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string statusString = reader.ReadString();

                    if(statusString != null && statusString.Length > 0)
                    {
                        // Only non-empty status text is parsed, so an empty FlagStatus element
                        // keeps the current status.
                        status = EnumUtil.ParseFlagStatus2(statusString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "StartDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string startDateString = reader.ReadString();
                    // Date text is passed on without the emptiness check that the status gets.
                    startDate = Util.ParseDateTime(startDateString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DueDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string dueDateString = reader.ReadString();
                    dueDate = Util.ParseDateTime(dueDateString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "CompleteDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string completeDateString = reader.ReadString();
                    completeDate = Util.ParseDateTime(completeDateString);
                }

                // Parsing ends on the closing Flag tag or on an empty <Flag/>, and the reader is
                // left there for the caller.
                if (reader.LocalName == "Flag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        internal string ToXml()
        {
            // The t: prefix must be bound to the types namespace by the surrounding XML for this
            // fragment to be valid there.
            string xml = "<t:Flag>";
      
            //status
            if(status != FlagStatus.None)
            {
                xml += "<t:FlagStatus>" + EnumUtil.ParseFlagStatus2(status) + "</t:FlagStatus>";
            }
            
            //startDate
            if (startDate.CompareTo(DateTime.MinValue) > 0)
            {
                // Because the test is CompareTo > 0, a date equal to DateTime.MinValue is skipped.
                // ToUniversalTime converts Local and Unspecified values as local time and leaves
                // Utc values unchanged. The fixed format includes milliseconds and ends in Z.
                xml += "<t:StartDate>" + startDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:StartDate>";
            }

            //dueDate
            if (dueDate.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:DueDate>" + dueDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:DueDate>";
            }

            //completeDate
            if (completeDate.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:CompleteDate>" + completeDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:CompleteDate>";
            }
            
            xml += "</t:Flag>";

            return xml;
        }

        public override string ToString()
        {
            // Returns the XML fragment, so printing a Flag shows markup rather than a plain
            // status.
            return ToXml();
        }

        public FlagStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        public DateTime StartDate
        {
            get
            {
                return startDate;
            }
            // The setter does no checking. Setting DateTime.MinValue removes the date from ToXml
            // output, and the same holds for the due and complete dates.
            set
            {
                startDate = value;
            }
        }

        public DateTime DueDate
        {
            get
            {
                return dueDate;
            }
            set
            {
                dueDate = value;
            }
        }

        public DateTime CompleteDate
        {
            get
            {
                return completeDate;
            }
            set
            {
                completeDate = value;
            }
        }
    }
}
