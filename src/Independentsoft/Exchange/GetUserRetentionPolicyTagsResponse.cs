/*
 * Reads a user-retention-policy-tags SOAP response in one forward pass from the internal
 * constructor. A single outer loop matches the response element, the status elements and the tags
 * container wherever they occur. Only the container gets a nested loop, which builds one
 * RetentionPolicyTag per tag element until the container closes. Status values go into fields
 * inherited from Response, and tags go into the list returned by the property.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a response to a GetUserRetentionPolicyTagsRequest
    /// </summary>
    public class GetUserRetentionPolicyTagsResponse : Response
	{
		/// <summary>
		/// Tags appear in the order of their elements; the property hands out this same list, so
		/// changes made through it are seen by every holder.
		/// </summary>
		IList<RetentionPolicyTag> retentionPolicyTags = new List<RetentionPolicyTag>();

		private GetUserRetentionPolicyTagsResponse()
		{
		}

		internal GetUserRetentionPolicyTagsResponse(Stream stream)
		{
			Parse(stream);
		}

		private void Parse(Stream stream)
		{
			XmlTextReader xmlReader = new XmlTextReader(stream);
			// With no resolver, the reader does not fetch external resources such as DTDs
			// referenced in the response.
			xmlReader.XmlResolver = null;

			while (xmlReader.Read())
			{
				if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.SERVER_VERSION_INFO_ELEMENT && xmlReader.NamespaceURI == Namespace.TYPE)
				{
					this.serverVersionInfo = new ServerVersionInfo(xmlReader);
				}
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.GET_USER_RETENTION_POLICY_TAGS_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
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
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.RETENTION_POLICY_TAGS_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					// Entered on the container start tag; a self-closing container matches the
					// exit test at once and adds nothing.
					while (true)
					{
						if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.RETENTION_POLICY_TAG_ELEMENT && xmlReader.NamespaceURI == Namespace.TYPE)
						{
							RetentionPolicyTag retentionPolicyTag = new RetentionPolicyTag(xmlReader);
							retentionPolicyTags.Add(retentionPolicyTag);
						}

						if (xmlReader.LocalName == Soap.RETENTION_POLICY_TAGS_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
						{
							break;
						}

						// Steps to the next node so the loop can reach the container end tag.
						xmlReader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Gets the collection of Retention Policy tags for the mailbox.
		/// </summary>
		public IList<RetentionPolicyTag> RetentionPolicyTags
		{
			get
			{
				return this.retentionPolicyTags;
			}
		}
	}
}
