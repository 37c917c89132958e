/*
 * Extension helpers that turn booleans, hashes, time spans, integers, GUIDs and byte arrays into
 * text, and narrow unsigned integers to int. Most of them are stateless one-step conversions. The
 * boolean and SHA-1 calls hand their work to shared utility classes. The unsigned conversions call
 * their own overloads to convert the minimum value.
 */
using System;
using System.Text;

namespace Evtalor.Common
{
    public static class SystemExtensions
    {
        public static string Serialise(this bool value, BooleanSerialisationMode mode = BooleanSerialisationMode.Default)
        {
            return SerialisationUtilities.SerialiseBoolean(value, mode);
        }

        public static byte[] GenerateSha1Hash(this byte[] bytes)
        {
            return ChecksumUtilities.GenerateSha1Hash(bytes);
        }

        public static string GenerateFormattedSha1Hash(this byte[] bytes, bool reverse = false)
        {
            // The bytes are hashed first, and the digest is then formatted, with reverse passed
            // straight through to the formatter.
            var hash = bytes.GenerateSha1Hash();
            return ChecksumUtilities.FormatBytesFromSHA1(hash, reverse);
        }

        public static string Format(this TimeSpan ts)
        {
            // Whole hours come from TotalHours, so days fold into the hours field: 1 day, 2 hours,
            // 3 minutes and 4 seconds gives "26:03:04".
            return string.Format("{0:00}:{1:00}:{2:00}", (long)ts.TotalHours, ts.Minutes, ts.Seconds);
        }

        public static string FormatInEnglish(this TimeSpan ts)
        {
            // Each part is singular at 1, plural above 1 and absent at 0 or below. Milliseconds
            // are ignored, so a span under one second yields an empty string.
            string strDays = null;
            if (ts.Days == 1)
                strDays = "1 day";
            else if (ts.Days > 1)
                strDays = $"{ts.Days} days";

            string strHours = null;
            if (ts.Hours == 1)
                strHours = "1 hour";
            else if (ts.Hours > 1)
                strHours = $"{ts.Hours} hours";

            string strMinutes = null;
            if (ts.Minutes == 1)
                strMinutes = "1 minute";
            else if (ts.Minutes > 1)
                strMinutes = $"{ts.Minutes} minutes";

            string strSeconds = null;
            if (ts.Seconds == 1)
                strSeconds = "1 second";
            else if (ts.Seconds > 1)
                strSeconds = $"{ts.Seconds} seconds";

            var result = new StringBuilder();

            if (strDays != null)
                result.Append(strDays);

            if (strHours != null)
                result.AppendIfNotEmpty(", ").Append(strHours);

            if (strMinutes != null)
                result.AppendIfNotEmpty(", ").Append(strMinutes);

            if (strSeconds != null)
                result.AppendIfNotEmpty(", ").Append(strSeconds);

            return result.ToString();
        }

        public static int AsInt32(this ushort value, ushort minimumValue = 0)
        {
            var result = Convert.ToInt32(value);

            if (minimumValue > 0)
            {
                // ReSharper disable once RedundantCast
                var min = AsInt32(minimumValue, (ushort)0);
                // The minimum works as a floor, so value 3 with minimum 10 returns 10.
                return Math.Max(result, min);
            }

            return result;
        }

        public static int AsInt32(this uint value, uint minimumValue = 0)
        {
            // Values above int.MaxValue are clamped instead of overflowing, so 3000000000 returns
            // 2147483647. The minimum is converted the same way.
            if (value > int.MaxValue)
                return int.MaxValue;

            var result = Convert.ToInt32(value);

            if (minimumValue != 0)
            {
                var min = AsInt32(minimumValue);
                return Math.Max(result, min);
            }

            return result;
        }

        public static string FormatInEnglish(this int value)
        {
            var culture = FormattingHelpers.GetEnglishCultureInfo();
            // The format adds digit grouping and drops decimals, and the separator comes from the
            // returned culture.
            return value.ToString("#,##0", culture);
        }

        public static string ToOctetString(this Guid identifier, char? prefix = '\\')
        {
            var bytes = identifier.ToByteArray();
            return ToOctetString(bytes, prefix);
        }

        public static string ToOctetString(this byte[] bytes, char? prefix = '\\')
        {
            // The capacity allows three characters per byte: one prefix and two hex digits.
            var result = new StringBuilder(bytes.Length * 3);

            foreach (var value in bytes)
            {
                if (prefix.HasValue)
                    result.Append(prefix);

                // Bytes 0x0A and 0xFF give \0A\FF with the default prefix, or 0AFF when prefix is
                // null.
                result.Append(value.ToString("X2"));
            }

            return result.ToString();
        }
    }
}
