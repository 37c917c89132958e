/*
 * Builds one item-search request from any mix of options and fills the rest with defaults: no
 * restriction, no grouping, no sort, no view, and a shallow traversal that searches only the given
 * folder and not its subfolders. Each overload hands its arguments, plus those defaults, to a
 * fuller overload. Calls for one folder end in two seven-argument overloads that wrap the folder
 * id in a one-entry list, call the multi-folder form and return the first response. Overloads
 * given property paths first turn them into an ItemShape, and overloads given neither paths nor a
 * shape ask for all properties. Sort order comes as one PropertyOrder or as a list, and each of
 * the two has its own chain; the methods keep no state of their own.
 */
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public partial class Service
    {
        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, IGroupBy groupBy, View view)
        {
            // Fills what this form leaves out: no restriction, no sort order and a shallow
            // traversal, so only items directly inside the parent folder are searched. The null
            // sort order is cast to the list type because a bare null would fit both the single
            // and the list sort parameter, and C# would reject the call as ambiguous. The call
            // reaches the list-order seven-argument overload that turns the property paths into an
            // ItemShape.
            return FindItem(parentFolderId, propertyPaths, null, groupBy, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            // Same defaults as the form above, except that the single PropertyOrder keeps its
            // static type, so this call goes to the single-order property-path overload and needs
            // no cast. With restriction null, every item the view lets through is returned,
            // grouped as groupBy asks.
            return FindItem(parentFolderId, propertyPaths, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            // The list-typed sort order sends this call to the list-order property-path overload.
            // Null and empty lists are passed on unchanged, because this layer never looks inside
            // them. Restriction stays null and traversal stays shallow.
            return FindItem(parentFolderId, propertyPaths, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, PropertyOrder propertyOrder, View view)
        {
            // Restriction and grouping are both null here, so only the sort order and the view
            // shape the result. The two untyped nulls cause no ambiguity, because propertyOrder
            // carries its static type and settles which overload is chosen.
            return FindItem(parentFolderId, propertyPaths, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, IList<PropertyOrder> propertyOrder, View view)
        {
            // List-order twin of the form above: no filter and no grouping, with sort keys taken
            // from the list in the order given. It forwards to the list-order property-path
            // overload with a shallow traversal.
            return FindItem(parentFolderId, propertyPaths, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            // This time the view is the option left out: null is passed for it and traversal stays
            // shallow. Worked example: a call with (folder, paths, r, g, o) becomes (folder,
            // paths, r, g, o, null, Shallow) and then turns the paths into an ItemShape.
            return FindItem(parentFolderId, propertyPaths, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            // Same as the form above but with a list of sort orders. View is null, traversal is
            // shallow, and the static list type of propertyOrder picks the list-order overload.
            return FindItem(parentFolderId, propertyPaths, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            // Only traversal is defaulted here. Every option the caller gave passes straight
            // through, and Shallow keeps the search to the parent folder's own items.
            return FindItem(parentFolderId, propertyPaths, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            // List-order twin of the form above. The only difference is which seven-argument
            // property-path overload the call reaches.
            return FindItem(parentFolderId, propertyPaths, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <param name="traversal">Identifies whether all the items in the folder are to be queried (shallow) or whether all items in the folder and in the subfolders (deep) are to be queried.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // Turns the chosen property paths into an ItemShape, so that everything below this
            // point describes the returned fields in a single way. Every single-order
            // property-path overload for one folder passes through here. The ItemShape constructor
            // decides what a null or empty path list means; this method does no checking of its
            // own.
            ItemShape itemShape = new ItemShape(propertyPaths);

            // Hands every option, including the caller's traversal, to the single-order ItemShape
            // hub. Among the property-path overloads for one folder, only this one and its list
            // twin let a deep traversal through.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <param name="traversal">Identifies whether all the items in the folder are to be queried (shallow) or whether all items in the folder and in the subfolders (deep) are to be queried.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // Same conversion as the single-order twin: the property paths become the ItemShape
            // that picks the returned fields.
            ItemShape itemShape = new ItemShape(propertyPaths);

            // Goes on to the list-order ItemShape hub, which puts the folder in a one-entry list
            // and returns the first response.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId)
        {
            // No fields were named, so the shape asks for all properties. Every convenience
            // overload below that takes neither paths nor a shape uses this same default.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Every other option takes its default: no restriction, grouping, sort or view, and a
            // shallow traversal. Trace for FindItem(folder): an all-properties shape, then the
            // list-order ItemShape hub, then a one-entry folder list, then the first response
            // handed back. The cast on null picks the list-order chain, since a plain null could
            // not choose between the two sort parameter types.
            return FindItem(parentFolderId, itemShape, null, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction)
        {
            // Filter-only form, so the returned fields default to all properties.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Only items that meet the restriction come back, ungrouped and unsorted, from the
            // parent folder alone. The null sort order is cast so the compiler can pick the
            // list-order hub.
            return FindItem(parentFolderId, itemShape, restriction, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IGroupBy groupBy)
        {
            // Grouping-only form, which asks for all properties.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Items are grouped as groupBy asks, with no filter, no sort and no view. The cast on
            // the null sort order settles which overload is chosen.
            return FindItem(parentFolderId, itemShape, null, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, PropertyOrder propertyOrder)
        {
            // Single-sort form, which asks for all properties.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Because propertyOrder is typed as a single PropertyOrder, this call reaches the
            // single-order ItemShape hub with no cast. Restriction, grouping and view are null,
            // and traversal is shallow.
            return FindItem(parentFolderId, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyOrder> propertyOrder)
        {
            // List-sort form, which asks for all properties.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // The list type of propertyOrder sends this to the list-order hub. The sort keys are
            // passed on in the caller's list order, with all other options at their defaults.
            return FindItem(parentFolderId, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, View view)
        {
            // View-only form, which asks for all properties.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Only the view is supplied; restriction, grouping and sort are null. The null sort
            // order is cast to the list type so the overload choice is not ambiguous.
            return FindItem(parentFolderId, itemShape, null, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="traversal">Identifies whether all the items in the folder are to be queried (shallow) or whether all items in the folder and in the subfolders (deep) are to be queried.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemQueryTraversal traversal)
        {
            // Traversal-only form, which asks for all properties.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Among the overloads that request all properties, this one and the two six-argument
            // forms below are the only ones that pass the caller's traversal on. Every other
            // default-shape form fixes it at Shallow.
            return FindItem(parentFolderId, itemShape, null, null, (IList<PropertyOrder>)null, null, traversal);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, IGroupBy groupBy)
        {
            // Filter plus grouping, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Sort and view are left null and the search is shallow. The cast on the null sort
            // order picks the list-order hub.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, PropertyOrder propertyOrder)
        {
            // Filter plus single sort, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // The single-typed sort order reaches the single-order hub. Grouping and view are
            // null.
            return FindItem(parentFolderId, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, PropertyOrder propertyOrder, View view)
        {
            // Filter, single sort and view, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Only grouping is left null, and traversal stays shallow.
            return FindItem(parentFolderId, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, IList<PropertyOrder> propertyOrder)
        {
            // Filter plus a list of sort orders, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Goes to the list-order hub, with grouping and view null and a shallow traversal.
            return FindItem(parentFolderId, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, IList<PropertyOrder> propertyOrder, View view)
        {
            // Filter, list sort and view, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Grouping null and traversal shallow; the other options pass through unchanged.
            return FindItem(parentFolderId, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, View view)
        {
            // Filter plus view, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // The sort order is null and is cast to the list type so the overload choice is not
            // ambiguous. Grouping is null.
            return FindItem(parentFolderId, itemShape, restriction, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            // Grouping plus single sort, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // No restriction or view; the typed single sort order picks the single-order hub.
            return FindItem(parentFolderId, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            // Grouping plus a list of sort orders, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // No restriction or view; the list-typed sort order picks the list-order hub.
            return FindItem(parentFolderId, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IGroupBy groupBy, View view)
        {
            // Grouping plus view, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // The sort order is null and is cast to the list type so the compiler can choose, and
            // restriction is null.
            return FindItem(parentFolderId, itemShape, null, groupBy, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            // Grouping, single sort and view, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Only the restriction is left null, and the search stays in the parent folder.
            return FindItem(parentFolderId, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            // Grouping, list sort and view, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Only the restriction is left null; goes to the list-order hub.
            return FindItem(parentFolderId, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, PropertyOrder propertyOrder, View view)
        {
            // Single sort plus view, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Restriction and grouping are null and traversal is shallow.
            return FindItem(parentFolderId, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyOrder> propertyOrder, View view)
        {
            // List sort plus view, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Restriction and grouping are null; the list type of propertyOrder picks the
            // list-order hub.
            return FindItem(parentFolderId, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            // Filter, grouping and single sort, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Only the view is left null, and traversal is shallow.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            // Filter, grouping and list sort, with all properties returned.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Only the view is left null, and traversal is shallow.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            // Unlike its neighbours, this overload builds no shape of its own. It adds a shallow
            // traversal and calls the six-argument overload below, which asks for all properties.
            // Any change to that overload's default shape therefore carries over to this one.
            return this.FindItem(parentFolderId, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            // The list-order counterpart of the form above. It adds Shallow and calls the
            // six-argument list overload below, which builds the all-properties shape.
            return FindItem(parentFolderId, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <param name="traversal">Identifies whether all the items in the folder are to be queried (shallow) or whether all items in the folder and in the subfolders (deep) are to be queried.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // Asks for all properties. The forms that take every option except the shape or paths
            // end up here, and this overload also lets a caller ask for a deep traversal.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Every option, including the traversal, goes to the single-order ItemShape hub
            // unchanged.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <param name="traversal">Identifies whether all the items in the folder are to be queried (shallow) or whether all items in the folder and in the subfolders (deep) are to be queried.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // Asks for all properties, for the list-order form that takes every option except the
            // shape or paths.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);

            // Goes to the list-order ItemShape hub with the caller's traversal.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape)
        {
            // The caller supplies the shape here, so the returned fields are theirs to choose.
            // Everything else takes its default, and the cast on the null sort order picks the
            // list-order hub.
            return FindItem(parentFolderId, itemShape, null, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction)
        {
            // Caller-chosen shape plus a restriction. Grouping, sort and view are null and
            // traversal is shallow.
            return FindItem(parentFolderId, itemShape, restriction, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, IGroupBy groupBy)
        {
            // Caller-chosen shape plus grouping. The null sort order is cast to the list type so
            // the overload choice is not ambiguous.
            return FindItem(parentFolderId, itemShape, null, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, PropertyOrder propertyOrder)
        {
            // Caller-chosen shape plus a single sort order, which reaches the single-order hub
            // without a cast.
            return FindItem(parentFolderId, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, IList<PropertyOrder> propertyOrder)
        {
            // Caller-chosen shape plus a list of sort orders, which reaches the list-order hub.
            return FindItem(parentFolderId, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, View view)
        {
            // Caller-chosen shape plus a view. No filter or grouping, the sort order is a null
            // cast to the list type, and traversal is shallow.
            return FindItem(parentFolderId, itemShape, null, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="traversal">Identifies whether all the items in the folder are to be queried (shallow) or whether all items in the folder and in the subfolders (deep) are to be queried.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, ItemQueryTraversal traversal)
        {
            // Caller-chosen shape with the caller's traversal, so a deep search of subfolders can
            // be asked for without naming any other option.
            return FindItem(parentFolderId, itemShape, null, null, (IList<PropertyOrder>)null, null, traversal);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, IGroupBy groupBy)
        {
            // Shape, restriction and grouping. Sort and view are null, and the cast picks the
            // list-order hub.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, PropertyOrder propertyOrder)
        {
            // Shape, restriction and single sort. Grouping and view are null.
            return FindItem(parentFolderId, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, PropertyOrder propertyOrder, View view)
        {
            // Shape, restriction, single sort and view. Only grouping is null.
            return FindItem(parentFolderId, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, IList<PropertyOrder> propertyOrder)
        {
            // Shape, restriction and list sort. Grouping and view are null, and traversal is
            // shallow.
            return FindItem(parentFolderId, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, IList<PropertyOrder> propertyOrder, View view)
        {
            // Shape, restriction, list sort and view. Only grouping is null.
            return FindItem(parentFolderId, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, View view)
        {
            // Shape, restriction and view. Grouping is null, and the null sort order is cast to
            // the list type.
            return FindItem(parentFolderId, itemShape, restriction, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            // Shape, grouping and single sort. Restriction and view are null.
            return FindItem(parentFolderId, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            // Shape, grouping and list sort. Restriction and view are null.
            return FindItem(parentFolderId, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, IGroupBy groupBy, View view)
        {
            // Shape, grouping and view. Restriction is null, and the null sort order is cast to
            // the list type.
            return FindItem(parentFolderId, itemShape, null, groupBy, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            // Shape, grouping, single sort and view. Only the restriction is null.
            return FindItem(parentFolderId, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            // Shape, grouping, list sort and view. Only the restriction is null.
            return FindItem(parentFolderId, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, PropertyOrder propertyOrder, View view)
        {
            // Shape, single sort and view. Restriction and grouping are null.
            return FindItem(parentFolderId, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, IList<PropertyOrder> propertyOrder, View view)
        {
            // Shape, list sort and view. Restriction and grouping are null.
            return FindItem(parentFolderId, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            // Shape, restriction, grouping and single sort. The view is null and traversal is
            // shallow.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            // Shape, restriction, grouping and list sort. The view is null and traversal is
            // shallow.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            // Only traversal is defaulted here; every other option the caller gave reaches the
            // single-order hub unchanged.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            // Only traversal is defaulted; goes to the list-order hub.
            return FindItem(parentFolderId, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <param name="traversal">Identifies whether all the items in the folder are to be queried (shallow) or whether all items in the folder and in the subfolders (deep) are to be queried.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // Single-order hub for one folder. A new list is built on every call so that the
            // request covers exactly this one folder. The id is added as given, with no null check
            // at this point.
            IList<FolderId> parentFolders = new List<FolderId>();
            // After this the list holds one entry, the caller's folder id.
            parentFolders.Add(parentFolderId);

            // Calls the multi-folder overload and returns only the first response. With one folder
            // in the request, that first entry is the result for parentFolderId. The call needs
            // the returned list to hold at least one entry, because indexing into an empty list
            // throws.
            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, traversal)[0];
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folder.
        /// </summary>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="itemShape">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <param name="traversal">Identifies whether all the items in the folder are to be queried (shallow) or whether all items in the folder and in the subfolders (deep) are to be queried.</param>
        /// <returns></returns>
        public FindItemResponse FindItem(FolderId parentFolderId, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal)
        {
            // List-order hub for one folder. It builds a fresh one-entry list in the same way as
            // the single-order hub.
            IList<FolderId> parentFolders = new List<FolderId>();
            // The caller's folder id becomes the single folder of the request.
            parentFolders.Add(parentFolderId);

            // Returns the first response of the multi-folder call, which stands for the one folder
            // requested; the indexer needs a non-empty list.
            return FindItem(parentFolders, itemShape, restriction, groupBy, propertyOrder, view, traversal)[0];
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths)
        {
            // Multi-folder forms pass the property paths on unchanged and build no ItemShape at
            // this level. Here restriction, grouping, sort and view are null, traversal is
            // shallow, and the cast picks the list-order overload. The caller gets back the whole
            // list of responses.
            return FindItem(parentFolders, propertyPaths, null, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction)
        {
            // Folders, paths and a restriction. The other options are null, traversal is shallow,
            // and the sort order is cast to the list type.
            return FindItem(parentFolders, propertyPaths, restriction, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, IGroupBy groupBy)
        {
            // Folders, paths and grouping. Restriction, sort and view are null.
            return FindItem(parentFolders, propertyPaths, null, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, PropertyOrder propertyOrder)
        {
            // Folders, paths and a single sort order, which reaches the single-order multi-folder
            // overload without a cast.
            return FindItem(parentFolders, propertyPaths, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, IList<PropertyOrder> propertyOrder)
        {
            // Folders, paths and a list of sort orders, which reaches the list-order multi-folder
            // overload.
            return FindItem(parentFolders, propertyPaths, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, View view)
        {
            // Folders, paths and a view. Restriction and grouping are null, and the sort order is
            // a null cast to the list type.
            return FindItem(parentFolders, propertyPaths, null, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="traversal">Identifies whether all the items in the folder are to be queried (shallow) or whether all items in the folder and in the subfolders (deep) are to be queried.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, ItemQueryTraversal traversal)
        {
            // The only short multi-folder form that passes the caller's traversal on, so
            // subfolders of every listed folder can be searched.
            return FindItem(parentFolders, propertyPaths, null, null, (IList<PropertyOrder>)null, null, traversal);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy)
        {
            // Folders, paths, restriction and grouping. Sort and view are null, and traversal is
            // shallow.
            return FindItem(parentFolders, propertyPaths, restriction, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, PropertyOrder propertyOrder)
        {
            // Folders, paths, restriction and single sort. Grouping and view are null.
            return FindItem(parentFolders, propertyPaths, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, PropertyOrder propertyOrder, View view)
        {
            // Folders, paths, restriction, single sort and view. Only grouping is null.
            return FindItem(parentFolders, propertyPaths, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, IList<PropertyOrder> propertyOrder)
        {
            // Folders, paths, restriction and list sort. Grouping and view are null.
            return FindItem(parentFolders, propertyPaths, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, IList<PropertyOrder> propertyOrder, View view)
        {
            // Folders, paths, restriction, list sort and view. Only grouping is null.
            return FindItem(parentFolders, propertyPaths, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, View view)
        {
            // Folders, paths, restriction and view. Grouping is null, and the sort order is a null
            // cast to the list type.
            return FindItem(parentFolders, propertyPaths, restriction, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            // Folders, paths, grouping and single sort. Restriction and view are null.
            return FindItem(parentFolders, propertyPaths, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            // Folders, paths, grouping and list sort. Restriction and view are null.
            return FindItem(parentFolders, propertyPaths, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, IGroupBy groupBy, View view)
        {
            // Folders, paths, grouping and view. Restriction is null, and the sort order is cast
            // to the list type.
            return FindItem(parentFolders, propertyPaths, null, groupBy, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            // Folders, paths, grouping, single sort and view. Only the restriction is null.
            return FindItem(parentFolders, propertyPaths, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            // Folders, paths, grouping, list sort and view. Only the restriction is null.
            return FindItem(parentFolders, propertyPaths, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, PropertyOrder propertyOrder, View view)
        {
            // Folders, paths, single sort and view. Restriction and grouping are null.
            return FindItem(parentFolders, propertyPaths, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, IList<PropertyOrder> propertyOrder, View view)
        {
            // Folders, paths, list sort and view. Restriction and grouping are null.
            return FindItem(parentFolders, propertyPaths, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            // Folders, paths, restriction, grouping and single sort. The view is null and
            // traversal is shallow.
            return FindItem(parentFolders, propertyPaths, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            // Folders, paths, restriction, grouping and list sort. The view is null and traversal
            // is shallow.
            return FindItem(parentFolders, propertyPaths, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            // Only traversal is defaulted here, to Shallow, so each listed folder is searched
            // without its subfolders.
            return FindItem(parentFolders, propertyPaths, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Retrieves existing service items (emails, contacts or tasks) from the parent folders.
        /// </summary>
        /// <param name="parentFolders">The parent folders identifiers.</param>
        /// <param name="propertyPaths">The service item properties to be retrieved.</param>
        /// <param name="restriction">The conditions to that must be met when returning items.</param>
        /// <param name="groupBy">The service item grouping option.</param>
        /// <param name="propertyOrder">The service item sorting option.</param>
        /// <param name="view">The view of a query.</param>
        /// <returns></returns>
        public IList<FindItemResponse> FindItem(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            // List-order twin of the form above. Only traversal is defaulted, and the list of
            // responses is returned as received.
            return FindItem(parentFolders, propertyPaths, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }
    }
}
