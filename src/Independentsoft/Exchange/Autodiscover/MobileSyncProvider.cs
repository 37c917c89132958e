/*
 * Reads a mobile sync Provider reply: the culture text, the user, and the Server and Error entries
 * found inside Action elements. Each of those children is handed to its own class on the shared
 * reader. Parse keeps reading until the reader runs out of input, so after construction the reader
 * is at the end of the document.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class MobileSyncProvider
	{
		private string culture;
		private MobileSyncUser user;
		private MobileSyncServer server;
		private MobileSyncError error;
		
		/// <summary>
		/// Private, so instances come only from the internal reader constructor.
		/// </summary>
		private MobileSyncProvider()
		{
		}

		internal MobileSyncProvider(XmlTextReader reader)
		{
			Parse(reader);
		}
		
		private void Parse(XmlTextReader reader)
		{
			// Read runs before the first test, so the node the reader is on at construction is
			// skipped. A Culture, User or Action is seen only if it comes after that node.
			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					culture = reader.ReadString();					
				}
				else if (reader.IsStartElement() && reader.LocalName == "User" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					user = new MobileSyncUser(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Action" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{					
					// Server and Error are looked for only inside Action, and a later Server or
					// Error replaces the earlier one.
					while(true)
					{
						if (reader.IsStartElement() && reader.LocalName == "Server" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
						{
							server = new MobileSyncServer(reader);
						}
						else if (reader.IsStartElement() && reader.LocalName == "Error" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
						{
							error = new MobileSyncError(reader);
						}
						
						if(reader.LocalName == "Action" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006" && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
			}
		}

		public string Culture
		{
			get
			{
				return culture;
			}
		}  

		public MobileSyncUser User
		{
			get
			{
				return user;
			}
		} 

		public MobileSyncServer Server
		{
			get
			{
				return server;
			}
		}  

		internal MobileSyncError Error
		{
			get
			{
				return error;
			}
		}  		
	}
}
