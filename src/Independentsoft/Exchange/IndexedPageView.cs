/*
 * Paging settings rendered as a self-closing XML element. MaxEntriesReturned and Offset are
 * optional attributes, and BasePoint is always written.
 */
namespace Independentsoft.Exchange
{
	public class IndexedPageView : PageView
	{
		/// <summary>
		/// Defaults to 0, so Offset is written unless it is set negative.
		/// </summary>
		private int offset;
		private IndexBasePoint basePoint;
		
		public IndexedPageView()
		{
		}

		public IndexedPageView(int offset)
		{
		    this.offset = offset;
		}

		public IndexedPageView(int offset, IndexBasePoint basePoint)
		{
			this.offset = offset;
			this.basePoint = basePoint;
		}

		public IndexedPageView(int offset, IndexBasePoint basePoint, int maxEntriesReturned)
			: base()
		{
			this.offset = offset;
			this.basePoint = basePoint;
			this.maxEntriesReturned = maxEntriesReturned;
		}

		/// <summary>
		/// localName names the element. For example, new IndexedPageView(10, basePoint,
		/// 50).ToXml("V") gives &lt;V MaxEntriesReturned="50" Offset="10" BasePoint="..."/&gt;. A
		/// MaxEntriesReturned of 0 or less drops that attribute. BasePoint uses the enum's default
		/// value if never set.
		/// </summary>
		internal override string ToXml(string localName)
		{
			string xml = "<" + localName;

			if(maxEntriesReturned > 0)
			{
				xml = xml + " MaxEntriesReturned=\"" + maxEntriesReturned + "\"";
			}
		
			if(offset > -1)
			{
				xml = xml + " Offset=\"" + offset + "\"";
			}

			xml = xml + " BasePoint=\"" + EnumUtil.ParseIndexBasePoint(basePoint) + "\"";

			xml += "/>";

			return xml;
		}

		public int Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public IndexBasePoint BasePoint
		{
			get { return basePoint; }
			set { basePoint = value; }
		}
	}
}
