/*
 * Same shape as the key type but for a DictionaryValue element: a type tag (String by default) and
 * a list of string values, parsed from and written back to service XML. Its writer differs in how
 * it marks a value that holds nothing.
 */
namespace Independentsoft.Exchange
{
	public class UserConfigurationDictionaryValue
	{
		private UserConfigurationDictionaryObjectType type = UserConfigurationDictionaryObjectType.String;
		private System.Collections.Generic.IList<string> valueList = new System.Collections.Generic.List<string>();

		public UserConfigurationDictionaryValue()
		{
		}
		
		public UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType type, string value)
		{
			this.type = type;
			valueList.Add(value);
		}

		/// <summary>
		/// Copies the items into this object's own list; null input leaves the list empty.
		/// </summary>
		public UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType type, System.Collections.Generic.IList<string> values)
		{
			this.type = type;

			if(values != null)
			{
				for (int i = 0; i < values.Count; i++)
				{
					valueList.Add(values[i]);
				}
			}
		}

		internal UserConfigurationDictionaryValue(System.Xml.XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Runs from the DictionaryValue start to its end tag or self-closing tag, appending each
		/// Value's text in document order.
		/// </summary>
		private void Parse(System.Xml.XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "Type" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string data = reader.ReadString();

					if(data != null && data.Length > 0)
					{
						type = EnumUtil.ParseUserConfigurationDictionaryObjectType(data);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "Value" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string data = reader.ReadString();
					valueList.Add(data);
				}

				if(reader.LocalName == "DictionaryValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		internal string ToXml()
		{
			string xml = null;

			// An empty list becomes a nil element with no Type, and the xsi prefix must be
			// declared by the enclosing XML. The check counts nulls too, so a list holding a
			// single null writes Type with no Value instead of nil.
			if(valueList.Count==0)
			{
				xml = "<t:DictionaryValue xsi:nil=\"true\"/>";
			}
			else
			{
				xml = "<t:DictionaryValue>";
		
				xml += "<t:Type>"+EnumUtil.ParseUserConfigurationDictionaryObjectType(type)+"</t:Type>";

				for (int i = 0; i < valueList.Count; i++)
				{
					if(valueList[i] != null)
					{
						xml += "<t:Value>"+Util.EncodeEscapeCharacters(valueList[i])+"</t:Value>";
					}
				}

				xml += "</t:DictionaryValue>";
			}

			return xml;
		}

		public UserConfigurationDictionaryObjectType Type
		{
			get{ return type; }
			set{ type = value; }	
		}

		public System.Collections.Generic.IList<string> Values
		{
			get{ return valueList; }
		}
	}
}
