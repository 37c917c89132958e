using System;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a restriction that ensures the value of a specified property is equal to a given value.
	/// </summary>
	public class IsEqualTo : Restriction
	{
		private string leftValue;
		private string rightValue;

		/// <summary>
		/// Initializes a new instance of the IsEqualTo class with the given property and Int64 value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">Int64 value.</param>
		public IsEqualTo(PropertyPath propertyPath, long value) : this(propertyPath, value.ToString())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsEqualTo class with the given property and double value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">double value.</param>
		public IsEqualTo(PropertyPath propertyPath, double value) : this(propertyPath, value.ToString(CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsEqualTo class with the given property and boolean value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">boolean value.</param>
		public IsEqualTo(PropertyPath propertyPath, bool value) : this(propertyPath, value.ToString().ToLower())
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsEqualTo class with the given property and DateTime value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">DateTime value.</param>
		public IsEqualTo(PropertyPath propertyPath, DateTime value) : this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Initializes a new instance of the IsEqualTo class with the given PropertyPath and value.
		/// </summary>
		/// <param name="propertyPath">PropertyPath value.</param>
		/// <param name="value">string value.</param>
		public IsEqualTo(PropertyPath propertyPath, string value)
		{
			if(propertyPath != null && value != null)
			{
				// If either argument is null, both fields stay null and ToString returns an empty
				// string.
				leftValue = propertyPath.ToString();
				// The value is escaped first so that quotes or angle brackets cannot break the
				// Value attribute.
				rightValue = "<t:Constant Value=\"" + Util.EncodeEscapeCharacters(value) + "\"/>";
			}
		}

		/// <summary>
		/// Initializes a new instance of the IsEqualTo class with the given PropertyPaths.
		/// </summary>
		/// <param name="propertyPath1">PropertyPath value.</param>
		/// <param name="propertyPath2">PropertyPath value.</param>
		public IsEqualTo(PropertyPath propertyPath1, PropertyPath propertyPath2)
		{
			if(propertyPath1 != null && propertyPath2 != null)
			{
				leftValue = propertyPath1.ToString();
				// Compares two properties; the second path is placed as it is, with no Constant
				// wrapper.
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

			// An instance built from null input writes nothing, so the restriction drops out of
			// the request.
			if(leftValue != null && rightValue != null)
			{
				val += "<t:IsEqualTo>";
				val += leftValue;
				// The left path goes first and the operand follows inside FieldURIOrConstant, in
				// the order the element needs.
				val += "<t:FieldURIOrConstant>";
				val += rightValue;
				val += "</t:FieldURIOrConstant>";
				val += "</t:IsEqualTo>";
			}

			return val;
		}
	}
}
