/*
 * Reads the Type, Url and Name texts of a mobile sync Server element from the caller's reader,
 * stopping on the Server end tag so the caller can carry on.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class MobileSyncServer
	{
		/// <summary>
		/// Kept as raw text; it is not parsed.
		/// </summary>
		private string type;
		private string url;
		private string name;
		
		/// <summary>
		/// Creates new mobile synchronization server
		/// </summary>
		public MobileSyncServer()
		{   
		}

		/// <summary>
		/// The reader must be on the Server start tag. A self-closing &lt;Server/&gt; returns at
		/// once with all three fields null.
		/// </summary>
		internal MobileSyncServer(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// The reader moves once per pass, at the bottom, and the loop ends at the
			// end of the stream.
			while(!reader.EOF)
			{
				// Children are matched only in the mobilesync namespace, and a repeated child
				// overwrites the earlier value.
				if(reader.IsStartElement() && reader.LocalName == "Type" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					type = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "Url" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					url = reader.ReadString();
				}   
				else if (reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					name = reader.ReadString();
				}

				if(reader.LocalName == "Server" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006" && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}
		
		public string Type 
		{ 
			get
			{
				return type;
			}   
		}
		
		public string Url 
		{ 
			get
			{
				return url;
			}  
		}
		
		public string Name 
		{ 
			get
			{
				return name;
			}  
		}
	}
}
