using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		public ItemInfoResponse CopyItem(ItemId itemId, StandardFolder standardFolder)
		{
			return CopyItem(itemId, new StandardFolderId(standardFolder));
		}

		/// <summary>
		/// Single-item form: a failure throws because the response list has only one entry.
		/// </summary>
		public ItemInfoResponse CopyItem(ItemId itemId, FolderId targetFolderId)
		{
			IList<ItemId> items = new List<ItemId>();
            items.Add(itemId);
			return CopyItem(items, targetFolderId)[0];
        }

		public IList<ItemInfoResponse> CopyItem(IList<ItemId> items, StandardFolder standardFolder)
		{
			return CopyItem(items, new StandardFolderId(standardFolder));
		}

		public IList<ItemInfoResponse> CopyItem(IList<ItemId> items, FolderId targetFolderId)
		{
			return CopyItemImplementation(items, targetFolderId);
		}

		/// <summary>
		/// All items are copied into the same target folder in one request; ids are written in list
		/// order.
		/// </summary>
		private IList<ItemInfoResponse> CopyItemImplementation(IList<ItemId> items, FolderId targetFolderId)
		{
			string soap = @"<CopyItem xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"">";
            soap += @"<ToFolderId>" + targetFolderId.ToXml() + @"</ToFolderId>";
			soap += @"<ItemIds>";
			for (int i = 0; i < items.Count; i++)
			{
				soap += items[i].ToXml();
			}

			soap += @"</ItemIds>";
			soap += @"</CopyItem>";

			IList<ItemInfoResponse> responses;

			try
			{
				using (Rebex.Net.HttpResponse response = SendRequest(soap))
				{
					using (Stream stream = response.GetResponseStream())
					{
						responses = ParseItemInfoResponse(stream, "CopyItemResponseMessage");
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

			// A lone error response throws; in a batch, errors for individual items are left for
			// the caller to inspect.
			if (responses.Count == 1 && responses[0].ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(responses[0].ResponseCode);
				throw new ServiceRequestException(responseCode, responses[0].Message, responses[0].XmlMessage, soap, responses[0].ServerVersionInfo);
			}

			return responses;
		}
	}
}
