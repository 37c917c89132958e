using System;
using System.Collections.Generic;
using System.Globalization;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Compares the results of multiple logical outcomes and returns a value.
    /// </summary>
    public class And : Restriction
    {
        private string leftValue;
        private string rightValue;
        /// <summary>
        /// The multi-restriction constructors add only non-null arguments, in argument order.
        /// Passing all nulls leaves the list empty.
        /// </summary>
        private IList<Restriction> restrictions = new List<Restriction>();


        /// <summary>
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="propertyPath">A property path object to represent the left value expression.</param>
        /// <param name="value">An integer value to represent the right value expression.</param>
        public And(PropertyPath propertyPath, long value) : this(propertyPath, value.ToString())
        {

        }


        /// <summary>
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="propertyPath">A property path object to represent the left value expression.</param>
        /// <param name="value">A double precision floating point value to represent the right value expression.</param>
        public And(PropertyPath propertyPath, double value) : this(propertyPath, value.ToString(CultureInfo.InvariantCulture))
        {

        }


        /// <summary>
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="propertyPath">A property path object to represent the left value expression.</param>
        /// <param name="value">A boolean value to represent the right value expression.</param>
        public And(PropertyPath propertyPath, bool value) : this(propertyPath, value.ToString().ToLower())
        {

        }


        /// <summary>
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="propertyPath">A property path object to represent the left value expression.</param>
        /// <param name="value">A DateTime value to represent the right value expression.</param>
        public And(PropertyPath propertyPath, DateTime value) : this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture))
        {

        }


        /// <summary>
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="propertyPath">A property path object to represent the left value expression.</param>
        /// <param name="value">A string value to represent the right value expression.</param>
        public And(PropertyPath propertyPath, string value)
        {
            // If either argument is null, both values stay null. ToString then produces an empty
            // string unless restrictions were added.
            if (propertyPath != null && value != null)
            {
                leftValue = propertyPath.ToString();
                // The value is escaped because it sits inside a double-quoted attribute. ToString
                // wraps this Constant element in FieldURIOrConstant.
                rightValue = "<t:Constant Value=\"" + Util.EncodeEscapeCharacters(value) + "\"/>";
            }
        }


        /// <summary>
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="propertyPath1">A property path object to represent the left value expression.</param>
        /// <param name="propertyPath2">A property path object to represent the right value expression.</param>
        public And(PropertyPath propertyPath1, PropertyPath propertyPath2)
        {
            if (propertyPath1 != null && propertyPath2 != null)
            {
                leftValue = propertyPath1.ToString();
                // The right side is the second property path's own XML rather than a Constant
                // element. ToString still wraps it in FieldURIOrConstant.
                rightValue = propertyPath2.ToString();
            }
        }


        /// <summary>
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="restriction1">The first search restriction to compare.</param>
        /// <param name="restriction2">The second search restriction to compare.</param>
        public And(Restriction restriction1, Restriction restriction2)
        {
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
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="restriction1">The first search restriction to compare.</param>
        /// <param name="restriction2">The second search restriction to compare.</param>
        /// <param name="restriction3">The third search restriction to compare.</param>
        public And(Restriction restriction1, Restriction restriction2, Restriction restriction3)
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
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="restriction1">The first search restriction to compare.</param>
        /// <param name="restriction2">The second search restriction to compare.</param>
        /// <param name="restriction3">The third search restriction to compare.</param>
        /// <param name="restriction4">The fourth search restriction to compare.</param>
        public And(Restriction restriction1, Restriction restriction2, Restriction restriction3, Restriction restriction4)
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
        /// Initializes a new instance of the And class.
        /// </summary>
        /// <param name="restrictions">A collection of search restrictions to compare.</param>
        public And(IList<Restriction> restrictions)
        {
            // The caller's list is stored as given, not copied. Items added to or removed from it
            // later are reflected when ToString runs.
            this.restrictions = restrictions;
        }


        /// <summary>
        /// Returns a string that represents the current And object.
        /// </summary>
        public override string ToString()
        {
            string xml = "";

            // Child restrictions take precedence. When the list holds any, the property-path pair
            // is not written even if it is set. When neither the list nor both values are set, the
            // result is an empty string, not an empty And element.
            if (restrictions.Count > 0)
            {
                xml += "<t:And>";

                for (int i = 0; i < restrictions.Count; i++)
                {
                    // Null entries are skipped. A list passed to the list constructor can still
                    // contain them, because that constructor adds no null filtering.
                    if (restrictions[i] != null)
                    {
                        xml += restrictions[i].ToString();
                    }
                }

                xml += "</t:And>";
            }
            else if (leftValue != null && rightValue != null)
            {
                xml += "<t:And>";

                xml += leftValue;

                xml += "<t:FieldURIOrConstant>";
                xml += rightValue;
                xml += "</t:FieldURIOrConstant>";

                xml += "</t:And>";
            }

            return xml;
        }
    }
}
