/*
 * Turns a folder save error that may be ignored into a success-style FolderInfoResponse. CanIgnore
 * checks a thrown ServiceRequestException and ShouldIgnore a returned FolderInfoResponse; both
 * give true only for ErrorFolderSavePropertyError from a server whose version parses to Exchange
 * 2010, 2010 SP1 or 2010 SP2. The matching constructor then wraps the folder, keeps the server
 * version info and records the original message and XML message in the response text.
 */
using System;
using Independentsoft.Exchange;

namespace Evtalor.ExchangeWebServices.Folders
{
    /// <summary>
    /// Workaround since we need to be able to override the Independentsoft classes
    /// </summary>
    public class CustomSuccessResponse : FolderInfoResponse
    {
        internal CustomSuccessResponse(Independentsoft.Exchange.Folder folder, ServiceRequestException ex)
            : base(folder, "Custom success response to ignore ErrorFolderSavePropertyError response code (Original message: " + ex.Message + ")",
                  "Original XML message: " + ex.XmlMessage,
                  ex.ServerVersionInfo)
        { }

        internal CustomSuccessResponse(Independentsoft.Exchange.Folder folder, FolderInfoResponse basis)
            : base(folder, "Custom success response to ignore ErrorFolderSavePropertyError response code (Original message: " + basis.Message + ")",
                  "Original XML message: " + basis.XmlMessage,
                  basis.ServerVersionInfo)
        { }

        internal static bool CanIgnore(ServiceRequestException ex)
        {
            // The exception's ResponseCode is parsed into the enum before the comparison, unlike
            // in ShouldIgnore.
            if (EnumUtil.ParseResponseCode(ex.ResponseCode) == ResponseCode.ErrorFolderSavePropertyError)
            {
                // Missing version info or an empty version string leaves this false even when the
                // response code matches.
                var result = false;

                // Only seems to be relevant for these three versions
                if (ex.ServerVersionInfo != null && !string.IsNullOrEmpty(ex.ServerVersionInfo.Version))
                {
                    var version = EnumUtil.ParseRequestServerVersion(ex.ServerVersionInfo.Version);

                    result = version == RequestServerVersion.Exchange2010
                        || version == RequestServerVersion.Exchange2010_SP1
                        || version == RequestServerVersion.Exchange2010_SP2;
                }

                return result;
            }

            return false;
        }

        /// <summary>
        /// Same test as CanIgnore for a response that was returned rather than thrown; its
        /// ResponseCode is already the enum.
        /// </summary>
        internal static bool ShouldIgnore(FolderInfoResponse response)
        {
            if (response.ResponseCode == ResponseCode.ErrorFolderSavePropertyError)
            {
                var result = false;

                // Only seems to be relevant for these three versions
                if (response.ServerVersionInfo != null && !string.IsNullOrEmpty(response.ServerVersionInfo.Version))
                {
                    var version = EnumUtil.ParseRequestServerVersion(response.ServerVersionInfo.Version);

                    result = version == RequestServerVersion.Exchange2010
                        || version == RequestServerVersion.Exchange2010_SP1
                        || version == RequestServerVersion.Exchange2010_SP2;
                }

                return result;
            }

            return false;
        }
    }
}
