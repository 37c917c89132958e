/*
 * Builds the XML for a negated restriction, in one of two forms. One wraps another Restriction
 * inside <t:Not>. The other pairs a property path with a constant or with a second property path
 * inside <t:FieldURIOrConstant>. The typed constructors turn their value into the text form and
 * pass it to the string constructor, and ToString puts the pieces together.
 */
using System;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a Not restriction.
	/// </summary>
    public class Not : Restriction
	{
        private string leftValue;
        private string rightValue;
        private Restriction restriction;
               
		public Not(PropertyPath propertyPath ,long value) : this(propertyPath, value.ToString())
		{
		}

		public Not(PropertyPath propertyPath ,double value) : this(propertyPath, value.ToString(CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// bool.ToString gives "True" or "False", and ToLower turns that into the "true" or "false"
		/// that XML expects.
		/// </summary>
		public Not(PropertyPath propertyPath ,bool value) : this(propertyPath, value.ToString().ToLower())
		{
		}

		/// <summary>
		/// Converts the value to UTC with millisecond precision and a trailing Z, in the invariant
		/// culture, so the result does not depend on the local time zone.
		/// </summary>
		public Not(PropertyPath propertyPath, DateTime value) : this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ",CultureInfo.InvariantCulture))
		{
		}

		public Not(PropertyPath propertyPath, string value)
        {
            // If either argument is null, both fields stay null and ToString returns an empty
            // string instead of a partial element.
            if (propertyPath != null && value != null)
            {
                leftValue = propertyPath.ToString();                
                // The value is escaped by Util.EncodeEscapeCharacters before it goes into the
                // Value attribute, so quotes or angle brackets in it cannot break the markup.
                rightValue = "<t:Constant Value=\"" + Util.EncodeEscapeCharacters(value) + "\"/>";
            }
		}

		public Not(PropertyPath propertyPath1, PropertyPath propertyPath2)
        {
            if (propertyPath1 != null && propertyPath2 != null)
            {
                leftValue = propertyPath1.ToString();
                rightValue = propertyPath2.ToString();
            }
		}

		public Not(Restriction restriction)
        {
            this.restriction = restriction;
		}

        public override string ToString()
        {
            string value = "";

            // A wrapped restriction takes precedence over the path and value form. Only the
            // restriction constructor sets this field, so in practice just one of the two forms is
            // ever filled.
            if (restriction != null)
            {
                value += "<t:Not>";
                value += restriction.ToString();
                value += "</t:Not>";                
            }           
            else if (leftValue != null && rightValue != null)
            {
                value += "<t:Not>";
                value += leftValue;
                value += "<t:FieldURIOrConstant>";
                value += rightValue;
                value += "</t:FieldURIOrConstant>";
                value += "</t:Not>";
            }

            return value;
        }
	}
}
