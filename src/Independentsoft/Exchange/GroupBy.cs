/*
 * Holds grouping settings and writes them as a GroupBy XML fragment. ToString emits the sort order
 * as an Order attribute, then the property path and aggregate element if they are set.
 * Constructors and setters only store values and validate nothing.
 */
namespace Independentsoft.Exchange
{
    public class GroupBy : IGroupBy
    {
        private PropertyPath propertyPath;
        /// <summary>
        /// An enum field; if never set it holds the enum's default value, which is still written as
        /// Order.
        /// </summary>
        private SortDirection order;
        private AggregateOn aggregateOn;

        public GroupBy()
        {

        }

        public GroupBy(PropertyPath propertyPath)
		{
            this.propertyPath = propertyPath;
		}

        public GroupBy(PropertyPath propertyPath, SortDirection order)
        {
            this.propertyPath = propertyPath;
            this.order = order;
        }

        public GroupBy(PropertyPath propertyPath, AggregateOn aggregateOn)
        {
            this.propertyPath = propertyPath;
            this.aggregateOn = aggregateOn;
        }

        public GroupBy(PropertyPath propertyPath, SortDirection order, AggregateOn aggregateOn)
        {
            this.propertyPath = propertyPath;
            this.order = order;
            this.aggregateOn = aggregateOn;
        }

        public override string ToString()
        {
            // Order is always emitted, with EnumUtil mapping the enum to its attribute text. With
            // an IndexedPropertyPath whose index is "Business", the output is <GroupBy
            // Order="..."> followed by <t:IndexedFieldURI FieldURI="..." FieldIndex="Business" />
            // and then </GroupBy>.
            string xml = "<GroupBy Order=\"" + EnumUtil.ParseSortDirection(order) + "\">";

            if (propertyPath != null)
            {
                xml += propertyPath.ToString();
            }

            // A null AggregateOn is simply left out. Child fragments are appended exactly as their
            // own ToString produces them, with no further escaping.
            if (aggregateOn != null)
            {
                xml += aggregateOn.ToString();
            }

            xml += "</GroupBy>";

            return xml;
        }

        public PropertyPath PropertyPath
        {
            get { return propertyPath; }
            set { propertyPath = value; }
        }

        public SortDirection Order
        {
            get { return order; }
            set { order = value; }
        }

        public AggregateOn AggregateOn
        {
            get { return aggregateOn; }
            set { aggregateOn = value; }
        } 
    }
}
