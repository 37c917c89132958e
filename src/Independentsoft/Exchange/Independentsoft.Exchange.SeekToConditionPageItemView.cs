/*
 * Serializes a seek-to-condition paging view as an XML element string for a request. The string
 * carries the base point, an optional entry limit and an optional condition.
 */
namespace Independentsoft.Exchange
{
    public class SeekToConditionPageItemView : PageView
    {
        private Restriction restriction;
        private IndexBasePoint basePoint;


        public SeekToConditionPageItemView()
        {
        }

        public SeekToConditionPageItemView(Restriction restriction)
        {
            this.restriction = restriction;
        }

        public SeekToConditionPageItemView(Restriction restriction, IndexBasePoint basePoint)
        {
            this.restriction = restriction;
            this.basePoint = basePoint;
        }

        /// <summary>
        /// BasePoint is always written, using the enum's zero value when none was set. With
        /// maxEntriesReturned 10 and no restriction, the output is an empty element with BasePoint
        /// and MaxEntriesReturned="10" attributes.
        /// </summary>
        internal override string ToXml(string localName)
        {
            string startTag = " BasePoint=\"" + EnumUtil.ParseIndexBasePoint(basePoint) + "\"";

            if (maxEntriesReturned > 0)
            {
                startTag = startTag + " MaxEntriesReturned=\"" + maxEntriesReturned.ToString() + "\"";
            }

            string xml = "<" + localName + startTag + ">";

            if (restriction != null)
            {
                // The text of restriction.ToString() is inserted unescaped inside t:Condition.
                xml = xml + "<t:Condition>" + restriction.ToString() + "</t:Condition>";
            }

            xml = xml + "</" + localName + ">";

            return xml;
        }

        public Restriction Restriction
        {
            get { return restriction; }
            set { restriction = value; }
        }

        public IndexBasePoint BasePoint
        {
            get { return basePoint; }
            set { basePoint = value; }
        }
    }
}
