using System.Xml;
using Independentsoft.Exchange;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Each invalid recipient has an associated SmtpAddress, ResponseCode, and MessageText element. The members of this class deal with creating and manipulating these elements.
	/// </summary>
	public class InvalidRecipient
	{
		private string smtpAddress;
		private InvalidRecipientResponseCode responseCode;
		private string messageText;

		internal InvalidRecipient()
		{
		}

		internal InvalidRecipient(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{	
			// Loops until the closing InvalidRecipient tag, or until an empty InvalidRecipient
			// element, so the reader is left on that node for the caller.
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "SmtpAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					smtpAddress = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string value = reader.ReadString();

					// An empty ResponseCode keeps the field at its enum default instead of handing
					// an empty string to the parser.
					if(value != null && value.Length > 0)
					{
						responseCode = EnumUtil.ParseInvalidRecipientResponseCode(value);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					messageText = reader.ReadString();
				}

				// Checked after each child is read, so a self-closing InvalidRecipient ends the
				// loop on its first pass.
				if(reader.LocalName == "InvalidRecipient" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				// Advances one node; elements with other names or namespaces are skipped without
				// being read.
				reader.Read();
			}
		}

		/// <summary>
		/// Gets the SmtpAddress of the invalid recipient.
		/// </summary>
		public string SmtpAddress
		{
			get{ return smtpAddress;}
		}

		/// <summary>
		/// Gets the InvalidRecipientResponseCode of the invalid recipient.
		/// </summary>
		public InvalidRecipientResponseCode ResponseCode
		{
			get{ return responseCode;}
		}

		/// <summary>
		/// Gets the MessageText of the invalid recipient.
		/// </summary>
		public string MessageText
		{
			get{ return messageText;}
		}
	}
}
