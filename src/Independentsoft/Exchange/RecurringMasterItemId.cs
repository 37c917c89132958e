/*
 * Holds an item id and change key, reads them from the OccurrenceId and ChangeKey attributes of an
 * XmlTextReader, and writes them back as a self-closing t:RecurringMasterItemId element.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class RecurringMasterItemId : ItemId
	{
		public RecurringMasterItemId()
		{

		}

		public RecurringMasterItemId(string id)
		{
			this.id = id;
		}

        public RecurringMasterItemId(string id, string changeKey)
        {
            this.id = id;
            this.changeKey = changeKey;
        }

        internal RecurringMasterItemId(XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Attributes are read first, while the reader is still on the start element; the loop then
		/// advances until the end tag, or stops at once on a self-closing element, leaving the
		/// reader there.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{
            id = reader.GetAttribute("OccurrenceId");
            changeKey = reader.GetAttribute("ChangeKey");

			while(true)
			{
                if (reader.LocalName == "RecurringMasterItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

		/// <summary>
		/// A null field drops its attribute, so with only id "A" set the result is
		/// &lt;t:RecurringMasterItemId OccurrenceId="A"/&gt;.
		/// </summary>
		internal override string ToXml()
		{
			string occurrenceIdXml = "";

			if (id != null)
			{
                occurrenceIdXml = occurrenceIdXml + " OccurrenceId=\"" + id + "\"";
            }

            if (changeKey != null)
            {
                occurrenceIdXml = occurrenceIdXml + " ChangeKey=\"" + changeKey + "\"";
            }

            return "<t:RecurringMasterItemId" + occurrenceIdXml + "/>";
		}

        public override string ToString()
        {
            // Uses the base text when no id is set.
            if (id != null)
            {
                return Id;
            }

            return base.ToString();
        }
    }
}
