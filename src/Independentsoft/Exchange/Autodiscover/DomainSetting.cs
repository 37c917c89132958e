/*
 * Holds one DomainSetting from a domain-settings reply: its name, value, xsi:type attribute, and
 * any WebClientUrl and ProtocolConnection entries. Parsing walks the shared reader up to the
 * closing DomainSetting tag and hands each nested list item to its own constructor. The
 * parameterless constructor leaves the strings null and the lists empty.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange.Autodiscover
{
	public class DomainSetting
	{
		private string name;
		private string value;
		private string type;
		private IList<WebClientUrl> webClientUrls = new List<WebClientUrl>();
		private IList<ProtocolConnection> protocolConnections = new List<ProtocolConnection>();

		public DomainSetting()
		{
		}

		internal DomainSetting(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// Must run while the reader is still on the DomainSetting start tag, because
			// GetAttribute reads that element's attributes; it returns null when no xsi:type is
			// present.
			type = reader.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");

			// Name and Value are read with ReadString, which leaves the reader on their end tags.
			// An empty DomainSetting element ends on the first pass because IsEmptyElement is
			// true, leaving only type set.
			while (true)
			{
				if (reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					name = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "Value" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					value = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "WebClientUrls" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					// Collects WebClientUrl items until the WebClientUrls end tag, or stops at
					// once for an empty element; Read steps over any other nodes in between.
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "WebClientUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
						{
							WebClientUrl webClientUrl = new WebClientUrl(reader);
							webClientUrls.Add(webClientUrl);
						}

						if (reader.LocalName == "WebClientUrls" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "ProtocolConnections" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "ProtocolConnection" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
						{
							ProtocolConnection protocolConnection = new ProtocolConnection(reader);
							protocolConnections.Add(protocolConnection);
						}

						if (reader.LocalName == "ProtocolConnections" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}

				if (reader.LocalName == "DomainSetting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		public string Name
		{
			get { return name; }
		}

		public string Value
		{
			get { return value; }
		}

		public string Type
		{
			get { return type; }
		}

		public IList<WebClientUrl> WebClientUrls
		{
			get { return webClientUrls; }
		}

		public IList<ProtocolConnection> ProtocolConnections
		{
			get { return protocolConnections; }
		}
	}
}
