/*
 * Turns a server-time-zones SOAP response into a list of TimeZoneDefinition objects, reading the
 * stream once from the internal constructor. An outer loop takes server version info and waits for
 * the response start element. A nested loop then collects the response class, the status fields
 * and the definitions until that element closes, and a third loop walks the definitions container.
 * Status values go into fields inherited from Response, and definitions go into the list behind
 * the property.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a response to a GetServerTimeZonesRequest.
	/// </summary>
	public class GetServerTimeZonesResponse : Response
	{
		/// <summary>
		/// Definitions appear in the order the server lists them; the list stays empty when the
		/// container is absent or holds no definition elements.
		/// </summary>
		IList<TimeZoneDefinition> timeZoneDefinitions = new List<TimeZoneDefinition>();

		private GetServerTimeZonesResponse()
		{
		}

		internal GetServerTimeZonesResponse(Stream stream)
		{
			Parse(stream);
		}

		private void Parse(Stream stream)
		{
			XmlTextReader xmlReader = new XmlTextReader(stream);
			xmlReader.XmlResolver = null;

			// Read returns false at end of stream, which ends parsing; elements outside the
			// response element other than server version info are skipped.
			while (xmlReader.Read())
			{
				if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.SERVER_VERSION_INFO_ELEMENT && xmlReader.NamespaceURI == Namespace.TYPE)
				{
					this.serverVersionInfo = new ServerVersionInfo(xmlReader);
				}
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.GET_SERVER_TIME_ZONES_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					string responseClassAttribute = xmlReader.GetAttribute(Soap.RESPONSE_CLASS_ATTRIBUTE);

					if (responseClassAttribute != null && responseClassAttribute.Length > 0)
					{
						this.responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
					}

					while (true)
					{
						if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.MESSAGE_TEXT_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							this.message = xmlReader.ReadString();
						}
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.RESPONSE_CODE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							string responseCode = xmlReader.ReadString();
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
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.TIME_ZONE_DEFINITIONS_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							while (true)
							{
								if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.TIME_ZONE_DEFINITION_ELEMENT && xmlReader.NamespaceURI == Namespace.TYPE)
								{
									// Each definition element yields one object, added in document
									// order; the element name is passed to the constructor
									// together with the reader.
									TimeZoneDefinition timeZoneDefinition = new TimeZoneDefinition(xmlReader, Soap.TIME_ZONE_DEFINITION_ELEMENT);
									timeZoneDefinitions.Add(timeZoneDefinition);
								}

								if (xmlReader.LocalName == Soap.TIME_ZONE_DEFINITIONS_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
								{
									break;
								}

								xmlReader.Read();
							}
						}

						// The response end tag ends the loop, and so does a self-closing response
						// element on the first pass, in which case no child is read.
						if (xmlReader.LocalName == Soap.GET_SERVER_TIME_ZONES_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
						{
							break;
						}

						xmlReader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Gets the collection of time zone definitions.
		/// </summary>
		public IList<TimeZoneDefinition> TimeZoneDefinitions
		{
			get
			{
				return this.timeZoneDefinitions;
			}
		}
	}
}
