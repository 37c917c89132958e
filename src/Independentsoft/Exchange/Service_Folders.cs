using System;
using System.Collections.Generic;
using System.Net;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an Exchange server service.
    /// </summary>
    public partial class Service
    {
        #region CreateManagedFolder

        /// <summary>
        /// Creates the managed folders. FolderId is returned.
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId CreateManagedFolder(string folderName)
        {
            return CreateManagedFolder(folderName, null);
        }

        /// <summary>
        /// Creates the managed folders. FolderId is returned.
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        /// <param name="mailbox">Mailbox.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId CreateManagedFolder(string folderName, Mailbox mailbox)
        {
            IList<string> folderNames = new List<string>();
            folderNames.Add(folderName);

            // Indexes [0].Folders[0] without checks; the single-folder error case throws before
            // this, but an empty Folders list on success would raise an index exception here.
            return this.CreateManagedFolder(folderNames, mailbox)[0].Folders[0].FolderId;
        }

        /// <summary>
        /// Creates the managed folders. For each folder name a FolderInfoResponse object is returned.
        /// </summary>
        /// <param name="folderNames">Collection of folder names.</param>
        /// <returns>Returns the collection of FolderInfoResponse objects.</returns>
        public IList<FolderInfoResponse> CreateManagedFolder(IList<string> folderNames)
        {
            return this.CreateManagedFolder(folderNames, null);
        }

        /// <summary>
        /// Creates the managed folders. For each folder name a FolderInfoResponse object is returned.
        /// </summary>
        /// <param name="folderNames">Collection of folder names.</param>
        /// <param name="mailbox">Mailbox.</param>
        /// <returns>Returns the collection of FolderInfoResponse objects.</returns>
        public IList<FolderInfoResponse> CreateManagedFolder(IList<string> folderNames, Mailbox mailbox)
        {
            return CreateManagedFolderImplementation(folderNames, mailbox);
        }

        private IList<FolderInfoResponse> CreateManagedFolderImplementation(IList<string> folderNames, Mailbox mailbox)
        {
            // The folder names go before the optional Mailbox element, so the request body keeps
            // that order.
            string foldersXml = CreateFolderNamesXml(folderNames);

            string request = "<CreateManagedFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            request += foldersXml;

            // Without a mailbox the request targets the caller's own mailbox; only a non-null
            // mailbox adds the element.
            if (mailbox != null)
            {
                request += mailbox.ToXml("Mailbox");
            }

            request += "</CreateManagedFolder>";

            IList<FolderInfoResponse> response;

            try
            {
                // Both the HTTP response and its stream are disposed before the error check, so
                // the parsed list must hold everything later code reads.
                using (var httpResponse = this.SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        response = ParseFolderInfoResponse(stream, "CreateManagedFolderResponseMessage");
                    }
                }

                // A single failed response is raised as an exception; with several folders,
                // per-folder errors stay in the returned list and the caller must check each
                // ResponseClass.
                if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
                {
                    string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                    string messageText = response[0].Message;
                    string xmlMessage = response[0].XmlMessage;
                    ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

					// The outgoing request text travels with the exception so callers can see
					// exactly what was sent.
					throw new ServiceRequestException(responseCode, messageText, xmlMessage, request, serverVersionInfo);
                }

                return response;
            }
            catch (WebException exc)
            {
                throw ParseWebException(exc, request);
            }
            catch(Exception)
            {
                throw;
            }
        }

        #endregion

        #region CreateFolder

        /// <summary>
        /// Creates folder in standard folder. FolderId is returned.
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        /// <param name="standardFolder">Standard folder, a new folder will be created in this one.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId CreateFolder(string folderName, StandardFolder standardFolder)
        {
            return CreateFolder(folderName, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Creates folder in standard folder. FolderId is returned.
        /// </summary>
        /// <param name="folder">Folder.</param>
        /// <param name="standardFolder">Standard folder, a new folder will be created in this one.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId CreateFolder(Folder folder, StandardFolder standardFolder)
        {
            return CreateFolder(folder, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Creates folder. FolderId is returned.
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        /// <param name="parentFolderId">Parent FolderId. A new folder will be created in this one.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId CreateFolder(string folderName, FolderId parentFolderId)
        {
            Folder folder = new Folder(folderName);
            return this.CreateFolder(folder, parentFolderId);
        }

        /// <summary>
        /// Creates folder. FolderId is returned.
        /// </summary>
        /// <param name="folder">Folder.</param>
        /// <param name="parentFolderId">Parent FolderId. A new folder will be created in this one.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId CreateFolder(Folder folder, FolderId parentFolderId)
        {
            IList<Folder> folders = new List<Folder>();
            folders.Add(folder);

            // Index [0].Folders[0] assumes the server returned the created folder for the single
            // request.
            return this.CreateFolder(folders, parentFolderId)[0].Folders[0].FolderId;
        }

        /// <summary>
        /// Creates folders in standard folder. For each folder name a FolderInfoResponse object is returned.
        /// </summary>
        /// <param name="folders">Collection of folders.</param>
        /// <param name="standardFolder">Standard folder, a new folders will be created in this one.</param>
        /// <returns>Returns the collection of FolderInfoResponse objects.</returns>
        public IList<FolderInfoResponse> CreateFolder(IList<Folder> folders, StandardFolder standardFolder)
        {
            return CreateFolder(folders, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Creates folders in parent folder. For each folder name a FolderInfoResponse object is returned.
        /// </summary>
        /// <param name="folders">Collection of folders.</param>
        /// <param name="parentFolderId">Parent FolderId. A new folders will be created in this one.</param>
        /// <returns>Returns the collection of FolderInfoResponse objects.</returns>
        public IList<FolderInfoResponse> CreateFolder(IList<Folder> folders, FolderId parentFolderId)
        {
            return CreateFolderImplementation(folders, parentFolderId);
        }

        private IList<FolderInfoResponse> CreateFolderImplementation(IList<Folder> folders, FolderId parentFolderId)
        {
            string foldersXml = CreateFoldersXml(folders);

            string request = "<CreateFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            // ParentFolderId is written before the folders; parentFolderId is dereferenced here,
            // so null fails before any request is sent.
            request = request + "<ParentFolderId>" + parentFolderId.ToXml() + "</ParentFolderId>";
            request += foldersXml;
            request += "</CreateFolder>";

            IList<FolderInfoResponse> response;

            try
            {
                using (var httpResponse = this.SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        response = ParseFolderInfoResponse(stream, "CreateFolderResponseMessage");
                    }
                }

                // Only a one-element error response throws; batch results are returned as-is even
                // when some entries failed.
                if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
                {
                    string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                    string messageText = response[0].Message;
                    string xmlMessage = response[0].XmlMessage;
                    ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

					throw new ServiceRequestException(responseCode, messageText, xmlMessage, request, serverVersionInfo);
                }

                return response;
            }
            catch (WebException exc)
            {
                throw ParseWebException(exc, request);
            }
            catch(Exception)
            {
                throw;
            }
        }

        #endregion

        #region DeleteFolder

        /// <summary>
        /// Deletes the specified folder.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <returns>Returns Success or Failure.</returns>
        public Response DeleteFolder(FolderId folderId)
        {
            // The short overloads default to HardDelete, which is not the softer option; pass a
            // DeleteType to choose otherwise.
            return DeleteFolder(folderId, DeleteType.HardDelete);
        }

        /// <summary>
        /// Deletes the specified folder.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="deleteType">Delete type.</param>
        /// <returns>Returns Success or Failure.</returns>
        public Response DeleteFolder(FolderId folderId, DeleteType deleteType)
        {
            IList<FolderId> folders = new List<FolderId>();
            folders.Add(folderId);

            return this.DeleteFolder(folders, deleteType)[0];
        }

        /// <summary>
        /// Deletes the specified folders.
        /// </summary>
        /// <param name="folders">Collection of FolderIds.</param>
        /// <returns>Returns collection of response objects.</returns>
        public IList<Response> DeleteFolder(IList<FolderId> folders)
        {
            return DeleteFolder(folders, DeleteType.HardDelete);
        }

        /// <summary>
        /// Deletes the specified folders.
        /// </summary>
        /// <param name="folders">Collection of FolderIds.</param>
        /// <param name="deleteType">Delete type.</param>
        /// <returns>Returns collection of response objects.</returns>
        public IList<Response> DeleteFolder(IList<FolderId> folders, DeleteType deleteType)
        {
            return DeleteFolderImplementation(folders, deleteType);
        }

        private IList<Response> DeleteFolderImplementation(IList<FolderId> folders, DeleteType deleteType)
        {
            // The delete type is written as an attribute on the root element, not as a child
            // element.
            string deleteTypeAttribute = " DeleteType=\"" + EnumUtil.ParseDeleteType(deleteType) + "\"";
            string foldersXml = CreateFolderIds(folders);

            string request = "<DeleteFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"" + deleteTypeAttribute + ">";
            request += foldersXml;
            request += "</DeleteFolder>";

            IList<Response> response;

            try
            {
                using (var httpResponse = this.SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        response = ParseResponse(stream, "DeleteFolderResponseMessage");
                    }
                }

                // For a single folder, failure throws, so the Response returned by the one-folder
                // overload is always a success result.
                if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
                {
                    string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                    string messageText = response[0].Message;
                    string xmlMessage = response[0].XmlMessage;
                    ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

					throw new ServiceRequestException(responseCode, messageText, xmlMessage, request, serverVersionInfo);
                }

                return response;
            }
            catch (WebException exc)
            {
                throw ParseWebException(exc, request);
            }
            catch(Exception)
            {
                throw;
            }
        }

        #endregion

        #region MarkAllItemsAsRead

        /// <summary>
        /// Makes all items of the specified standard folder as read in the collection of folders specified.
        /// </summary>
        /// <param name="standardFolder">Standard folder.</param>
        /// <returns>Return the response object.</returns>
        public Response MarkAllItemsAsRead(StandardFolder standardFolder)
        {
            // Defaults: items become read and read receipts are not suppressed.
            return this.MarkAllItemsAsRead(standardFolder, true);
        }

        /// <summary>
        /// Makes all items of the specified standard folder as read (or unread) in the collection of folders specified.
        /// </summary>
        /// <param name="standardFolder">Standard folder.</param>
        /// <param name="isRead">Read flag. True - folder items are marked as read. False - folder items are marked unread.</param>
        /// <returns>Return the response object.</returns>
        public Response MarkAllItemsAsRead(StandardFolder standardFolder, bool isRead)
        {
            return this.MarkAllItemsAsRead(standardFolder, isRead, false);
        }

        /// <summary>
        /// Makes all items of the specified standard folder as read (or unread) in the collection of folders specified.
        /// </summary>
        /// <param name="standardFolder">Standard folder.</param>
        /// <param name="isRead">Read flag. True - folder items are marked as read. False - folder items are marked unread.</param>
        /// <param name="suppressReadReceipts">Suppress read receipts - specifies whether marking mail as read should suppress read receipts.</param>
        /// <returns>Return the response object.</returns>
        public Response MarkAllItemsAsRead(StandardFolder standardFolder, bool isRead, bool suppressReadReceipts)
        {
            return this.MarkAllItemsAsRead(new StandardFolderId(standardFolder), isRead, suppressReadReceipts);
        }

        /// <summary>
        /// Makes all items of the specified folder as read in the collection of folders specified.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <returns>Return the response object.</returns>
        public Response MarkAllItemsAsRead(FolderId folderId)
        {
            return this.MarkAllItemsAsRead(folderId, true);
        }

        /// <summary>
        /// Makes all items of the specified folder as read (or unread) in the collection of folders specified.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="isRead">Read flag. True - folder items are marked as read. False - folder items are marked unread.</param>
        /// <returns>Return the response object.</returns>
        public Response MarkAllItemsAsRead(FolderId folderId, bool isRead)
        {
            return this.MarkAllItemsAsRead(folderId, isRead, false);
        }

        /// <summary>
        /// Makes all items of the specified folder as read (or unread) in the collection of folders specified.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="isRead">Read flag. True - folder items are marked as read. False - folder items are marked unread.</param>
        /// <param name="suppressReadReceipts">Suppress read receipts - specifies whether marking mail as read should suppress read receipts.</param>
        /// <returns>Return the response object.</returns>
        public Response MarkAllItemsAsRead(FolderId folderId, bool isRead, bool suppressReadReceipts)
        {
            IList<FolderId> folders = new List<FolderId>();
            folders.Add(folderId);

            return this.MarkAllItemsAsRead(folders, isRead, suppressReadReceipts)[0];
        }

        /// <summary>
        /// Makes all items of the specified collection of folders as read.
        /// </summary>
        /// <param name="folders">Collection of folderIds.</param>
        /// <returns>Return the collection of response objects.</returns>
        public IList<Response> MarkAllItemsAsRead(IList<FolderId> folders)
        {
            return this.MarkAllItemsAsRead(folders, true);
        }

        /// <summary>
        /// Makes all items of the specified collection of folders as read (or unread).
        /// </summary>
        /// <param name="folders">Collection of folderIds.</param>
        /// <param name="isRead">Read flag. True - folder items are marked as read. False - folder items are marked unread.</param>
        /// <returns>Return the collection of response objects.</returns>
        public IList<Response> MarkAllItemsAsRead(IList<FolderId> folders, bool isRead)
        {
            return this.MarkAllItemsAsRead(folders, isRead, false);
        }

        /// <summary>
        /// Makes all items of the specified collection of folders as read (or unread).
        /// </summary>
        /// <param name="folders">Collection of folderIds.</param>
        /// <param name="isRead">Read flag. True - folder items are marked as read. False - folder items are marked unread.</param>
        /// <param name="suppressReadReceipts">Suppress read receipts - specifies whether marking mail as read should suppress read receipts.</param>
        /// <returns>Return the collection of response objects.</returns>
        public IList<Response> MarkAllItemsAsRead(IList<FolderId> folders, bool isRead, bool suppressReadReceipts)
        {
            return this.MarkAllItemsAsReadImplementation(folders, isRead, suppressReadReceipts);
        }

        private IList<Response> MarkAllItemsAsReadImplementation(IList<FolderId> folders, bool isRead, bool suppressReadReceipts)
        {
            string foldersXml = CreateFolderIds(folders);

            string request = "<MarkAllItemsAsRead xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // ReadFlag and SuppressReadReceipts are always written explicitly, and before the
            // folder ids.
            if (isRead)
            {
                request += "<ReadFlag>true</ReadFlag>";
            }
            else
            {
                request += "<ReadFlag>false</ReadFlag>";
            }

            if (suppressReadReceipts)
            {
                request += "<SuppressReadReceipts>true</SuppressReadReceipts>";
            }
            else
            {
                request += "<SuppressReadReceipts>false</SuppressReadReceipts>";
            }

            request += foldersXml;
            request += "</MarkAllItemsAsRead>";

            IList<Response> response;

            try
            {
                using (var httpResponse = this.SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        // The parser looks for the element name given here; unlike the other
                        // operations this name has no "Message" suffix, so it must match what
                        // ParseResponse expects for this call.
                        response = ParseResponse(stream, "MarkAllItemsAsReadResponse");
                    }
                }

                // As elsewhere, only a single error response throws; a multi-folder call returns
                // per-folder results.
                if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
                {
                    string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                    string messageText = response[0].Message;
                    string xmlMessage = response[0].XmlMessage;
                    ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

					throw new ServiceRequestException(responseCode, messageText, xmlMessage, request, serverVersionInfo);
                }

                return response;
            }
            catch (WebException exc)
            {
                throw ParseWebException(exc, request);
            }
            catch(Exception)
            {
                throw;
            }
        }

        #endregion

        #region CopyFolder

        /// <summary>
        /// Copies the specified folder to the target standard folder. FolderId is returned.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="standardFolder">Standard folder, the specified folder will be copied to this one.</param>
        /// <returns>Returns the target FolderId.</returns>
        public FolderId CopyFolder(FolderId folderId, StandardFolder standardFolder)
        {
            return this.CopyFolder(folderId, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Copies the specified folder to the target folder. FolderId is returned.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="targetFolderId">Target FolderId, the specified folder will be copied to this one.</param>
        /// <returns>Returns the target FolderId.</returns>
        public FolderId CopyFolder(FolderId folderId, FolderId targetFolderId)
        {
            IList<FolderId> folders = new List<FolderId>();
            folders.Add(folderId);

            // The returned id is the new copy's id taken from the response, not the source
            // folderId.
            return this.CopyFolder(folders, targetFolderId)[0].Folders[0].FolderId;
        }

        /// <summary>
        /// Copies the specified folders to the target standard folder. For each folder id a FolderInfoResponse object is returned.
        /// </summary>
        /// <param name="folders">Collection of FolderIdss.</param>
        /// <param name="standardFolder">Standard folder, the specified folders will be copied to this one.</param>
        /// <returns>Returns the collection of FolderInfoResponse objects.</returns>
        public IList<FolderInfoResponse> CopyFolder(IList<FolderId> folders, StandardFolder standardFolder)
        {
            return this.CopyFolder(folders, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Copies the specified folders to the target folder. For each folder id a FolderInfoResponse object is returned.
        /// </summary>
        /// <param name="folders">Collection of FolderIds.</param>
        /// <param name="targetFolderId">Target FolderId, the specified folders will be copied to this one.</param>
        /// <returns>Returns the collection of FolderInfoResponse objects.</returns>
        public IList<FolderInfoResponse> CopyFolder(IList<FolderId> folders, FolderId targetFolderId)
        {
            return CopyFolderImplementation(folders, targetFolderId);
        }

        private IList<FolderInfoResponse> CopyFolderImplementation(IList<FolderId> folders, FolderId targetFolderId)
        {
            string foldersXml = CreateFolderIds(folders);

            string request = "<CopyFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            // ToFolderId precedes the source folder ids; targetFolderId must not be null.
            request = request + "<ToFolderId>" + targetFolderId.ToXml() + "</ToFolderId>";
            request += foldersXml;
            request += "</CopyFolder>";

            IList<FolderInfoResponse> response;

            try
            {
                using (var httpResponse = this.SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        response = ParseFolderInfoResponse(stream, "CopyFolderResponseMessage");
                    }
                }

                if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
                {
                    string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                    string messageText = response[0].Message;
                    string xmlMessage = response[0].XmlMessage;
                    ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

					throw new ServiceRequestException(responseCode, messageText, xmlMessage, request, serverVersionInfo);
                }

                return response;
            }
            catch (WebException exc)
            {
                throw ParseWebException(exc, request);
            }
            catch(Exception)
            {
                throw;
            }
        }

        #endregion

        #region MoveFolder

        /// <summary>
        /// Moves the specified folder to the target standard folder. FolderId is returned.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="standardFolder">Standard folder, the specified folder will be moved to this one.</param>
        /// <returns>Returns the target FolderId.</returns>
        public FolderId MoveFolder(FolderId folderId, StandardFolder standardFolder)
        {
            return this.MoveFolder(folderId, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Moves the specified folder to the target folder. FolderId is returned.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="targetFolderId">Target FolderId, the specified folder will be moved to this one.</param>
        /// <returns>Returns the target FolderId.</returns>
        public FolderId MoveFolder(FolderId folderId, FolderId targetFolderId)
        {
            IList<FolderId> folders = new List<FolderId>();
            folders.Add(folderId);

            // Returns the id reported after the move, which may differ from the id passed in, so
            // callers should keep this value.
            return this.MoveFolder(folders, targetFolderId)[0].Folders[0].FolderId;
        }

        /// <summary>
        /// Moves the specified folders to the target standard folder. For each folder id a FolderInfoResponse object is returned.
        /// </summary>
        /// <param name="folders">Collection of FolderIdss.</param>
        /// <param name="standardFolder">Standard folder, the specified folders will be moved to this one.</param>
        /// <returns>Returns the collection of FolderInfoResponse objects.</returns>
        public IList<FolderInfoResponse> MoveFolder(IList<FolderId> folders, StandardFolder standardFolder)
        {
            return MoveFolder(folders, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Moves the specified folders to the target folder. For each folder id a FolderInfoResponse object is returned.
        /// </summary>
        /// <param name="folders">Collection of FolderIds.</param>
        /// <param name="targetFolderId">Target FolderId, the specified folders will be moved to this one.</param>
        /// <returns>Returns the collection of FolderInfoResponse objects.</returns>
        public IList<FolderInfoResponse> MoveFolder(IList<FolderId> folders, FolderId targetFolderId)
        {
            return MoveFolderImplementation(folders, targetFolderId);
        }

        private IList<FolderInfoResponse> MoveFolderImplementation(IList<FolderId> folders, FolderId targetFolderId)
        {
            string foldersXml = CreateFolderIds(folders);

            string request = "<MoveFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            // ToFolderId precedes the folder ids being moved.
            request = request + "<ToFolderId>" + targetFolderId.ToXml() + "</ToFolderId>";
            request += foldersXml;
            request += "</MoveFolder>";

            IList<FolderInfoResponse> response;

            try
            {
                using (var httpResponse = this.SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        response = ParseFolderInfoResponse(stream, "MoveFolderResponseMessage");
                    }
                }

                if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
                {
                    string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                    string messageText = response[0].Message;
                    string xmlMessage = response[0].XmlMessage;
                    ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

					throw new ServiceRequestException(responseCode, messageText, xmlMessage, request, serverVersionInfo);
                }

                return response;
            }
            catch (WebException exc)
            {
                throw ParseWebException(exc, request);
            }
            catch(Exception)
            {
                throw;
            }
        }

        #endregion

        #region GetFolder
        /// <summary>
        /// Gets the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(string folderId)
        {
            // Without a shape, all property paths are requested, which is the largest response.
            return GetFolder(folderId, new FolderShape(FolderPropertyPath.AllPropertyPaths));
        }

        /// <summary>
        /// Gets the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="shapeType">Predefined set of folder properties.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(string folderId, ShapeType shapeType)
        {
            return GetFolder(folderId, new FolderShape(shapeType));
        }

        /// <summary>
        /// Gets the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="propertyPaths">Collection of property paths which specifies the set of folder properties.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(string folderId, IList<PropertyPath> propertyPaths)
        {
            return GetFolder(folderId, new FolderShape(propertyPaths));
        }

        /// <summary>
        /// Gets the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="folderShape">Specifies the named set of properties to return in a response to a service operation.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(string folderId, FolderShape folderShape)
        {
            FolderId id = new FolderId(folderId);
            return GetFolder(id, folderShape);
        }

        /// <summary>
        /// Gets the standard folder.
        /// </summary>
        /// <param name="standardFolder">StandardFolder.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(StandardFolder standardFolder)
        {
            return GetFolder(standardFolder, new FolderShape(FolderPropertyPath.AllPropertyPaths));
        }

        /// <summary>
        /// Gets the standard folder.
        /// </summary>
        /// <param name="standardFolder">StandardFolder.</param>
        /// <param name="shapeType">Predefined set of folder properties.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(StandardFolder standardFolder, ShapeType shapeType)
        {
            return GetFolder(standardFolder, new FolderShape(shapeType));
        }

        /// <summary>
        /// Gets the standard folder.
        /// </summary>
        /// <param name="standardFolder">StandardFolder.</param>
        /// <param name="propertyPaths">Collection of property paths which specifies the set of folder properties.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(StandardFolder standardFolder, IList<PropertyPath> propertyPaths)
        {
            return GetFolder(standardFolder, new FolderShape(propertyPaths));
        }

        /// <summary>
        /// Gets the standard folder.
        /// </summary>
        /// <param name="standardFolder">StandardFolder.</param>
        /// <param name="folderShape">Specifies the named set of properties to return in a response to a service operation.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(StandardFolder standardFolder, FolderShape folderShape)
        {
            return GetFolder(new StandardFolderId(standardFolder), folderShape);
        }

        /// <summary>
        /// Gets the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(FolderId folderId)
        {
            return GetFolder(folderId, new FolderShape(FolderPropertyPath.AllPropertyPaths));
        }

        /// <summary>
        /// Gets the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="shapeType">Predefined set of folder properties.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(FolderId folderId, ShapeType shapeType)
        {
            return GetFolder(folderId, new FolderShape(shapeType));
        }

        /// <summary>
        /// Gets the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="propertyPaths">Collection of property paths which specifies the set of folder properties.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(FolderId folderId, IList<PropertyPath> propertyPaths)
        {
            return GetFolder(folderId, new FolderShape(propertyPaths));
        }

        /// <summary>
        /// Gets the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="folderShape">Specifies the named set of properties to return in a response to a service operation.</param>
        /// <returns>Returns the folder object.</returns>
        public Folder GetFolder(FolderId folderId, FolderShape folderShape)
        {
            IList<FolderId> folderIds = new List<FolderId>();
            folderIds.Add(folderId);

            // The single-folder overloads rely on the error check to throw first, then take the
            // first folder of the first response.
            return this.GetFolders(folderIds, folderShape)[0].Folders[0];
        }

        #endregion

        #region GetFolders

        /// <summary>
        /// Gets the folders with the specified FolderIds.
        /// </summary>
        /// <param name="folders">Collection of FolderIds.</param>
        /// <returns>Returns the collection of folder info response objects.</returns>
        public IList<FolderInfoResponse> GetFolders(IList<FolderId> folders)
        {
            return GetFolders(folders, new FolderShape(FolderPropertyPath.AllPropertyPaths));
        }

        /// <summary>
        /// Gets the folders with the specified FolderIds.
        /// </summary>
        /// <param name="folders">Collection of FolderIds.</param>
        /// <param name="shapeType">Predefined set of folder properties.</param>
        /// <returns>Returns the collection of folder info response objects.</returns>
        public IList<FolderInfoResponse> GetFolders(IList<FolderId> folders, ShapeType shapeType)
        {
            return GetFolders(folders, new FolderShape(shapeType));
        }

        /// <summary>
        /// Gets the folders with the specified FolderIds.
        /// </summary>
        /// <param name="folders">Collection of FolderIds.</param>
        /// <param name="propertyPaths">Collection of property paths which specifies the set of folder properties.</param>
        /// <returns>Returns the collection of folder info response objects.</returns>
        public IList<FolderInfoResponse> GetFolders(IList<FolderId> folders, IList<PropertyPath> propertyPaths)
        {
            return GetFolders(folders, new FolderShape(propertyPaths));
        }

        /// <summary>
        /// Gets the folders with the specified FolderIds.
        /// </summary>
        /// <param name="folders">Collection of FolderIds.</param>
        /// <param name="folderShape">Specifies the named set of properties to return in a response to a service operation.</param>
        /// <returns>Returns the collection of folder info response objects.</returns>
        public IList<FolderInfoResponse> GetFolders(IList<FolderId> folders, FolderShape folderShape)
        {
            return GetFoldersImplementation(folders, folderShape);
        }

        private IList<FolderInfoResponse> GetFoldersImplementation(IList<FolderId> folders, FolderShape folderShape)
        {
            // Null and empty lists are rejected here, before any request is built, unlike the
            // other operations.
            if (folders == null)
            {
                throw new ArgumentNullException("folders");
            }

            if (folders.Count == 0)
            {
                throw new ArgumentException("FolderId is not specified.");
            }

            // A null shape falls back to all property paths, so the check below always passes.
            if (folderShape == null)
            {
                folderShape = new FolderShape(FolderPropertyPath.AllPropertyPaths);
            }

            string request = "<GetFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (folderShape != null)
            {
                // The shape is filtered before serialisation and is passed by reference, so a
                // caller-supplied shape may be changed by this call.
                FilterFolderShape1(folderShape);
                request += folderShape.ToString();
            }

            // The shape element goes before the folder ids in the request.
            string foldersXml = CreateFolderIds(folders);
            request += foldersXml;

            request += "</GetFolder>";

            IList<FolderInfoResponse> folderInfoResponse;

            try
            {
                using (var httpResponse = this.SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        folderInfoResponse = ParseFolderInfoResponse(stream, "GetFolderResponseMessage");
                    }
                }

                if (folderInfoResponse.Count == 1 && folderInfoResponse[0].ResponseClass == ResponseClass.Error)
                {
                    string responseCode = EnumUtil.ParseResponseCode(folderInfoResponse[0].ResponseCode);
                    string messageText = folderInfoResponse[0].Message;
                    string xmlMessage = folderInfoResponse[0].XmlMessage;
                    ServerVersionInfo serverVersionInfo = folderInfoResponse[0].ServerVersionInfo;

					throw new ServiceRequestException(responseCode, messageText, xmlMessage, request, serverVersionInfo);
                }

                return folderInfoResponse;
            }
            catch (WebException exc)
            {
                throw ParseWebException(exc, request);
            }
            catch(Exception)
            {
                throw;
            }
        }

		#endregion

        #region UpdateFolder

        /// <summary>
        /// Updates the specified property of the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId UpdateFolder(FolderId folderId, Property propertyToSet)
        {
            FolderChange folderChange = new FolderChange(folderId, propertyToSet);
            return this.UpdateFolder(folderChange);
        }

        /// <summary>
        /// Deletes the specified property of the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId UpdateFolder(FolderId folderId, PropertyPath propertyToDelete)
        {
            FolderChange folderChange = new FolderChange(folderId, propertyToDelete);
            return this.UpdateFolder(folderChange);
        }

        /// <summary>
        /// Updates or deletes the specified properties of the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId UpdateFolder(FolderId folderId, Property propertyToSet, PropertyPath propertyToDelete)
        {
            FolderChange folderChange = new FolderChange(folderId, propertyToSet, propertyToDelete);
            return this.UpdateFolder(folderChange);
        }

        /// <summary>
        /// Updates the collection of properties of the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="propertiesToSet">Collection of properties to set.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId UpdateFolder(FolderId folderId, IList<Property> propertiesToSet)
        {
            // An empty delete list is passed so the change holds only sets.
            return this.UpdateFolder(folderId, propertiesToSet, new List<PropertyPath>());
        }

        /// <summary>
        /// Deletes the collection of properties of the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId UpdateFolder(FolderId folderId, IList<PropertyPath> propertiesToDelete)
        {
            // An empty set list is passed so the change holds only deletes.
            return this.UpdateFolder(folderId, new List<Property>(), propertiesToDelete);
        }

        /// <summary>
        /// Updates or deletes the collection of properties of the folder with the specified FolderId.
        /// </summary>
        /// <param name="folderId">FolderId.</param>
        /// <param name="propertiesToSet">Collection of properties to set.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId UpdateFolder(FolderId folderId, IList<Property> propertiesToSet, IList<PropertyPath> propertiesToDelete)
        {
            FolderChange folderChange = new FolderChange(folderId, propertiesToSet, propertiesToDelete);
            return this.UpdateFolder(folderChange);
        }

        /// <summary>
        /// Updates folder properties.
        /// </summary>
        /// <param name="folderChange">Folder change.</param>
        /// <returns>Returns the FolderId.</returns>
        public FolderId UpdateFolder(FolderChange folderChange)
        {
            IList<FolderChange> folderChanges = new List<FolderChange>();
            folderChanges.Add(folderChange);

            // Returns the folder id reported by the server after the update.
            return this.UpdateFolder(folderChanges)[0].Folders[0].FolderId;
        }

        /// <summary>
        /// Updates folders properties.
        /// </summary>
        /// <param name="folderChanges">Collection of folder changes.</param>
        /// <returns>Returns the collection of folder info response objects.</returns>
        public IList<FolderInfoResponse> UpdateFolder(IList<FolderChange> folderChanges)
        {
            return UpdateFolderImplementation(folderChanges);
        }

        private IList<FolderInfoResponse> UpdateFolderImplementation(IList<FolderChange> folderChanges)
        {
            // Null is rejected, but an empty list is allowed and sends an UpdateFolder with no
            // FolderChanges element.
            if (folderChanges == null)
            {
                throw new ArgumentNullException("folderChanges");
            }

            string request = "<UpdateFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // The FolderChanges wrapper is written only when there is at least one change.
            if (folderChanges.Count > 0)
            {
                request += "<FolderChanges>";

                for (int i = 0; i < folderChanges.Count; i++)
                {
                    // Each change serialises itself through ToString, in list order, so results
                    // come back in the same order.
                    request += folderChanges[i].ToString();
                }

                request += "</FolderChanges>";
            }

            request += "</UpdateFolder>";

            IList<FolderInfoResponse> folderInfoResponse;

            try
            {
                using (var httpResponse = this.SendRequest(request))
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        folderInfoResponse = ParseFolderInfoResponse(stream, "UpdateFolderResponseMessage");
                    }
                }

                // A single error response is raised as an exception; batches return per-change
                // results.
                if (folderInfoResponse.Count == 1 && folderInfoResponse[0].ResponseClass == ResponseClass.Error)
                {
                    string responseCode = EnumUtil.ParseResponseCode(folderInfoResponse[0].ResponseCode);
                    string messageText = folderInfoResponse[0].Message;
                    string xmlMessage = folderInfoResponse[0].XmlMessage;
                    ServerVersionInfo serverversionInfo = folderInfoResponse[0].ServerVersionInfo;

					throw new ServiceRequestException(responseCode, messageText, xmlMessage, request, serverversionInfo);
                }

                return folderInfoResponse;
            }
            catch (WebException exc)
            {
                throw ParseWebException(exc, request);
            }
            catch(Exception)
            {
                throw;
            }
        }

        #endregion

        #region UpdateItem

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet)
        {
            // These item overloads only build an ItemChange and pass the options on; the request
            // itself is built by the ItemChange-based overloads.
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange);
        }

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet, ConflictResolution conflictResolution)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange, conflictResolution);
        }

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet, MessageDisposition messageDisposition)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange, messageDisposition);
        }

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet, SendMeetingOption sendMeetingOption)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange, sendMeetingOption);
        }

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange, messageDisposition, sentItemsFolderId);
        }

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange, sendMeetingOption, sentItemsFolderId);
        }

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet, ConflictResolution conflictResolution, MessageDisposition messageDisposition)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange, conflictResolution, messageDisposition);
        }

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange, conflictResolution, sendMeetingOption);
        }

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet, ConflictResolution conflictResolution, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange, conflictResolution, messageDisposition, sentItemsFolderId);
        }

        /// <summary>
        /// Updates the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, Property propertyToSet, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToSet);
            return this.UpdateItem(itemChange, conflictResolution, sendMeetingOption, sentItemsFolderId);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete, ConflictResolution conflictResolution)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange, conflictResolution);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete, MessageDisposition messageDisposition)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange, messageDisposition);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete, SendMeetingOption sendMeetingOption)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange, sendMeetingOption);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange, messageDisposition, sentItemsFolderId);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange, sendMeetingOption, sentItemsFolderId);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete, ConflictResolution conflictResolution, MessageDisposition messageDisposition)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange, conflictResolution, messageDisposition);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange, conflictResolution, sendMeetingOption);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete, ConflictResolution conflictResolution, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange, conflictResolution, messageDisposition, sentItemsFolderId);
        }

        /// <summary>
        /// Deletes the specified property of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, PropertyPath propertyToDelete, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertyToDelete);
            return this.UpdateItem(itemChange, conflictResolution, sendMeetingOption, sentItemsFolderId);
        }

        /// <summary>
        /// Updates or deletes the specified properties of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete)
        {
            // Despite the summary, this overload only deletes the listed properties; nothing is
            // set.
            ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
            return this.UpdateItem(itemChange);
        }

        /// <summary>
        /// Updates or deletes the specified properties of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete, ConflictResolution conflictResolution)
        {
            ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
            return this.UpdateItem(itemChange, conflictResolution);
        }

        /// <summary>
        /// Updates or deletes the specified properties of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete, MessageDisposition messageDisposition)
        {
            ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
            return this.UpdateItem(itemChange, messageDisposition);
        }

        /// <summary>
        /// Updates or deletes the specified properties of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete, SendMeetingOption sendMeetingOption)
        {
            ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
            return this.UpdateItem(itemChange, sendMeetingOption);
        }

        /// <summary>
        /// Updates or deletes the specified properties of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
            return this.UpdateItem(itemChange, messageDisposition, sentItemsFolderId);
        }

        /// <summary>
        /// Updates or deletes the specified properties of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <param name="sentItemsFolderId">Where the sent items will be saved.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
        {
            ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
            return this.UpdateItem(itemChange, sendMeetingOption, sentItemsFolderId);
        }

        /// <summary>
        /// Updates or deletes the specified properties of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="messageDisposition">Message disposition, if requeste explicitly send or save email.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete, ConflictResolution conflictResolution, MessageDisposition messageDisposition)
        {
            ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
            return this.UpdateItem(itemChange, conflictResolution, messageDisposition);
        }

        /// <summary>
        /// Updates or deletes the specified properties of the item with the specified ItemId.
        /// </summary>
        /// <param name="itemId">ItemId.</param>
        /// <param name="propertiesToDelete">Collection of properties to delete.</param>
        /// <param name="conflictResolution">Conflict resolution.</param>
        /// <param name="sendMeetingOption">Send meeting option, explicitly notifies an attendee of the meeting invitation or meeting update.</param>
        /// <returns>Returns the ItemId.</returns>
        public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption)
        {
            ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
            return this.UpdateItem(itemChange, conflictResolution, sendMeetingOption);
        }

        #endregion
    }
}
