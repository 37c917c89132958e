/*
 * Helpers for joining registry key names and for turning raw registry values into typed results. A
 * failed conversion of a known kind falls back to the caller's default.
 */
using System;
using System.Globalization;

namespace Evtalor.Common
{
    /// <summary>
    /// Helpers for registry key names and values.
    /// </summary>
    public static class RegistryUtilities
    {
        /// <summary>Joins two registry key names with a single backslash (either may be empty).</summary>
        public static string Combine(string rootKeyName, string subKeyName)
        {
            // Null parts become empty, and all backslashes at the join are trimmed, e.g.
            // "Software\" and "\Vendor" give "Software\Vendor". When one side is empty, the other
            // is returned unchanged.
            var root = (rootKeyName ?? string.Empty).TrimEnd('\\');
            var sub = (subKeyName ?? string.Empty).TrimStart('\\');
            if (root.Length == 0) return sub;
            if (sub.Length == 0) return root;
            return root + "\\" + sub;
        }

        /// <summary>Converts a value read from the registry (string, int, long, byte[], string[]) to the requested type; a missing or unconvertible value gives the default.</summary>
        public static TValueType ConvertValue<TValueType>(object value, TValueType valueIfMissing)
        {
            if (value == null)
                return valueIfMissing;

            // A value that already has the requested type is returned as is, before any conversion
            // rule runs.
            if (value is TValueType typed)
                return typed;

            // Nullable targets convert to their underlying type, so int? is handled like int.
            var targetType = Nullable.GetUnderlyingType(typeof(TValueType)) ?? typeof(TValueType);
            try
            {
                if (targetType == typeof(string))
                {
                    if (value is string[] lines)
                        return (TValueType)(object)string.Join(Environment.NewLine, lines);
                    if (value is byte[] bytes)
                        return (TValueType)(object)BitConverter.ToString(bytes).Replace("-", string.Empty);
                    return (TValueType)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
                }

                if (targetType == typeof(string[]) && value is string text)
                    return (TValueType)(object)new[] { text };

                if (targetType == typeof(bool))
                {
                    if (value is string boolText)
                        return (TValueType)(object)SerialisationUtilities.DeserialiseBoolean(boolText, Convert.ToBoolean(valueIfMissing));
                    // Numeric values count as true when they are non-zero.
                    return (TValueType)(object)(Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0);
                }

                if (targetType == typeof(Version) && value is string versionText)
                    return (TValueType)(object)new Version(versionText);

                if (targetType.IsEnum)
                {
                    if (value is string enumText)
                        return (TValueType)SerialisationUtilities.DeserialiseEnumValue(targetType, enumText, valueIfMissing, false);
                    return (TValueType)Enum.ToObject(targetType, value);
                }

                return (TValueType)Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return valueIfMissing;
            }
        }
    }
}
