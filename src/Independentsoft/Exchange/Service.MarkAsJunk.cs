using System;
using System.Collections.Generic;
using System.IO;

namespace Independentsoft.Exchange
{
    public partial class Service
    {
        #region MarkAsJunk
        /// <summary>
        /// Marks an item as junk or not junk and moves the item to the Junk Email folder.
        /// </summary>          
        public MarkAsJunkResponse MarkAsJunk(ItemId itemId)
        {
            // The one-argument form marks as junk and, through the next overload, also moves the
            // item.
            return MarkAsJunk(itemId, true);
        }

        /// <summary>
        /// Marks an item as junk or not junk.
        /// </summary>          
        public MarkAsJunkResponse MarkAsJunk(ItemId itemId, bool isJunk)
        {
            // The move flag defaults to the junk flag: marking as junk moves the item, marking as
            // not junk leaves it in place.
            return MarkAsJunk(itemId, isJunk, isJunk);
        }

        /// <summary>
        /// Marks an item as junk or not junk.
        /// </summary>          
        public MarkAsJunkResponse MarkAsJunk(ItemId itemId, bool isJunk, bool moveItem)
        {
            IList<ItemId> itemIds = new List<ItemId>();
            itemIds.Add(itemId);
            return MarkAsJunk(itemIds, isJunk, moveItem)[0];
        }

        /// <summary>
        /// Marks a list of items as junk or not junk and moves the items to the Junk Email folder.
        /// </summary>          
        public IList<MarkAsJunkResponse> MarkAsJunk(IList<ItemId> itemIds)
        {
            return MarkAsJunk(itemIds, true);
        }

        /// <summary>
        /// Marks a list of items as junk or not junk.
        /// </summary>          
        public IList<MarkAsJunkResponse> MarkAsJunk(IList<ItemId> itemIds, bool isJunk)
        {
            return MarkAsJunk(itemIds, isJunk, isJunk);
        }

        /// <summary>
        /// Marks a list of items as junk or not junk.
        /// </summary>          
        public IList<MarkAsJunkResponse> MarkAsJunk(IList<ItemId> itemIds, bool isJunk, bool moveItem)
		{
			return MarkAsJunkImplementation(itemIds, isJunk, moveItem);
		}

		private IList<MarkAsJunkResponse> MarkAsJunkImplementation(IList<ItemId> itemIds, bool isJunk, bool moveItem)
		{
			// Both attributes are always emitted with an explicit true or false, never left to a
			// server default.
			string isJunkAndMoveItem = "";

			if (isJunk)
			{
				isJunkAndMoveItem += " IsJunk=\"true\"";
			}
			else
			{
				isJunkAndMoveItem += " IsJunk=\"false\"";
			}

			if (moveItem)
			{
				isJunkAndMoveItem += " MoveItem=\"true\"";
			}
			else
			{
				isJunkAndMoveItem += " MoveItem=\"false\"";
			}




			string request = "<MarkAsJunk xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"" + isJunkAndMoveItem + ">";

			// A null or empty id list omits the ItemIds element rather than failing locally.
			if (itemIds != null && itemIds.Count > 0)
			{
				request += "<ItemIds>";

				for (int i = 0; i < itemIds.Count; i++)
				{
					request += itemIds[i].ToXml();
				}

				request += "</ItemIds>";
			}

			request += "</MarkAsJunk>";

			IList<MarkAsJunkResponse> response;

			try
			{
				using (Rebex.Net.HttpResponse webResponse = SendRequest(request))
				{
					using (Stream stream = webResponse.GetResponseStream())
					{
						response = ParseMarkAsJunkResponse(stream);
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

			// A single-item call surfaces an error as an exception; multi-item calls return
			// per-item results that may include errors.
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
        #endregion
    }
}
