/*
 * Reads a user-photo SOAP response in a single flat pass from the internal constructor. One loop
 * matches server version info, the response class attribute, the status elements, the changed flag
 * and the photo data wherever they occur. The photo is decoded from base64 into bytes. Values go
 * into fields inherited from Response and into the two fields the properties return.
 */
using System;
using System.Xml;
using System.IO;

namespace Independentsoft.Exchange
{
     /// <summary>
	/// Represents a response to a GetUserPhotoRequest.
	/// </summary>
	public class GetUserPhotoResponse : Response
	{
		/// <summary>
		/// Stays false when the changed element is missing or has empty text.
		/// </summary>
		bool hasChanged;
		/// <summary>
		/// Null when the picture data element is absent or empty; otherwise holds the decoded
		/// bytes, and the property returns this same array.
		/// </summary>
		byte[] pictureData;

		private GetUserPhotoResponse()
		{
		}

		internal GetUserPhotoResponse(Stream stream)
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
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.GET_USER_PHOTO_RESPONSE_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					// Only the attribute is read; the children of the response element are matched
					// by later passes of this same loop.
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
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.HAS_CHANGED_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					string textValue = xmlReader.ReadString();

					if (textValue != null && textValue.Length > 0)
					{
						// bool.Parse takes True or False in any letter case, so "false" yields
						// false; other text throws FormatException from the constructor.
						this.hasChanged = bool.Parse(textValue);
					}
				}
				else if (xmlReader.IsStartElement() && xmlReader.LocalName == Soap.PICTURE_DATA_ELEMENT && xmlReader.NamespaceURI == Namespace.MESSAGE)
				{
					string textValue = xmlReader.ReadString();

					if (textValue != null && textValue.Length > 0)
					{
						// Decodes base64 text, so "AAEC" becomes the three bytes 0, 1 and 2; text
						// that is not valid base64 throws FormatException.
						this.pictureData = Convert.FromBase64String(textValue);
					}
				}
			}
		}

		/// <summary>
		/// Gets the Boolean value that indicates whether the user's photo attributes have changed since the specified date and time.
		/// </summary>
		public bool HasChanged
		{
			get
			{
				return hasChanged;
			}
		}

		/// <summary>
		/// Gets the photo data. If the HasChanged property value is false and this property returns null, the user does not have a photo.
		/// </summary>
		public byte[] PictureData
		{
			get
			{
				return pictureData;
			}
		}
	}
}
