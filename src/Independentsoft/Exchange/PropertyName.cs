/*
 * Identifies an extended property by a name within a standard property set plus a MAPI type, and
 * writes it as an ExtendedFieldURI element with DistinguishedPropertySetId, PropertyName and
 * PropertyType attributes. The set defaults to PublicStrings and the type to String whenever a
 * constructor leaves them out. IsEqual matches another PropertyName whose name agrees ignoring
 * case and whose set and type are identical.
 */
namespace Independentsoft.Exchange
{
    /// <summary>
    /// A class that represents a property ID that contains the property ID as a name.
    /// </summary>
    public class PropertyName : ExtendedPropertyPath
    {
        /// <summary>
        /// Null until a constructor or the setter assigns it. A null name never compares equal, not
        /// even to another null name.
        /// </summary>
        private string name;
        /// <summary>
        /// The set and type defaults apply to the parameterless and one-argument constructors.
        /// </summary>
        private StandardPropertySet set = StandardPropertySet.PublicStrings;
        private MapiPropertyType type = MapiPropertyType.String;

        /// <summary>
        /// Initializes a new instance of the PropertyName class.
        /// </summary>
        public PropertyName()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyName class with the specified parameters.
        /// </summary>
        /// <param name="name">The name of the property</param>
        public PropertyName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Initializes a new instance of the PropertyName class with the specified parameters.
        /// </summary>
        /// <param name="name">The name of the property</param>
        /// <param name="set">A known property set ID.</param>
        public PropertyName(string name, StandardPropertySet set)
        {
            this.name = name;
            this.set = set;
        }

        /// <summary>
        /// Initializes a new instance of the PropertyName class with the specified parameters.
        /// </summary>
        /// <param name="name">The name of the property</param>
        /// <param name="set">A known property set ID.</param>
        /// <param name="type">The type of the MAPI property.</param>
        public PropertyName(string name, StandardPropertySet set, MapiPropertyType type)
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
            // A PropertyId or PropertyTag path never matches here, even when it refers to the same
            // property on the server.
            if (propertyPath is PropertyName)
            {
                PropertyName newPropertyPath = (PropertyName)propertyPath;

                // Both names are lower-cased with the current culture before comparing, so "Color"
                // and "color" match. Set and type must still agree exactly.
                if (newPropertyPath.Name != null && name != null && newPropertyPath.Name.ToLower() == name.ToLower() && newPropertyPath.Set == this.set && newPropertyPath.Type == this.type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the string that represents the current PropertyName instance.
        /// </summary>
        public override string ToString()
        {
            // Only the name goes through Util.EncodeEscapeCharacters, because it is the one
            // caller-supplied string. The set and type text comes from EnumUtil.
            return "<t:ExtendedFieldURI DistinguishedPropertySetId=\"" + EnumUtil.ParseStandardPropertySet(set) + "\" PropertyName=\"" + Util.EncodeEscapeCharacters(name) + "\" PropertyType=\"" + EnumUtil.ParseMapiPropertyType(type) + "\"/>";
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
        /// A known property set ID.
        /// </summary>
        public StandardPropertySet Set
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
