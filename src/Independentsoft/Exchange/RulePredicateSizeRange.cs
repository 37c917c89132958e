/*
 * Holds a minimum and maximum size for a rule condition, reads them from a WithinSizeRange element
 * and writes them back as one. Int32.MinValue marks a bound as unset, so each bound is written
 * only when it was parsed or set to something else.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Specifies the size range for the RulePredicates class.
	/// </summary>
	public class RulePredicateSizeRange
	{
        /// <summary>
        /// Int32.MinValue rather than 0 is the unset marker, so a minimum of 0 is still written;
        /// setting a bound back to Int32.MinValue removes it from the output.
        /// </summary>
        private int minimumSize = Int32.MinValue;
        private int maximumSize = Int32.MinValue;

        public RulePredicateSizeRange()
        {

        }

        internal RulePredicateSizeRange(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == "MinimumSize" && reader.NamespaceURI == Message.Namespace)
                    {
                        string value = reader.ReadString();

                        if (value != null && value.Length > 0)
                        {
                            // A missing or empty element keeps the unset marker; non-numeric text
                            // throws FormatException and out-of-range digits throw
                            // OverflowException.
                            minimumSize = Int32.Parse(value, CultureInfo.InvariantCulture);
                        }
                    }
                    else if (reader.LocalName == "MaximumSize" && reader.NamespaceURI == Message.Namespace)
                    {
                        string value = reader.ReadString();

                        if (value != null && value.Length > 0)
                        {
                            maximumSize = Int32.Parse(value, CultureInfo.InvariantCulture);
                        }
                    }
                }

                // Parsing ends on the WithinSizeRange end tag, so the caller must start the reader
                // on that element's start tag.
                if (reader.LocalName == "WithinSizeRange" && reader.NamespaceURI == Message.Namespace)
                {
                    if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                    {
                        break;
                    }
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Example: MinimumSize 1024 with MaximumSize untouched gives
        /// &lt;t:WithinSizeRange&gt;&lt;t:MinimumSize&gt;1024&lt;/t:MinimumSize&gt;&lt;/t:WithinSizeRange&gt;.
        /// </summary>
        internal string ToXml()
        {
            string value = "<t:WithinSizeRange>";

            if (minimumSize > Int32.MinValue)
            {
                value += "<t:MinimumSize>" + minimumSize.ToString() + "</t:MinimumSize>";
            }
            if (maximumSize > Int32.MinValue)
            {
                value += "<t:MaximumSize>" + maximumSize.ToString() + "</t:MaximumSize>";
            }

            value += "</t:WithinSizeRange>";

            return value;
        }

		/// <summary>
		/// Gets and sets the minimum size.
		/// </summary>
		public int MinimumSize
		{
			get { return minimumSize; }
			set { minimumSize = value; }
		}

		/// <summary>
		/// Gets and sets the maximum size.
		/// </summary>
		public int MaximumSize
		{
			get { return maximumSize; }
			set { maximumSize = value; }
		}
	}
}
