/*
 * Identifies an extended property by a 16-bit property tag plus a MAPI type, and writes it as an
 * ExtendedFieldURI element with a hexadecimal PropertyTag attribute. It is built either from a
 * full 32-bit tag or from the identifier and type given separately. When built from a full tag,
 * the upper 16 bits become the identifier and Util.GetMapiPropertyType works out the type from the
 * whole value. IsEqual compares identifier and type.
 */
using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A class representing an extended MAPI property tag that represents a half-byte in the 65,535 property ID range.
    /// </summary>
    public class PropertyTag : ExtendedPropertyPath
    {
        /// <summary>
        /// When built from a full tag, this holds only that tag's upper 16 bits, not the combined
        /// value.
        /// </summary>
        private int tag;
        private MapiPropertyType type = MapiPropertyType.String;

        /// <summary>
        /// Initializes a new instance of the PropertyTag class.
        /// </summary>
        public PropertyTag()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyTag class with the specified parameters.
        /// </summary>
        /// <param name="tag">The property tag.</param>
        public PropertyTag(Int64 tag)
        {
            // The mask keeps bits 16 to 31 and drops everything above bit 31, then the shift moves
            // them down. For example, 0x12340003 gives 0x1234. The low 16 bits are not kept in
            // this field and are used only by Util.GetMapiPropertyType.
            this.tag = (int)((tag & 0xFFFF0000) >> 16);
            this.type = Util.GetMapiPropertyType(tag);
        }

        /// <summary>
        /// Initializes a new instance of the PropertyTag class with the specified parameters.
        /// </summary>
        /// <param name="tag">The property tag.</param>
        /// <param name="type">The type of the MAPI property.</param>
        public PropertyTag(int tag, MapiPropertyType type)
        {
            this.tag = tag;
            this.type = type;
        }

        /// <summary>
        /// Determines whether the specified ExtendedPropertyPath instance is equal to the current ExtendedPropertyPath instance.
        /// </summary>
        /// <param name="propertyPath">The ExtendedPropertyPath instance to compare to the current ExtendedPropertyPath instance</param>
        public override bool IsEqual(ExtendedPropertyPath propertyPath)
        {
            if (propertyPath is PropertyTag)
            {
                PropertyTag newPropertyPath = (PropertyTag)propertyPath;

                // Both parts must match, so the same identifier with two different types compares
                // unequal. A PropertyId or PropertyName path never matches.
                if (newPropertyPath.Tag == this.tag && newPropertyPath.Type == this.type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the string that represents the current PropertyTag instance.
        /// </summary>
        public override string ToString()
        {
            // X4 pads to at least four upper-case hex digits, so identifier 0x37 prints as
            // "0x0037". Values above 0xFFFF, possible only through the two-argument constructor or
            // the setter, print with more digits.
            return "<t:ExtendedFieldURI PropertyTag=\"0x" + tag.ToString("X4") + "\" PropertyType=\"" + EnumUtil.ParseMapiPropertyType(type) + "\" />";
        }

        /// <summary>
        /// The property tag.
        /// </summary>
        public int Tag
        {
            get
            {
                return tag;
            }

            set
            {
                tag = value;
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
