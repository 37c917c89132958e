using System;
using System.Collections.Generic;
using System.IO;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// Applies a conversation action to items in a conversation. For example a conversation action can be used to move the conversation.
		/// </summary>        
		public Response ApplyConversationAction(ConversationAction conversationAction)
		{
			// The single action is sent as a one-element batch and its only response returned.
			IList<ConversationAction> conversationActions = new List<ConversationAction>();
			conversationActions.Add(conversationAction);
			return ApplyConversationAction(conversationActions)[0];
		}

		/// <summary>
		/// Applies a conversation action to items in a conversation. For example a conversation action can be used to move the conversation.
		/// </summary>          
		public IList<Response> ApplyConversationAction(IList<ConversationAction> conversationActions)
		{
			return ApplyConversationActionImplementation(conversationActions);
		}

		private IList<Response> ApplyConversationActionImplementation(IList<ConversationAction> conversationActions)
		{
			string request = "<ApplyConversationAction xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
			request += "<ConversationActions>";

			// Unlike the other batch builders, the list is not checked for null, so a null list
			// throws here before any request is sent; an empty list sends an empty
			// ConversationActions element.
			for (int i = 0; i < conversationActions.Count; i++)
			{
				request += conversationActions[i].ToXml();
			}

			request += "</ConversationActions>";
			request += "</ApplyConversationAction>";

			IList<Response> response;

			try
			{
				using (Rebex.Net.HttpResponse webResponse = SendRequest(request))
				{
					using (Stream stream = webResponse.GetResponseStream())
					{
						// Per-action responses are read from the
						// ApplyConversationActionResponseMessage elements.
						response = ParseResponse(stream, "ApplyConversationActionResponseMessage");
					}
				}
			}
			catch (System.Net.WebException exception)
			{
				throw ParseWebException(exception, request);
			}
			catch (Exception)
			{
				throw;
			}

			// As elsewhere, only a lone error response becomes an exception.
			if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
			{
				string code = EnumUtil.ParseResponseCode(response[0].ResponseCode);
				string message = response[0].Message;
				string xmlMessage = response[0].XmlMessage;
				ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

				throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}
	}
}
