using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// Overloads that omit a shape ask for all folder properties; overloads that omit traversal
		/// search only direct children (Shallow).
		/// </summary>
		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, PageView view, FolderQueryTraversal traversal)
		{
			FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
			return FindFolder(parentFolders, folderShape, null, view, traversal);
		}

		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, Restriction restriction, PageView view, FolderQueryTraversal traversal)
		{
			FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
			return FindFolder(parentFolders, folderShape, restriction, view, traversal);
		}

		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, FolderShape folderShape)
		{
			return FindFolder(parentFolders, folderShape, null, null, FolderQueryTraversal.Shallow);
		}

		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, FolderShape folderShape, Restriction restriction)
		{
			return FindFolder(parentFolders, folderShape, restriction, null, FolderQueryTraversal.Shallow);
		}

		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, FolderShape folderShape, PageView view)
		{
			return FindFolder(parentFolders, folderShape, null, view, FolderQueryTraversal.Shallow);
		}

		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, FolderShape folderShape, FolderQueryTraversal traversal)
		{
			return FindFolder(parentFolders, folderShape, null, null, traversal);
		}

		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, FolderShape folderShape, Restriction restriction, PageView view)
		{
			return FindFolder(parentFolders, folderShape, restriction, view, FolderQueryTraversal.Shallow);
		}

		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, FolderShape folderShape, Restriction restriction, FolderQueryTraversal traversal)
		{
			return FindFolder(parentFolders, folderShape, restriction, null, traversal);
		}

		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, FolderShape folderShape, PageView view, FolderQueryTraversal traversal)
		{
			return FindFolder(parentFolders, folderShape, null, view, traversal);
		}

		public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, FolderShape folderShape, Restriction restriction, PageView view, FolderQueryTraversal traversal)
		{
			return FindFolderImplementation(parentFolders, folderShape, restriction, view, traversal);
		}

		/// <summary>
		/// Builds one FindFolder request for all parent folders and sends it in a single call.
		/// Throws on a null or empty folder list before anything is sent.
		/// </summary>
		private IList<FindFolderResponse> FindFolderImplementation(IList<FolderId> parentFolders, FolderShape folderShape, Restriction restriction, PageView view, FolderQueryTraversal traversal)
		{
			if (parentFolders == null)
			{
				throw new ArgumentNullException("parentFolders");
			}

			if (parentFolders.Count == 0)
			{
				throw new ArgumentException("ParentFolders is not specified.");
			}

			// A null shape falls back to all properties, so the shape element is always written
			// and the check below always passes.
			if (folderShape == null)
			{
				folderShape = new FolderShape(ShapeType.AllProperties);
			}

			string parentFolderIds = CreateParentFolderIds(parentFolders);

			string soap = @"<FindFolder Traversal=""" + EnumUtil.ParseFolderQueryTraversal(traversal) + @""" xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"">";

			if (folderShape != null)
			{
				// Both filters run before the shape is serialized, so anything they change on the
				// shape appears in the request.
				FilterFolderShape1(folderShape);
				FilterFolderShape2(folderShape);
				soap += folderShape.ToString();
			}

			// Only the indexed and fractional views produce a view element; any other PageView
			// subtype is left out of the request without error.
			if (view != null)
			{
				if (view is IndexedPageView)
				{
					soap += view.ToXml("IndexedPageFolderView");
				}
				else if (view is FractionalPageView)
				{
					soap += view.ToXml("FractionalPageFolderView");
				}
			}

			if (restriction != null)
			{
				soap += "<Restriction>";
				soap += restriction.ToString();
				soap += "</Restriction>";
			}

			// Element order in the request is shape, view, restriction, then parent folder ids.
			soap += parentFolderIds;

			soap += @"</FindFolder>";

			IList<FindFolderResponse> responses;

			try
			{
				using (Rebex.Net.HttpResponse response = SendRequest(soap))
				{
					using (Stream stream = response.GetResponseStream())
					{
						responses = ParseFindFolderResponse(stream);
					}
				}
			}
			catch (WebException ex)
			{
				// HTTP-level failures are converted with the request text attached, so the
				// resulting exception carries the SOAP that caused it.
				throw ParseWebException(ex, soap);
			}
			catch (Exception)
			{
				throw;
			}

			// Only a lone error response becomes an exception. With two or more folders,
			// per-folder errors come back in the list and the caller must check each
			// ResponseClass.
			if (responses.Count == 1 && responses[0].ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(responses[0].ResponseCode);
				throw new ServiceRequestException(responseCode, responses[0].Message, responses[0].XmlMessage, soap, responses[0].ServerVersionInfo);
			}

			return responses;
		}
	}
}
