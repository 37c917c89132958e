using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		public ItemInfoResponse MoveItem(ItemId itemId, StandardFolder standardFolder)
		{
			return MoveItem(itemId, new StandardFolderId(standardFolder));
		}

		/// <summary>
		/// Single-item form: a failure throws ServiceRequestException because the response list has
		/// only one entry.
		/// </summary>
		public ItemInfoResponse MoveItem(ItemId itemId, FolderId targetFolderId)
		{
			IList<ItemId> items = new List<ItemId>();
            items.Add(itemId);
			return MoveItem(items, targetFolderId)[0];
        }

		public IList<ItemInfoResponse> MoveItem(IList<ItemId> items, StandardFolder standardFolder)
		{
			return MoveItem(items, new StandardFolderId(standardFolder));
		}

		public IList<ItemInfoResponse> MoveItem(IList<ItemId> items, FolderId targetFolderId)
		{
			return MoveItemImplementation(items, targetFolderId);
		}

		/// <summary>
		/// All items go to the same target folder in one request, in list order.
		/// </summary>
		private IList<ItemInfoResponse> MoveItemImplementation(IList<ItemId> items, FolderId targetFolderId)
		{
			string soap = @"<MoveItem xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"">";
            soap += @"<ToFolderId>" + targetFolderId.ToXml() + @"</ToFolderId>";
			soap += @"<ItemIds>";
			for (int i = 0; i < items.Count; i++)
			{
				soap += items[i].ToXml();
			}

			soap += @"</ItemIds>";
			soap += @"</MoveItem>";

			IList<ItemInfoResponse> responses;

			try
			{
				using (Rebex.Net.HttpResponse response = SendRequest(soap))
				{
					using (Stream stream = response.GetResponseStream())
					{
						responses = ParseItemInfoResponse(stream, "MoveItemResponseMessage");
					}
				}
			}
			catch (WebException ex)
			{
				throw ParseWebException(ex, soap);
			}
			catch (Exception)
			{
				throw;
			}

			// A lone error response throws; in a batch, errors for individual items stay in the
			// returned list.
			if (responses.Count == 1 && responses[0].ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(responses[0].ResponseCode);
				throw new ServiceRequestException(responseCode, responses[0].Message, responses[0].XmlMessage, soap, responses[0].ServerVersionInfo);
			}

			return responses;
		}
	}
}
