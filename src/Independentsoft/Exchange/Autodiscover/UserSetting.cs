/*
 * Builds one returned setting from its XML element: the xsi:type attribute, a name, a plain string
 * value, and lists of web client addresses and protocol connections. Parse walks the shared reader
 * forward and gives each WebClientUrl and ProtocolConnection element to that type's constructor.
 * Each constructor returns with the reader on its own closing tag, and this loop continues from
 * there. The two lists start empty, so they are never null even when no such elements appear.
 */
namespace Independentsoft.Exchange.Autodiscover
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

	public class UserSetting
	{
        private string name;
        private string value;
        private string type;
        private IList<WebClientUrl> webClientUrls = new List<WebClientUrl>();
        private IList<ProtocolConnection> protocolConnections = new List<ProtocolConnection>();

		public UserSetting()
		{
		}

        /// <summary>
        /// Expects the reader on the opening UserSetting tag and leaves it on the matching closing
        /// tag, or on the tag itself when the element is empty.
        /// </summary>
        internal UserSetting(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Read before the loop because GetAttribute only sees the current element's
            // attributes, and the first Read moves off the UserSetting tag. A missing attribute
            // leaves type null.
            type = reader.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");

            do
            {
                // ReadString takes the element's text and leaves the reader on its closing tag. A
                // setting with no Value element keeps value null, and a repeated element
                // overwrites the earlier text.
                if(reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    name = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Value" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    value = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientUrls" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    // Collects children until the WebClientUrls closing tag, or stops at once when
                    // the container is an empty element.
                    do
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

                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ProtocolConnections" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    // Same pattern as WebClientUrls: stops on the closing ProtocolConnections tag
                    // or an empty container.
                    do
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

                    } while (true);
                }

                // Ends the outer loop on the UserSetting closing tag or an empty UserSetting
                // element. The caller in UserResponse then sees the same node and steps past it.
                if (reader.LocalName == "UserSetting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();

            } while (true);
        }

		public string Name
		{
			get
			{
                return name;
			}
		}

		public string Value
		{
            get
            {
                return value;
            }
		}

		public string Type
		{
            get
            {
                return type;
            }
		}

		public IList<WebClientUrl> WebClientUrls
		{
			get
			{
                return webClientUrls;
			}
		}

		public IList<ProtocolConnection> ProtocolConnections
		{
			get
			{
                return protocolConnections;
			}
		}
	}
}
