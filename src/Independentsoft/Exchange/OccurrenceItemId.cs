/*
 * Identifies one occurrence of a recurring series by extending ItemId with an instance index,
 * where -1 means no index is set. Values come either from the constructors or from parsing a reply
 * element; parsing reads only the Id and ChangeKey attributes and then moves the reader to the
 * element's end, so the index is never taken from XML. ToXml writes the identifier, with the
 * optional change key and index, as attributes of one self-closing element.
 */
using System;
using System.Xml;
 
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the identifier and version information of an occurrence in a recurring series.
    /// </summary>
    public class OccurrenceItemId : ItemId
    {
        /// <summary>
        /// The -1 default means unset: ToXml writes InstanceIndex only when the index is 0 or more.
        /// </summary>
        private int index = -1;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OccurrenceItemId()
        {
        }

        /// <summary>
        /// Constructs an ItemId object with the identifier specified.
        /// </summary>
        /// <param name="id">Unique identifier for an item.</param>
        public OccurrenceItemId(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Constructs an ItemId object with the identifier and the change key specified.
        /// </summary>
        /// <param name="id">Unique identifier for an item.</param>
        /// <param name="changeKey">Version of the item.</param>
        public OccurrenceItemId(string id, string changeKey)
        {
            this.id = id;
            this.changeKey = changeKey;
        }

        /// <summary>
        /// Constructs an ItemId object with the identifier specified.
        /// </summary>
        /// <param name="id">Unique identifier for an item.</param>
        /// <param name="index">Occurrence index.</param>
        public OccurrenceItemId(string id, int index)
        {
            this.id    = id;
            this.index = index;
        }

        /// <summary>
        /// Constructs an ItemId object with the identifier and the change key specified.
        /// </summary>
        /// <param name="id">Unique identifier for an item.</param>
        /// <param name="changeKey">Version of the item.</param>
        /// <param name="index">Occurrence index.</param>
        public OccurrenceItemId(string id, string changeKey, int index)
        {
            this.id        = id;
            this.changeKey = changeKey;
            this.index     = index;
        }

        /// <summary>
        /// The reader must be positioned on the OccurrenceItemId start element, because the
        /// attributes are read from the current node.
        /// </summary>
        internal OccurrenceItemId(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            id        = reader.GetAttribute("Id");
            changeKey = reader.GetAttribute("ChangeKey");

            // Skips any child nodes and stops on the matching end tag, or at once on an empty
            // element, so the caller resumes after this element.
            while (true)
            {
                if (reader.LocalName == "OccurrenceItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        internal override string ToXml()
        {
            string element = "";

            if (id != null)
            {
                // The identifier is written as RecurringMasterId, not Id, so it names the series
                // whose occurrence is meant.
                element += " RecurringMasterId=\"" + id + "\"";
            }
            if (changeKey != null)
            {
                element += " ChangeKey=\"" + changeKey + "\"";
            }
            // For example, id "A" with index 2 and no change key gives <t:OccurrenceItemId
            // RecurringMasterId="A" InstanceIndex="2"/>.
            if (index > -1)
            {
                element += " InstanceIndex=\"" + index.ToString() + "\"";
            }

            return "<t:OccurrenceItemId" + element + "/>";
        }

        public override string ToString()
        {
            // Falls back to the base text only when no identifier is set.
            if (id != null)
            {
                return Id;
            }

            return base.ToString();
        }

        /// <summary>
        /// Identifies the instance that should be modified.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }

            // Any value is accepted; a negative value drops InstanceIndex from the request XML.
            set
            {
                index = value;
            }
        }       
    }
}
