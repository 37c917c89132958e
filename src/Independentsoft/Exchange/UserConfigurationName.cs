/*
 * Identifies a stored settings object by a name attribute and a folder, which can be either a
 * regular or a distinguished folder id. Both forms parse into the one FolderId field, and ToXml
 * writes them back under an element name the caller may choose.
 */
namespace Independentsoft.Exchange
{
	public class UserConfigurationName
	{
		private string							name;
		private FolderId						folderId;

		public UserConfigurationName()
		{
		}
		
		public UserConfigurationName(string name, FolderId folderId)
		{
			this.name = name;
			this.folderId = folderId;
		}

		internal UserConfigurationName(System.Xml.XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(System.Xml.XmlTextReader reader)
		{
			// The attribute has to be read first, while the reader still sits on the opening tag.
			name = reader.GetAttribute("Name");

			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					folderId = new FolderId(reader, "FolderId");
				}
				else if(reader.IsStartElement() && reader.LocalName == "DistinguishedFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// StandardFolderId goes into the same FolderId field, so ToXml writes back
					// whichever form was read.
					folderId = new StandardFolderId(reader);
				}

				if(reader.LocalName == "UserConfigurationName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		internal string ToXml()
		{
			return ToXml("t:UserConfigurationName");
		}

		/// <summary>
		/// With a null name the attribute is omitted; for example, localName "m:X" with no name and
		/// no folder gives "&lt;m:X&gt;&lt;/m:X&gt;".
		/// </summary>
		internal string ToXml(string localName)
		{
			string nameAttribute = "";

			if(name != null)
			{
				nameAttribute = " Name=\"" +Util.EncodeEscapeCharacters(name)+"\"";
			}
			
			string xml = "<"+localName+nameAttribute+">";

			if(folderId != null)
			{
				xml += folderId.ToXml();
			}

			xml += "</"+localName+">";

			return xml;
		}

		public string Name
		{
			get{ return name; }
			set{ name = value; }	
		}

		public FolderId FolderId
		{
			get{ return folderId; }
			set{ folderId = value; }	
		}
	}
}
