using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents properties of a single occurrence of a recurring event.
    /// </summary>
    public class Occurrence
    {
        private ItemId itemId;
        private DateTime startTime;
        private DateTime endTime;
        private DateTime originalStartTime;

        /// <summary>
        /// Initializes a new instance of the Occurrence class.
        /// </summary>
        public Occurrence()
        { 
        }

        /// <summary>
        /// Initializes a new instance of the Occurrence class.
        /// </summary>
        public Occurrence(ItemId itemId)
        {
            this.itemId = itemId;
        }

        internal Occurrence(XmlTextReader reader, string startLocalName)
        {
            Parse(reader, startLocalName);
        }

        /// <summary>
        /// Walks forward from the current node until the end of the element named by
        /// startLocalName, so the reader is left on that end tag (or the empty start tag) for the
        /// caller.
        /// </summary>
        private void Parse(XmlTextReader reader, string startLocalName)
        {
            while (true)
            {
                // Only elements in the types namespace count; a same-named element in another
                // namespace is skipped.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "Start" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // ReadString moves the reader past the element, which is why the end check
                    // below runs on the new position before Read is called.
                    startTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "End" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    endTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "OriginalStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    originalStartTime = Util.ParseDateTime(value);
                }

                // An empty start element like <Occurrence/> has no end tag, so IsEmptyElement also
                // ends the loop; without it the reader would run past the element.
                if (reader.LocalName == startLocalName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns a String that represents the occurrence.
        /// </summary>
        public override string ToString()
        {
            // Falls back to the type name when no id has been set or parsed.
            if (itemId != null)
            {
                return itemId.ToString();
            }

            return base.ToString();
        }

        /// <summary>
        /// The ItemId property holds the unique identifier and version information for the range.
        /// </summary>
        public ItemId ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        /// <summary>
        /// The StartTime property represents the start time of the occurrence.
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
        }

        /// <summary>
        /// The EndTime property represents the end time of the occurrence.
        /// </summary>
        public DateTime EndTime
        {
            get { return endTime; }
        }

        /// <summary>
        /// The OriginalStartTime property represents the original start time of the occurrence.
        /// </summary>
        public DateTime OriginalStartTime
        {
            get { return originalStartTime; }
        }
    }
}
