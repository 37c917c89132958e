using System;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a restriction that determines whether the value of a property in the first item is less than the value of a corresponding property in the second item.
	/// </summary>
	public class IsLessThan : Restriction
	{
		private string leftValue;
		private string rightValue;

		/// <summary>
		/// Initializes a new instance of the IsLessThan class with the given property and Int64 value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">Int64 value.</param>
		public IsLessThan(PropertyPath propertyPath, long value) : this(propertyPath, value.ToString())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThan class with the given property and double value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">double value.</param>
		public IsLessThan(PropertyPath propertyPath, double value) : this(propertyPath, value.ToString(CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThan class with the given property and boolean value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">boolean value.</param>
		public IsLessThan(PropertyPath propertyPath, bool value) : this(propertyPath, value.ToString().ToLower())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThan class with the given property and DateTime value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">DateTime value.</param>
		public IsLessThan(PropertyPath propertyPath, DateTime value) : this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThan class with the given PropertyPath and value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">string value.</param>
		public IsLessThan(PropertyPath propertyPath, string value)
		{
			if(propertyPath != null && value != null)
			{
				// Null input leaves the restriction empty, and it serializes to an empty string.
				leftValue = propertyPath.ToString();
				// Booleans arrive lower-cased, so true is written as "true" and not as "True".
				rightValue = "<t:Constant Value=\"" + Util.EncodeEscapeCharacters(value) + "\"/>";
			}
		}

		/// <summary>
		/// Initializes a new instance of the IsLessThan class with the given PropertyPaths.
		/// </summary>
		/// <param name="propertyPath1">PropertyPath value.</param>
		/// <param name="propertyPath2">PropertyPath value.</param>
		public IsLessThan(PropertyPath propertyPath1, PropertyPath propertyPath2)
		{
			if(propertyPath1 != null && propertyPath2 != null)
			{
				leftValue = propertyPath1.ToString();
				// Two-property comparison; the right side is the second path's markup itself.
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

			// An empty string is returned if the constructor did not set both sides.
			if(leftValue != null && rightValue != null)
			{
				val += "<t:IsLessThan>";
				val += leftValue;
				// The left operand must come first; otherwise the less-than would test the other
				// way round.
				val += "<t:FieldURIOrConstant>";
				val += rightValue;
				val += "</t:FieldURIOrConstant>";
				val += "</t:IsLessThan>";
			}

			return val;
		}
	}
}
