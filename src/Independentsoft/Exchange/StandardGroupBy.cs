/*
 * Holds a standard property path and a sort order and renders them in ToString as a
 * t:DistinguishedGroupBy element. That element carries an Order attribute and wraps a
 * t:StandardGroupBy element whose text is the path name.
 */
namespace Independentsoft.Exchange
{
    public class StandardGroupBy : IGroupBy
    {
        private StandardGroupByPropertyPath propertyPath;
        /// <summary>
        /// Stays at the enum's default value unless the two-argument constructor or the Order
        /// setter sets it.
        /// </summary>
        private SortDirection order;

        public StandardGroupBy()
        {

        }

        public StandardGroupBy(StandardGroupByPropertyPath propertyPath)
        {
            this.propertyPath = propertyPath;
        }

        public StandardGroupBy(StandardGroupByPropertyPath propertyPath, SortDirection order)
        {
            this.propertyPath = propertyPath;
            this.order = order;
        }

        /// <summary>
        /// Returns request XML rather than a readable label; both values pass through EnumUtil to
        /// reach their wire names.
        /// </summary>
        public override string ToString()
        {
            return "<t:DistinguishedGroupBy Order=\"" + EnumUtil.ParseSortDirection(order) + "\">" + 
                   "<t:StandardGroupBy>" + EnumUtil.ParseStandardGroupByPropertyPath(propertyPath) + "</t:StandardGroupBy>" +
                   "</t:DistinguishedGroupBy>";
        }

        public StandardGroupByPropertyPath PropertyPath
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


        public SortDirection Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }
    }
}
