using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evtalor.ExchangeWebServices.Folders
{
    /// <summary>
    /// Provides ServiceRequestException-safe extension methods for Exchange <see cref="Service"/> instances.
    /// </summary>
    public static class ServiceRetryExtensions
    {
        /// <summary>
        /// Gets the folder with the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="includePermissions">If set to <c>true</c> include permissions.</param>
        /// <returns>The folder if available, otherwise null.</returns>
        public static Folder GetFolderWithRetry(this Service service,   //-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            FolderId id, bool includePermissions)
        {
            FolderShape shape = FolderUtilities.GetShapeForFolders(includePermissions);
            return GetFolderWithRetry(service, id, shape);
        }

        internal static Folder GetFolderWithRetry(this Service service,   //-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            FolderId id, FolderShape shape)
        {
            return GetFolderWithRetry(service, id, shape, 0);
        }

        [SuppressMessage("Major Code Smell", "S2629:Conditional expressions should not be nested", Justification = "<Pending>")]
        private static Folder GetFolderWithRetry(this Service service, //-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            FolderId id, FolderShape shape, int retryCount)
        {
            // Each private overload carries retryCount through its recursive retries. RetryOrThrow
            // passes in the updated count and decides whether to call the lambda again or throw.
            try
            {
                return service.GetFolder(id, shape);
            }
            catch (ServiceRequestException e)
            {
                return service.RetryOrThrow(e,
                    (updated) => GetFolderWithRetry(service, id, shape, updated),
                    "get the folder", retryCount);
            }
        }

        internal static FindFolderResponse FindFolderWithRetry(this Service service,           //-V3022
            FolderId id, FolderShape shape, PageView view, FindFoldersFlags flags)
        {
            // The flags set both the traversal depth and the server-side restriction, so the same
            // flags must be used for every page of a query.
            FolderQueryTraversal traversal = flags.ToTraversal();
            Restriction restriction = flags.BuildRestriction();
            return FindFolderWithRetry(service, id, shape, view, traversal, restriction, 0);
        }

        [SuppressMessage("Major Code Smell", "S2629:Conditional expressions should not be nested", Justification = "<Pending>")]
        private static FindFolderResponse FindFolderWithRetry(this Service service,     //-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            FolderId id, FolderShape shape, PageView view, FolderQueryTraversal traversal, Restriction restriction,
            int retryCount)
        {
            try
            {
                return service.FindFolder(id, shape, restriction, view, traversal);
            }
            catch (ServiceRequestException e)
            {
                return service.RetryOrThrow(e,
                    (updated) => FindFolderWithRetry(service, id, shape, view, traversal, restriction, updated),
                    "find the sub-folders", retryCount);
            }
        }

        internal static IList<FolderInfoResponse> UpdateFolderWithRetry(this Service service,//-V3022
            IList<ModifiedFolder> folders, IList<FolderChange> changes, bool isSetPermissions, bool isOnPremises)
        {
            return UpdateFolderWithRetry(service, folders, changes, isSetPermissions, isOnPremises, 0);
        }

        [SuppressMessage("Major Code Smell", "S2629:Conditional expressions should not be nested", Justification = "<Pending>")]
        private static IList<FolderInfoResponse> UpdateFolderWithRetry(this Service service, //-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            IList<ModifiedFolder> folders, IList<FolderChange> changes, bool isSetPermissions, bool isOnPremises, int retryCount)
        {
            IList<FolderInfoResponse> responses = null;
            try
            {
                // The updated retry count is threaded through each recursive call, so server-side
                // retries stay bounded.
                responses = service.UpdateFolder(changes);
            }
            catch (ServiceRequestException e)
            {
                WebExceptionWrapper wrapped = WebExceptionWrapper.FromException(e);

                if (wrapped != null && wrapped.TestForRetryServerSide(service, ref retryCount))
                {
                    return UpdateFolderWithRetry(service, folders, changes, isSetPermissions, isOnPremises, retryCount);
                }
                else
                {
                    // These fallbacks apply only to permission updates. They build a single
                    // response for folders[0], even when the batch held several folders, so
                    // callers will see fewer responses than folders.
                    if (isSetPermissions && CustomSuccessResponse.CanIgnore(e))
                    {
                        //
                        // EXC-16329 The server may be unable to apply the permissions to some folders and
                        // return an empty result. This SOAP response can be ignored.
                        var results = new CustomSuccessResponse(folders[0].Folder, e);
                        responses = new List<FolderInfoResponse>(1);
                        responses.Add(results);

                        return responses;
                    }
                    else if (isSetPermissions && EnumUtil.ParseResponseCode(e.ResponseCode) == ResponseCode.ErrorFolderNotFound)      //-V3105 ('XmlMessage' used after it was assigned)
                    {
                        //
                        // EXC-16435 Workaround: ErrorFolderNotFound error in the response for all EWS on-premise environment except for Exchange 2007.
                        //
                        // EXC-16448 Server returns error code ErrorFolderNotFound instead of DistinguishedGroupNotFound
                        ModifiedFolder folder = folders[0];
                        FolderInfoResponse result = FolderUtilities.HandleInvalidUserIdentifier(service, isOnPremises, folder, e.XmlMessage, isSetPermissions);
                        responses = new List<FolderInfoResponse>(1);
                        responses.Add(result);
                        return responses;
                    }
                    else
                    {
                        string message = "Failed to update the folder via Exchange Web Services: " + e.Message;

                        throw new ExchangeWebServicesServiceRequestException(message, e, wrapped);
                    }
                }
            }

            if (responses != null)
            {
                if (isSetPermissions)
                {
                    // Certain per-folder responses are replaced in place at the same index, so the
                    // responses keep lining up with folders. This relies on the server returning
                    // responses in the order the changes were sent.
                    for (int i = 0; i < responses.Count; i++)
                    {
                        FolderInfoResponse response = responses[i]; //-V3030 ('processedResponse' null-check)  //-V3060 ('response' is always not null)

                        if (CustomSuccessResponse.ShouldIgnore(response))
                        {
                            var results = new CustomSuccessResponse(folders[i].Folder, response);
                            responses.RemoveAt(i);
                            responses.Insert(i, results);
                        }
                        else if (response.ResponseCode == ResponseCode.ErrorFolderNotFound)     //-V3105 ('XmlMessage' used after it was assigned)
                        {
                            //
                            // Workaround: ErrorFolderNotFound error in the response for all EWS on-premise environment except for Exchange 2007.
                            ModifiedFolder folder = folders[i];
                            FolderInfoResponse result = FolderUtilities.HandleInvalidUserIdentifier(service, isOnPremises, folder, response.XmlMessage, isSetPermissions);
                            responses.RemoveAt(i);
                            responses.Insert(i, result);
                        }
                    }
                }
            }

            return responses;
        }

        internal static FolderInfoResponse UpdateFolderWithRetry(this Service service, //-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            Folder folder, FolderChange change)
        {
            return UpdateFolderWithRetry(service, folder, change, 0);
        }

        [SuppressMessage("Major Code Smell", "S2629:Conditional expressions should not be nested", Justification = "<Pending>")]
        private static FolderInfoResponse UpdateFolderWithRetry(this Service service, //-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            Folder folder, FolderChange change, int retryCount)
        {
            try
            {
                List<FolderChange> changes = new List<FolderChange>(1);
                changes.Add(change);

                // Only the first response is used because exactly one change was sent.
                return service.UpdateFolder(changes)[0];
            }
            catch (ServiceRequestException e)
            {                                                                                                               //-V3003 ('wrapped' check)
                WebExceptionWrapper wrapped = WebExceptionWrapper.FromException(e);

                if (wrapped != null && wrapped.TestForRetryServerSide(service, ref retryCount))
                {
                    return UpdateFolderWithRetry(service, folder, change, retryCount);
                }
                else
                {
                    // Unlike the batch overload, a failure that cannot be retried is returned as a
                    // failure response instead of being thrown.
                    return new CustomFailureResponse(folder, e);
                }
            }
        }

        /// <summary>
        /// Deletes the specified items.
        /// </summary>
        /// <param name="identifiers">The identifiers of the items to be deleted.</param>
        /// <param name="deleteType">The delete type.</param>
        /// <returns>A collection of responses that were generated by the server for each of the objects requested for deletion.</returns>
        public static IList<Response> DeleteItemsWithRetry(this Service service,//-V3022
            IList<ItemId> identifiers, DeleteType deleteType)
        {
            return DeleteItemsWithRetry(service, identifiers, deleteType, 0);
        }

        [SuppressMessage("Major Code Smell", "S2629:Conditional expressions should not be nested", Justification = "<Pending>")]
        private static IList<Response> DeleteItemsWithRetry(this Service service, //-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            IList<ItemId> identifiers, DeleteType deleteType, int retryCount)
        {
            try
            {
                return service.DeleteItem(identifiers, deleteType);
            }
            catch (ServiceRequestException e)
            {
                return service.RetryOrThrow(e,
                    (updated) => DeleteItemsWithRetry(service, identifiers, deleteType, updated),
                    "delete the items", retryCount);
            }
        }

        /// <summary>
        /// Deletes the folder with the specified identifier. Unlike other EWS operations, we do not retry/split requests due to
        /// item/folder limits, because a folder is a single item.
        /// </summary>
        /// <param name="identifier">The identifier of the folder to delete.</param>
        /// <param name="deleteType">The delete type.</param>
        /// <returns>Response from the exchange server.</returns>
        [SuppressMessage("Major Code Smell", "S2629:Conditional expressions should not be nested", Justification = "<Pending>")]
        public static Response DeleteFolderWithRetry(this Service service,//-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            FolderId identifier, DeleteType deleteType)
        {
            return DeleteFolderWithRetry(service, identifier, deleteType, 0);
        }

        [SuppressMessage("Major Code Smell", "S2629:Conditional expressions should not be nested", Justification = "<Pending>")]
        private static Response DeleteFolderWithRetry(this Service service,//-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            FolderId identifier, DeleteType deleteType, int retryCount)
        {
            try
            {
                // A folder delete goes through the same retry path as other failures. It is never
                // split, because there is only one target.
                return service.DeleteFolder(identifier, deleteType);
            }
            catch (ServiceRequestException e)
            {
                return service.RetryOrThrow(e,
                    (updated) => DeleteFolderWithRetry(service, identifier, deleteType, updated),
                    "delete the folder", retryCount);
            }
        }
    }
}
