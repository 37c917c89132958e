/*
 * Serializes a list of UploadItem objects into an UploadItems request, with each item's ToXml
 * fragment placed inside an Items element. The request is sent with SendRequest and the reply is
 * parsed into UploadItemsResponse entries. The single-item overload wraps its argument in a
 * one-element list and returns entry [0]. When exactly one entry comes back with
 * ResponseClass.Error, it is thrown as ServiceRequestException. Results with more entries come
 * back unchanged, error entries included.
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
        /// Uploads a item to the store by posting data.
        /// </summary>        
        public UploadItemsResponse UploadItems(UploadItem item)
        {
            IList<UploadItem> items = new List<UploadItem>();
            items.Add(item);
            // Entry [0] answers the single item sent. An error for it has already been thrown by
            // the implementation.
            return UploadItems(items)[0];
        }

        /// <summary>
        /// Uploads a list of item to the store by posting data.
        /// </summary>          
        public IList<UploadItemsResponse> UploadItems(IList<UploadItem> items)
        {
            return UploadItemsImplementation(items);
        }

        private IList<UploadItemsResponse> UploadItemsImplementation(IList<UploadItem> items)
        {
            string request = "<UploadItems xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // A null or empty list omits the Items element, leaving an empty UploadItems request.
            if (items != null && items.Count > 0)
            {
                request += "<Items>";

                for (int i = 0; i < items.Count; i++)
                {
                    // Fragments are appended in list order, so the request keeps the caller's item
                    // order.
                    request += items[i].ToXml();
                }

                request += "</Items>";
            }

            request += "</UploadItems>";

            IList<UploadItemsResponse> response;

            try
            {
				using (Rebex.Net.HttpResponse webResponse = SendRequest(request))
				{
					using (Stream stream = webResponse.GetResponseStream())
					{
						response = ParseUploadItemsResponse(stream);
					}
				}
            }
            catch (System.Net.WebException exception)
            {
                // A WebException becomes whatever ParseWebException builds from it and the
                // request. Other exceptions are rethrown as they are.
                throw ParseWebException(exception, request);
            }
            catch (Exception)
            {
                throw;
            }

            // With three items uploaded and one failing, all three entries are returned and
            // nothing is thrown. Only a lone error entry raises an exception.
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
