/*
 * An occurrence that was deleted from a recurring calendar item, named by its original start time.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Instances come only from the internal XML constructor, and Start has no setter, so the
    /// parsed start time cannot change once parsing ends.
    /// </summary>
    public class DeletedOccurrence
    {
        private DateTime start;

        /// <summary>
        /// Reads from the DeletedOccurrence start tag up to its end tag, or stops at once on an
        /// empty element, which leaves start at DateTime.MinValue.
        /// </summary>
        internal DeletedOccurrence(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement("Start", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    start = Util.ParseDateTime(reader.ReadString());
                }

                if (reader.LocalName == "DeletedOccurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public DateTime Start
        {
            get { return start; }
        }
    }
}
