/*
 * Holds an ordered list of JSON values and writes them back as a bracketed JSON array, leaving
 * each element's text to that element's own ToString.
 */
using System;
using System.Linq;

namespace Independentsoft.Json.Parser
{
    /// <summary>
    /// JSON array representa JSON array.
    /// </summary>
    public class JsonArray : JsonValue
    {
        /// <summary>
        /// The list is created once and handed out directly through Values, so callers add, remove
        /// and reorder elements in place, and it is never null.
        /// </summary>
        private System.Collections.Generic.IList<JsonValue> values = new System.Collections.Generic.List<JsonValue>();

        /// <summary>
        /// Constructs JsonArray object
        /// </summary>
        public JsonArray()
        {
        }

        /// <summary>
        /// Gets values collection. 
        /// </summary>
        public System.Collections.Generic.IList<JsonValue> Values
        {
            get { return values; }
        }

        /// <summary>
        /// Returns string representation of JSON array.
        /// </summary>
        public override string ToString()
        {
            String result = "";

            result += "[";
            // A comma goes between elements but never after the last one: three values print as
            // [a,b,c], and an empty list prints as [].
            for (int i = 0; i < values.Count; i++)
            {
                result += values[i].ToString();

                if (i < values.Count - 1)
                {
                    result += ",";
                }
            }
            result += "]";

            return result;
        }

        public override int GetHashCode()
        {
            int hash = 1;
            foreach (JsonValue value in values)
            {
                hash = unchecked(hash * 31 + (value == null ? 0 : value.GetHashCode()));
            }
            return hash;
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
            JsonArray other = (JsonArray)obj;
            return values.SequenceEqual(other.values);
        }
    }
}
