/*
 * Wraps one string that cannot change after construction, prints it as a quoted JSON string, and
 * equals another JsonString holding the same value.
 */
using System;

namespace Independentsoft.Json.Parser
{
	/// <summary>
	/// JSON string represents a JSON string.
	/// </summary>
	public class JsonString : JsonValue
	{
		private string value;

		/// <summary>
		/// Constructs
		/// </summary>
		/// <param name="value">value</param>
		public JsonString(string value)
		{
			this.value = value;
		}

		/// <summary>
		/// Gets the value this object represents
		/// </summary>
		public string Value
		{
			get { return value; }
		}

		/// <summary>
		/// Returns the string in JSON form, quoted, with quotes, backslashes and control characters escaped.
		/// </summary>
		public override String ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder("\"");

			foreach (char c in value)
			{
				if (c == '"' || c == '\\') builder.Append('\\').Append(c);
				else if (c < ' ') builder.Append("\\u").Append(((int)c).ToString("x4"));
				else builder.Append(c);
			}

			return builder.Append('"').ToString();
		}

		public override int GetHashCode()
		{
			return value == null ? 0 : value.GetHashCode();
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
			// Because the exact runtime types must match, an instance of a subclass never equals a
			// JsonString, even when both hold the same value.
			if (GetType() != obj.GetType())
			{
				return false;
			}
			JsonString other = (JsonString)obj;
			return value == other.value;
		}
	}
}
