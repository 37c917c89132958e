/*
 * Reads the display name, legacy DN and deployment id texts of a User element in an Outlook
 * autodiscover reply from the caller's reader. It returns on the User end tag so the caller's loop
 * continues.
 */
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class User
	{
		private string displayName;
		private string legacyDN;
		private string deploymentId;
		
		/// <summary>
		/// Creates new user from the autodiscover service
		/// </summary>
		public User()
		{   
		}

		/// <summary>
		/// The reader must be on the User start tag. A self-closing &lt;User/&gt; returns at once
		/// with all fields null.
		/// </summary>
		internal User(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				// Each child is matched by name and by the Outlook 2006a namespace. A repeated
				// child overwrites the previous text, and ReadString keeps only the text before
				// any nested markup.
				if(reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
				{
					displayName = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "LegacyDN" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
				{
					legacyDN = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "DeploymentId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
				{
					deploymentId = reader.ReadString();
				}

				if(reader.LocalName == "User" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a" && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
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
		
		public string LegacyDN 
		{ 
			get
			{
				return legacyDN;
			}  
		}
		
		public string DeploymentId 
		{ 
			get
			{
				return deploymentId;
			}  
		}
	}
}
