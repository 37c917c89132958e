using System;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a restriction that determines whether the value of a property in the first item is less than or equal to the value of a corresponding property in the second item.
	/// </summary>
	public class IsLessThanOrEqualTo : Restriction
	{
		private string leftValue;
		private string rightValue;

		/// <summary>
		/// Initializes a new instance of the IsLessThanOrEqualTo class with the given property and Int64 value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">Int64 value.</param>
		public IsLessThanOrEqualTo(PropertyPath propertyPath, long value) : this(propertyPath, value.ToString())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThanOrEqualTo class with the given property and double value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">double value.</param>
		public IsLessThanOrEqualTo(PropertyPath propertyPath, double value) : this(propertyPath, value.ToString(CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThanOrEqualTo class with the given property and boolean value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">boolean value.</param>
		public IsLessThanOrEqualTo(PropertyPath propertyPath, bool value) : this(propertyPath, value.ToString().ToLower())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThanOrEqualTo class with the given property and DateTime value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">DateTime value.</param>
		public IsLessThanOrEqualTo(PropertyPath propertyPath, DateTime value) : this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThanOrEqualTo class with the given PropertyPath and value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">string value.</param>
		public IsLessThanOrEqualTo(PropertyPath propertyPath, string value)
		{
			if(propertyPath != null && value != null)
			{
				// If either argument is null, no fields are set and ToString returns an empty
				// string.
				leftValue = propertyPath.ToString();
				// A long is written with the current culture's ToString, while a double always
				// uses the invariant culture.
				rightValue = "<t:Constant Value=\"" + Util.EncodeEscapeCharacters(value) + "\"/>";
			}
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThanOrEqualTo class with the given PropertyPaths.
		/// </summary>
		/// <param name="propertyPath1">PropertyPath value.</param>
		/// <param name="propertyPath2">PropertyPath value.</param>
		public IsLessThanOrEqualTo(PropertyPath propertyPath1, PropertyPath propertyPath2)
		{
			if(propertyPath1 != null && propertyPath2 != null)
			{
				leftValue = propertyPath1.ToString();
				// The right side is the second path's own markup, with no Constant element.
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

			// When construction was skipped, no element is written at all.
			if(leftValue != null && rightValue != null)
			{
				val += "<t:IsLessThanOrEqualTo>";
				val += leftValue;
				// Left path first, then the FieldURIOrConstant wrapper holding the right side.
				val += "<t:FieldURIOrConstant>";
				val += rightValue;
				val += "</t:FieldURIOrConstant>";
				val += "</t:IsLessThanOrEqualTo>";
			}

			return val;
		}
	}
}
