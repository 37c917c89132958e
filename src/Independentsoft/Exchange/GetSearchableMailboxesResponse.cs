/*
 * Reads a searchable-mailboxes SOAP response in one forward pass over the stream given to the
 * internal constructor. A single flat loop matches the response element, the status elements and
 * the mailbox container wherever they occur. Status fields are therefore taken from any matching
 * element in the message namespace, not only from children of the response element. Results land
 * in fields inherited from Response and in the mailbox list that the property returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a response to a GetSearchableMailboxesRequest.
	/// </summary>
	public class GetSearchableMailboxesResponse : Response
	{
		/// <summary>
		/// Holds mailboxes in the order their elements appear; stays empty when the response has no
		/// container or the container has no mailbox elements.
		/// </summary>
		IList<SearchableMailbox> searchableMailboxes = new List<SearchableMailbox>();

		private GetSearchableMailboxesResponse()
		{

		}

		internal GetSearchableMailboxesResponse(Stream stream)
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
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.GET_SEARCHABLE_MAILBOXES_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					// Only the ResponseClass attribute is read here; the element's children are
					// reached by later passes of the outer loop.
					string responseClassAttribute = xmlReader.GetAttribute(Soap.RESPONSE_CLASS_ATTRIBUTE);

					if (responseClassAttribute != null && responseClassAttribute.Length > 0)
					{
						this.responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
					}
				}
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.MESSAGE_TEXT_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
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
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.SEARCHABLE_MAILBOXES_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					// Stays on the container until its end tag, adding one SearchableMailbox per
					// child element in the types namespace; a self-closing container ends the loop
					// on its first pass.
					while (true)
					{
						if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.SEARCHABLE_MAILBOX_ELEMENT && xmlReader.NamespaceURI == Namespace.TYPE)
						{
							SearchableMailbox searchableMailbox = new SearchableMailbox(xmlReader);
							searchableMailboxes.Add(searchableMailbox);
						}

						if (xmlReader.LocalName == Soap.SEARCHABLE_MAILBOXES_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
						{
							break;
						}

						// Without this advance the loop would test the same node forever.
						xmlReader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Gets the list of SearchableMailbox objects.
		/// </summary>
		public IList<SearchableMailbox> SearchableMailboxes
		{
			get
			{
				return this.searchableMailboxes;
			}
		}
	}
}
