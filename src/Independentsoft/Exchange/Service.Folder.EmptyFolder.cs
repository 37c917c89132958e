using System;
using System.Collections.Generic;
using System.IO;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// Empties a folder, but keeps the subfolders.
		/// </summary>
		/// <param name="standardFolder">The specified standard folder.</param> 
		public FolderInfoResponse EmptyFolder(StandardFolder standardFolder)
		{
			// Overloads without a delete type default to a hard delete, and those without the
			// subfolder flag keep subfolders.
			return EmptyFolder(standardFolder, DeleteType.HardDelete);
		}

		/// <summary>
		/// Empties a folder, but keeps the subfolders.
		/// </summary>
		/// <param name="standardFolder">The specified standard folder.</param> 
		/// <param name="deleteType">Specifies the action to take when the item gets deleted.</param> 
		public FolderInfoResponse EmptyFolder(StandardFolder standardFolder, DeleteType deleteType)
		{
			return EmptyFolder(standardFolder, deleteType, false);
		}

		/// <summary>
		/// Empties a folder and optionally deletes the subfolders.
		/// </summary>
		/// <param name="standardFolder">The specified standard folder.</param> 
		/// <param name="deleteSubFolders">The specified subfolders should be deleted ot not.</param> 
		public FolderInfoResponse EmptyFolder(StandardFolder standardFolder, bool deleteSubFolders)
		{
			return EmptyFolder(standardFolder, DeleteType.HardDelete, deleteSubFolders);
		}

		/// <summary>
		/// Empties a folder and optionally deletes the subfolders.
		/// </summary>
		/// <param name="standardFolder">The specified standard folder.</param> 
		/// <param name="deleteType">Specifies the action to take when the item gets deleted.</param> 
		/// <param name="deleteSubFolders">The specified subfolders should be deleted ot not.</param> 
		public FolderInfoResponse EmptyFolder(StandardFolder standardFolder, DeleteType deleteType, bool deleteSubFolders)
		{
			// A standard folder is wrapped in a StandardFolderId so every overload ends in the
			// same list-based call.
			return EmptyFolder(new StandardFolderId(standardFolder), deleteType, deleteSubFolders);
		}

        /// <summary>
        /// Empties a folder, but keeps the subfolders.
        /// </summary>
        /// <param name="folderId">The id of the folder to empty.</param> 
        public FolderInfoResponse EmptyFolder(FolderId folderId)
		{
			return EmptyFolder(folderId, DeleteType.HardDelete);
		}

		/// <summary>
		/// Empties a folder, but keeps the subfolders.
		/// </summary>
		/// <param name="folderId">The id of the folder to empty.</param> 
		/// <param name="deleteType">Specifies the action to take when the item gets deleted.</param> 
		public FolderInfoResponse EmptyFolder(FolderId folderId, DeleteType deleteType)
		{
			return EmptyFolder(folderId, deleteType, false);
		}

		/// <summary>
		/// Empties a folder and optionally deletes the subfolders.
		/// </summary>
		/// <param name="folderId">The id of the folder to empty.</param> 
		/// <param name="deleteSubFolders">The specified subfolders should be deleted ot not.</param> 
		public FolderInfoResponse EmptyFolder(FolderId folderId, bool deleteSubFolders)
		{
			return EmptyFolder(folderId, DeleteType.HardDelete, deleteSubFolders);
		}

		/// <summary>
		/// Empties a folder and optionally deletes the subfolders.
		/// </summary>
		/// <param name="folderId">The id of the folder to empty.</param> 
		/// <param name="deleteType">Specifies the action to take when the item gets deleted.</param> 
		/// <param name="deleteSubFolders">The specified subfolders should be deleted ot not.</param> 
		public FolderInfoResponse EmptyFolder(FolderId folderId, DeleteType deleteType, bool deleteSubFolders)
		{
			// The single-folder form is a one-element batch; index 0 is the response for that
			// folder.
			IList<FolderId> folders = new List<FolderId>();
			folders.Add(folderId);
			// If that one folder fails, the batch method has already thrown, so a returned element
			// is never the error response.
			return EmptyFolder(folders, deleteType, deleteSubFolders)[0];
		}

		/// <summary>
		/// Empties a list of folders, but keeps the subfolders.
		/// </summary>
		/// <param name="folders">The list of folders.</param> 
		public IList<FolderInfoResponse> EmptyFolder(IList<FolderId> folders)
        {
			return EmptyFolder(folders, DeleteType.HardDelete);
		}

		/// <summary>
		/// Empties a list of folders, but keeps the subfolders.
		/// </summary>
		/// <param name="folders">The list of folders.</param> 
		/// <param name="deleteType">Specifies the action to take when the item gets deleted.</param> 
		public IList<FolderInfoResponse> EmptyFolder(IList<FolderId> folders, DeleteType deleteType)
        {
			return EmptyFolder(folders, deleteType, false);
		}

		/// <summary>
		/// Empties a list of folders and optionally deletes the subfolders.
		/// </summary>
		/// <param name="folders">The list of folders.</param> 
		/// <param name="deleteSubFolders">The specified subfolders should be deleted ot not.</param> 
		public IList<FolderInfoResponse> EmptyFolder(IList<FolderId> folders, bool deleteSubFolders)
        {
			return EmptyFolder(folders, DeleteType.HardDelete, deleteSubFolders);
		}

		/// <summary>
		/// Empties a list of folders and optionally deletes the subfolders.
		/// </summary>
		/// <param name="folders">The list of folders.</param> 
		/// <param name="deleteType">Specifies the action to take when the item gets deleted.</param> 
		/// <param name="deleteSubFolders">The specified subfolders should be deleted ot not.</param> 
		public IList<FolderInfoResponse> EmptyFolder(IList<FolderId> folders, DeleteType deleteType, bool deleteSubFolders)
		{
			return EmptyFolderImplementation(folders, deleteType, deleteSubFolders);
		}

		private IList<FolderInfoResponse> EmptyFolderImplementation(IList<FolderId> folders, DeleteType deleteType, bool deleteSubFolders)
		{
			// Both options are sent as attributes on the root element; DeleteSubFolders is always
			// written explicitly, as true or false.
			string deleteTypeText    = " DeleteType=\"" + EnumUtil.ParseDeleteType(deleteType) + "\"";
			string deleteSubFoldersText = deleteSubFolders ? " DeleteSubFolders=\"true\"" : " DeleteSubFolders=\"false\"";
			// Folder ids are rendered before the request string is opened; their ordering in the
			// body sets the order of the returned responses.
			string folderIds			= CreateFolderIds(folders);
																
			string request = "<EmptyFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"" + deleteTypeText + deleteSubFoldersText + ">";
			request += folderIds;
			request += "</EmptyFolder>";
						
			IList<FolderInfoResponse> response;

			try
			{
				using (Rebex.Net.HttpResponse webResponse = SendRequest(request))
				{
					using (Stream stream = webResponse.GetResponseStream())
					{
						// Responses are parsed per folder from the EmptyFolderResponseMessage
						// elements, one entry per folder sent.
						response = ParseFolderInfoResponse(stream, "EmptyFolderResponseMessage");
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

			// Only a single-response batch is turned into an exception; with several folders,
			// per-folder errors stay in the returned list and callers must check each
			// ResponseClass.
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
	}
}
