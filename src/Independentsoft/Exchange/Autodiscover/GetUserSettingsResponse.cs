/*
 * Parses a GetUserSettings reply in the 2010 Autodiscover namespace from a stream into an error
 * code, an error message and a list of per-user responses. The internal constructor runs the whole
 * parse at once. The reader walks the stream node by node and hands each UserResponse element to
 * the UserResponse constructor, which shares the same reader. The public constructor leaves the
 * error fields unset and the list empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class GetUserSettingsResponse
	{
		private ErrorCode					errorCode;
		private string						errorMessage;
		private IList<UserResponse>			userResponses				= new List<UserResponse>();

		/// <summary>
		/// Creates new get user settings response
		/// </summary>
		public GetUserSettingsResponse()
		{   
		}

		internal GetUserSettingsResponse(Stream stream)
		{
			Parse(stream);
		}

		private void Parse(Stream stream)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			// Setting XmlResolver to null keeps the reader from fetching external DTDs or entities
			// that the reply refers to.
			reader.XmlResolver = null;

			while (reader.Read())
			{
				if(reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					string value = reader.ReadString();
					
					// ReadString returns an empty string for an element with no text, so an empty
					// ErrorCode keeps the enum's default value.
					if(value != null && value.Length > 0)
					{
						errorCode = EnumUtil.ParseErrorCode(value);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "ErrorMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					errorMessage = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "UserResponses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					while(true)
					{
						if (reader.IsStartElement() && reader.LocalName == "UserResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
						{
							UserResponse userResponse = new UserResponse(reader);
							userResponses.Add(userResponse);
						}
						
						// An empty <UserResponses/> matches here on its start tag, so the loop
						// ends before any further Read.
						if(reader.LocalName == "UserResponses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
			}
		}

		public ErrorCode ErrorCode
		{ 
			get
			{
				return errorCode;
			}   
		}

		public string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
		}
		
		public IList<UserResponse> UserResponses 
		{ 
			get
			{
				return userResponses;
			}
		}
	}
}
