using System;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a restriction that ensures the value of a specified property is not equal to a given value. 
	/// </summary>
	public class IsNotEqualTo : Restriction
	{
		private string leftValue;
		private string rightValue;

		/// <summary>
		/// Initializes a new instance of the IsNotEqualTo class with the given property and Int64 value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">Int64 value.</param>
		public IsNotEqualTo(PropertyPath propertyPath, long value) : this(propertyPath, value.ToString())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsNotEqualTo class with the given property and double value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">double value.</param>
		public IsNotEqualTo(PropertyPath propertyPath, double value) : this(propertyPath, value.ToString(CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsNotEqualTo class with the given property and boolean value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">boolean value.</param>
		public IsNotEqualTo(PropertyPath propertyPath, bool value) : this(propertyPath, value.ToString().ToLower())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsNotEqualTo class with the given property and DateTime value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">DateTime value.</param>
		public IsNotEqualTo(PropertyPath propertyPath, DateTime value) : this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsNotEqualTo class with the given PropertyPath and value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">string value.</param>
		public IsNotEqualTo(PropertyPath propertyPath, string value)
		{
			if(propertyPath != null && value != null)
			{
				// Null input leaves both fields null, so the restriction serializes to an empty
				// string.
				leftValue = propertyPath.ToString();
				// The value is escaped before being quoted into the Value attribute, so its quotes
				// and brackets stay inside it.
				rightValue = "<t:Constant Value=\"" + Util.EncodeEscapeCharacters(value) + "\"/>";
			}
		}

		/// <summary>
		/// Initializes a new instance of the IsNotEqualTo class with the given PropertyPaths.
		/// </summary>
		/// <param name="propertyPath1">PropertyPath value.</param>
		/// <param name="propertyPath2">PropertyPath value.</param>
		public IsNotEqualTo(PropertyPath propertyPath1, PropertyPath propertyPath2)
		{
			if(propertyPath1 != null && propertyPath2 != null)
			{
				leftValue = propertyPath1.ToString();
				// Compares two properties by placing the second path's markup directly.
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

			// With unset fields the output is empty instead of a partial element.
			if(leftValue != null && rightValue != null)
			{
				val += "<t:IsNotEqualTo>";
				val += leftValue;
				// Left operand before the wrapped right operand, in the same layout as the other
				// comparisons.
				val += "<t:FieldURIOrConstant>";
				val += rightValue;
				val += "</t:FieldURIOrConstant>";
				val += "</t:IsNotEqualTo>";
			}

			return val;
		}
	}
}
