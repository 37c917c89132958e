/*
 * Pairs a property path with a sort direction and renders them as a FieldOrder element. The
 * direction becomes the Order attribute through EnumUtil, and the path's own markup becomes the
 * content. When no direction is given, order keeps the SortDirection enum's default value.
 */
using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A class containing the property through which to sort.
    /// </summary>
    public class PropertyOrder
    {
        /// <summary>
        /// Any kind of PropertyPath may be used. Its ToString supplies the child markup.
        /// </summary>
        private PropertyPath propertyPath;
        private SortDirection order;

        /// <summary>
        /// Initializes a new instance of the PropertyOrder class.
        /// </summary>
        public PropertyOrder()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyOrder" /> class.
        /// </summary>
        /// <param name="propertyPath">The path to the indexed property through which to sort.</param>
        public PropertyOrder(PropertyPath propertyPath)
        {
            this.propertyPath = propertyPath;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyOrder" /> class.
        /// </summary>
        /// <param name="propertyPath">The path to the indexed property through which to sort.</param>
        /// <param name="order">The direction in which to sort.</param>
        public PropertyOrder(PropertyPath propertyPath, SortDirection order)
        {
            this.propertyPath = propertyPath;
            this.order = order;
        }

        /// <summary>
        /// Returns the string that represents the current PropertyOrder instance.
        /// </summary>
        public override string ToString()
        {
            // The Order attribute is written even when the direction was never set, using the
            // enum's default value.
            String str = "<t:FieldOrder Order=\"" + EnumUtil.ParseSortDirection(order) + "\">";

            // A null path gives an empty FieldOrder element carrying only the Order attribute.
            if (propertyPath != null)
            {
                str += propertyPath.ToString();
            }

            str += "</t:FieldOrder>";

            return str;
        }

        /// <summary>
        /// The path to the indexed property through which to sort.
        /// </summary>
        public PropertyPath PropertyPath
        {
            get
            {
                return propertyPath;
            }

            set
            {
                propertyPath = value;
            }
        }

        /// <summary>
        /// The direction in which to sort.
        /// </summary>
        public SortDirection Order
        {
            get
            {
                return order;
            }

            set
            {
                this.order = value;
            }
        }
    }
}
