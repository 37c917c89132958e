/*
 * Holds a JSON object as an ordered list of named members and offers typed lookups over it.
 * GetValue is the single search that every typed getter builds on: it returns the value of the
 * first member whose name matches. Each typed getter then checks that value's runtime type,
 * converting it or falling back to a fixed default. ToString writes the members back between
 * braces, separated by commas.
 */
using System;

namespace Independentsoft.Json.Parser
{
    /// <summary>
    /// JSON object represents JSON object.
    /// </summary>
    public class JsonObject : JsonValue
    {        
        /// <summary>
        /// Members keep the order they were added in, and duplicate names are allowed; lookups only
        /// ever see the first member with a given name.
        /// </summary>
        private System.Collections.Generic.IList<Member> members = new System.Collections.Generic.List<Member>();

        /// <summary>
        /// Constructs JsonObject object
        /// </summary>
        public JsonObject()
        {
        }

        /// <summary>
        /// Gets members collection.
        /// </summary>
        public System.Collections.Generic.IList<Member> Members
        {
            get { return members; }
        }

        /// <summary>
        /// Gets double value of certain member. If member type is not double - default double value is returned.
        /// </summary>
        /// <param name="name">member name</param>
        public double GetDoubleValue(string name)
        {
            // The is check is also false for null, so a missing member and a member that is not a
            // number both end at the default below.
            JsonValue node = GetValue(name);

            if (node != null && node is JsonNumber)
            {
                return ((JsonNumber)node).ToDouble();
            }


            // Double.MinValue is the most negative double, not zero, so callers compare against it
            // to tell a missing or non-numeric member from a real value.
            return Double.MinValue;
        }

        /// <summary>
        /// Gets float value of certain member. If member type is not float - default float value is returned.
        /// </summary>
        /// <param name="name">member name</param>
        public float GetFloatValue(string name)
        {
            JsonValue node = GetValue(name);

            if (node != null && node is JsonNumber)
            {
                return ((JsonNumber)node).ToFloat();
            }


            return float.MinValue;
        }

        /// <summary>
        /// Gets long value of certain member. If member type is not long - default long value is returned.
        /// </summary>
        /// <param name="name">member name</param>
        public long GetLongValue(string name)
        {
            JsonValue node = GetValue(name);

            if (node != null && node is JsonNumber)
            {
                return ((JsonNumber)node).ToLong();
            }


            return long.MinValue;
        }

        /// <summary>
        /// Gets int value of certain member. If member type is not int - default int value is returned.
        /// </summary>
        /// <param name="name">member name</param>
        public int GetIntValue(string name)
        {
            JsonValue node = GetValue(name);

            if (node != null && node is JsonNumber)
            {
                // An existing number that does not fit an int, such as 1.5 or 3000000000, throws
                // from ToInteger instead of returning int.MinValue.
                return ((JsonNumber)node).ToInteger();
            }


            return int.MinValue;
        }

        /// <summary>
        /// Gets string value of certain member. If member type is not string - default string value is returned
        /// </summary>
        /// <param name="name">member name</param>
        public string GetStringValue(string name)
        {
            JsonValue node = GetValue(name);

            if (node != null && node is JsonString)
            {
                // Only a JsonString qualifies; a member holding the number 5 gives null here, not
                // the text 5.
                return ((JsonString)node).Value;
            }


            return null;
        }

        /// <summary>
        /// Gets boolean value of certain member. If member type is not boolean - false is returned. 
        /// </summary>
        /// <param name="name">member name</param>
        public bool GetBooleanValue(string name)
        {
            JsonValue node = GetValue(name);

            if (node != null && node is JsonBoolean)
            {
                return ((JsonBoolean)node).Value;
            }

            // false is both the default and a real value, so a missing member and one holding
            // false look the same; GetValue tells them apart.
            return false;
        }

        /// <summary>
        /// Gets a JsonObject object value of certain member. If member type is not JsonObject - null is returned.
        /// </summary>
        /// <param name="name">member name</param>
        public JsonObject GetObjectValue(string name)
        {
            JsonValue node = GetValue(name);

            if (node != null && node is JsonObject)
            {
                return (JsonObject)node;
            }


            return null;
        }

        /// <summary>
        /// Gets a JsonValue object value of certain member. If member type is not JsonValue - null is returned.
        /// </summary>
        /// <param name="name">member name</param>
        public JsonValue GetValue(string name)
        {
            for (int i = 0; i < members.Count; i++)
            {
                // The string == operator compares ordinally and is case-sensitive, so the name id
                // does not find a member named Id.
                if (members[i].Name == name)
                {
                    return members[i].Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a string list of certain member array value.
        /// </summary>
        /// <param name="name">member name</param>
        public System.Collections.Generic.IList<string> GetStringArrayValues(string name)
        {
            // GetArrayValues never returns null, so the loop below needs no check on the list
            // itself.
            System.Collections.Generic.IList<JsonValue> values = GetArrayValues(name);
            System.Collections.Generic.IList<string> stringValues = new System.Collections.Generic.List<string>();

            for (int i = 0; i < values.Count; i++)
            {
                // Elements that are not strings, such as numbers or nested arrays, are skipped
                // rather than converted, so ["a",1,"b"] yields just a and b.
                if (values[i] != null && values[i] is JsonString)
                {
                    JsonString jsonString = (JsonString)values[i];
                    stringValues.Add(jsonString.Value);
                }
            }

            return stringValues;
        }

        /// <summary>
        /// Gets a list of certain member array value.
        /// </summary>
        /// <param name="name">member name</param>
        public System.Collections.Generic.IList<JsonValue> GetArrayValues(string name)
        {
            JsonValue node = GetValue(name);

            if (node != null && node is JsonArray)
            {
                // The array's own Values list is returned, not a copy, so changes made through it
                // alter this object.
                return ((JsonArray)node).Values;
            }

            // A missing or non-array member yields a fresh empty list that callers can loop over
            // without a null check; adding to that list changes nothing in this object.
            return new System.Collections.Generic.List<JsonValue>();
        }

        /// <summary>
        /// Returns string representation of JSON object.
        /// </summary>
        public override String ToString()
        {
            String result = "";

            result += "{";
            // Members follow the same rule as array elements: a comma between each pair and none
            // after the last, so an object with no members prints as {}.
            for (int i = 0; i < members.Count; i++)
            {
                result += members[i].ToString();

                if (i < members.Count - 1)
                {
                    result += ",";
                }
            }
            result += "}";

            return result;
        }

        public override int GetHashCode()
        {
            int hash = 1;
            foreach (Member member in members)
            {
                hash = unchecked(31 * hash + (member != null && member.Name != null ? member.Name.GetHashCode() : 0));
                hash = unchecked(31 * hash + (member != null && member.Value != null ? member.Value.GetHashCode() : 0));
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
            JsonObject other = (JsonObject)obj;
            if (members.Count != other.members.Count)
            {
                return false;
            }
            for (int i = 0; i < members.Count; i++)
            {
                Member member = members[i];
                Member otherMember = other.members[i];
                if (member == null || otherMember == null)
                {
                    if (member != otherMember)
                    {
                        return false;
                    }
                }
                else if (member.Name != otherMember.Name || !Object.Equals(member.Value, otherMember.Value))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
