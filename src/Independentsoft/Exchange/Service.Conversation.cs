using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		#region Conversation

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>  
		/// <param name="queryString">The query string to search for the item.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, QueryString queryString)
		{
			// Every overload forwards to the full form, filling gaps with a shallow traversal, no
			// view, no filter, no sort order, no mailbox search location and no query string,
			// unless the caller supplies them.
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, null, MailboxSearchLocation.None, queryString);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, MailboxSearchLocation mailboxSearchLocation)
		{
			// Passing MailboxSearchLocation.None has the same effect as calling without a
			// location.
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, null, mailboxSearchLocation, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, IList<PropertyOrder> propertyOrder)
		{
			// A null or empty sort list is passed on unchanged; how it is written is decided by
			// the full overload.
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
		{
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, mailboxSearchLocation, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		/// <param name="queryString">The query string to search for the item.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
		{
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, mailboxSearchLocation, queryString);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>  
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, IList<PropertyOrder> propertyOrder)
		{
			// A null shape in other overloads means no shape is specified.
			return FindConversation(standardFolder, shape, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>  
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
		{
			return FindConversation(standardFolder, shape, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, mailboxSearchLocation, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>  
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		/// <param name="queryString">The query string to search for the item.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
		{
			return FindConversation(standardFolder, shape, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, mailboxSearchLocation, queryString);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, View view)
		{
			// The view controls paging; a null view means no paging limits are requested by this
			// client.
			return FindConversation(standardFolder, shape, ConversationQueryTraversal.Shallow, view, ViewFilter.None, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, View view, ViewFilter viewFilter)
		{
			// ViewFilter.None is the no-filter value used by overloads that take no filter.
			return FindConversation(standardFolder, shape, ConversationQueryTraversal.Shallow, view, viewFilter, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder)
		{
			return FindConversation(standardFolder, shape, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
		{
			return FindConversation(standardFolder, shape, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, mailboxSearchLocation, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		/// <param name="queryString">The query string to search for the item.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
		{
			return FindConversation(standardFolder, shape, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, mailboxSearchLocation, queryString);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, View view)
		{
			// Argument positions differ between the standard-folder and folder-id families only in
			// the first parameter; everything else must stay in the same order when forwarding.
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, view, ViewFilter.None, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, View view, ViewFilter viewFilter)
		{
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, view, viewFilter, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder)
		{
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
		{
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, mailboxSearchLocation, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		/// <param name="queryString">The query string to search for the item.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
		{
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, view, viewFilter, propertyOrder, mailboxSearchLocation, queryString);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>  
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationQueryTraversal traversal)
		{
			// Traversal is the only option here that changes the default scope; all other
			// overloads use Shallow.
			return FindConversation(standardFolder, null, traversal, null, ViewFilter.None, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationQueryTraversal traversal, View view)
		{
			return FindConversation(standardFolder, null, traversal, view, ViewFilter.None, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter)
		{
			return FindConversation(standardFolder, null, traversal, view, viewFilter, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder)
		{
			return FindConversation(standardFolder, null, traversal, view, viewFilter, propertyOrder, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
		{
			return FindConversation(standardFolder, null, traversal, view, viewFilter, propertyOrder, mailboxSearchLocation, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		/// <param name="queryString">The query string to search for the item.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
		{
			return FindConversation(standardFolder, null, traversal, view, viewFilter, propertyOrder, mailboxSearchLocation, queryString);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>           
		public FindConversationResponse FindConversation(StandardFolder standardFolder)
		{
			// The plainest form lists conversations in one folder with every option at its
			// default.
			return FindConversation(standardFolder, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="shape">The shape of the conversation.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape)
		{
			return FindConversation(standardFolder, shape, ConversationQueryTraversal.Shallow, null, ViewFilter.None, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, ConversationQueryTraversal traversal)
		{
			return FindConversation(standardFolder, shape, traversal, null, ViewFilter.None, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, ConversationQueryTraversal traversal, View view)
		{
			return FindConversation(standardFolder, shape, traversal, view, ViewFilter.None, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter)
		{
			return FindConversation(standardFolder, shape, traversal, view, viewFilter, null, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder)
		{
			return FindConversation(standardFolder, shape, traversal, view, viewFilter, propertyOrder, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
		{
			return FindConversation(standardFolder, shape, traversal, view, viewFilter, propertyOrder, mailboxSearchLocation, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="standardFolder">The items folder from which to retrieve a list of conversations.</param>   
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="traversal">Defines the scope and traversal type for searches that are performed on folders.</param>  
		/// <param name="view">A view controls paging.</param>  
		/// <param name="viewFilter">Filter values indicating how to group or filter a query result.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		/// <param name="queryString">Determines which items in a folder to restrict a FindItem call (and, by extension, a ResolveNames call) or count operation to. </param>  
		public FindConversationResponse FindConversation(StandardFolder standardFolder, ConversationShape shape, ConversationQueryTraversal traversal, View view, ViewFilter viewFilter, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
		{
			// Standard folders are wrapped in a StandardFolderId so both families share the
			// folder-id implementation.
			return FindConversation(new StandardFolderId(standardFolder), shape, traversal, view, viewFilter, propertyOrder, mailboxSearchLocation, queryString);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="parentFolderId">The id of the items folder from which to retrieve a list of conversations.</param>  
		/// <param name="queryString">Determines which items in a folder to restrict a search.</param>  
		public FindConversationResponse FindConversation(FolderId parentFolderId, QueryString queryString)
		{
			// The folder-id overloads apply the same defaults as the standard-folder ones.
			return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, null, MailboxSearchLocation.None, queryString);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="parentFolderId">The id of the items folder from which to retrieve a list of conversations.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		public FindConversationResponse FindConversation(FolderId parentFolderId, MailboxSearchLocation mailboxSearchLocation)
		{
			return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, null, mailboxSearchLocation, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="parentFolderId">The id of the items folder from which to retrieve a list of conversations.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		public FindConversationResponse FindConversation(FolderId parentFolderId, IList<PropertyOrder> propertyOrder)
		{
			return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, MailboxSearchLocation.None, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="parentFolderId">The id of the items folder from which to retrieve a list of conversations.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		public FindConversationResponse FindConversation(FolderId parentFolderId, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation)
		{
			return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, mailboxSearchLocation, null);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="parentFolderId">The id of the items folder from which to retrieve a list of conversations.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		/// <param name="mailboxSearchLocation">Indicating the location used when searchable mailboxes are searched.</param>  
		/// <param name="queryString">The query string to search for the item.</param>         
		public FindConversationResponse FindConversation(FolderId parentFolderId, IList<PropertyOrder> propertyOrder, MailboxSearchLocation mailboxSearchLocation, QueryString queryString)
		{
			return FindConversation(parentFolderId, null, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, mailboxSearchLocation, queryString);
		}

		/// <summary>
		/// Finds a list of conversations in the specified items folder.
		/// </summary>
		/// <param name="parentFolderId">The id of the items folder from which to retrieve a list of conversations.</param>   
		/// <param name="shape">The shape of the conversation.</param>  
		/// <param name="propertyOrder">A list of property order used for sorting.</param>  
		public FindConversationResponse FindConversation(FolderId parentFolderId, ConversationShape shape, IList<PropertyOrder> propertyOrder)
		{
			// Shape and sort order are set while traversal stays Shallow and paging stays off.
			return FindConversation(parentFolderId, shape, ConversationQueryTraversal.Shallow, null, ViewFilter.None, propertyOrder, MailboxSearchLocation.None, null);
		}

		#endregion
	}
}
