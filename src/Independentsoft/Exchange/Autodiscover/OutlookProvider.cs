/*
 * Reads an Outlook autodiscover reply into its User and Account parts and any Error. Each element
 * is passed to its own class on the shared reader until the input ends.
 */
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class OutlookProvider
	{
		private User user;
		private Account account;	
		private Error error;
	
		private OutlookProvider()
		{
		}

		internal OutlookProvider(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// Read runs before the first test, so the node the reader is on at construction is
			// skipped.
			while(reader.Read())
			{
				if(reader.IsStartElement() && reader.LocalName == "User" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
				{
					user = new User(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Account" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")
				{
					account = new Account(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Error" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006")
				{
					// Error is matched in the general autodiscover response namespace, not in the
					// Outlook 2006a one that User and Account use.
					error = new Error(reader);
				}
			}
		}

		public User User
		{
			get
			{
				return user;
			}
		}

		public Account Account
		{ 
			get
			{
				return account;
			}
		}   
		
		internal Error Error 
		{ 
			get
			{
				return error;
			}
		}  
	}
}
