/*
 * Builds the result of an inbox-rules call by reading the SOAP response stream once, from the
 * internal constructor, with a forward-only XmlTextReader. The outer loop picks up server version
 * info anywhere. At the GetInboxRulesResponse start element it hands control to a nested loop,
 * which reads the status fields, the rule-blob flag and the rule list until that element closes.
 * Values go into fields inherited from Response and into the two fields here, which the read-only
 * properties return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a response to a GetInboxRulesRequest
	/// </summary>
	public class GetRulesResponse : Response
	{
		/// <summary>
		/// Stays false when the flag element is missing or has empty text.
		/// </summary>
		bool outlookRuleBlobExists;
		/// <summary>
		/// Filled in document order as rule elements are read; the property returns this same list
		/// instance, so a caller's changes show through it.
		/// </summary>
		IList<Rule> rules = new List<Rule>();

		private GetRulesResponse()
		{
		}

		internal GetRulesResponse(Stream stream)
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
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == "GetInboxRulesResponse" && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					string responseClassAttribute = xmlReader.GetAttribute(Soap.RESPONSE_CLASS_ATTRIBUTE);

					if (responseClassAttribute != null && responseClassAttribute.Length > 0)
					{
						this.responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
					}

					// The reader is still on the response start element, so for a self-closing
					// response element the end check below fires on the first pass and no child is
					// read.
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
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.OUTLOOK_RULE_BLOB_EXISTS_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							string outlookRuleBlobExistsString = xmlReader.ReadString();

							if (outlookRuleBlobExistsString != null && outlookRuleBlobExistsString.Length > 0)
							{
								// bool.Parse accepts True or False in any letter case, so "true"
								// gives true; any other text throws FormatException out of the
								// constructor.
								this.outlookRuleBlobExists = bool.Parse(outlookRuleBlobExistsString);
							}
						}
						else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.INBOX_RULES_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
						{
							// Walks the rules container node by node, building one Rule per rule
							// element in the types namespace, and stops at the container's end
							// tag, or at once if the container is self-closing.
							while (true)
							{
								if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.RULE_ELEMENT && xmlReader.NamespaceURI == Namespace.TYPE)
								{
									Rule rule = new Rule(xmlReader);
									rules.Add(rule);
								}

								if (xmlReader.LocalName == Soap.INBOX_RULES_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
								{
									break;
								}

								xmlReader.Read();
							}
						}

						// Checked after every branch, so when a read such as ReadInnerXml leaves
						// the reader on the response end tag, the loop stops there instead of
						// calling Read again.
						if (xmlReader.LocalName == "GetInboxRulesResponse" && xmlReader.NamespaceURI == Namespace.MESSAGE && (xmlReader.NodeType == XmlNodeType.EndElement || xmlReader.IsEmptyElement))
						{
							break;
						}

						xmlReader.Read();
					}

				}
			}
		}

		/// <summary>
		/// Gets the Boolean value that indicates whether the Exchange server has a valid client rules file.
		/// </summary>
		public bool OutlookRuleBlobExists
		{
			get
			{
				return outlookRuleBlobExists;
			}
		}

		/// <summary>
		/// Gets the collection of Rule objects
		/// </summary>
		public IList<Rule> Rules
		{
			get
			{
				return this.rules;
			}
		}
	}
}
