using System;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a search filter that is formed by combining a collection of two restrictions with a logical operation.
    /// </summary>
    public class Or : Restriction
    {
        /// <summary>
        /// leftValue and rightValue are used only when no child restrictions exist; ToString checks
        /// the list first.
        /// </summary>
        private string leftValue;
        private string rightValue;
        private IList<Restriction> restrictions = new List<Restriction>();

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of some attribute against a specified constant value to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(PropertyPath propertyPath, long value) : this(propertyPath, value.ToString())
        {
        }

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of some attribute against a specified constant value to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(PropertyPath propertyPath, double value) : this(propertyPath, value.ToString(System.Globalization.CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of some attribute against a specified constant value to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(PropertyPath propertyPath, bool value) : this(propertyPath, value.ToString().ToLower())
        {
        }

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of some attribute against a specified constant value to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(PropertyPath propertyPath, DateTime value) : this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of some attribute against a specified constant value to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(PropertyPath propertyPath, string value)
        {
            // If either argument is null both sides stay null and ToString returns an empty
            // string.
            if (propertyPath != null && value != null)
            {
                leftValue = propertyPath.ToString();
                // The constant is escaped so quotes and angle brackets in the value cannot break
                // the attribute.
                rightValue = "<t:Constant Value=\"" + Util.EncodeEscapeCharacters(value) + "\"/>";
            }
        }

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of two attributes against each other to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(PropertyPath propertyPath1, PropertyPath propertyPath2)
        {
            if (propertyPath1 != null && propertyPath2 != null)
            {
                leftValue = propertyPath1.ToString();
                rightValue = propertyPath2.ToString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of two restrictions to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(Restriction restriction1, Restriction restriction2)
        {
            // Null restrictions are dropped, so an Or of one real restriction and a null still has
            // one child.
            if (restriction1 != null)
            {
                restrictions.Add(restriction1);
            }

            if (restriction2 != null)
            {
                restrictions.Add(restriction2);
            }
        }

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of three restriction to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(Restriction restriction1, Restriction restriction2, Restriction restriction3)
        {
            if (restriction1 != null)
            {
                restrictions.Add(restriction1);
            }

            if (restriction2 != null)
            {
                restrictions.Add(restriction2);
            }

            if (restriction3 != null)
            {
                restrictions.Add(restriction3);
            }
        }

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of four restriction to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(Restriction restriction1, Restriction restriction2, Restriction restriction3, Restriction restriction4)
        {
            if (restriction1 != null)
            {
                restrictions.Add(restriction1);
            }

            if (restriction2 != null)
            {
                restrictions.Add(restriction2);
            }

            if (restriction3 != null)
            {
                restrictions.Add(restriction3);
            }

            if (restriction4 != null)
            {
                restrictions.Add(restriction4);
            }
        }

        /// <summary>
        /// Initializes a new instance of the Or class. Performs a logical OR comparison of a collection of restrictions to determine which items to include in a search, get, or copy operation.
        /// </summary>
        public Or(IList<Restriction> restrictions)
        {
            // The list is kept by reference, not copied; later changes by the caller show up in
            // the output. A null list makes ToString throw.
            this.restrictions = restrictions;
        }

        /// <summary>
        /// Returns XML data that represents this object.
        /// </summary>
        public override string ToString()
        {
            string xml = "";

            // With no children and no comparison values the result is an empty string rather than
            // an empty Or element.
            if (restrictions.Count > 0)
            {
                xml += "<t:Or>";

                for (int i = 0; i < restrictions.Count; i++)
                {
                    // Null entries can only come from a list passed to the list constructor; they
                    // are skipped here.
                    if (restrictions[i] != null)
                    {
                        xml += restrictions[i].ToString();
                    }
                }

                xml += "</t:Or>";
            }
            else if (leftValue != null && rightValue != null)
            {
                xml += "<t:Or>";
                xml += leftValue;
                xml += "<t:FieldURIOrConstant>";
                xml += rightValue;
                xml += "</t:FieldURIOrConstant>";
                xml += "</t:Or>";
            }

            return xml;
        }
    }
}
