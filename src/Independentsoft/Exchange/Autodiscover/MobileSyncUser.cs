/*
 * Reads the display name and e-mail address of a mobile sync User element from the caller's
 * reader, returning on the User end tag.
 */
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class MobileSyncUser
	{
		private string displayName;
		private string emailAddress;
		
		/// <summary>
		/// Creates new mobile synchronization user
		/// </summary>
		public MobileSyncUser()
		{   
		}

		internal MobileSyncUser(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					displayName = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "EMailAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					// The element name must be exactly EMailAddress, with a capital M; other
					// spellings are ignored.
					emailAddress = reader.ReadString();
				}

				// Stops on </User> or on a self-closing <User/>. With no child elements, both
				// properties stay null.
				if(reader.LocalName == "User" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006" && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}
		
		public string DisplayName 
		{ 
			get
			{
				return displayName;
			}
		}
		
		public string EmailAddress 
		{ 
			get
			{
				return emailAddress;
			}
		}
	}
}
