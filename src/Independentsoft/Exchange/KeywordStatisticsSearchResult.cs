/*
 * Holds one keyword's search statistics read from a response: the keyword, the number of matching
 * items and their total size. The internal constructor parses from a reader positioned at the
 * result element. The public constructor leaves all three at their defaults: null, 0 and 0.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class KeywordStatisticsSearchResult
    {
		private string keyword;
		private int itemHits;
		private long size;		

		public KeywordStatisticsSearchResult()
        {
        }

		internal KeywordStatisticsSearchResult(XmlTextReader reader)
        {
            Parse(reader);
        }

		/// <summary>
		/// Advances the reader until the closing KeywordStatisticsSearchResult element (KeywordStat
		/// in a SearchMailboxes reply), or an empty one, and leaves it positioned there.
		/// </summary>
		private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // ReadString leaves the reader on this child's end tag, so the end check below
                // sees the child's end and not the wrapper's.
                if (reader.IsStartElement() && reader.LocalName == "Keyword" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    keyword = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemHits" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    string value = reader.ReadString();

                    // An empty ItemHits keeps the count at 0. Text that is not a number makes
                    // int.Parse throw FormatException under the thread's culture, and the same
                    // holds for Size with long.Parse.
                    if (value != null && value.Length > 0)
                    {
                        itemHits = int.Parse(value);
                    }
                }
				else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Size is a long so that totals above int.MaxValue, such as 3,000,000,000
                        // bytes, still fit.
                        size = long.Parse(value);
                    }
                }


                if ((reader.LocalName == "KeywordStatisticsSearchResult" || reader.LocalName == "KeywordStat") && reader.NamespaceURI == Message.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }

		public string Keyword
        {
            get { return keyword; }
        }

		public int ItemHits
        {
            get { return itemHits; }
        }

		public long Size
        {
            get { return size; }
        }
    }
}
