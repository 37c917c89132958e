/*
 * Parses and writes the EWS AcceptItem element, which accepts the meeting identified by its
 * ReferenceItemId. Reading walks the reader forward from its current node and fills the inherited
 * item fields from recognised children in the types namespace. It stops on the closing or empty
 * AcceptItem node, so the caller must place the reader at or before that element. Writing goes the
 * other way and concatenates the fields that are set into a t:-prefixed fragment.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Accepts the meeting in the reference item.
	/// </summary>
	public class AcceptItem : MeetingRegistrationResponse
	{
		/// <summary>
		/// Default ctor.
		/// </summary>
		public AcceptItem()
		{
		}

		/// <summary>
		/// Creates an AcceptItem for the specified reference item.
		/// </summary>
		/// <param name="referenceItemId">ID of the item that references the accepted meeting.</param>
		public AcceptItem(ItemId referenceItemId)
		{
			this.referenceItemId = referenceItemId;
		}

		/// <summary>
		/// When Parse returns, the reader sits on the closing AcceptItem node, or on the empty
		/// AcceptItem element itself, because the loop breaks before its final Read.
		/// </summary>
		internal AcceptItem(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// Each pass tests the current node against the known child names, then checks for the
			// end of AcceptItem, then advances one node. A node that matches no name is simply
			// passed over by that Read.
			while (true)
			{
				// IsStartElement first moves to content, skipping whitespace and comments, so the
				// name checks and the exit test below all see the same content node.
				if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// ReadString returns the element's text, or an empty string for an empty
					// element, and leaves the reader on the end tag, which the bottom Read then
					// steps past.
					itemClass = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{					
					string str = reader.ReadString();

					// Empty text keeps the prior sensitivity instead of handing an empty string to
					// the enum parser.
					if (str != null && str.Length > 0)
					{
						sensitivity = EnumUtil.ParseSensitivity(str);
					}					
				}
				else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// The Body constructor reads from the shared reader, so the loop continues
					// from wherever that constructor leaves it.
					body = new Body(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Collects attachments until the Attachments end tag. An empty
					// <t:Attachments/> ends the loop at once, because IsEmptyElement is true on
					// that start tag. The header and recipient lists below follow the same
					// pattern.
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							FileAttachmentInfo fileAttachment = new FileAttachmentInfo(reader);
							attachments.Add(fileAttachment);
						}
						else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							ItemAttachmentInfo itemAttachmentInfo = new ItemAttachmentInfo(reader);
							attachments.Add(itemAttachmentInfo);
						}

						if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeader" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							InternetMessageHeader internetMessageHeader = new InternetMessageHeader();
							// The HeaderName attribute must be read before ReadString, which moves
							// the reader off the start tag and so out of reach of its attributes.
							internetMessageHeader.Name = reader.GetAttribute("HeaderName");
							internetMessageHeader.Value = reader.ReadString();

							internetMessageHeaders.Add(internetMessageHeader);
						}

						if (reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					sender = new Mailbox(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Only Mailbox children are added, in document order. An empty
					// <t:ToRecipients/> adds nothing.
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							Mailbox mailbox = new Mailbox(reader);
							toRecipients.Add(mailbox);
						}

						if (reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							Mailbox mailbox = new Mailbox(reader);
							ccRecipients.Add(mailbox);
						}
		
						if (reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
				
						reader.Read();
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							Mailbox mailbox = new Mailbox(reader);
							bccRecipients.Add(mailbox);
						}
		
						if (reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
				
						reader.Read();
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "IsReadReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						// bool.Parse accepts only true or false, ignoring case and surrounding
						// whitespace. Other text, such as 1, throws a FormatException out of
						// Parse.
						isReadReceiptRequested = bool.Parse(str);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					if (str != null && str.Length > 0)
					{
						isDeliveryReceiptRequested = bool.Parse(str);
					}
				}				
				else if (reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					from = new Mailbox(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ReceivedBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					receivedBy = new Mailbox(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					receivedRepresenting = new Mailbox(reader);
				}	
				else if (reader.IsStartElement() && reader.LocalName == "ReferenceItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					referenceItemId = new ItemId(reader, "ReferenceItemId");
				}

				// The exit test runs after the child checks on the same node. An empty
				// <t:AcceptItem/> therefore ends the loop on its first pass, and so does a child
				// reader that stops on the closing AcceptItem tag.
				if (reader.LocalName == "AcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}
			
		/// <summary>
		/// The t: prefix is not declared here, so the enclosing request must bind it to the types
		/// namespace.
		/// </summary>
		internal override string ToCreateXml()
		{	
			string retVal = "<t:AcceptItem>";
			
			// Free text goes through Util.EncodeEscapeCharacters. Enum values and child objects
			// are written through their own helpers.
			if (itemClass != null)
			{			
				retVal += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";		
			}
			
			// Sensitivity.None means unset and emits nothing.
			if (sensitivity != Sensitivity.None)
			{ 
				retVal += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
			}
				
			if (body != null)
			{ 
				retVal += body.ToXml();
			}

			if (sender != null)
			{
				retVal += "<t:Sender>" + sender.ToXml("t:Mailbox") + "</t:Sender>";
			}

			// Each recipient list is written only when it is non-empty, with every entry
			// serialized as t:Mailbox. An empty list produces no wrapper element.
			if (toRecipients.Count > 0)
			{
				retVal += "<t:ToRecipients>";

				for (int i = 0; i < toRecipients.Count; i++)
				{
					retVal += toRecipients[i].ToXml("t:Mailbox");
				}	

				retVal += "</t:ToRecipients>";
			}

			if (ccRecipients.Count > 0)
			{
				retVal += "<t:CcRecipients>";

				for (int i = 0; i < ccRecipients.Count; i++)
				{
					retVal += ccRecipients[i].ToXml("t:Mailbox");
				}	

				retVal += "</t:CcRecipients>";			
			}

			if (bccRecipients.Count > 0)
			{
				retVal += "<t:BccRecipients>";

				for (int i = 0; i < bccRecipients.Count; i++)
				{
					retVal += bccRecipients[i].ToXml("t:Mailbox");
				}	

				retVal += "</t:BccRecipients>";
			}

			// Receipt flags are written only when true, so false and unset give the same output.
			if (isReadReceiptRequested)
			{		
				retVal += "<t:IsReadReceiptRequested>true</t:IsReadReceiptRequested>";
			}

			if (isDeliveryReceiptRequested)
			{		
				retVal += "<t:IsDeliveryReceiptRequested>true</t:IsDeliveryReceiptRequested>";
			}

			if (from != null)
			{
				retVal += "<t:From>" + from.ToXml("t:Mailbox") + "</t:From>";
			}

			if (referenceItemId != null)
			{
				retVal += referenceItemId.ToXml("t:ReferenceItemId");
			}

			// Stored extended properties are rendered by ExtendedProperty.ToString and come after
			// the reference ID.
			for (int i = 0; i < extendedProperties.Count; i++)
			{
				retVal += extendedProperties[i].ToString();
			}

			retVal += "</t:AcceptItem>";
				
			return retVal;
		}
	}
}
