/*
 * Adds no state or behavior; each constructor passes its arguments unchanged to
 * FolderInfoResponse.
 */
using Independentsoft.Exchange;

namespace Evtalor.ExchangeWebServices.Folders
{
    public class CustomFailureResponse : FolderInfoResponse
    {
        /// <summary>
        /// Internal, so only code in this assembly can create these failures.
        /// </summary>
        internal CustomFailureResponse(Folder folder, ServiceRequestException ex) : base(folder, ex)
        {
        }

        internal CustomFailureResponse(Folder folder, string msg, ResponseCode responseCode) : base(folder, msg, responseCode)
        {
        }
    }
}
