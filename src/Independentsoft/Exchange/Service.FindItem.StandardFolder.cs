/*
 * Adds short overloads of FindItem so a caller can search a folder named by a StandardFolder
 * value, or by a FolderId with a list of property paths, and pass only the query parts they need.
 * Each short form fills the parts it leaves out with the same defaults: no restriction, no
 * grouping, no sort order, no view, and Shallow traversal. The StandardFolder calls end in a few
 * seven-argument overloads, and these wrap the folder in a new StandardFolderId before handing off
 * to the folder-id overloads. Calls that give neither property paths nor an ItemShape get a new
 * ItemShape of ShapeType.AllProperties. Nothing here reads or writes state on the Service
 * instance.
 */
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public partial class Service
    {
        /// <summary>
        /// Grouping-only form over property paths. Restriction, sort order and view are null and
        /// traversal is Shallow, so the call reaches the seven-argument overload that takes a list
        /// of sort orders, which then wraps the folder.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, IGroupBy groupBy)
        {
            // The null sort order is cast to IList<PropertyOrder> because a bare null fits both
            // the PropertyOrder and the IList<PropertyOrder> seven-argument overloads. C# would
            // reject that call as ambiguous, so removing the cast breaks the build.
            return FindItem(standardFolder, propertyPaths, null, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// A single PropertyOrder is passed on as one value and is not wrapped in a list. Its
        /// static type picks the seven-argument PropertyOrder overload, so no cast is needed here.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, PropertyOrder propertyOrder)
        {
            return FindItem(standardFolder, propertyPaths, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Same as the single-order form, except the list goes to the IList&lt;PropertyOrder&gt;
        /// seven-argument overload. An empty list is passed on as it is and is not treated as null
        /// here.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(standardFolder, propertyPaths, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Only the view is supplied. The null sort order still needs the list cast because it is a
        /// literal, whereas the view's static type already tells the overloads apart.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, View view)
        {
            return FindItem(standardFolder, propertyPaths, null, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Apart from the two seven-argument overloads, this is the only property-path form for a
        /// StandardFolder that lets the caller choose the traversal. Every other short form in this
        /// family fixes it to Shallow.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, ItemQueryTraversal traversal)
        {
            return FindItem(standardFolder, propertyPaths, null, null, (IList<PropertyOrder>)null, null, traversal);
        }

        /// <summary>
        /// Filter plus grouping. Sort order and view stay null, and the list-typed null sends the
        /// call down the list-order path.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy)
        {
            return FindItem(standardFolder, propertyPaths, restriction, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter plus one sort key. With no grouping and no view, this lands on the PropertyOrder
        /// seven-argument overload.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, PropertyOrder propertyOrder)
        {
            return FindItem(standardFolder, propertyPaths, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter, one sort key and a view. Only the grouping is left null, and traversal is fixed
        /// to Shallow.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, PropertyOrder propertyOrder, View view)
        {
            return FindItem(standardFolder, propertyPaths, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// List-order counterpart of the filter-plus-sort form. Because the argument is typed, it
        /// needs no cast to choose its target.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(standardFolder, propertyPaths, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter, a list of sort keys and a view. Grouping is the only part left null, so the call
        /// differs from the full form only in using Shallow traversal.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(standardFolder, propertyPaths, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter and view with no sort order. A null order has to go through one of the two typed
        /// paths, and the list path is the one chosen.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, View view)
        {
            return FindItem(standardFolder, propertyPaths, restriction, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping plus one sort key, with no filter or view. Both the grouping and the single
        /// order are passed through unchanged.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            return FindItem(standardFolder, propertyPaths, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping plus a list of sort keys. The order list travels by reference, so changes the
        /// caller makes to it before the request is built are still seen.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(standardFolder, propertyPaths, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping plus view. The sort order is the list-typed null, matching the other forms that
        /// take no order.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, IGroupBy groupBy, View view)
        {
            return FindItem(standardFolder, propertyPaths, null, groupBy, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping, one sort key and a view, with no filter. It goes straight to the
        /// seven-argument PropertyOrder overload.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            return FindItem(standardFolder, propertyPaths, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping, a list of sort keys and a view, with no filter. Apart from the order's type,
        /// it mirrors the form above.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(standardFolder, propertyPaths, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// One sort key and a view, with neither filter nor grouping. Both of those are passed as
        /// plain nulls, which is not ambiguous because each sits in a position with only one
        /// possible type.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, PropertyOrder propertyOrder, View view)
        {
            return FindItem(standardFolder, propertyPaths, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// A list of sort keys and a view, with neither filter nor grouping. Traversal stays
        /// Shallow.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(standardFolder, propertyPaths, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter, grouping and one sort key. View is the only omitted part, so the call is one
        /// step from the full form.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            return FindItem(standardFolder, propertyPaths, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter, grouping and a list of sort keys. It takes the list-order route to the wrapping
        /// overload.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(standardFolder, propertyPaths, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Every part except traversal. This only adds Shallow, so a caller who needs another
        /// traversal has to use the seven-argument form.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            return FindItem(standardFolder, propertyPaths, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// List-order version of the form above. It fixes Shallow in the same way.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(standardFolder, propertyPaths, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// One of the two final overloads for property paths. It turns the StandardFolder value
        /// into a new StandardFolderId and passes every other argument on unchanged, so nothing
        /// below this point sees the StandardFolder value.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view, ItemQueryTraversal traversal)
        {
            return FindItem(new StandardFolderId(standardFolder), propertyPaths, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// List-order twin of the overload above. The two must change together, because each short
        /// property-path form reaches one or the other depending only on the static type of its
        /// sort-order argument.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal)
        {
            return FindItem(new StandardFolderId(standardFolder), propertyPaths, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Simplest form. It asks for every property with no filter, grouping, sort or view, and
        /// uses Shallow traversal. Trace: FindItem(folder) builds an AllProperties shape, calls the
        /// seven-argument ItemShape overload that takes a list of orders with four nulls and
        /// Shallow, and that overload wraps the folder in a StandardFolderId.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder)
        {
            // A new ItemShape is built on every call, so the default shape object is never shared
            // between requests. Later changes to one request's shape therefore cannot affect
            // another.
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter-only form with the full-property default shape. Trace: restriction r becomes
        /// (folder, AllProperties shape, r, null, list-typed null, null, Shallow) and then goes to
        /// the list-order ItemShape overload.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping-only form with all properties. It passes through the ItemShape family rather
        /// than the property-path family, because a shape object and a path list choose different
        /// overloads.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IGroupBy groupBy)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// One sort key over all properties. The PropertyOrder keeps its single-value type all the
        /// way to the wrapping overload.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, PropertyOrder propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// A list of sort keys over all properties. It uses the same default shape as every other
        /// form that takes no shape.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyOrder> propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// View-only form with all properties. Filter, grouping and order are left unset.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Lets the caller pick the traversal while keeping the all-properties shape and no other
        /// query parts.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemQueryTraversal traversal)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, null, (IList<PropertyOrder>)null, null, traversal);
        }

        /// <summary>
        /// Filter and grouping over all properties, with no order or view.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, IGroupBy groupBy)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter and one sort key over all properties. The shape is built before the call, so a
        /// failure in the ItemShape constructor would stop the call before any folder wrapping
        /// happens.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, PropertyOrder propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter, one sort key and a view over all properties. Only grouping is null.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, PropertyOrder propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter and a list of sort keys over all properties.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, IList<PropertyOrder> propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter, a list of sort keys and a view over all properties. It differs from the full
        /// form only in grouping and traversal.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, IList<PropertyOrder> propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter and view over all properties. The missing order is sent down the list-typed path.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping and one sort key over all properties.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping and a list of sort keys over all properties.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping and view over all properties, with no order.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IGroupBy groupBy, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, groupBy, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping, one sort key and a view over all properties. Filter is null.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Grouping, a list of sort keys and a view over all properties.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// One sort key and a view over all properties, with no filter or grouping.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, PropertyOrder propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// A list of sort keys and a view over all properties.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyOrder> propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter, grouping and one sort key over all properties. View is null.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Filter, grouping and a list of sort keys over all properties.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Everything except traversal, with a single order, over all properties. Shallow is fixed.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Everything except traversal, with a list order, over all properties.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(standardFolder, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Unlike the shorter forms without a shape, this one skips the ItemShape overloads and
        /// wraps the folder itself. It must therefore build the same AllProperties default, so that
        /// its results match the other forms.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view, ItemQueryTraversal traversal)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(new StandardFolderId(standardFolder), itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// List-order twin of the form above. It also wraps the folder directly instead of going
        /// through the ItemShape seven-argument overload.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal)
        {
            ItemShape itemShape = new ItemShape(ShapeType.AllProperties);
            return FindItem(new StandardFolderId(standardFolder), itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Start of the forms where the caller supplies the shape. The ItemShape reference is
        /// passed on as it is; no null check or copy happens here, so a null shape goes down the
        /// chain unchanged.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape)
        {
            return FindItem(standardFolder, itemShape, null, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape plus filter. It uses the list-order path for the null order, like every
        /// other form that takes no order.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction)
        {
            return FindItem(standardFolder, itemShape, restriction, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape plus grouping.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, IGroupBy groupBy)
        {
            return FindItem(standardFolder, itemShape, null, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape plus one sort key. This is the ItemShape counterpart of the single-order
        /// property-path form.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, PropertyOrder propertyOrder)
        {
            return FindItem(standardFolder, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape plus a list of sort keys.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(standardFolder, itemShape, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape plus view.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, View view)
        {
            return FindItem(standardFolder, itemShape, null, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape with a chosen traversal. Besides the two seven-argument overloads below,
        /// this is the only ItemShape form whose traversal is not fixed to Shallow.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, ItemQueryTraversal traversal)
        {
            return FindItem(standardFolder, itemShape, null, null, (IList<PropertyOrder>)null, null, traversal);
        }

        /// <summary>
        /// Caller's shape, filter and grouping.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, IGroupBy groupBy)
        {
            return FindItem(standardFolder, itemShape, restriction, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, filter and one sort key.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, PropertyOrder propertyOrder)
        {
            return FindItem(standardFolder, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, filter, one sort key and a view.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, PropertyOrder propertyOrder, View view)
        {
            return FindItem(standardFolder, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, filter and a list of sort keys.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(standardFolder, itemShape, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, filter, a list of sort keys and a view.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(standardFolder, itemShape, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, filter and view, with no order or grouping.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, View view)
        {
            return FindItem(standardFolder, itemShape, restriction, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, grouping and one sort key.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            return FindItem(standardFolder, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, grouping and a list of sort keys.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(standardFolder, itemShape, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, grouping and view.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, IGroupBy groupBy, View view)
        {
            return FindItem(standardFolder, itemShape, null, groupBy, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, grouping, one sort key and a view.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            return FindItem(standardFolder, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, grouping, a list of sort keys and a view.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(standardFolder, itemShape, null, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, one sort key and a view.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, PropertyOrder propertyOrder, View view)
        {
            return FindItem(standardFolder, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, a list of sort keys and a view.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(standardFolder, itemShape, null, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, filter, grouping and one sort key. View is null.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            return FindItem(standardFolder, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Caller's shape, filter, grouping and a list of sort keys.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(standardFolder, itemShape, restriction, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// All parts except traversal, with one sort key. It fixes Shallow.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view)
        {
            return FindItem(standardFolder, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// All parts except traversal, with a list of sort keys. It fixes Shallow.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(standardFolder, itemShape, restriction, groupBy, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Final ItemShape overload for a single sort key. Every ItemShape form with one
        /// PropertyOrder ends here, and so does each shape-less form with one PropertyOrder except
        /// the seven-argument one above. This is where the StandardFolder value becomes a
        /// StandardFolderId.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, PropertyOrder propertyOrder, View view, ItemQueryTraversal traversal)
        {
            return FindItem(new StandardFolderId(standardFolder), itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// Final ItemShape overload for a list of sort keys, where most of the default-filling
        /// forms above end. It wraps the folder the same way as its single-order twin.
        /// </summary>
        public FindItemResponse FindItem(StandardFolder standardFolder, ItemShape itemShape, Restriction restriction, IGroupBy groupBy, IList<PropertyOrder> propertyOrder, View view, ItemQueryTraversal traversal)
        {
            return FindItem(new StandardFolderId(standardFolder), itemShape, restriction, groupBy, propertyOrder, view, traversal);
        }

        /// <summary>
        /// FolderId forms with property paths. They use the same defaults as the StandardFolder
        /// forms, but the id is passed through as given with no StandardFolderId wrapping, so any
        /// FolderId subtype the caller passes reaches the target unchanged.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths)
        {
            return FindItem(parentFolderId, propertyPaths, null, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id plus filter. The null order is list-typed, so the call resolves to the
        /// seven-argument overload that takes a list of orders.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction)
        {
            return FindItem(parentFolderId, propertyPaths, restriction, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id plus grouping.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, IGroupBy groupBy)
        {
            return FindItem(parentFolderId, propertyPaths, null, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id plus one sort key. The sort key keeps its single-value type in the forwarded
        /// call.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, PropertyOrder propertyOrder)
        {
            return FindItem(parentFolderId, propertyPaths, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id plus a list of sort keys.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(parentFolderId, propertyPaths, null, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id plus view.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, View view)
        {
            return FindItem(parentFolderId, propertyPaths, null, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id with a chosen traversal. All other short FolderId forms here fix Shallow.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, ItemQueryTraversal traversal)
        {
            return FindItem(parentFolderId, propertyPaths, null, null, (IList<PropertyOrder>)null, null, traversal);
        }

        /// <summary>
        /// Folder id, filter and grouping.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, IGroupBy groupBy)
        {
            return FindItem(parentFolderId, propertyPaths, restriction, groupBy, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id, filter and one sort key.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, PropertyOrder propertyOrder)
        {
            return FindItem(parentFolderId, propertyPaths, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id, filter, one sort key and a view.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, PropertyOrder propertyOrder, View view)
        {
            return FindItem(parentFolderId, propertyPaths, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id, filter and a list of sort keys.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(parentFolderId, propertyPaths, restriction, null, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id, filter, a list of sort keys and a view.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, IList<PropertyOrder> propertyOrder, View view)
        {
            return FindItem(parentFolderId, propertyPaths, restriction, null, propertyOrder, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id, filter and view, with no order.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, View view)
        {
            return FindItem(parentFolderId, propertyPaths, restriction, null, (IList<PropertyOrder>)null, view, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id, grouping and one sort key.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, IGroupBy groupBy, PropertyOrder propertyOrder)
        {
            return FindItem(parentFolderId, propertyPaths, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// Folder id, grouping and a list of sort keys. Restriction and view are null, and
        /// traversal is Shallow.
        /// </summary>
        public FindItemResponse FindItem(FolderId parentFolderId, IList<PropertyPath> propertyPaths, IGroupBy groupBy, IList<PropertyOrder> propertyOrder)
        {
            return FindItem(parentFolderId, propertyPaths, null, groupBy, propertyOrder, null, ItemQueryTraversal.Shallow);
        }
    }
}
