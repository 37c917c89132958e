using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		public ItemInfoResponse ArchiveItem(ItemId itemId, StandardFolder standardFolder)
		{
			return ArchiveItem(itemId, new StandardFolderId(standardFolder));
		}

		/// <summary>
		/// Single-item form: the one-element list means any error response is the lone response and
		/// is thrown instead of returned.
		/// </summary>
		public ItemInfoResponse ArchiveItem(ItemId itemId, FolderId targetFolderId)
		{
			IList<ItemId> items = new List<ItemId>();
            items.Add(itemId);
			return ArchiveItem(items, targetFolderId)[0];
        }

		public IList<ItemInfoResponse> ArchiveItem(IList<ItemId> items, StandardFolder standardFolder)
		{
			return ArchiveItem(items, new StandardFolderId(standardFolder));
		}

		public IList<ItemInfoResponse> ArchiveItem(IList<ItemId> items, FolderId targetFolderId)
		{
			return ArchiveItemImplementation(items, targetFolderId);
		}

		/// <summary>
		/// The folder argument is written as ArchiveSourceFolderId, not as a destination element.
		/// </summary>
		private IList<ItemInfoResponse> ArchiveItemImplementation(IList<ItemId> items, FolderId targetFolderId)
		{
			string soap = @"<ArchiveItem xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"">";
            soap += @"<ArchiveSourceFolderId>" + targetFolderId.ToXml() + @"</ArchiveSourceFolderId>";
			soap += @"<ItemIds>";
			for (int i = 0; i < items.Count; i++)
			{
				soap += items[i].ToXml();
			}

			soap += @"</ItemIds>";
			soap += @"</ArchiveItem>";

			IList<ItemInfoResponse> responses;

			try
			{
				using (Rebex.Net.HttpResponse response = SendRequest(soap))
				{
					using (Stream stream = response.GetResponseStream())
					{
						responses = ParseItemInfoResponse(stream, "ArchiveItemResponseMessage");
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

			// Errors for individual items in a multi-item call are returned, not thrown.
			if (responses.Count == 1 && responses[0].ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(responses[0].ResponseCode);
				throw new ServiceRequestException(responseCode, responses[0].Message, responses[0].XmlMessage, soap, responses[0].ServerVersionInfo);
			}

			return responses;
		}
	}
}
