/*
 * Builds an ExportItems XML request from a list of item ids, sends it with SendRequest, and parses
 * the reply stream into ExportItemsResponse entries. The single-id overload wraps its id in a
 * one-element list and returns the first entry, so both overloads share one request builder and
 * one error path. A result holding exactly one entry with ResponseClass.Error is thrown as
 * ServiceRequestException. Larger results are returned as they are, error entries included, for
 * the caller to inspect.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Independentsoft.Exchange
{
    public partial class Service
    {
        #region Migration

        /// <summary>
        /// Exports an item identified by its ID.
        /// </summary>          
        public ExportItemsResponse ExportItems(ItemId itemId)
        {
            IList<ItemId> itemIds = new List<ItemId>();
            itemIds.Add(itemId);
            // Entry [0] is the reply for the one id sent. If that reply was an error, the
            // implementation has already thrown before this line runs.
            return ExportItems(itemIds)[0];
        }

        ///<summary>
		///Exports a list of items identified by their IDs.
        ///</summary>          
        public IList<ExportItemsResponse> ExportItems(IList<ItemId> itemIds)
        {
            return ExportItemsImplementation(itemIds);
        }

        private IList<ExportItemsResponse> ExportItemsImplementation(IList<ItemId> itemIds)
        {
            string request = "<ExportItems xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // A null or empty list leaves out the ItemIds element, so the request carries only the
            // bare ExportItems element.
            if (itemIds != null && itemIds.Count > 0)
            {
                request += "<ItemIds>";

                for (int i = 0; i < itemIds.Count; i++)
                {
                    request += itemIds[i].ToXml();
                }

                request += "</ItemIds>";
            }

            request += "</ExportItems>";

            IList<ExportItemsResponse> response;

            try
            {
				using (Rebex.Net.HttpResponse webResponse = SendRequest(request))
				{
					using (Stream stream = webResponse.GetResponseStream())
					{
						response = ParseExportItemsResponse(stream);
					}
				}
            }
            catch (System.Net.WebException exception)
            {
                // A WebException is turned into the exception that ParseWebException builds from
                // it and the request text. Any other exception is rethrown unchanged by the next
                // catch.
                throw ParseWebException(exception, request);
            }
            catch (Exception)
            {
                throw;
            }

            // Only a single-entry result is checked. Exporting two ids where one fails returns
            // both entries, one with ResponseClass.Error, and nothing is thrown.
            if (response.Count == 1)
            {
                if (response[0].ResponseClass == ResponseClass.Error)
                {
                    string code = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                    string message = response[0].Message;
                    string xmlMessage = response[0].XmlMessage;
                    ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

                    throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
                }
            }

            return response;
        }

        #endregion
    }
}
