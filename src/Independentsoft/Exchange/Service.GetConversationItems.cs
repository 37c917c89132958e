using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Collections;
using System.Net;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// Retrieves a collection of conversation items.
		/// </summary>
		/// <param name="conversationRequests">The conversations for which conversation items are retrieved.</param>
		/// <param name="itemShape">Specifies the shape of ConversationItem element that is returned.</param>
		/// <param name="mailboxSearchLocation">Specifies the mailbox folders in which an item search is performed.</param>
		/// <param name="foldersToIgnore">Specifies one or more folders that should not be searched for an item that corresponds to a conversation. This parameter is ignored if the MailboxSearchLocation parameter is set to AllFoldersOnly.</param>
		/// <param name="sortOrder">Specifies how items are sorted when items are grouped by conversations.</param>
		/// <exception cref="ServiceRequestException">If the Exchange Web Service does not complete successfully.</exception>
		/// <returns>A collection of conversation items.</returns>
		public IList<ConversationItemResponse> GetConversationItems(IList<ConversationRequest> conversationRequests, ItemShape itemShape, MailboxSearchLocation mailboxSearchLocation, IList<FolderId> foldersToIgnore, ConversationNodeSortOrder sortOrder)
		{
			// Passes -1 as the limit, which leaves MaxItemsToReturn out of the request.
			return GetConversationItems(conversationRequests, itemShape, mailboxSearchLocation, foldersToIgnore, sortOrder, -1);
		}

		/// <summary>
		/// Retrieves a collection of conversation items.
		/// </summary>
		/// <param name="conversationRequests">The conversations for which conversation items are retrieved.</param>
		/// <param name="itemShape">Specifies the shape of ConversationItem element that is returned.</param>
		/// <param name="mailboxSearchLocation">Specifies the mailbox folders in which an item search is performed.</param>
		/// <param name="foldersToIgnore">Specifies one or more folders that should not be searched for an item that corresponds to a conversation. This parameter is ignored if the MailboxSearchLocation parameter is set to AllFoldersOnly.</param>
		/// <param name="sortOrder">Specifies how items are sorted when items are grouped by conversations.</param>
		/// <param name="maxItemsToReturn">The most items to return in response to this method.</param>
		/// <exception cref="ServiceRequestException">If the Exchange Web Service does not complete successfully.</exception>
		/// <returns>A collection of conversation items.</returns>
		public IList<ConversationItemResponse> GetConversationItems(IList<ConversationRequest> conversationRequests, ItemShape itemShape, MailboxSearchLocation mailboxSearchLocation, IList<FolderId> foldersToIgnore, ConversationNodeSortOrder sortOrder, int maxItemsToReturn)
		{
			return GetConversationItemsImplementation(conversationRequests, itemShape, mailboxSearchLocation, foldersToIgnore, sortOrder, maxItemsToReturn);
		}

		private IList<ConversationItemResponse> GetConversationItemsImplementation(IList<ConversationRequest> conversationRequests, ItemShape itemShape, MailboxSearchLocation mailboxSearchLocation, IList<FolderId> foldersToIgnore, ConversationNodeSortOrder sortOrder, int maxItemsToReturn)
		{
			// Only the conversation list is required; every other argument has a default that
			// omits or fills in its element.
			if (conversationRequests == null)
			{
				throw new ArgumentNullException("conversationRequests");
			}

			if (itemShape == null)
			{
				// A null shape is not an error: it falls back to returning all properties of each
				// conversation item.
				itemShape = new ItemShape(ShapeType.AllProperties);
			}

			// The request is built by plain string concatenation in a fixed element order: shape,
			// ignored folders, limit, sort order, scope, then the conversations.
			string command = "<GetConversationItems xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
			
			// Always true by this point, since a null shape was replaced with AllProperties just
			// above; the shape is therefore always written into the request.
			if(itemShape != null)
			{
				// Runs before ToString so that the shape's property paths are filtered before
				// being serialized into the request.
				FilterItemPropertyPaths(itemShape.PropertyPaths);
				command = command + itemShape.ToString();
			}

			// A null or empty list leaves out the FoldersToIgnore element entirely rather than
			// sending an empty one.
			if(foldersToIgnore != null && foldersToIgnore.Count > 0)
			{
				string foldersToIgnoreXml = CreateFolderIds(foldersToIgnore);
				command = command + "<FoldersToIgnore>" + foldersToIgnoreXml + "</FoldersToIgnore>";
			}
			
			// Zero or a negative value, including the -1 passed by the shorter overload, omits the
			// element so the server applies its own limit.
			if(maxItemsToReturn > 0)
			{
				command = command + "<MaxItemsToReturn>" + maxItemsToReturn.ToString() + "</MaxItemsToReturn>";
			}

			// None means no preference; the SortOrder element is left out and the server chooses
			// the order.
			if(sortOrder != ConversationNodeSortOrder.None)
			{
				command = command + "<SortOrder>" + EnumUtil.ParseConversationNodeSortOrder(sortOrder) + "</SortOrder>";
			}

			// None omits MailboxScope from the request.
			if(mailboxSearchLocation != MailboxSearchLocation.None)
			{
				command = command + "<MailboxScope>" + EnumUtil.ParseMailboxSearchLocation(mailboxSearchLocation) + "</MailboxScope>";
			}

			command += "<Conversations>";

			// An empty list still sends an empty Conversations element.
			for (int i = 0; i < conversationRequests.Count; i++)
			{
				command += conversationRequests[i].ToXml();
			}
			
			command += "</Conversations>";
				
			command += "</GetConversationItems>";

			IList<ConversationItemResponse> responseList;
		
			try
			{
				using (Rebex.Net.HttpResponse response = SendRequest(command))
				{
					using (System.IO.Stream stream = response.GetResponseStream())
					{
						responseList = ParseConversationItemResponse(stream, "GetConversationItemsResponseMessage");
					}
				}
			}
			catch (WebException ex)
			{
				// Transport failures are converted into the library's own exception, with the
				// request text attached.
				throw ParseWebException(ex,command);
			}
			catch (Exception)
			{
				throw;
			}
			
			// Only a single error response is raised as an exception; when several conversations
			// are requested, per-conversation errors stay in the returned list for the caller to
			// check through ResponseClass.
			if (responseList.Count == 1 && responseList[0].ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(responseList[0].ResponseCode);
				string messageText = responseList[0].Message;
				string xmlMessage = responseList[0].XmlMessage;
				ServerVersionInfo serverVersionInfo = responseList[0].ServerVersionInfo;
				// The request text is included so the failing call can be inspected alongside the
				// server's code and message.
				throw new ServiceRequestException(responseCode, messageText, xmlMessage, command, serverVersionInfo);
			}

			return responseList;
		}

		/// <summary>
		/// Retrieves a MAPI Item Format File Type (MSG) file 
		/// </summary>
		/// <param name="itemId">Email unique identifier.</param>
		/// <returns>The requested MSG file</returns>
		/// <exception cref="ItemNotFoundException">The specified item cannot be found</exception>
		/// <exception cref="AccessDeniedException">Access to the folder or item that was requested in the UID element is denied.</exception>
		/// <exception cref="ServiceRequestException">If the Exchange Web Service does not complete successfully.</exception>
		public Independentsoft.Msg.Message GetMessageFile(string itemId)
		{
            ItemId id = new ItemId(itemId);
            return GetMessageFile(id);
		}

        /// <summary>
        /// Retrieves a MAPI Item Format File Type (MSG) file 
        /// </summary>
        /// <param name="itemId">Email unique identifier.</param>
		/// <returns>The requested MSG file</returns>
        /// <exception cref="ItemNotFoundException">The specified item cannot be found</exception>
        /// <exception cref="AccessDeniedException">Access to the folder or item that was requested in the UID element is denied.</exception>
        /// <exception cref="ServiceRequestException">If the Exchange Web Service does not complete successfully.</exception>
        public Independentsoft.Msg.Message GetMessageFile(string itemId, IList<ExtendedPropertyPath> customPropertyPaths)
        {
            ItemId id = new ItemId(itemId);
            return GetMessageFile(id, customPropertyPaths);
        }

        /// <summary>
        /// Retrieves a MAPI Item Format File Type (MSG) file 
        /// </summary>
        /// <param name="itemId">Email unique identifier.</param>
		/// <returns>The requested MSG file</returns>
        /// <exception cref="ItemNotFoundException">The specified item cannot be found</exception>
        /// <exception cref="AccessDeniedException">Access to the folder or item that was requested in the UID element is denied.</exception>
        /// <exception cref="ServiceRequestException">If the Exchange Web Service does not complete successfully.</exception>
        public Independentsoft.Msg.Message GetMessageFile(ItemId itemId)
        {
            // An empty list means no custom extended properties are requested.
            return GetMessageFile(itemId, new List<ExtendedPropertyPath>());
        }

        /// <summary>
        /// Retrieves a MAPI Item Format File Type (MSG) file 
        /// </summary>
        /// <param name="itemId">Email unique identifier.</param>
		/// <returns>The requested MSG file</returns>
        /// <exception cref="ItemNotFoundException">The specified item cannot be found</exception>
        /// <exception cref="AccessDeniedException">Access to the folder or item that was requested in the UID element is denied.</exception>
        /// <exception cref="ServiceRequestException">If the Exchange Web Service does not complete successfully.</exception>
        public Independentsoft.Msg.Message GetMessageFile(ItemId itemId, IList<ExtendedPropertyPath> customPropertyPaths)
        {
            return GetMessageFileImplementation(itemId, customPropertyPaths);
        }
    }
}
