/*
 * Reads a GetSharingFolder SOAP response in one pass from the internal constructor, keeping the
 * status fields inherited from Response and the folder id the server returns. An outer loop takes
 * server version info and finds the response element; a nested loop then reads its children until
 * the response closes.
 */
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a GetSharingFolder response.
	/// </summary>
	public class GetSharingFolderResponse : Response
	{
		/// <summary>
		/// Stays null unless a sharing folder id element appears inside the response.
		/// </summary>
		FolderId folderId;

		private GetSharingFolderResponse()
		{
		}

		/// <summary>
		/// Private parameterless constructor aside, this is the only way to create an instance, and
		/// it always parses the given stream.
		/// </summary>
		internal GetSharingFolderResponse(Stream stream)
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
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.GET_SHARING_FOLDER_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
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
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.SHARING_FOLDER_ID_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							// The id and change key come from attributes, not element text; a
							// missing attribute yields null, which is passed to FolderId as is.
							string id = xmlReader.GetAttribute(Soap.ID_ATTRIBUTE);
							string changeKey = xmlReader.GetAttribute(Soap.CHANGE_KEY_ATTRIBUTE);
							this.folderId = new FolderId(id, changeKey);
						}

						// Tested after each branch so an end tag reached by ReadInnerXml is caught
						// before Read moves on; a self-closing response element ends the loop on
						// the first pass.
						if (xmlReader.LocalName == Soap.GET_SHARING_FOLDER_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
						{
							break;
						}

						// Advances one node; without it the loop would examine the same node
						// forever.
						xmlReader.Read();
					}

				}
			}
		}

		/// <summary>
		/// Gets the FolderId instance that represents the new folder's Id and ChangeKey properties.
		/// </summary>
		public FolderId FolderId
		{
			get
			{
				return this.folderId;
			}
		}
	}
}
