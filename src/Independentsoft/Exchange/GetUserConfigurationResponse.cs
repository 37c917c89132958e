/*
 * Reads a user-configuration SOAP response once, from the internal constructor, storing the status
 * fields inherited from Response and the single UserConfiguration the server returns. An outer
 * loop takes server version info and finds the response element. A nested loop reads its children,
 * hands the configuration element to the UserConfiguration constructor, and stops when the
 * response closes.
 */
using System.Xml;
using System.IO;


namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represent a response to a GetUserConfigurationRequest.
	/// </summary>
	public class GetUserConfigurationResponse : Response
	{
		/// <summary>
		/// Null until a configuration element is read; if the element appears more than once, the
		/// last one is kept.
		/// </summary>
		UserConfiguration userConfiguration;
		
		private GetUserConfigurationResponse()
		{
			
		}

		internal GetUserConfigurationResponse(Stream stream)
		{
			Parse(stream);
		}

		private void Parse(Stream stream)
		{
			XmlTextReader xmlReader = new XmlTextReader(stream);
			xmlReader.XmlResolver = null;

			while (xmlReader.Read())
			{
				if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.SERVER_VERSION_INFO_ELEMENT && xmlReader.NamespaceURI == Namespace.TYPE)
				{
					this.serverVersionInfo = new ServerVersionInfo(xmlReader);
				}
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.GET_USER_CONFIGURATION_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					string responseClassAttribute = xmlReader.GetAttribute(Soap.RESPONSE_CLASS_ATTRIBUTE);

					if (responseClassAttribute != null && responseClassAttribute.Length > 0)
					{
						this.responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
					}

					// Starts on the response start element; a self-closing response element leaves
					// the loop at the first check, with only the response class set.
					while (true)
					{
						if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.MESSAGE_TEXT_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							this.message = xmlReader.ReadString();
						}
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.RESPONSE_CODE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							string responseCode = xmlReader.ReadString();
							// ParseResponseCode maps the element's text to the response-code value
							// kept on the base class.
							this.responseCode = EnumUtil.ParseResponseCode(responseCode);
						}
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.DESCRIPTIVE_LINK_KEY_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							this.descriptiveLinkKey = xmlReader.ReadString();
						}
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.MESSAGE_XML_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							this.xmlMessage = xmlReader.ReadInnerXml();
						}
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.USER_CONFIGURATION_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							// The reader itself is handed over, so where that constructor leaves
							// it decides which node the end check and the Read below see next.
							this.userConfiguration = new UserConfiguration(xmlReader);
						}

						if (xmlReader.LocalName == Soap.GET_USER_CONFIGURATION_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
						{
							break;
						}

						xmlReader.Read();
					}

				}
			}
		}

		/// <summary>
		/// Gets the UserConfiguration.
		/// </summary>
		public UserConfiguration UserConfiguration
		{
			get
			{
				return this.userConfiguration;
			}
		}
	}
}
