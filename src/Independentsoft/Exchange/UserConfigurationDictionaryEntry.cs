/*
 * Reads and writes one dictionary entry, a key paired with a value, and hands each half to its own
 * type for parsing and for XML.
 */
namespace Independentsoft.Exchange
{
	public class UserConfigurationDictionaryEntry
	{
		private UserConfigurationDictionaryKey		key;
		private UserConfigurationDictionaryValue	value;

		public UserConfigurationDictionaryEntry()
		{
		}
		
		public UserConfigurationDictionaryEntry(UserConfigurationDictionaryKey key, UserConfigurationDictionaryValue value)
		{
			this.key = key;
			this.value = value;
		}

		internal UserConfigurationDictionaryEntry(System.Xml.XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Runs from the DictionaryEntry start to its end tag or self-closing tag and lets the key
		/// and value parsers consume their elements; either one stays null if absent.
		/// </summary>
		private void Parse(System.Xml.XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "DictionaryKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					key = new UserConfigurationDictionaryKey(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "DictionaryValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					value = new UserConfigurationDictionaryValue(reader);
				}

				if(reader.LocalName == "DictionaryEntry" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		/// <summary>
		/// A null key or value is left out, so a default-constructed entry yields an empty
		/// DictionaryEntry element.
		/// </summary>
		internal string ToXml()
		{
			string xml = "<t:DictionaryEntry>";

			if(key != null)
			{
				xml += key.ToXml();
			}

			if(value != null)
			{
				xml += value.ToXml();
			}

			xml += "</t:DictionaryEntry>";

			return xml;
		}

		public UserConfigurationDictionaryKey Key
		{
			get{ return key; }
			set{ key = value; }	
		}

		public UserConfigurationDictionaryValue Value
		{
			get{ return value; }
			// The parameter named value hides the field, so this.value is needed to assign it.
			set{ this.value = value; }	
		}
	}
}
