/*
 * Identifies an extended property by a numeric id within a property set given by its GUID plus a
 * MAPI type, and writes it as an ExtendedFieldURI element with PropertySetId, PropertyId and
 * PropertyType attributes. IsEqual matches only another CustomPropertyId whose id, set GUID
 * (ignoring case) and type agree.
 */
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a numbered property in a property set given by its GUID.
    /// </summary>
    public class CustomPropertyId : ExtendedPropertyPath
    {
        /// <summary>
        /// Written in decimal in the PropertyId attribute. It is 0 when the parameterless
        /// constructor is used and Id is never set.
        /// </summary>
        private int id;
        private string set;
        private MapiPropertyType type;

        /// <summary>
        /// Initializes a new instance of the CustomPropertyId class with the specified parameters.
        /// </summary>
        /// <param name="id">The ID of the property (e.g., 1234)</param>
        /// <param name="set">The GUID of the property set.</param>
        /// <param name="type">The type of the MAPI property.</param>
        public CustomPropertyId(int id, string set, MapiPropertyType type)
        {
            this.id = id;
            this.set = set;
            this.type = type;
        }

        /// <summary>
        /// Determines whether the specified ExtendedPropertyPath instance is equal to the current ExtendedPropertyPath instance.
        /// </summary>
        /// <param name="propertyPath">The ExtendedPropertyPath instance to compare to the current ExtendedPropertyPath instance</param>
        public override bool IsEqual(ExtendedPropertyPath propertyPath)
        {
            if (propertyPath is CustomPropertyId)
            {
                CustomPropertyId newPropertyPath = (CustomPropertyId)propertyPath;

                // The server may write the GUID in another case than the caller did.
                if (newPropertyPath.Id == this.id && string.Equals(newPropertyPath.Set, this.set, System.StringComparison.OrdinalIgnoreCase) && newPropertyPath.Type == this.type)
                {
                    return true;
                }
            } 

            return false;
        }

        /// <summary>
        /// Returns the string that represents the current CustomPropertyId instance.
        /// </summary>
        public override string ToString()
        {
            return "<t:ExtendedFieldURI PropertySetId=\"" + Util.EncodeEscapeCharacters(set) + "\" PropertyId=\"" + id.ToString() + "\" PropertyType=\"" + EnumUtil.ParseMapiPropertyType(type) + "\"/>";
        }

        /// <summary>
        /// The ID of the property (e.g., 1234)
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        /// <summary>
        /// The GUID of the property set.
        /// </summary>
        public string Set
        {
            get
            {
                return set;
            }

            set
            {
                set = value;
            }
        } 

        /// <summary>
        /// The type of the MAPI property.
        /// </summary>
        public MapiPropertyType Type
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
    }
}
