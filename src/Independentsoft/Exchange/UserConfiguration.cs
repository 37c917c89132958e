/*
 * Converts a stored per-folder settings object to and from service XML: a name with its folder, an
 * item id, a dictionary of key/value entries, an XML payload and a binary payload. The internal
 * reader constructor runs Parse, which hands each nested element to that type's own parser; that
 * parser leaves the reader on the element's end before this loop moves on. ToXml works the other
 * way, asking each part for its fragment and skipping absent ones.
 */
namespace Independentsoft.Exchange
{
	public class UserConfiguration
	{
		private UserConfigurationName				name;
		private ItemId								itemId;
		/// <summary>
		/// Always starts as an empty list and has no setter; callers fill it through Entries, and
		/// Parse appends to it.
		/// </summary>
		private System.Collections.Generic.IList<UserConfigurationDictionaryEntry> entries = new System.Collections.Generic.List<UserConfigurationDictionaryEntry>();
		private string								xmlData;
		private byte[]								binaryData;

		public UserConfiguration()
		{
		}
		
		public UserConfiguration(UserConfigurationName name)
		{
			this.name = name;
		}

		internal UserConfiguration(System.Xml.XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Expects the reader on the opening UserConfiguration tag and stops only on that element's
		/// end tag in the messages namespace, or at once if the opening tag is self-closing.
		/// </summary>
		private void Parse(System.Xml.XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "UserConfigurationName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					name = new UserConfigurationName(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					itemId = new ItemId(reader, "ItemId");
				}
				else if(reader.IsStartElement() && reader.LocalName == "Dictionary" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Gathers every DictionaryEntry until the Dictionary end tag, or stops at once
					// when the Dictionary tag is self-closing.
					while (true)
					{
						if(reader.IsStartElement() && reader.LocalName == "DictionaryEntry" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(reader);
							entries.Add(entry);
						}

						if(reader.LocalName == "Dictionary" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}

				}
				else if(reader.IsStartElement() && reader.LocalName == "XmlData" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					xmlData = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "BinaryData" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string data = reader.ReadString();

					// Empty BinaryData text leaves binaryData null rather than a zero-length
					// array; "AQI=" would decode to the two bytes 1 and 2.
					if(data != null && data.Length > 0)
					{
						binaryData = System.Convert.FromBase64String(data);
					}
				}

				if(reader.LocalName == "UserConfiguration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		/// <summary>
		/// No namespace is declared here, so whatever XML encloses this fragment must declare the t
		/// prefix used by the children.
		/// </summary>
		internal string ToXml()
		{
			string xml = "<UserConfiguration>";

			if(name != null)
			{
				xml += name.ToXml();
			}

			if(itemId != null)
			{
				xml += itemId.ToXml();
			}

			// Null entries are skipped, and an empty list writes no Dictionary element at all.
			if(entries != null && entries.Count > 0)
			{
				xml += "<t:Dictionary>";

				for (int i = 0; i < entries.Count; i++)
				{
					if(entries[i] != null)
					{
						xml += entries[i].ToXml();
					}
				}

				xml += "</t:Dictionary>";
			}

			if(xmlData != null)
			{
				xml += "<t:XmlData>"+Util.EncodeEscapeCharacters(xmlData)+"</t:XmlData>";
			}

			if(binaryData != null && binaryData.Length > 0)
			{
				string binary = System.Convert.ToBase64String(binaryData, 0, binaryData.Length);
				xml += "<t:BinaryData>"+binary+"</t:BinaryData>";
			}

			xml += "</UserConfiguration>";

			return xml;
		}

		public UserConfigurationName Name
		{
			get{ return name; }
			set{ name = value; }	
		}

		public ItemId ItemId
		{
			get{ return itemId; }
			set{ itemId = value; }	
		}

		public System.Collections.Generic.IList<UserConfigurationDictionaryEntry> Entries
		{
			get{ return entries; }
		}

		public string XmlData
		{
			get{ return xmlData; }
			set{ xmlData = value; }	
		}

		public byte[] BinaryData
		{
			get{ return binaryData; }
			set{ binaryData = value; }	
		}
	}
}
