/*
 * Renders the item shape part of a request as one string: a base shape value plus an optional
 * list of extra properties, each written by the property path's own ToString.
 */
namespace Independentsoft.Exchange
{
	public class ItemShape
    {
        private ShapeType type;
        /// <summary>
        /// Starts as an empty list, so a shape made without paths writes no AdditionalProperties
        /// element. A list passed to a constructor replaces it and is kept by reference.
        /// </summary>
        private System.Collections.Generic.IList<PropertyPath> propertyPaths = new System.Collections.Generic.List<PropertyPath>();

        public ItemShape()
        {

        }

        public ItemShape(ShapeType type)
        {
            this.type = type;
        }

        public ItemShape(System.Collections.Generic.IList<PropertyPath> propertyPaths)
        {
            this.propertyPaths = propertyPaths;
        }

        public ItemShape(ShapeType type, System.Collections.Generic.IList<PropertyPath> propertyPaths)
        {
            this.type = type;
            this.propertyPaths = propertyPaths;
        }

        public override string ToString()
        {
            string xml = "<ItemShape>";
            xml = xml + "<t:BaseShape>" + Independentsoft.Exchange.EnumUtil.ParseShapeType(type) + "</t:BaseShape>";

            // A null or empty list skips the AdditionalProperties wrapper entirely instead of
            // writing an empty one.
            if (propertyPaths != null && propertyPaths.Count > 0)
            {
                xml = xml + "<t:AdditionalProperties>";

                for (int i = 0; i < propertyPaths.Count; i++)
                {
                    xml = xml + propertyPaths[i].ToString();
                }

                xml = xml + "</t:AdditionalProperties>";
            }

            xml = xml + "</ItemShape>";

            return xml;
        }

        public ShapeType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// There is no setter. Callers add paths to the returned list, which is the same list
        /// ToString reads, and it is null if null was passed to a constructor.
        /// </summary>
        public System.Collections.Generic.IList<PropertyPath> PropertyPaths
        {
            get 
            { 
                return propertyPaths; 
            }
        }
    }
}
