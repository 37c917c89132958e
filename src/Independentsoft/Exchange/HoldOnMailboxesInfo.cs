/*
 * Reads a whole response stream for a mailbox hold operation. It fills the inherited Response
 * fields (server version, response class, message text, code, link key, message XML) and a
 * MailboxHoldResult. The caller names the response element by localName, and its ResponseClass
 * attribute is taken; every other element is matched by name and namespace anywhere in the stream.
 */
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class HoldOnMailboxesInfo : Response
	{
		private MailboxHoldResult mailboxHoldResult;		

		private HoldOnMailboxesInfo()
		{

		}

		internal HoldOnMailboxesInfo(Stream stream, string localName)
        {
			Parse(stream, localName);
        }
		
		private void Parse(Stream stream, string localName)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			// DTDs are ignored and the resolver is cleared, so no DOCTYPE is processed and no
			// external resource is fetched while reading.
			reader.DtdProcessing = DtdProcessing.Ignore;
			reader.XmlResolver = null;
		
			// Runs until the end of the stream. When an element occurs more than once, the last
			// occurrence wins.
			while(reader.Read())
			{
				if(reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// ServerVersionInfo is matched in the types namespace, while every other
					// matched element is in the messages namespace.
					serverVersionInfo  = new ServerVersionInfo(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					string attribute = reader.GetAttribute("ResponseClass");

					// A missing or empty ResponseClass leaves the inherited value unchanged.
					if(attribute != null && attribute.Length > 0)
					{
						responseClass = EnumUtil.ParseResponseClass(attribute);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					message = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					string responseCodeString = reader.ReadString();
					responseCode = EnumUtil.ParseResponseCode(responseCodeString);
				}
				else if(reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					descriptiveLinkKey = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					// Keeps the raw inner markup rather than just the text, so the nested XML
					// stays available to callers.
					xmlMessage = reader.ReadInnerXml();
				}
				else if(reader.IsStartElement() && reader.LocalName == "MailboxHoldResult" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					// The hold result object parses its own element, starting from the current
					// reader position.
					mailboxHoldResult = new MailboxHoldResult(reader);
				}
			}
		}

		public MailboxHoldResult MailboxHoldResult
		{
			get 
			{
				return mailboxHoldResult;
			}
		}
	}
}
