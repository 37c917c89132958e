/*
 * Describes a page of results as a fraction of the whole result set and writes it as a single
 * self-closing element that carries only the attributes that are set.
 */
namespace Independentsoft.Exchange
{
	public class FractionalPageView : PageView
    {
		private int numerator;
		private int denominator;

        public FractionalPageView()
        {

        }

        public FractionalPageView(int numerator, int denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        public FractionalPageView(int numerator, int denominator, int maxEntriesReturned)
        {
            this.numerator = numerator;
            this.denominator = denominator;
            this.maxEntriesReturned = maxEntriesReturned;
        }

        /// <summary>
        /// With numerator 1, denominator 4 and maxEntriesReturned 50, ToXml("X") gives &lt;X
        /// MaxEntriesReturned="50" Numerator="1" Denominator="4"/&gt;. The fields start at 0, which
        /// passes the &gt; -1 tests, so Numerator and Denominator are written unless set negative.
        /// MaxEntriesReturned is written only when it is above 0.
        /// </summary>
        internal override string ToXml(string localName)
        {
            string xml = "<" + localName;

            if (maxEntriesReturned > 0)
            {
                xml = xml + " MaxEntriesReturned=\"" + maxEntriesReturned.ToString() + "\"";
            }

            if (numerator > -1)
            {
                xml = xml + " Numerator=\"" + numerator.ToString() + "\"";
            }

            if (denominator > -1)
            {
                xml = xml + " Denominator=\"" + denominator.ToString() + "\"";
            }

            xml = xml + "/>";

            return xml;
        }

        public int Numerator
        {
            get
            {
                return numerator;
            }
            set
            {
                numerator = value;
            }
        }

        public int Denominator
        {
            get
            {
                return denominator;
            }
            set
            {
                denominator = value;
            }
        }
	}
}
