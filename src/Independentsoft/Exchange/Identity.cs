/*
 * Holds the identity to impersonate and renders it as an ExchangeImpersonation SOAP header
 * fragment wrapping a ConnectingSID element. Any combination of the four identifying values may be
 * set.
 */
namespace Independentsoft.Exchange
{
	public class Identity
	{
		private string principalName;
		private string sid;
		private string primarySmtpAddress;
		private string smtpAddress;

		public Identity()
		{
		}
		
		public Identity(string primarySmtpAddress)
		{
			this.primarySmtpAddress = primarySmtpAddress;
		}

		/// <summary>
		/// Writes only the non-null fields, in the fixed order PrincipalName, SID,
		/// PrimarySmtpAddress, SmtpAddress, each escaped by Util.EncodeEscapeCharacters. For new
		/// Identity(x), ConnectingSID holds a single PrimarySmtpAddress element containing x
		/// escaped. With all fields null, ConnectingSID is written empty.
		/// </summary>
		internal string ToXml()
		{
			string documentTypeXml = "<t:ExchangeImpersonation>";
            documentTypeXml += "<t:ConnectingSID>";
			
			if(principalName != null)
            {
            	documentTypeXml += "<t:PrincipalName>" + Util.EncodeEscapeCharacters(principalName) + "</t:PrincipalName>";
            }

			if(sid != null)
            {
            	documentTypeXml += "<t:SID>" + Util.EncodeEscapeCharacters(sid) + "</t:SID>";
            }

			if(primarySmtpAddress != null)
			{
				documentTypeXml += "<t:PrimarySmtpAddress>" + Util.EncodeEscapeCharacters(primarySmtpAddress) + "</t:PrimarySmtpAddress>";
			}
            
			if(smtpAddress != null)
			{
				documentTypeXml += "<t:SmtpAddress>" + Util.EncodeEscapeCharacters(smtpAddress) + "</t:SmtpAddress>";
			}

			documentTypeXml += "</t:ConnectingSID>";
            documentTypeXml += "</t:ExchangeImpersonation>";

			return documentTypeXml;
		}

		public string PrincipalName
		{
			get
			{
				return principalName;
			}
			set
			{
				principalName = value;
			}
		}

		public string Sid
		{
			get
			{
				return sid;
			}
			set
			{
				sid = value;
			}
		}
		
		public string PrimarySmtpAddress
		{
			get
			{
				return primarySmtpAddress;
			}
			set
			{
				primarySmtpAddress = value;
			}
		}

		public string SmtpAddress
		{
			get
			{
				return smtpAddress;
			}
			set
			{
				smtpAddress = value;
			}
		}
	}
}
