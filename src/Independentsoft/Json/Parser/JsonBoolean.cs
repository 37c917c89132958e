/*
 * Wraps one boolean that cannot change after construction, prints it as the JSON literal true or
 * false, and equals another JsonBoolean holding the same value.
 */
using System;

namespace Independentsoft.Json.Parser
{
	/// <summary>
	/// JSON boolean representa JSON boolean.
	/// </summary>
	public class JsonBoolean : JsonValue
	{
		private bool value;

		/// <summary>
		/// Constructs
		/// </summary>
		/// <param name="value">value</param>
		public JsonBoolean(bool value)
		{
			this.value = value;
		}

		/// <summary>
		/// Gets the value this object represents
		/// </summary>
		public bool Value
		{
			get { return value; }
		}

		/// <summary>
		/// Returns string representation of boolean. Outputs "true" or "false".
		/// </summary>
		public override String ToString()
		{
			return value ? "true" : "false";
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
			// Because the exact runtime types must match, an instance of a subclass never equals a
			// JsonBoolean, even when both hold the same value.
			if (GetType() != obj.GetType())
			{
				return false;
			}
			JsonBoolean other = (JsonBoolean)obj;
			return value == other.value;
		}
	}
}
