/*
 * Reads a GetServiceConfiguration reply from a stream into the inherited response fields and up to
 * three configuration objects. The constructor parses at once and walks the whole document.
 * ServerVersionInfo is taken wherever it appears, and the children of the response element are
 * scanned until its end tag. A configuration absent from the reply leaves its property null.
 */
using System.Xml;
using System.IO;

namespace Independentsoft.Exchange
{
	public class ServiceConfigurationResponse : Response
	{
		private MailTipsConfiguration mailTipsConfiguration;
		private UnifiedMessagingConfiguration unifiedMessagingConfiguration;
		private ProtectionRulesConfiguration protectionRulesConfiguration;

		private ServiceConfigurationResponse()
		{
		}

		internal ServiceConfigurationResponse(Stream stream)
		{
			Parse(stream);
		}

		private void Parse(Stream stream)
		{
			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == Namespace.Types)
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "GetServiceConfigurationResponse" && reader.NamespaceURI == Namespace.Messages)
				{
					string responseClassText = reader.GetAttribute("ResponseClass");

					// A missing or empty ResponseClass attribute leaves the inherited
					// responseClass untouched instead of failing.
					if (responseClassText != null && responseClassText.Length > 0)
					{
						responseClass = EnumUtil.ParseResponseClass(responseClassText);
					}

					// Each pass checks the current node before reading the next one, so the
					// response element the outer Read stopped on is examined too.
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == Namespace.Messages)
						{
							this.message = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == Namespace.Messages)
						{
							string responseCodeText = reader.ReadString();
							this.responseCode = EnumUtil.ParseResponseCode(responseCodeText);
						}
						else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == Namespace.Messages)
						{
							this.descriptiveLinkKey = reader.ReadString();
						}
						else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == Namespace.Messages)
						{
							// ReadInnerXml keeps the children of MessageXml as raw markup text
							// rather than parsing them.
							xmlMessage = reader.ReadInnerXml();
							continue;
						}
						else if (reader.IsStartElement() && reader.LocalName == "MailTipsConfiguration" && reader.NamespaceURI == Namespace.Messages)
						{
							mailTipsConfiguration = new MailTipsConfiguration(reader);
						}
						else if (reader.IsStartElement() && reader.LocalName == "UnifiedMessagingConfiguration" && reader.NamespaceURI == Namespace.Messages)
						{
							unifiedMessagingConfiguration = new UnifiedMessagingConfiguration(reader);
						}
						else if (reader.IsStartElement() && reader.LocalName == "ProtectionRulesConfiguration" && reader.NamespaceURI == Namespace.Messages)
						{
							protectionRulesConfiguration = new ProtectionRulesConfiguration(reader);
						}

						// Ends the scan at the closing GetServiceConfigurationResponse tag, or at
						// once when that element is self-closing, so an empty response is handled
						// without reading on.
						if (reader.LocalName == "GetServiceConfigurationResponse" && reader.NamespaceURI == Namespace.Messages && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
			}
		}

		public MailTipsConfiguration MailTipsConfiguration
		{
			get { return mailTipsConfiguration; }
		}

		public UnifiedMessagingConfiguration UnifiedMessagingConfiguration
		{
			get { return unifiedMessagingConfiguration; }
		}

		public ProtectionRulesConfiguration ProtectionRulesConfiguration
		{
			get { return protectionRulesConfiguration; }
		}
	}
}
