/*
 * Stores a JSON number as text, so the digits it was given come back unchanged, and converts to
 * int, long, float or double only when asked. Every constructor reduces its argument to that
 * string, and equality and hashing compare the string itself.
 */
using System;
using System.Globalization;

namespace Independentsoft.Json.Parser
{
	/// <summary>
	/// JSON number represents JSON number.
	/// </summary>
	public class JsonNumber : JsonValue
	{
		/// <summary>
		/// Because equality compares text, 1.0 and 1 are different numbers here even though their
		/// values are the same.
		/// </summary>
		private string value;

		/// <summary>
		/// Constructs
		/// </summary>
		/// <param name="value">int</param>
		public JsonNumber(int value)
		{
			this.value = value.ToString();
		}

		/// <summary>
		/// Constructs
		/// </summary>
		/// <param name="value">long</param>
		public JsonNumber(long value)
		{
			this.value = value.ToString();
		}

		/// <summary>
		/// Constructs
		/// </summary>
		/// <param name="value">float</param>
		public JsonNumber(float value)
		{
			this.value = value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Constructs
		/// </summary>
		/// <param name="value">double</param>
		public JsonNumber(double value)
		{
			this.value = value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Constructs
		/// </summary>
		/// <param name="value">string</param>
		public JsonNumber(string value)
		{
			// The text is kept exactly as passed, so text that is not a number surfaces only
			// later, as a FormatException from the To conversions.
			this.value = value;
		}

		/// <summary>
		/// Converts string value to int.
		/// </summary>
		public int ToInteger()
		{
			return int.Parse(value);
		}

		/// <summary>
		/// Converts string value to long.
		/// </summary>
		public long ToLong()
		{
			return long.Parse(value);
		}

		/// <summary>
		/// Converts string value to float.
		/// </summary>
		public float ToFloat()
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts string value to double.
		/// </summary>
		public double ToDouble()
		{
			return double.Parse(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts string value to string. 
		/// </summary>
		public override String ToString()
		{
			return value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override bool Equals(Object obj)
		{
			if (this == obj)
			{
				return true;
			}
			if (obj == null)
			{
				return false;
			}
			if (GetType() != obj.GetType())
			{
				return false;
			}
			JsonNumber other = (JsonNumber)obj;
			return value == other.value;
		}
	}
}
