using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using Rebex;
using Rebex.Net;
using Rebex.Security;
using Rebex.Security.Cryptography;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an object that contains service configuration information and provides access to service operations.
    /// </summary>
    public partial class Service
    {
		/// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="propertyPaths">A list of the item property paths to include in the response.</param>
        /// <param name="restriction">Filter criteria.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <param name="traversal">A type of items search (shallow or associated).</param>     
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // The caller's property paths become the shape of the response. How a null or empty
            // path list is handled is decided by the ItemShape constructor, not here.
            ItemShape itemShape = new ItemShape(propertyPaths);

            // Passing a single PropertyOrder selects the overload that wraps it in a list.
            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="propertyPaths">A list of the item property paths to include in the response.</param>
        /// <param name="restriction">Filter criteria.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <param name="traversal">A type of items search (shallow or associated).</param>     
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // Same as the single-order form, except the caller's list of sort orders is forwarded
            // as is.
            ItemShape itemShape = new ItemShape(propertyPaths);

            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>     
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders)
        {
            // All shape-less overloads default to AllProperties and a shallow traversal. The
            // explicit cast on null is required because null would otherwise match both the
            // PropertyOrder and the IList<PropertyOrder> overloads, and the call would not
            // compile.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param>  
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // The cast picks the list-typed overload for the absent sort order. Removing it makes
            // the call ambiguous.
            return FindItem(parentFolders, itemShape, restriction, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IGroupBy groupBy)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, PropertyOrder propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // A typed PropertyOrder argument needs no cast. Resolution goes to the single-order
            // overload, which wraps it in a list.
            return FindItem(parentFolders, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyOrder> propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="traversal">A type of items search (shallow or associated).</param>     
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemQueryTraversal traversal)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Only the traversal differs from the defaults, so this is the way to request
            // associated items with the full property set.
            return FindItem(parentFolders, itemShape, null, null, (IList<PropertyOrder>)null, null, traversal);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, IGroupBy groupBy)
        {
			// Restriction and grouping are combined with no sort order and no view. The server's
			// default paging and ordering apply.
			ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, PropertyOrder propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, PropertyOrder propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, IList<PropertyOrder> propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, IList<PropertyOrder> propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }
        
        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IGroupBy groupBy, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, groupBy, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, PropertyOrder propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyOrder> propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <param name="traversal">A type of items search (shallow or associated).</param>     
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // This is the only shape-less overload that lets the caller choose both a single sort
            // order and the traversal.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <param name="traversal">A type of items search (shallow or associated).</param>     
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // This is the list-of-orders counterpart of the previous overload.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape)
        {
            // A caller-supplied shape with no filter, grouping, order or view. A null shape still
            // ends up as AllProperties in the implementation.
            return FindItem(parentFolders, itemShape, null, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction)
        {
            return FindItem(parentFolders, itemShape, restriction, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="groupBy">A grouping order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, IGroupBy groupBy)
        {
            return FindItem(parentFolders, itemShape, null, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, PropertyOrder propertyOrder)
        {
            return FindItem(parentFolders, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(parentFolders, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, View view)
        {
            return FindItem(parentFolders, itemShape, null, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>         
        /// <param name="traversal">A type of items search (shallow or associated).</param>     
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, ItemQueryTraversal traversal)
        {
            // The supplied shape is paired with a chosen traversal, and every other option is left
            // at its default.
            return FindItem(parentFolders, itemShape, null, null, (IList<PropertyOrder>)null, null, traversal);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IGroupBy groupBy)
        {
            return FindItem(parentFolders, itemShape, restriction, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, PropertyOrder propertyOrder)
        {
            return FindItem(parentFolders, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, PropertyOrder propertyOrder, View view)
        {
            return FindItem(parentFolders, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(parentFolders, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(parentFolders, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, View view)
        {
            return FindItem(parentFolders, itemShape, restriction, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            return FindItem(parentFolders, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(parentFolders, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, IGroupBy groupBy, View view)
        {
            return FindItem(parentFolders, itemShape, null, groupBy, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            return FindItem(parentFolders, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(parentFolders, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, PropertyOrder propertyOrder, View view)
        {
            return FindItem(parentFolders, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(parentFolders, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <param name="traversal">A type of items search (shallow or associated).</param>     
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // A single sort order is wrapped in a one-element list so that both overload families
            // reach the same body. A null order gives an empty list, which the body treats as "no
            // SortOrder element".
            IList<PropertyOrder> orders = new List<PropertyOrder>();
            if (propertyOrder != null)
            {
                orders.Add(propertyOrder);
            }
            // Forwarding with the list type selects the IList<PropertyOrder> overload, not this
            // one, so there is no recursion.
            return FindItem(parentFolders, itemShape, restriction, groupBy, orders, view, traversal);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param> 
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <param name="traversal">A type of items search (shallow or associated).</param>     
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // This overload sends no free-text query. It passes null for queryString, and the body
            // then omits that element.
            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, traversal, null);
        }

        /// <summary>
        /// Finds items in a folder.
        /// </summary>
        /// <param name="parentFolders">A list of folder ids of the folders to search.</param>
        /// <param name="itemShape">Item properties to be returned in the response.</param>        
        /// <param name="restriction">Filter criteria.</param>
        /// <param name="groupBy">A grouping order.</param>
        /// <param name="propertyOrder">A set of sort orders.</param>
        /// <param name="view">A paging, indexing, or limiting mechanism.</param>
        /// <param name="traversal">A type of items search (shallow or associated).</param>
        /// <param name="queryString">A property used to specify free-form filters that are applied by the search engine and results are returned based on the filter.</param>
        /// <returns>Find items operation response.</returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal, QueryString queryString)
        {
            // The public eight-argument overload delegates directly. All argument checks and
            // defaulting happen in the implementation method.
            return FindItemImplementation(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, traversal, queryString);
        }

        /// <summary>
        /// Shared body behind every public FindItem overload. The request XML is assembled here by
        /// string concatenation, then sent. A server error is raised as an exception only when it
        /// is the sole response message. With several folders, per-folder errors come back inside
        /// the returned list for the caller to inspect.
        /// </summary>
        private IList<FindItemResponse> FindItemImplementation(IList<FolderId> parentFolders, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal, QueryString queryString)
        {
            // A null folder list fails fast with ArgumentNullException before any XML is built, so
            // no request is sent.
            if (parentFolders == null)
            {
                throw new ArgumentNullException("parentFolders");
            }

            // An empty list is rejected too. Without it the request would go out with an empty
            // folder section, and the server's reply would be the only signal.
            if (parentFolders.Count == 0)
            {
                throw new ArgumentException("ParentFolders is not specified.");
            }

            // A null shape is replaced with AllProperties, the same default the shape-less
            // overloads use. From here on itemShape is never null, so the check below always
            // passes.
            if (itemShape == null)
            {
                itemShape = new ItemShape(ShapeType.AllProperties);
            }
      

            // The folder id block is built before the request string but appended near the end.
            // Only its position in the output matters, not when it is built.
            string folders = CreateParentFolderIds(parentFolders);

			// The Traversal attribute comes from the enum value through EnumUtil, so every
			// ItemQueryTraversal value needs a mapping there. The two namespace declarations let
			// child elements written with the t: prefix resolve to the types schema.
			string requestString = "<FindItem Traversal=\"" + EnumUtil.ParseItemQueryTraversal(traversal) + "\" xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // This guard is always true after the defaulting above. The shape is written first
            // inside FindItem, ahead of the view, grouping, restriction, sort order and folders.
            if (itemShape != null)
            {
                // FilterItemPropertyPaths runs on the shape's own PropertyPaths list before
                // serialization. Whatever it does to that list is reflected in the XML and in the
                // caller's ItemShape object, since the same instance is used.
                FilterItemPropertyPaths(itemShape.PropertyPaths);
                requestString += itemShape.ToString();
            }

            // A view is optional. With none, the request carries no paging element, and the
            // server's own default paging applies.
            if (view != null)
            {
                // The concrete type of the view picks the element name passed to ToXml. The same
                // View object can serialize under different element names.
                if (view is IndexedPageView)
                {
                    // IndexedPageView is written as IndexedPageItemView, the item-specific name
                    // for index-based paging.
                    requestString += view.ToXml("IndexedPageItemView");
                }
                else if (view is FractionalPageView)
                {
                    // FractionalPageView is written as FractionalPageItemView, the item-specific
                    // name for fraction-based paging.
                    requestString += view.ToXml("FractionalPageItemView");
                }
                else if (view is CalendarView)
                {
                    // CalendarView keeps its own name.
                    requestString += view.ToXml("CalendarView");
                }
                else if (view is ContactsView)
                {
                    // ContactsView keeps its own name.
                    requestString += view.ToXml("ContactsView");
                }
                else if (view is SeekToConditionPageItemView)
                {
                    // SeekToConditionPageItemView keeps its own name.
                    requestString += view.ToXml("SeekToConditionPageItemView");
                }
            }

            // Grouping follows the view and precedes the restriction. The IGroupBy implementation
            // supplies its complete element through ToString, so no wrapper is added here.
            if (groupBy != null)
            {
                requestString += groupBy.ToString();
            }

            // The restriction's ToString yields only the inner filter expression, so the
            // Restriction wrapper element is added here. Passing an already wrapped string would
            // nest the element twice.
            if (restriction != null)
            {
                requestString += "<Restriction>";
                requestString += restriction.ToString();
                requestString += "</Restriction>";
            }

            // A null list and an empty list are treated alike: no SortOrder element is written.
            // That is why the single-order overload can pass an empty list when it has no order.
            if (propertyOrder != null && propertyOrder.Count > 0)
            {
                // All orders share one SortOrder element. List position is significant: the first
                // entry is the primary sort key and later ones break ties.
                requestString += "<SortOrder>";

                // The orders are appended in list order. Reordering the list changes the sort
                // precedence of the results.
                for (int i=0; i<propertyOrder.Count; i++)
                {
                    requestString += propertyOrder[i].ToString();
                }

                requestString += "</SortOrder>";
            }

            // The folder ids go after the sort order and before the optional query string. Moving
            // this append changes the element order inside FindItem.
            requestString += folders;

            // The free-text query string is optional and is the last child of FindItem. With no
            // query string, the restriction is the only filter sent.
            if (queryString != null)
            {
                requestString += queryString.ToXml();
            }
            
            // The closing tag completes the document handed to SendRequest. Anything appended
            // after this line would fall outside the FindItem element.
            requestString += "</FindItem>";
            
            IList<FindItemResponse> findItemResponse;
            
            // Transport failures and parse failures are handled differently. Only WebException is
            // translated; everything else propagates unchanged.
            try
            {
                // The HTTP response is taken before the using block. An exception thrown inside
                // SendRequest therefore leaves nothing to dispose here.
                HttpResponse httpResponse = SendRequest(requestString);

                // Disposing the response releases the underlying connection even if parsing
                // throws.
                using (httpResponse)
                {
                    // The stream gets its own using so it is closed before the response that owns
                    // it.
                    using (System.IO.Stream responseStream = httpResponse.GetResponseStream())
                    {
                        // The parsed list is assigned inside the try. Every path that reaches the
                        // error check below has either assigned it or thrown.
                        findItemResponse = ParseFindItemResponse(responseStream);
                    }
                }
            }
            catch (WebException e)
            {
                // The WebException is converted with the request XML attached, so the resulting
                // exception carries the exact request that failed.
                throw ParseWebException(e, requestString);
            }

            catch (Exception)
            {
                // A bare throw rethrows the original exception with its stack trace intact. Any
                // other exception type reaches the caller unchanged.
                throw;
            }

            // Only a single error response becomes an exception. With two folders searched and one
            // failing, the list is returned as is and the caller must check ResponseClass on each
            // entry. An empty list also passes through without an exception.
            if (findItemResponse.Count == 1 && findItemResponse[0].ResponseClass == ResponseClass.Error)
            {
                // The response code enum is turned into its string form for the exception, using
                // the same EnumUtil mapping as the request side.
                string responseCode = EnumUtil.ParseResponseCode(findItemResponse[0].ResponseCode);
                string message = findItemResponse[0].Message;
                string xmlMessage = findItemResponse[0].XmlMessage;
                ServerVersionInfo version = findItemResponse[0].ServerVersionInfo;
                // The exception carries the server's code, message, raw XML message, the request
                // that caused it and the reported server version. Callers can inspect all of them
                // without re-sending.
                throw new ServiceRequestException(responseCode, message, xmlMessage, requestString, version);
            }

            // Success and multi-response results are returned in the order the parser produced
            // them.
            return findItemResponse;
        }

        /// <summary>
        /// Creates a folder hierarchy beginning at a specified location in a public folder store.
        /// </summary>
        /// <param name="folders">A list of folder objects with properties set for the folders to create.</param>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <returns>Create folder path operation response.</returns>
        public IList<FolderInfoResponse> CreateFolderPath(IList<Folder> folders, StandardFolder standardFolder)
        {
            // A standard folder name is wrapped in a StandardFolderId so both public overloads
            // share one implementation.
            return CreateFolderPathImplementation(folders, new StandardFolderId(standardFolder));
        }

        /// <summary>
        /// Creates a folder hierarchy beginning at a specified location in a public folder store.
        /// </summary>
        /// <param name="folders">A list of folder objects with properties set for the folders to create.</param>
        /// <param name="parentFolderId">The identifier for the folder in which the creation is to occur.</param>
        /// <returns>Create folder path operation response.</returns>
        public IList<FolderInfoResponse> CreateFolderPath(IList<Folder> folders, FolderId parentFolderId)
        {
            return CreateFolderPathImplementation(folders, parentFolderId);
        }

        /// <summary>
        /// Builds and sends one CreateFolderPath request. The folders are written under
        /// RelativeFolderPath in list order, so list position determines where each folder lands in
        /// the created path.
        /// </summary>
        private IList<FolderInfoResponse> CreateFolderPathImplementation(IList<Folder> folders, FolderId parentFolderId)
        {
            // Uses the same two namespace declarations as FindItem, so the t: prefixed ids and
            // folder elements written by ToXml and ToCreateXml resolve correctly.
            string requestString = "<CreateFolderPath xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // The parent id is wrapped here because ToXml yields only the id element itself. It is
            // dereferenced without a check.
            requestString += "<ParentFolderId>" + parentFolderId.ToXml() + "</ParentFolderId>";
            requestString += "<RelativeFolderPath>";

            // The folders list is dereferenced without a check. An empty list sends an empty
            // RelativeFolderPath element.
            for (int i=0; i<folders.Count; i++)
            {
                // Each folder contributes its creation form through ToCreateXml, which decides
                // which of its properties are sent.
                requestString += folders[i].ToCreateXml();
            }

            requestString += "</RelativeFolderPath>";
            requestString += "</CreateFolderPath>";

            IList<FolderInfoResponse> folderInfoResponse;
            try
            {
                HttpResponse httpResponse = SendRequest(requestString);

                using (httpResponse)
                {
                    using (System.IO.Stream responseStream = httpResponse.GetResponseStream())
                    {
                        // The response element name is passed in because the parser is shared
                        // between operations that return folder info.
                        folderInfoResponse = ParseFolderInfoResponse(responseStream, "CreateFolderPathResponseMessage");
                    }
                }
            }
            catch (WebException e)
            {
                throw ParseWebException(e, requestString);
            }
            catch (Exception)
            {
                throw;
            }

            // As with FindItem, only a lone error response is raised. With several folders, a
            // partial failure comes back in the list, and the caller must check each entry's
            // ResponseClass.
            if (folderInfoResponse.Count == 1 && folderInfoResponse[0].ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(folderInfoResponse[0].ResponseCode);
                string message = folderInfoResponse[0].Message;
                string xmlMessage = folderInfoResponse[0].XmlMessage;
                ServerVersionInfo version = folderInfoResponse[0].ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, requestString, version);
            }

            // The list mirrors what the parser read from the response, one entry per response
            // message.
            return folderInfoResponse;
        }

        /// <summary>
        /// Gets the properties of a persona, which in some circumstances include features of each of the constituent items mapped to the persona.
        /// </summary>
        /// <param name="personaId">The identifier of the persona to query.</param>
        /// <returns>Persona.</returns>
        public Persona GetPersona(ItemId personaId)
        {
            return GetPersonaImplementation(personaId);
        }

        /// <summary>
        /// Fetches one persona by id. Unlike the list-returning operations, any error response is
        /// raised, because the parser yields a single response.
        /// </summary>
        private Persona GetPersonaImplementation(ItemId personaId)
        {
            // A null id is rejected before any XML is built, so no request is sent.
            if (personaId == null)
            {
                throw new ArgumentNullException("personaId");
            }

            string requestString = "<GetPersona xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
                      
            // The element name is passed in, so the same ItemId type serializes here as PersonaId.
            requestString += personaId.ToXml("PersonaId");

            requestString += "</GetPersona>";

            PersonaInfoResponse response;
            try
            {
                HttpResponse httpResponse = SendRequest(requestString);

                using (httpResponse)
                {
                    using (System.IO.Stream responseStream = httpResponse.GetResponseStream())
                    {
                        // The response element name tells the shared persona parser which message
                        // to read.
                        response = ParsePersonaInfoResponse(responseStream, "GetPersonaResponseMessage");
                    }
                }
            }
            catch (WebException e)
            {
                throw ParseWebException(e, requestString);
            }
            catch (Exception)
            {
                throw;
            }

            // Every error response throws here; there is no count condition. The Persona property
            // is read only on the non-error path.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo version = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, requestString, version);
            }

            // Only the Persona is returned. Other data in the parsed response, such as the server
            // version, is not passed to the caller.
            return response.Persona;
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="shape">A shape that controls how much information is returned about the folder.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging mechanism.</param>
        /// <returns>Find people operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, IList<PropertyOrder> propertyOrder, IndexedPageView view)
        {
            // Every FindPeople overload funnels into a seven-argument FindPeople overload. The two
            // nulls after the shape are left unset by every overload shown, and absent options are
            // passed as null.
            return FindPeople(standardFolder, shape, null, null, propertyOrder, view, null);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="shape">A shape that controls how much information is returned about the folder.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging mechanism.</param>
        /// <param name="query">Free/Busy lookup and people search filter expressed in Keyword Query Language (KQL) syntax.</param>
        /// <returns>Find people operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, IList<PropertyOrder> propertyOrder, IndexedPageView view, string query)
        {
            // Same as the previous overload, with the keyword query string forwarded as the last
            // argument.
            return FindPeople(standardFolder, shape, null, null, propertyOrder, view, query);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="shape">A shape that controls how much information is returned about the folder.</param>
        /// <param name="view">A paging mechanism.</param>
        /// <returns>Find people operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, IndexedPageView view)
        {
            // With no sort order, the server's default ordering applies to the paged results.
            return FindPeople(standardFolder, shape, null, null, null, view, null);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="shape">A shape that controls how much information is returned about the folder.</param>
        /// <param name="view">A paging mechanism.</param>
        /// <param name="query">Free/Busy lookup and people search filter expressed in Keyword Query Language (KQL) syntax.</param>
        /// <returns>Find people operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, IndexedPageView view, string query)
        {
            return FindPeople(standardFolder, shape, null, null, null, view, query);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="shape">A shape that controls how much information is returned about the folder.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find people operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, IList<PropertyOrder> propertyOrder)
        {
            return FindPeople(standardFolder, shape, null, null, propertyOrder, null, null);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="shape">A shape that controls how much information is returned about the folder.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="query">Free/Busy lookup and people search filter expressed in Keyword Query Language (KQL) syntax.</param>
        /// <returns>Find people operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, IList<PropertyOrder> propertyOrder, string query)
        {
            return FindPeople(standardFolder, shape, null, null, propertyOrder, null, query);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="query">Free/Busy lookup and people search filter expressed in Keyword Query Language (KQL) syntax.</param>
        /// <returns>Find people operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, string query)
        {
            // The folder is wrapped in a StandardFolderId before forwarding, unlike the overloads
            // that pass the StandardFolder value directly. The two paths reach different
            // seven-argument overloads.
            return FindPeople(new StandardFolderId(standardFolder), null, null, null, null, null, query);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="view">A paging mechanism.</param>
        /// <returns>Find people operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, IndexedPageView view)
        {
            // The shape is null here, so how much of each persona is returned is left to the
            // target overload.
            return FindPeople(standardFolder, null, null, null, null, view, null);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="view">A paging mechanism.</param>
        /// <param name="query">Free/Busy lookup and people search filter expressed in Keyword Query Language (KQL) syntax.</param>
        /// <returns>Find people operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, IndexedPageView view, string query)
        {
            // Wraps the folder id the same way as the query-only overload, with paging added.
            return FindPeople(new StandardFolderId(standardFolder), null, null, null, null, view, query);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <returns>Find personas operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, IList<PropertyOrder> propertyOrder)
        {
            // Sort order only; no shape, view or query is passed.
            return FindPeople(standardFolder, null, null, null, propertyOrder, null, null);
        }

        /// <summary>
        /// Finds personas in the specified contact folder.
        /// </summary>
        /// <param name="standardFolder">Standard folder name.</param>
        /// <param name="propertyOrder">A sort order.</param>
        /// <param name="view">A paging mechanism.</param>
        /// <returns>Find person operation response.</returns>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, IList<PropertyOrder> propertyOrder, IndexedPageView view)
        {
            // Sort order and paging, with no shape and no query.
            return FindPeople(standardFolder, null, null, null, propertyOrder, view, null);
        }
	}
}
