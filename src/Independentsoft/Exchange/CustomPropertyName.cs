/*
 * Identifies an extended property by a name within a property set given by its GUID plus a MAPI
 * type, and writes it as an ExtendedFieldURI element with PropertySetId, PropertyName and
 * PropertyType attributes. IsEqual matches another CustomPropertyName whose name agrees ignoring
 * case and whose set GUID (ignoring case) and type are identical.
 */
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a named property in a property set given by its GUID.
    /// </summary>
    public class CustomPropertyName : ExtendedPropertyPath
    {
        /// <summary>
        /// Null until a constructor or the setter assigns it. A null name never compares equal, not
        /// even to another null name.
        /// </summary>
        private string name;
        private string set;
        private MapiPropertyType type;

        /// <summary>
        /// Initializes a new instance of the CustomPropertyName class with the specified parameters.
        /// </summary>
        /// <param name="name">The name of the property</param>
        /// <param name="set">The GUID of the property set.</param>
        /// <param name="type">The type of the MAPI property.</param>
        public CustomPropertyName(string name, string set, MapiPropertyType type)
        {
            this.name = name;
            this.set = set;
            this.type = type;
        }

        /// <summary>
        /// Determines whether the specified ExtendedPropertyPath instance is equal to the current ExtendedPropertyPath instance.
        /// </summary>
        /// <param name="propertyPath">The ExtendedPropertyPath instance to compare to the current ExtendedPropertyPath instance</param>
        public override bool IsEqual(ExtendedPropertyPath propertyPath)
        {
            if (propertyPath is CustomPropertyName)
            {
                CustomPropertyName newPropertyPath = (CustomPropertyName)propertyPath;

                // The server may write the GUID in another case than the caller did.
                if (newPropertyPath.Name != null && name != null && newPropertyPath.Name.ToLower() == name.ToLower() && string.Equals(newPropertyPath.Set, this.set, System.StringComparison.OrdinalIgnoreCase) && newPropertyPath.Type == this.type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the string that represents the current CustomPropertyName instance.
        /// </summary>
        public override string ToString()
        {
            return "<t:ExtendedFieldURI PropertySetId=\"" + Util.EncodeEscapeCharacters(set) + "\" PropertyName=\"" + Util.EncodeEscapeCharacters(name) + "\" PropertyType=\"" + EnumUtil.ParseMapiPropertyType(type) + "\"/>";
        }


        /// <summary>
        /// The name of the property
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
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
