/*
 * Models a dictionary key as a type tag plus one or more string values and converts it to and from
 * a DictionaryKey element. The type defaults to String, and values passed in are copied into this
 * object's own list.
 */
namespace Independentsoft.Exchange
{
	public class UserConfigurationDictionaryKey
	{
		private UserConfigurationDictionaryObjectType type = UserConfigurationDictionaryObjectType.String;
		private System.Collections.Generic.IList<string> valueList = new System.Collections.Generic.List<string>();

		public UserConfigurationDictionaryKey()
		{
		}
		
		public UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType type, string value)
		{
			this.type = type;
			valueList.Add(value);
		}

		/// <summary>
		/// Copies the items one by one, so later changes to the caller's list don't reach this key;
		/// null input yields an empty list.
		/// </summary>
		public UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType type, System.Collections.Generic.IList<string> values)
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

		internal UserConfigurationDictionaryKey(System.Xml.XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Every Value element is appended, with an empty one added as an empty string. An empty
		/// Type element keeps the current type, which is String by default.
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

				if(reader.LocalName == "DictionaryKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		/// <summary>
		/// Type is always written, even with no values. Null values are skipped, so a key holding
		/// {"a", null} writes a single Value element.
		/// </summary>
		internal string ToXml()
		{
			string xml = "<t:DictionaryKey>";
		
			xml += "<t:Type>"+EnumUtil.ParseUserConfigurationDictionaryObjectType(type)+"</t:Type>";

			for (int i = 0; i < valueList.Count; i++)
			{
				if(valueList[i] != null)
				{
					xml += "<t:Value>"+Util.EncodeEscapeCharacters(valueList[i])+"</t:Value>";
				}
			}

			xml += "</t:DictionaryKey>";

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
