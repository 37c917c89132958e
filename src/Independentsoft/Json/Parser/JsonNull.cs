/*
 * Represents the JSON null literal, which always prints as the word null.
 */
using System;

namespace Independentsoft.Json.Parser
{
	/// <summary>
	/// JSON null represents null property.
	/// </summary>
	public class JsonNull : JsonValue
	{
		/// <summary>
		/// Constructs a new JSON null.
		/// </summary>
		public JsonNull()
		{
		}

		/// <summary>
		/// Returns null.
		/// </summary>
		public override String ToString()
		{
			return "null";
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(Object obj)
		{
			// Only the very same instance counts as equal, so two separately constructed JsonNull
			// objects compare unequal.
			if (this == obj)
			{
				return true;
			}

			return false;
		}
	}
}
