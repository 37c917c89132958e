/*
 * Enum names are resolved through the shared SerialisableEnumManager lookup, always with
 * undecorated values supported. Every generic enum reader goes through the non-generic
 * DeserialiseEnumValue, and the readers differ only in whether an unknown name throws or yields a
 * default. Reading trims its input and accepts several spellings, while writing uses one fixed
 * form.
 */
using System;
using System.Globalization;

namespace Evtalor.Common
{
    /// <summary>
    /// Converts booleans, dates and enumerated values (through their <see cref="SerialisableEnumAttribute"/> names) to and from strings.
    /// </summary>
    public static class SerialisationUtilities
    {
        /// <summary>
        /// Round-trip pattern: seven fractional digits keep full tick precision, and K writes Z for
        /// UTC, the offset for local and nothing for unspecified, so DeserialiseDateTime can
        /// recover the kind.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffffffK";

        public static string SerialiseBoolean(bool value, BooleanSerialisationMode mode)
        {
            switch (mode)
            {
                case BooleanSerialisationMode.Framework:
                case BooleanSerialisationMode.TrueAndFalseValues:
                    return value ? "True" : "False";
                case BooleanSerialisationMode.AsWord:
                case BooleanSerialisationMode.Attribute:
                    return value ? "true" : "false";
                case BooleanSerialisationMode.YesNo:
                    return value ? "Yes" : "No";
                // Any mode not named above writes 1 or 0.
                default:
                    return value ? "1" : "0";
            }
        }

        public static bool DeserialiseBoolean(string value, bool defaultValue)
        {
            // Null input falls to the default, and other input is trimmed and lower-cased first,
            // so " YES " reads as true; -1 also counts as true.
            switch (value?.Trim().ToLowerInvariant())
            {
                case "1": case "true": case "yes": case "y": case "on": case "-1":
                    return true;
                case "0": case "false": case "no": case "n": case "off":
                    return false;
                default:
                    return defaultValue;
            }
        }

        public static string SerialiseDateTime(DateTime value)
        {
            return value.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime DeserialiseDateTime(string value, DateTimeKind kind, DateTime defaultValue)
        {
            // Empty or unparsable text returns the default without throwing; RoundtripKind keeps
            // the kind the text carries, so Z gives Utc and an offset gives Local.
            if (string.IsNullOrWhiteSpace(value)
                || !DateTime.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var result))
                return defaultValue;

            // Only Utc and Local are converted into each other: asking for Utc with text
            // 10:00+02:00 gives 08:00 UTC. Any other mismatch, such as Unspecified text, keeps the
            // clock time and only relabels the kind.
            if (kind == DateTimeKind.Utc && result.Kind == DateTimeKind.Local) return result.ToUniversalTime();
            if (kind == DateTimeKind.Local && result.Kind == DateTimeKind.Utc) return result.ToLocalTime();
            return result.Kind == kind ? result : DateTime.SpecifyKind(result, kind);
        }

        public static string SerialiseEnumValue(Enum value, bool useAlternate = false)
        {
            var lookup = SerialisableEnumManager.Instance.GetLookupFor(value.GetType(), true);
            // The alternate name is tried only when it is asked for, then the main name, then a
            // flags combination, and last the enum's own ToString name.
            if (useAlternate && lookup.TryGetAlternateValue(value, out var alternate))
                return alternate;
            if (lookup.TryGetMainValue(value, out var main))
                return main;
            if (lookup.TryGetFlagsValue(value, useAlternate, out var flags))
                return flags;
            return value.ToString();
        }

        public static TEnum DeserialiseEnumValue<TEnum>(string value) where TEnum : Enum
        {
            return (TEnum)DeserialiseEnumValue(typeof(TEnum), value, null, true);
        }

        public static TEnum DeserialiseEnumValue<TEnum>(string value, TEnum defaultValue) where TEnum : Enum
        {
            return (TEnum)DeserialiseEnumValue(typeof(TEnum), value, defaultValue, false);
        }

        public static TEnum DeserialiseEnumValueCaseInsensitive<TEnum>(string value, TEnum defaultValue) where TEnum : Enum
        {
            // The exact lookup runs with no default and no throw, so null here means there was no
            // exact match.
            var result = DeserialiseEnumValue(typeof(TEnum), value, null, false);
            if (result != null)
                return (TEnum)result;

            // No exact match: compare every serialised name (main and alternate) ignoring case.
            foreach (TEnum candidate in Enum.GetValues(typeof(TEnum)))
            {
                // With no alternate name, the second call returns the main name, so such a value
                // is compared against its main name twice.
                if (string.Equals(SerialiseEnumValue(candidate), value?.Trim(), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(SerialiseEnumValue(candidate, true), value?.Trim(), StringComparison.OrdinalIgnoreCase))
                    return candidate;
            }
            return defaultValue;
        }

        /// <summary>Reads an enumerated value from its serialised name; the default (or an exception) when the name is not known.</summary>
        public static object DeserialiseEnumValue(Type enumType, string value, object defaultIfMissing, bool throwIfMissing)
        {
            var lookup = SerialisableEnumManager.Instance.GetLookupFor(enumType, true);
            // A null value skips the lookup and counts as unknown, and any other value is trimmed
            // first.
            if (value != null && lookup.TryReverseLookup(value.Trim(), out Enum result))
                return result;

            if (throwIfMissing)
                throw new ArgumentException($"'{value}' is not a serialised value of {enumType.Name}", nameof(value));
            return defaultIfMissing;
        }
    }
}
