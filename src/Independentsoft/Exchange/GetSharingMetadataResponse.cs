/*
 * Parses a sharing-metadata SOAP response in a single forward pass started by the internal
 * constructor. The outer loop records server version info. At the response start element it enters
 * a nested loop that reads the status fields and two containers until the response closes. Each
 * container has its own inner loop: one builds EncryptedSharedFolderData objects, the other
 * InvalidRecipient objects, and each stops at its own container's end tag. The results sit in two
 * lists that the properties return directly.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a GetSharingMetadata response.
	/// </summary>
	public class GetSharingMetadataResponse : Response
	{
		/// <summary>
		/// Entries appear in the order of their data elements; this is the same list instance the
		/// property exposes.
		/// </summary>
		IList<EncryptedSharedFolderData> encryptedSharedFolderDataList = new List<EncryptedSharedFolderData>();
		/// <summary>
		/// Collects the recipients listed as invalid; stays empty when that container is absent.
		/// </summary>
		IList<InvalidRecipient> invalidRecipients = new List<InvalidRecipient>();

		private GetSharingMetadataResponse()
		{
		}

		internal GetSharingMetadataResponse(Stream stream)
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
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.GET_SHARING_METADATA_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					// A missing or empty ResponseClass attribute leaves the inherited response
					// class unchanged.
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
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.ENCRYPTED_SHARED_FOLDER_DATA_COLLECTION_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							// Only data elements in the types namespace become objects; other
							// nodes in the container are stepped over by the Read below.
							while (true)
							{
								if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.ENCRYPTED_SHARED_FOLDER_DATA_ELEMENT && xmlReader.NamespaceURI == Namespace.TYPE)
								{
									EncryptedSharedFolderData encryptedSharedFolderData = new EncryptedSharedFolderData(xmlReader);
									encryptedSharedFolderDataList.Add(encryptedSharedFolderData);
								}

								if (xmlReader.LocalName == Soap.ENCRYPTED_SHARED_FOLDER_DATA_COLLECTION_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
								{
									break;
								}

								xmlReader.Read();
							}
						}
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.INVALID_RECIPIENTS_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							// Same walk as the data container: a self-closing invalid-recipients
							// element breaks on the first pass and leaves the list empty.
							while (true)
							{
								if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.INVALID_RECIPIENT_ELEMENT && xmlReader.NamespaceURI == Namespace.TYPE)
								{
									InvalidRecipient invalidRecipient = new InvalidRecipient(xmlReader);
									invalidRecipients.Add(invalidRecipient);
								}

								if (xmlReader.LocalName == Soap.INVALID_RECIPIENTS_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
								{
									break;
								}

								xmlReader.Read();
							}

						}

						// Runs after every branch, including after an inner loop stops on a
						// container end tag. A container end never satisfies this test, so only
						// the response end tag ends the loop.
						if (xmlReader.LocalName == Soap.GET_SHARING_METADATA_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
						{
							break;
						}

						// Moves past the current node, which for a just-finished container is its
						// end tag.
						xmlReader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Gets the collection of EncryptedSharedFolderData objects.
		/// </summary>
		public IList<EncryptedSharedFolderData> EncryptedSharedFolderDataList
		{
			get
			{
				return this.encryptedSharedFolderDataList;
			}
		}

		/// <summary>
		/// Gets the collection of InvalidRecipient objects.
		/// </summary>
		public IList<InvalidRecipient> InvalidRecipients
		{
			get
			{
				return this.invalidRecipients;
			}
		}
	}
}
