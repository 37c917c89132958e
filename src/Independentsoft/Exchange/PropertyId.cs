/*
 * Identifies an extended property by a numeric id within a standard property set plus a MAPI type,
 * and writes it as an ExtendedFieldURI element with DistinguishedPropertySetId, PropertyId and
 * PropertyType attributes. The set defaults to PublicStrings and the type to String, so new
 * PropertyId(1234) alone carries those two defaults. IsEqual matches only another PropertyId whose
 * id, set and type all agree.
 */
namespace Independentsoft.Exchange
{
    /// <summary>
    /// A class that represents a property ID that contains the property ID as a number.
    /// </summary>
    public class PropertyId : ExtendedPropertyPath
    {
        /// <summary>
        /// Written in decimal in the PropertyId attribute. It is 0 when the parameterless
        /// constructor is used and Id is never set.
        /// </summary>
        private int id;
        /// <summary>
        /// The set and type defaults also apply after the one-argument constructor, which only
        /// assigns id.
        /// </summary>
        private StandardPropertySet set = StandardPropertySet.PublicStrings;
        private MapiPropertyType type = MapiPropertyType.String;

        /// <summary>
        /// Initializes a new instance of the PropertyId class.
        /// </summary>
        public PropertyId()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyId class with the specified parameters.
        /// </summary>
        /// <param name="id">The ID of the property (e.g., 1234)</param>
        public PropertyId(int id)
        {
            this.id = id;
        }

        /// <summary>
        /// Initializes a new instance of the PropertyId class with the specified parameters.
        /// </summary>
        /// <param name="id">The ID of the property (e.g., 1234)</param>
        /// <param name="set">A known property set ID.</param>
        public PropertyId(int id, StandardPropertySet set)
        {
            this.id = id;
            this.set = set;
        }

        /// <summary>
        /// Initializes a new instance of the PropertyId class with the specified parameters.
        /// </summary>
        /// <param name="id">The ID of the property (e.g., 1234)</param>
        /// <param name="set">A known property set ID.</param>
        /// <param name="type">The type of the MAPI property.</param>
        public PropertyId(int id, StandardPropertySet  set, MapiPropertyType type)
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
            // A path of any other class never compares equal, even a PropertyName with the same
            // set and type. A null argument fails the type test and returns false.
            if (propertyPath is PropertyId)
            {
                PropertyId newPropertyPath = (PropertyId)propertyPath;

                // All three fields must agree. For example, two paths with id 1234 but types
                // String and Integer are unequal.
                if (newPropertyPath.Id == this.id && newPropertyPath.Set == this.set && newPropertyPath.Type == this.type)
                {
                    return true;
                }
            } 

            return false;
        }

        /// <summary>
        /// Returns the string that represents the current PropertyId instance.
        /// </summary>
        public override string ToString()
        {
            // For example, id 1234 with the defaults yields PropertyId="1234", with the set and
            // type attribute text supplied by EnumUtil. Nothing is escaped, since no part comes
            // from free text.
            return "<t:ExtendedFieldURI DistinguishedPropertySetId=\"" + EnumUtil.ParseStandardPropertySet(set) + "\" PropertyId=\"" + id.ToString() + "\" PropertyType=\"" + EnumUtil.ParseMapiPropertyType(type) + "\"/>";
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
