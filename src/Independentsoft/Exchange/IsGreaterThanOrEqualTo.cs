using System;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a restriction that determines whether the value of a property in the first item is greater than or equal to the value of a corresponding property in the second item.
	/// </summary>
	public class IsGreaterThanOrEqualTo : Restriction
	{
		private string leftValue;
		private string rightValue;

		/// <summary>
		/// Initializes a new instance of the IsGreaterThanOrEqualTo class with the given property and Int64 value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">Int64 value.</param>
		public IsGreaterThanOrEqualTo(PropertyPath propertyPath, long value) : this(propertyPath, value.ToString())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsGreaterThanOrEqualTo class with the given property and double value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">double value.</param>
		public IsGreaterThanOrEqualTo(PropertyPath propertyPath, double value) : this(propertyPath, value.ToString(CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsGreaterThanOrEqualTo class with the given property and boolean value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">boolean value.</param>
		public IsGreaterThanOrEqualTo(PropertyPath propertyPath, bool value) : this(propertyPath, value.ToString().ToLower())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsGreaterThanOrEqualTo class with the given property and DateTime value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">DateTime value.</param>
		public IsGreaterThanOrEqualTo(PropertyPath propertyPath, DateTime value) : this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsGreaterThanOrEqualTo class with the given PropertyPath and value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">string value.</param>
		public IsGreaterThanOrEqualTo(PropertyPath propertyPath, string value)
		{
			if(propertyPath != null && value != null)
			{
				// Any null argument leaves the fields unset, and ToString then yields an empty
				// string.
				leftValue = propertyPath.ToString();
				// DateTimes reach here converted to UTC with a Z suffix and milliseconds; a local
				// 10:00 at UTC+2 becomes 08:00:00.000Z. An Unspecified kind is treated as local by
				// ToUniversalTime.
				rightValue = "<t:Constant Value=\"" + Util.EncodeEscapeCharacters(value) + "\"/>";
			}
		}

		/// <summary>
		/// Initializes a new instance of the IsGreaterThanOrEqualTo class with the given PropertyPaths.
		/// </summary>
		/// <param name="propertyPath1">PropertyPath value.</param>
		/// <param name="propertyPath2">PropertyPath value.</param>
		public IsGreaterThanOrEqualTo(PropertyPath propertyPath1, PropertyPath propertyPath2)
		{
			if(propertyPath1 != null && propertyPath2 != null)
			{
				leftValue = propertyPath1.ToString();
				// The second property is inserted as raw markup rather than as a Constant value.
				rightValue = propertyPath2.ToString();
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>System.String</returns>
		public override string ToString()
		{
			string val = "";

			// An empty string is returned when construction was skipped because of null input.
			if(leftValue != null && rightValue != null)
			{
				val += "<t:IsGreaterThanOrEqualTo>";
				val += leftValue;
				// The order is left path, then FieldURIOrConstant holding the right side.
				val += "<t:FieldURIOrConstant>";
				val += rightValue;
				val += "</t:FieldURIOrConstant>";
				val += "</t:IsGreaterThanOrEqualTo>";
			}

			return val;
		}
	}
}
