/*
 * Parses one Term element into a scope and value pair. Both stay null if absent and cannot be
 * changed afterward, and ToString yields the value text.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class HighlightTerm
	{
		private string scope;
		private string value;

		public HighlightTerm()
		{
		}
		
		/// <summary>
		/// The reader should be at or inside the Term element. Parsing ends at its end tag or at an
		/// empty &lt;Term/&gt;.
		/// </summary>
		internal HighlightTerm(XmlTextReader reader)
		{
			Parse(reader);
		}
		
		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "Scope" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					scope = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "Value" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					value = reader.ReadString();
				}

				if(reader.LocalName == "Term" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break; 
				}

				reader.Read();
			}
		}

		public override string ToString()
		{
			// Falls back to object.ToString, the full type name, only when no Value was parsed. A
			// parsed empty Value still returns "".
			if(value != null)
            {
            	return value;
            }

			return base.ToString();
		}

		public string Scope
		{
			get
			{
				return scope;
			}
		}
		
		public string Value
		{
			get
			{
				return value;
			}
		}
	}
}
