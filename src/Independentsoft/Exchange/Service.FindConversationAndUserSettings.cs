using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Text;
using System.Globalization;
using System.Collections;
using Rebex.Net;
using Rebex.Security.Certificates;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public partial class Service 
    {
        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        /// <param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
        {
            return FindConversation(parentFolderId, shape, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, mailboxSearchLocation, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        /// <param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        /// <param name="queryString">FQL query to restrict the set of conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
        {
            return FindConversation(parentFolderId, shape, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, mailboxSearchLocation, queryString);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, View view)
        {
            return FindConversation(parentFolderId, shape, ConversationQueryTraversal.Shallow, view, ViewFilter.None, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, View view, ViewFilter viewFilter)
        {
            return FindConversation(parentFolderId, shape, ConversationQueryTraversal.Shallow, view, viewFilter, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder)
        {
            return FindConversation(parentFolderId, shape, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        /// <param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
        {
            return FindConversation(parentFolderId, shape, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, mailboxSearchLocation, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        /// <param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        /// <param name="queryString">FQL query to restrict the set of conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
        {
            return FindConversation(parentFolderId, shape, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, mailboxSearchLocation, queryString);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, View view)
        {
            return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, view, ViewFilter.None, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, View view, ViewFilter viewFilter)
        {
            return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, view, viewFilter, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder)
        {
            return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        /// <param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
        {
            return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, mailboxSearchLocation, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        /// <param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        /// <param name="queryString">FQL query to restrict the set of conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
        {
            return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, mailboxSearchLocation, queryString);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationQueryTraversal traversal)
        {
            return FindConversation(parentFolderId, null, traversal, null, ViewFilter.None, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationQueryTraversal traversal, View view)
        {
            return FindConversation(parentFolderId, null, traversal, view, ViewFilter.None, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter)
        {
            return FindConversation(parentFolderId, null, traversal, view, viewFilter, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder)
        {
            return FindConversation(parentFolderId, null, traversal, view, viewFilter, propertyOrder, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        ///<param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
        {
            return FindConversation(parentFolderId, null, traversal, view, viewFilter, propertyOrder, mailboxSearchLocation, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        /// <param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        /// <param name="queryString">FQL query to restrict the set of conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
        {
            return FindConversation(parentFolderId, null, traversal, view, viewFilter, propertyOrder, mailboxSearchLocation, queryString);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param> 
        public FindConversationResponse FindConversation(FolderId parentFolderId)
        {
            return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape)
        {
            return FindConversation(parentFolderId, shape, ConversationQueryTraversal.Shallow, null, ViewFilter.None, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, ConversationQueryTraversal traversal)
        {
            return FindConversation(parentFolderId, shape, traversal, null, ViewFilter.None, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, ConversationQueryTraversal traversal, View view)
        {
            return FindConversation(parentFolderId, shape, traversal, view, ViewFilter.None, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter)
        {
            return FindConversation(parentFolderId, shape, traversal, view, viewFilter, null, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder)
        {
            return FindConversation(parentFolderId, shape, traversal, view, viewFilter, propertyOrder, MailboxSearchLocation.None, null);
        }

        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        ///<param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
        {
            return FindConversation(parentFolderId, shape, traversal, view, viewFilter, propertyOrder, mailboxSearchLocation, null);
        }
        /// <summary>
        /// Finds all conversations in a folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to be queried.</param>        
        /// <param name="shape">The item properties to return in the response.</param>
        /// <param name="traversal">Specifies whether to traverse a folder in a shallow level, only returning conversations with the specified folder as its Parent Folder ID, or to perform a deep traversal, returning conversations with Parent Folder ID of the specified folder, or its children.</param>
        /// <param name="view">The paging options that control the maximum number of conversations returned and what offset to use.</param>
        /// <param name="viewFilter">The filtering options that control whether to return read, unread, or both read and unread messages.</param>
        /// <param name="propertyOrder">Specifies the order to use for sorting the query response.</param>
        /// <param name="mailboxSearchLocation">The mailboxes, including archive, from which to return conversations.</param>
        /// <param name="queryString">FQL query to restrict the set of conversations.</param>
        public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
        {
            return FindConversationImplementation(parentFolderId, shape, traversal, view, viewFilter, propertyOrder, mailboxSearchLocation, queryString);
        }

        /// <summary>
        /// Shared body of every FindConversation overload. Each overload fills the arguments it
        /// does not take with Shallow, a null view, ViewFilter.None, no sort order,
        /// MailboxSearchLocation.None and no query string.
        /// </summary>
        private FindConversationResponse FindConversationImplementation(FolderId parentFolderId, ConversationShape shape, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
        {
            if (parentFolderId == null)
            {
                throw new ArgumentNullException("parentFolderId");
            }

            // A missing shape is replaced with AllProperties, so the request always asks for a
            // full shape whenever the server version lets one be sent.
            if (shape == null)
            {
                shape = new ConversationShape(ShapeType.AllProperties);
            }

            // A missing view defaults to the first page of 100 conversations from the beginning.
            // For example, a folder holding 250 conversations returns only the first 100 unless
            // the caller passes its own view.
            if (view == null)
            {
                view = new IndexedPageView(0, IndexBasePoint.Beginning, 100);
            }

            string queryTraversalAttributes = "";
                 
            // Traversal and ViewFilter are written as attributes only for these three server
            // versions; for any other requested version both are dropped even when supplied.
            if (requestServerVersion == RequestServerVersion.Exchange2013 || requestServerVersion == RequestServerVersion.Exchange2013SP1 || requestServerVersion == RequestServerVersion.Exchange2016)
            {
                queryTraversalAttributes += " Traversal=\"" + EnumUtil.ParseConversationQueryTraversal(traversal) + "\"";

                // ViewFilter.None means no attribute is written, so the server applies its own
                // default for read and unread state.
                if (viewFilter != ViewFilter.None)
                {
                    queryTraversalAttributes += " ViewFilter=\"" + EnumUtil.ParseViewFilter(viewFilter) + "\"";
                }
            }

            // The element order built from here on is view, sort order, parent folder, then scope,
            // query and shape; the messages schema is sequence-based, so reordering these appends
            // can make the server reject the request.
            string request = @"<FindConversation xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types""" + queryTraversalAttributes + ">";
          
            // View is never null at this point because of the default set above, so this branch
            // always runs and an unsupported view type always throws.
            if (view != null)
            {
                if (view is IndexedPageView)
                {
                    request += view.ToXml("IndexedPageItemView");
                }
                else if (view is SeekToConditionPageItemView)
                {
                    request += view.ToXml("SeekToConditionPageItemView");
                }
                else
                {
                    // Only indexed-page and seek-to-condition views are accepted; any other View
                    // subtype is rejected before anything is sent.
                    throw new ArgumentException("Not supported view type: " + view);
                }
            }

            // An empty or null order list writes no SortOrder element at all rather than an empty
            // one. Each PropertyOrder serializes itself in list order, so the first entry is the
            // primary sort key.
            if (propertyOrder != null && propertyOrder.Count > 0)
            {
                request += "<SortOrder>";

                for (int i = 0; i < propertyOrder.Count; i++)
                {
                    request += propertyOrder[i].ToString();
                }

                request += "</SortOrder>";
            }            

            // parentFolderId cannot be null here because it was checked at the top, so
            // ParentFolderId is always written.
            if (parentFolderId != null)
            {
                request += "<ParentFolderId>" + parentFolderId.ToXml() + "</ParentFolderId>";
            }

            // The mailbox scope, the query string and the shape are sent only for these three
            // server versions; for any other version the request carries just the view, sort order
            // and parent folder.
            if (requestServerVersion == RequestServerVersion.Exchange2013 || requestServerVersion == RequestServerVersion.Exchange2013SP1 || requestServerVersion == RequestServerVersion.Exchange2016)
            {
                if (queryString != null)
                {
                    // MailboxScope is written only together with a query string, so a
                    // mailboxSearchLocation passed without a queryString has no effect on the
                    // request.
                    if (mailboxSearchLocation != MailboxSearchLocation.None)
                    {
                        request += "<MailboxScope>" + EnumUtil.ParseMailboxSearchLocation(mailboxSearchLocation) + "</MailboxScope>";
                    }

                    request += queryString.ToXml();
                }
            
                if (shape != null)
                {
                    // The shape's property paths are passed through FilterItemPropertyPaths before
                    // the shape is serialized, so the paths requested here may differ from those
                    // sent.
                    FilterItemPropertyPaths(shape.PropertyPaths);
                    request += shape.ToString();
                }
            }

            request += "</FindConversation>";

            FindConversationResponse response;

            try
            {
                HttpResponse httpWebResponse = SendRequest(request);

                using (httpWebResponse)
                {
                    Stream stream = httpWebResponse.GetResponseStream();

                    using (stream)
                    {
                        response = new FindConversationResponse(stream);
                    }
                }

            }
            catch (WebException webException)
            {
                // Transport failures are turned into the library's own exception, with the request
                // text attached.
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            // A response that parses but reports an Error class is raised as
            // ServiceRequestException, so callers only receive responses with a non-error class.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string resCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string mes = response.Message;
                string xmlMes = response.XmlMessage;
                ServerVersionInfo versionInfo = response.ServerVersionInfo;                 
                throw new ServiceRequestException(resCode, mes, xmlMes, request, versionInfo);
            }


            return response;
        }

        /// <summary>
        /// Retrieves information about the total size of content matching the search query. Search statistics include the number, size and size on disk for all mailboxes in an Exchange organization.
        /// </summary>
        public FindMailboxStatisticsByKeywordsResponse FindMailboxStatisticsByKeywords(MailboxStatisticsByKeywords mailboxStatisticsByKeywords)
        {
            return FindMailboxStatisticsByKeywordsImplementation(mailboxStatisticsByKeywords);
        }

        /// <summary>
        /// A null argument still sends an empty FindMailboxStatisticsByKeywords element; whether
        /// the server accepts that is decided by the server.
        /// </summary>
        private FindMailboxStatisticsByKeywordsResponse FindMailboxStatisticsByKeywordsImplementation(MailboxStatisticsByKeywords mailboxStatisticsByKeywords)
        {
            string request = @"<FindMailboxStatisticsByKeywords xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"">";

            if (mailboxStatisticsByKeywords != null)
            {
                request += mailboxStatisticsByKeywords.ToXml();
            }

            request += "</FindMailboxStatisticsByKeywords>";

            FindMailboxStatisticsByKeywordsResponse response;

            try
            {
                HttpResponse httpWebResponse = SendRequest(request);

                using (httpWebResponse)
                {
                    Stream stream = httpWebResponse.GetResponseStream();

                    using (stream)
                    {
                        response = new FindMailboxStatisticsByKeywordsResponse(stream);
                    }
                }

            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            // Server-side errors are raised as exceptions carrying the response code, the message
            // and the request text.
            if (response.ResponseClass == ResponseClass.Error)
            {            
                string resCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string mes = response.Message;
                string xmlMes = response.XmlMessage;
                ServerVersionInfo versionInfo = response.ServerVersionInfo;                 
                throw new ServiceRequestException(resCode, mes, xmlMes, request, versionInfo);
            }


            return response;
        }

        /// <summary>
        /// Applies the retention hold tags to the specified user mailbox.
        /// </summary>
        /// <param name="retentionSettings">Configured hold settings for individual users as defined by an administrator.
        /// </param>
        public Response CreateRetentionSettings(RetentionSettings retentionSettings)
        {
            return CreateRetentionSettings(retentionSettings, StandardFolder.Inbox);
        }

        /// <summary>
        /// Applies the retention hold tags to the specified user mailbox.
        /// </summary>
        /// <param name="retentionSettings">Configured hold settings for individual users as defined by an administrator.
        /// </param>
        /// <param name="standardFolder">The standard folder containing the "MRM" user configuration.</param>
        public Response CreateRetentionSettings(RetentionSettings retentionSettings, StandardFolder standardFolder)
        {
            return CreateRetentionSettings(retentionSettings, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Applies the retention hold tags to the specified user mailbox.
        /// </summary>
        /// <param name="retentionSettings">Configured hold settings for individual users as defined by an administrator.
        /// </param> 
        /// <param name="folderId">The folder containing the "MRM" user configuration.</param>
        public Response CreateRetentionSettings(RetentionSettings retentionSettings, FolderId folderId)
        {
            return CreateRetentionSettingsImplementation(retentionSettings, folderId);
        }

        /// <summary>
        /// Retention settings are stored in the "MRM" user configuration as XML data: the settings
        /// XML is UTF-8 encoded and then Base64 encoded. A null retentionSettings fails here before
        /// any request is made.
        /// </summary>
        private Response CreateRetentionSettingsImplementation(RetentionSettings retentionSettings, FolderId folderId)
        {
            UserConfigurationName name = new UserConfigurationName("MRM", folderId);
            string xml = Convert.ToBase64String(Encoding.UTF8.GetBytes(retentionSettings.ToXml()));

            UserConfiguration userConfiguration = new UserConfiguration(name);
            userConfiguration.XmlData = xml;

            return CreateUserConfiguration(userConfiguration);
        }

        /// <summary>
        /// Updates the retention hold tags to the specified user's mailbox.
        /// </summary>
        /// <param name="retentionSettings">Configured hold settings for individual users as defined by an administrator.
        /// </param>
        public Response UpdateRetentionSettings(RetentionSettings retentionSettings)
        {
            return UpdateRetentionSettings(retentionSettings, StandardFolder.Inbox);
        }

        /// <summary>
        /// Updates the retention hold tags to the specified user's mailbox.
        /// </summary>
        /// <param name="retentionSettings">Configured hold settings for individual users as defined by an administrator.
        /// </param>
        /// <param name="standardFolder">The standard folder containing the "MRM" user configuration.</param>
        public Response UpdateRetentionSettings(RetentionSettings retentionSettings, StandardFolder standardFolder)
        {
            return UpdateRetentionSettings(retentionSettings, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Updates the retention hold tags to the specified user's mailbox.
        /// </summary>
        /// <param name="retentionSettings">Configured hold settings for individual users as defined by an administrator.
        /// </param>
        /// <param name="folderId">The folder containing the "MRM" user configuration.</param>
        public Response UpdateRetentionSettings(RetentionSettings retentionSettings, FolderId folderId)
        {
            return UpdateRetentionSettingsImplementation(retentionSettings, folderId);
        }

        /// <summary>
        /// The payload is built the same way as on create, so a value written by either call reads
        /// back through GetRetentionSettings.
        /// </summary>
        private Response UpdateRetentionSettingsImplementation(RetentionSettings retentionSettings, FolderId folderId)
        {
            UserConfigurationName name = new UserConfigurationName("MRM", folderId);
            string xml = Convert.ToBase64String(Encoding.UTF8.GetBytes(retentionSettings.ToXml()));

            UserConfiguration userConfiguration = new UserConfiguration(name);
            userConfiguration.XmlData = xml;

            return UpdateUserConfiguration(userConfiguration);
        }

        /// <summary>
        /// Gets a cached copy of data used to determine the current configuration.
        /// </summary>
        public RetentionSettings GetRetentionSettings()
        {
            return GetRetentionSettings(StandardFolder.Inbox);
        }

        /// <summary>
        /// Gets a cached copy of data used to determine the current configuration.
        /// <param name="standardFolder">The standard folder containing the "MRM" user configuration.</param>
        /// </summary>
        public RetentionSettings GetRetentionSettings(StandardFolder standardFolder)
        {
            return GetRetentionSettings(new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Gets a cached copy of data used to determine the current configuration.
        /// <param name="folderId">The folder containing the "MRM" user configuration.</param>
        /// </summary>
        public RetentionSettings GetRetentionSettings(FolderId folderId)
        {
            return GetRetentionSettingsImplementation(folderId);
        }

        /// <summary>
        /// Returns null when the configuration has no XML data or holds no RetentionHold element.
        /// </summary>
        private RetentionSettings GetRetentionSettingsImplementation(FolderId folderId)
        {
            UserConfigurationName name = new UserConfigurationName("MRM", folderId);
            GetUserConfigurationResponse response = GetUserConfiguration(name, UserConfigurationProperty.XmlData);

            RetentionSettings retentionSettings = null;

            if (response.UserConfiguration != null && response.UserConfiguration.XmlData != null && response.UserConfiguration.XmlData.Length > 0)
            {
                // Base64 decoding throws FormatException if the stored data is malformed; that
                // exception is not caught here.
                byte[] buffer = Convert.FromBase64String(response.UserConfiguration.XmlData);

                if (buffer != null)
                {
                    XmlTextReader reader = new XmlTextReader(new MemoryStream(buffer));
                    // External entity and DTD resolution is switched off while the stored XML is
                    // read.
                    reader.XmlResolver = null;

                    // Every RetentionHold element in the document is parsed, and if there are
                    // several, the last one read is returned.
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            if (reader.LocalName == "RetentionHold")
                            {
                                retentionSettings = new RetentionSettings(reader);
                            }
                        }
                    }
                }
            }

            return retentionSettings;
        }

        /// <summary>
        /// Removes all retention hold tags from the specified user's mailbox.
        /// </summary>  
        public Response DeleteRetentionSettings()
        {
            return DeleteRetentionSettings(StandardFolder.Inbox);
        }

        /// <summary>
        /// Removes all retention hold tags from the specified user's mailbox.
        /// <param name="standardFolder">The standard folder containing the "MRM" user configuration.</param>
        /// </summary>  
        public Response DeleteRetentionSettings(StandardFolder standardFolder)
        {
            return DeleteRetentionSettings(new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Removes all retention hold tags from the specified user's mailbox.
        /// <param name="folderId">The folder containing the "MRM" user configuration.</param>
        /// </summary>  
        public Response DeleteRetentionSettings(FolderId folderId)
        {
            UserConfigurationName name = new UserConfigurationName("MRM", folderId);

            return DeleteUserConfiguration(name);
        }

        /// <summary>
        /// Gets a cached copy of data used to determine the current configuration.
        /// </summary>
        public OwaOptions GetOwaOptions()
        {
            // Reads default to the Root folder, as do CreateOwaOptions, UpdateOwaOptions and
            // DeleteOwaOptions, so the parameterless overloads all address the same
            // configuration.
            return GetOwaOptions(StandardFolder.Root);
        }

        /// <summary>
        /// Gets a cached copy of data used to determine the current configuration.
        /// <param name="standardFolder">The standard folder containing the "OWA.UserOptions" user configuration.</param>
        /// </summary>
        public OwaOptions GetOwaOptions(StandardFolder standardFolder)
        {
            return GetOwaOptions(new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Gets a cached copy of data used to determine the current configuration.
        /// <param name="folderId">The folder containing the "OWA.UserOptions" user configuration.</param>
        /// </summary>
        public OwaOptions GetOwaOptions(FolderId folderId)
        {
            return GetOwaOptionsImplementation(folderId);
        }

        /// <summary>
        /// Only the dictionary part of "OWA.UserOptions" is requested. A configuration that exists
        /// but is empty still yields an OwaOptions object; null is returned only when the response
        /// carries no configuration.
        /// </summary>
        private OwaOptions GetOwaOptionsImplementation(FolderId folderId)
        {
            UserConfigurationName name = new UserConfigurationName("OWA.UserOptions", folderId);
            GetUserConfigurationResponse response = GetUserConfiguration(name, UserConfigurationProperty.Dictionary);

            OwaOptions calendarOptions = null;

            if (response.UserConfiguration != null)
            {
                calendarOptions = new OwaOptions(response.UserConfiguration);
            }

            return calendarOptions;
        }

        /// <summary>
        /// Creates a user configuration to store Outlook Web Access (OWA) preferences in a user's mailbox.
        /// </summary>
        /// <param name="owaOptions">Represents the Outlook Web Access (OWA) options.
        /// </param>
        public Response CreateOwaOptions(OwaOptions owaOptions)
        {
            // The default folder here is Root, matching GetOwaOptions and UpdateOwaOptions.
            return CreateOwaOptions(owaOptions, StandardFolder.Root);
        }

        /// <summary>
        /// Creates a user configuration to store Outlook Web Access (OWA) preferences in a user's mailbox.
        /// </summary>
        /// <param name="owaOptions">Represents the Outlook Web Access (OWA) options.
        /// </param>
        /// <param name="standardFolder">The standard folder in which to store the new user configuration.</param>
        public Response CreateOwaOptions(OwaOptions owaOptions, StandardFolder standardFolder)
        {
            return CreateOwaOptions(owaOptions, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Creates a user configuration to store Outlook Web Access (OWA) preferences in a user's mailbox.
        /// </summary>
        /// <param name="owaOptions">Represents the Outlook Web Access (OWA) options.
        /// </param>
        /// <param name="folderId">The folder in which to store the new user configuration.</param>
        public Response CreateOwaOptions(OwaOptions owaOptions, FolderId folderId)
        {
            return CreateOwaOptionsImplementation(owaOptions, folderId);
        }

        /// <summary>
        /// Entries are copied one by one into a fresh configuration, so the request holds exactly
        /// what GetUserConfigurationEntries returns.
        /// </summary>
        private Response CreateOwaOptionsImplementation(OwaOptions owaOptions, FolderId folderId)
        {
            UserConfiguration userConfiguration = new UserConfiguration();
            userConfiguration.Name = new UserConfigurationName("OWA.UserOptions", folderId);

            foreach (UserConfigurationDictionaryEntry entry in owaOptions.GetUserConfigurationEntries())
            {
                userConfiguration.Entries.Add(entry);
            }

            return CreateUserConfiguration(userConfiguration);
        }

        /// <summary>
        /// Updates a user configuration to store Outlook Web Access (OWA) preferences in a user's mailbox.
        /// </summary>
        /// <param name="owaOptions">Represents the Outlook Web Access (OWA) options.
        /// </param>       
        public Response UpdateOwaOptions(OwaOptions owaOptions)
        {
            // The default folder here is Root, matching GetOwaOptions, CreateOwaOptions and
            // DeleteOwaOptions.
            return UpdateOwaOptions(owaOptions, StandardFolder.Root);
        }

        /// <summary>
        /// Updates a user configuration to store Outlook Web Access (OWA) preferences in a user's mailbox.
        /// </summary>
        /// <param name="owaOptions">Represents the Outlook Web Access (OWA) options.
        /// </param>
        /// <param name="standardFolder">The standard folder in which to store the new user configuration.</param>
        public Response UpdateOwaOptions(OwaOptions owaOptions, StandardFolder standardFolder)
        {
            return UpdateOwaOptions(owaOptions, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Updates a user configuration to store Outlook Web Access (OWA) preferences in a user's mailbox.
        /// </summary>
        /// <param name="owaOptions">Represents the Outlook Web Access (OWA) options.
        /// </param>
        /// <param name="folderId">The folder in which to store the new user configuration.</param>
        public Response UpdateOwaOptions(OwaOptions owaOptions, FolderId folderId)
        {
            return UpdateOwaOptionsImplementation(owaOptions, folderId);
        }

        private Response UpdateOwaOptionsImplementation(OwaOptions owaOptions, FolderId folderId)
        {
            UserConfiguration userConfiguration = new UserConfiguration();
            userConfiguration.Name = new UserConfigurationName("OWA.UserOptions", folderId);

            foreach (UserConfigurationDictionaryEntry entry in owaOptions.GetUserConfigurationEntries())
            {
                userConfiguration.Entries.Add(entry);
            }

            return UpdateUserConfiguration(userConfiguration);
        }

        /// <summary>
        /// Deletes a user configuration in a user's mailbox named "OWA.UserOptions" to remove Outlook Web Access (OWA) preferences.
        /// </summary>
        public Response DeleteOwaOptions()
        {
            // The default folder here is Root, matching CreateOwaOptions.
            return DeleteOwaOptions(StandardFolder.Root);
        }

        /// <summary>
        /// Deletes a user configuration in a user's mailbox named "OWA.UserOptions" to remove Outlook Web Access (OWA) preferences.
        /// <param name="standardFolder">The standard folder containing the "OWA.UserOptions" user configuration.</param>
        /// </summary>
        public Response DeleteOwaOptions(StandardFolder standardFolder)
        {
            return DeleteOwaOptions(new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Deletes a user configuration in a user's mailbox named "OWA.UserOptions" to remove Outlook Web Access (OWA) preferences.
        /// <param name="folderId">The folder containing the "OWA.UserOptions" user configuration.</param>
        /// </summary>
        public Response DeleteOwaOptions(FolderId folderId)
        {
            return DeleteUserConfiguration(new UserConfigurationName("OWA.UserOptions", folderId));
        }

        /// <summary>
        /// Creates a user configuration to store calendar preferences in the folder provided. 
        /// </summary>
        /// <param name="calendarOptions">Represents the calendar configurable options in a user's mailbox.</param>
        public Response CreateCalendarOptions(CalendarOptions calendarOptions)
        {
            return CreateCalendarOptions(calendarOptions, StandardFolder.Calendar);
        }

        /// <summary>
        /// Creates a user configuration to store calendar preferences in the folder provided. 
        /// </summary>
        /// <param name="calendarOptions">Represents the calendar configurable options in a user's mailbox.</param>
        /// <param name="standardFolder">The standard folder in which to store the new user configuration.</param>
        public Response CreateCalendarOptions(CalendarOptions calendarOptions, StandardFolder standardFolder)
        {
            return CreateCalendarOptions(calendarOptions, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Creates a user configuration to store calendar preferences in the folder provided. 
        /// </summary>
        /// <param name="calendarOptions">Represents the calendar configurable options in a user's mailbox.</param>
        /// <param name="folderId">The folder in which to store the new user configuration.</param>
        public Response CreateCalendarOptions(CalendarOptions calendarOptions, FolderId folderId)
        {
            return CreateCalendarOptionsImplementation(calendarOptions, folderId);
        }

        /// <summary>
        /// Calendar options are stored as dictionary entries under the name "Calendar"; every
        /// parameterless overload for this configuration uses the Calendar folder.
        /// </summary>
        private Response CreateCalendarOptionsImplementation(CalendarOptions calendarOptions, FolderId folderId)
        {
            UserConfiguration userConfiguration = new UserConfiguration();
            userConfiguration.Name = new UserConfigurationName("Calendar", folderId);

            foreach (UserConfigurationDictionaryEntry entry in calendarOptions.GetUserConfigurationEntries())
            {
                userConfiguration.Entries.Add(entry);
            }

            return CreateUserConfiguration(userConfiguration);
        }

        /// <summary>
        /// Updates a user configuration to store calendar preferences in a user's mailbox. 
        /// </summary>
        /// <param name="calendarOptions">Represents the calendar configurable options in a user's mailbox.</param>
        public Response UpdateCalendarOptions(CalendarOptions calendarOptions)
        {
            return UpdateCalendarOptions(calendarOptions, StandardFolder.Calendar);
        }

        /// <summary>
        /// Updates a user configuration to store calendar preferences in a user's mailbox. 
        /// </summary>
        /// <param name="calendarOptions">Represents the calendar configurable options in a user's mailbox.</param>
        /// <param name="standardFolder">The standard folder containing the "Calendar" user configuration.</param>
        public Response UpdateCalendarOptions(CalendarOptions calendarOptions, StandardFolder standardFolder)
        {
            return UpdateCalendarOptions(calendarOptions, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Updates a user configuration to store calendar preferences in the folder provided. 
        /// </summary>
        /// <param name="calendarOptions">Represents the calendar configurable options in a user's mailbox.</param>
        /// <param name="folderId">The folder containing the "Calendar" user configuration.</param>
        public Response UpdateCalendarOptions(CalendarOptions calendarOptions, FolderId folderId)
        {
            return UpdateCalendarOptionsImplementation(calendarOptions, folderId);
        }

        private Response UpdateCalendarOptionsImplementation(CalendarOptions calendarOptions, FolderId folderId)
        {
            UserConfiguration userConfiguration = new UserConfiguration();
            userConfiguration.Name = new UserConfigurationName("Calendar", folderId);

            foreach (UserConfigurationDictionaryEntry entry in calendarOptions.GetUserConfigurationEntries())
            {
                userConfiguration.Entries.Add(entry);
            }

            return UpdateUserConfiguration(userConfiguration);
        }

        /// <summary>
        /// Gets a cached copy of data used to determine the current configuration. 
        /// </summary>
        public CalendarOptions GetCalendarOptions()
        {
            return GetCalendarOptions(StandardFolder.Calendar);
        }

        /// <summary>
        /// Gets a cached copy of data used to determine the current configuration. 
        /// <param name="standardFolder">The standard folder containing the "Calendar" user configuration.</param>
        /// </summary>
        public CalendarOptions GetCalendarOptions(StandardFolder standardFolder)
        {
            return GetCalendarOptions(new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Gets a cached copy of data used to determine the current configuration. 
        /// <param name="folderId">The folder containing the "Calendar" user configuration.</param>
        /// </summary>
        public CalendarOptions GetCalendarOptions(FolderId folderId)
        {
            return GetCalendarOptionsImplementation(folderId);
        }

        /// <summary>
        /// Returns null only when the response carries no configuration at all.
        /// </summary>
        private CalendarOptions GetCalendarOptionsImplementation(FolderId folderId)
        {
            UserConfigurationName name = new UserConfigurationName("Calendar", folderId);
            GetUserConfigurationResponse response = GetUserConfiguration(name, UserConfigurationProperty.Dictionary);

            CalendarOptions calendarOptions = null;

            if (response.UserConfiguration != null)
            {
                calendarOptions = new CalendarOptions(response.UserConfiguration);
            }

            return calendarOptions;
        }

        /// <summary>
        /// Deletes a user configuration named "Calendar" to remove calendar preferences.
        /// </summary>
        public Response DeleteCalendarOptions()
        {
            return DeleteCalendarOptions(StandardFolder.Calendar);
        }

        /// <summary>
        /// Deletes a user configuration named "Calendar" to remove calendar preferences.
        /// <param name="standardFolder">The standard folder containing the "Calendar" user configuration.</param>
        /// </summary>
        public Response DeleteCalendarOptions(StandardFolder standardFolder)
        {
            return DeleteCalendarOptions(new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Deletes a user configuration named "Calendar" to remove calendar preferences.
        /// <param name="folderId">The folder containing the "Calendar" user configuration.</param>
        /// </summary>
        public Response DeleteCalendarOptions(FolderId folderId)
        {
            return DeleteUserConfiguration(new UserConfigurationName("Calendar", folderId));
        }

        /// <summary>
        /// Creates a user configuration in a user's mailbox that stores names of categories and corresponding supported color values.
        /// </summary>
        /// <param name="categoryList">Represents the names of categories and the corresponding color values in a user's mailbox.
        /// </param>
        public Response CreateCategoryList(CategoryList categoryList)
        {
            return CreateCategoryList(categoryList, StandardFolder.Calendar);
        }

        /// <summary>
        /// Creates a user configuration in a user's mailbox that stores names of categories and corresponding supported color values.
        /// </summary>
        /// <param name="categoryList">Represents the names of categories and the corresponding color values in a user's mailbox.
        /// </param>
        /// <param name="standardFolder">The standard folder in which to store the new user configuration.</param>
        public Response CreateCategoryList(CategoryList categoryList, StandardFolder standardFolder)
        {
            return CreateCategoryList(categoryList, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Creates a user configuration in a user's mailbox that stores names of categories and corresponding supported color values.
        /// </summary>
        /// <param name="categoryList">Represents the names of categories and the corresponding color values in a user's mailbox.
        /// </param>
        /// <param name="folderId">The folder in which to store the new user configuration.</param>
        public Response CreateCategoryList(CategoryList categoryList, FolderId folderId)
        {
            return CreateCategoryListImplementation(categoryList, folderId);
        }

        /// <summary>
        /// The category list is stored as Base64 encoded UTF-8 XML under "CategoryList". All of the
        /// parameterless overloads default to the Calendar folder.
        /// </summary>
        private Response CreateCategoryListImplementation(CategoryList categoryList, FolderId folderId)
        {
            UserConfigurationName name = new UserConfigurationName("CategoryList", folderId);
            string xml = Convert.ToBase64String(Encoding.UTF8.GetBytes(categoryList.ToXml()));

            UserConfiguration userConfiguration = new UserConfiguration(name);
            userConfiguration.XmlData = xml;

            return CreateUserConfiguration(userConfiguration);
        }

        /// <summary>
        /// Updates the user configuration in a user's mailbox that stores names of categories and corresponding supported color values.
        /// </summary>
        /// <param name="categoryList">Represents the names of categories and the corresponding color values in a user's mailbox.
        /// </param>
        public Response UpdateCategoryList(CategoryList categoryList)
        {
            return UpdateCategoryList(categoryList, StandardFolder.Calendar);
        }

        /// <summary>
        /// Updates the user configuration in a user's mailbox that stores names of categories and corresponding supported color values.
        /// </summary>
        /// <param name="categoryList">Represents the names of categories and the corresponding color values in a user's mailbox.
        /// </param>
        /// <param name="standardFolder">The standard folder containing the "CategoryList" user configuration.</param>
        public Response UpdateCategoryList(CategoryList categoryList, StandardFolder standardFolder)
        {
            return UpdateCategoryList(categoryList, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Updates the user configuration in a user's mailbox that stores names of categories and corresponding supported color values.
        /// </summary>
        /// <param name="categoryList">Represents the names of categories and the corresponding color values in a user's mailbox.
        /// </param>
        /// <param name="folderId">The folder containing the "CategoryList" user configuration.</param>
        public Response UpdateCategoryList(CategoryList categoryList, FolderId folderId)
        {
            return UpdateCategoryListImplementation(categoryList, folderId);
        }

        private Response UpdateCategoryListImplementation(CategoryList categoryList, FolderId folderId)
        {
            UserConfigurationName name = new UserConfigurationName("CategoryList", folderId);
            string xml = Convert.ToBase64String(Encoding.UTF8.GetBytes(categoryList.ToXml()));

            UserConfiguration userConfiguration = new UserConfiguration(name);
            userConfiguration.XmlData = xml;

            return UpdateUserConfiguration(userConfiguration);
        }

        /// <summary>
        /// Gets a cached copy of data that is used to determine the names of categories and corresponding supported color values.
        /// </summary>
        public CategoryList GetCategoryList()
        {
            return GetCategoryList(StandardFolder.Calendar);
        }

        /// <summary>
        /// Gets a cached copy of data that is used to determine the names of categories and corresponding supported color values.
        /// <param name="standardFolder">The standard folder containing the "CategoryList" user configuration.</param>
        /// </summary>
        public CategoryList GetCategoryList(StandardFolder standardFolder)
        {
            return GetCategoryList(new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Gets a cached copy of data that is used to determine the names of categories and corresponding supported color values.
        /// <param name="folderId">The folder containing the "CategoryList" user configuration.</param>
        /// </summary>
        public CategoryList GetCategoryList(FolderId folderId)
        {
            return GetCategoryListImplementation(folderId);
        }

        /// <summary>
        /// Returns null when the configuration has no XML data or holds no matching categories
        /// element.
        /// </summary>
        private CategoryList GetCategoryListImplementation(FolderId folderId)
        {
            UserConfigurationName name = new UserConfigurationName("CategoryList", folderId);
            GetUserConfigurationResponse response = GetUserConfiguration(name, UserConfigurationProperty.XmlData);

            CategoryList categoryList = null;

            if (response.UserConfiguration != null && response.UserConfiguration.XmlData != null && response.UserConfiguration.XmlData.Length > 0)
            {
                byte[] buffer = Convert.FromBase64String(response.UserConfiguration.XmlData);

                if (buffer != null)
                {
                    XmlTextReader reader = new XmlTextReader(new MemoryStream(buffer));
                    // External resolution is switched off in the same way as for the retention
                    // settings reader.
                    reader.XmlResolver = null;

                    while (reader.Read())
                    {
                        // An element counts only if both its local name and its namespace match,
                        // so a categories element in any other namespace is ignored. If several
                        // elements match, the last one wins.
                        if (reader.IsStartElement() && reader.LocalName == "categories" && reader.NamespaceURI == "CategoryList.xsd")
                        {
                            categoryList = new CategoryList(reader);
                        }
                    }
                }
            }

            return categoryList;
        }

        /// <summary>
        /// Deletes a user configuration named "CategoryList" from the selected mailbox to remove definitions of categories and colors.
        /// </summary>
        public Response DeleteCategoryList()
        {
            return DeleteCategoryList(StandardFolder.Calendar);
        }

        /// <summary>
        /// Deletes a user configuration named "CategoryList" from the selected mailbox to remove definitions of categories and colors. 
        /// <param name="standardFolder">The standard folder containing the "CategoryList" user configuration.</param>
        /// </summary>
        public Response DeleteCategoryList(StandardFolder standardFolder)
        {
            return DeleteCategoryList(new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Deletes a user configuration named "CategoryList" from the selected mailbox to remove definitions of categories and colors. 
        /// <param name="folderId">The folder containing the "CategoryList" user configuration.</param>
        /// </summary>
        public Response DeleteCategoryList(FolderId folderId)
        {
            return DeleteUserConfiguration(new UserConfigurationName("CategoryList", folderId));
        }

        /// <summary>
        /// Adds an Instant Messaging and Presence (IMP) group to the messaging application.
        /// </summary>
        /// <param name="displayName">The name of the IMP group.</param>
        public ImGroupInfoResponse AddImGroup(string displayName)
        {
             return AddImGroupImplementation(displayName);
        }

        /// <summary>
        /// A null display name is rejected before any request is sent. An empty name is still sent
        /// to the server.
        /// </summary>
        private ImGroupInfoResponse AddImGroupImplementation(string displayName)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }
            
            // The display name is escaped before it is placed in the element text, so markup
            // characters in a name cannot change the request's structure.
            string request = @"<AddImGroup xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages""><DisplayName>" + Util.EncodeEscapeCharacters(displayName) + @"</DisplayName></AddImGroup>";

            ImGroupInfoResponse response = null;

            try
            {
                HttpResponse httpWebResponse = SendRequest(request);

                using (httpWebResponse)
                {
                    Stream stream = httpWebResponse.GetResponseStream();

                    using (stream)
                    {
                        response = ParseImGroupInfoResponse(stream, "AddImGroupResponse");
                    }
                }

            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            // A failure reported inside a parsed response is raised in the same way as in the
            // other operations.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string resCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string mes = response.Message;
                string xmlMes = response.XmlMessage;
                ServerVersionInfo versionInfo = response.ServerVersionInfo;                 
                throw new ServiceRequestException(resCode, mes, xmlMes, request, versionInfo);
            }

            return response;
        }

        /// <summary>
        /// Assigns a new name to an Instant Messaging and Presence (IMP) group.
        /// </summary>
        /// <param name="groupId">The ItemID of the IMP group to modify.</param>
        /// <param name="displayName">A new name to assign to the IMP group.</param>
        public Response SetImGroup(ItemId groupId, string displayName)
        {
            return SetImGroupImplementation(groupId, displayName);
        }

        /// <summary>
        /// groupId and displayName are not checked for null here; a null groupId fails while the
        /// request is being built.
        /// </summary>
        private Response SetImGroupImplementation(ItemId groupId, string displayName)
        {
            string request = @"<SetImGroup xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">" + groupId.ToXml("GroupId") + 
                                "<NewDisplayName>" + Util.EncodeEscapeCharacters(displayName) + @"</NewDisplayName></SetImGroup>";

            Response response = null;

            try
            {
                HttpResponse httpWebResponse = SendRequest(request);

                using (httpWebResponse)
                {
                    Stream stream = httpWebResponse.GetResponseStream();

                    using (stream)
                    {
                        // Only the first parsed response message is used; any further messages are
                        // ignored.
                        response = ParseResponse(stream, "SetImGroupResponse")[0];
                    }
                }

            }
            catch (WebException webException)
            {
                throw ParseWebException(webException, request);
            }
            catch (Exception)
            {
                throw;
            }

            // An Error class response is raised as ServiceRequestException, carrying the request
            // text.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string resCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string mes = response.Message;
                string xmlMes = response.XmlMessage;
                ServerVersionInfo versionInfo = response.ServerVersionInfo;                 
                throw new ServiceRequestException(resCode, mes, xmlMes, request, versionInfo);
            }

            return response;
        }

        /// <summary>
        /// Removes an Instant Messaging and Presence (IMP) group.
        /// </summary>
        /// <param name="groupId">The ItemID of the IMP group to remove.</param>
        public Response RemoveImGroup(ItemId groupId)
        {
            return RemoveImGroupImplementation(groupId);
        }
    }
}
