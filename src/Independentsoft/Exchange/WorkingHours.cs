/*
 * Builds a mailbox's time zone and working periods from a WorkingHours element in a service
 * response. The internal constructor passes an XmlTextReader to Parse. Parse hands a TimeZone
 * element to SerializableTimeZone and each WorkingPeriod inside a WorkingPeriodArray to
 * WorkingPeriod, all sharing the same reader, so each of them moves it forward. Parsing stops at
 * the WorkingHours end tag or empty element. The public constructor leaves TimeZone null and the
 * period list empty.
 */
using System;
using System.Xml;
using System.Collections.Generic;
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the time zone and working hours that a user has assigned to a mailbox. 
    /// </summary>
    public class WorkingHours
    {
        private SerializableTimeZone timeZone;
        /// <summary>
        /// Created here so WorkingPeriods is never null; the getter returns this same list, so
        /// callers who add to it change this object.
        /// </summary>
        private IList<WorkingPeriod> workingPeriods = new List<WorkingPeriod>();
        
        /// <summary>
        /// Initializes a new instance of the WorkingHours class.
        /// </summary>
        public WorkingHours()
        {
        }

		internal WorkingHours(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "TimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    timeZone = new SerializableTimeZone(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "WorkingPeriodArray" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The inner loop reads the array's children with the same reader. It ends on
                    // the array's end tag, or at once on an empty <t:WorkingPeriodArray/>, and the
                    // outer loop then checks its own end.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "WorkingPeriod" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // WorkingPeriod leaves the reader on its own end tag, and the Read
                            // below moves past it.
                            WorkingPeriod period = new WorkingPeriod(reader);
                            workingPeriods.Add(period);
                        }

                        if (reader.LocalName == "WorkingPeriodArray" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // An empty <t:WorkingHours/> ends parsing at once, with no time zone and no
                // periods.
                if (reader.LocalName == "WorkingHours" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }        

        /// <summary>
        /// Represents the time zone properties of a mailbox.
        /// </summary>
        public SerializableTimeZone TimeZone
        {
            get
            {
                return timeZone;
            }
        }

        /// <summary>
        /// Represents the different periods of the day during which a mailbox is available.
        /// </summary>
        public IList<WorkingPeriod> WorkingPeriods
        {
            get
            {
                return workingPeriods;
            }
        }
    }
}
