using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Evtalor.Common;

namespace System
{
	public static partial class StringExtensions
	{
		public static bool Equals(this string str, string other, CharComparison comparison, CultureInfo? culture = null)
		{
			Guard.NotNull(str);

			bool result = false;
			bool ignoreCase = comparison == CharComparison.CaseInsensitive || comparison == CharComparison.OrdinalIgnoreCase;

			if (str.Equals(other))
			{
				result = true;
			}
			else if (str.Length == other.Length && ignoreCase)
			{
				result = true;
				for (int i = 0; i < str.Length && result; i++)
				{
					char mine = str[i];
					char theirs = other[i];
					result = CharExtensions.Equals(mine, theirs, comparison, culture);
				}
			}

			return result;
		}

		public static TEnumType Deserialise<TEnumType>(this string str) where TEnumType : Enum
		{
			return SerialisationUtilities.DeserialiseEnumValue<TEnumType>(str);
		}

		public static TEnumType Deserialise<TEnumType>(this string str, TEnumType defaultValue) where TEnumType : Enum
		{
			return SerialisationUtilities.DeserialiseEnumValue<TEnumType>(str, defaultValue);
		}

		public static TEnumType DeserialiseCaseInsensitive<TEnumType>(this string str, TEnumType defaultValue) where TEnumType : Enum
		{
			return SerialisationUtilities.DeserialiseEnumValueCaseInsensitive<TEnumType>(str, defaultValue);
		}

		public static DateTime DeserialiseToDateTime(this string str, DateTimeKind kind)
		{
			return SerialisationUtilities.DeserialiseDateTime(str, kind, DateTime.MinValue);
		}

		public static DateTime DeserialiseToDateTime(this string str, DateTimeKind kind, DateTime defaultValue)
		{
			return SerialisationUtilities.DeserialiseDateTime(str, kind, defaultValue);
		}

		public static bool DeserialiseToBoolean(this string str, bool defaultValue = false)
		{
			return SerialisationUtilities.DeserialiseBoolean(str, defaultValue);
		}

		/// <summary>
		/// Gets the indices within a string at which a specific <see cref="char">character</see> occurs
		/// </summary>
		/// <param name="str">The <see cref="string">string</see> to check</param>
		/// <param name="c">The character to find</param>
		/// <returns>The indices at which the character exists within the string, or an empty list if the character does not exist within the string</returns>
		public static IList<int> GetIndexicesOf(this string str, char c)
		{
			List<int> indicies = new List<int>();

			int index = str.IndexOf(c);
			while (index != -1)
			{
				indicies.Add(index);

				index = str.IndexOf(c, index + 1);
			}

			return indicies;
		}

		/// <summary>
		/// Convenience method to determine whether a <see cref="String"/> includes characters only the 7bit ascii character set
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		// http://en.wikipedia.org/wiki/ASCII
		public static bool Contains7BitCharactersOnly(this string str)
		{
			return str.All(c => c <= 0x7F);
		}

		/// <summary>
		/// Convenience method to determine whether a <see cref="String"/> includes characters outside the 8bit character range
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		// http://en.wikipedia.org/wiki/ASCII
		public static bool Contains16BitCharacters(this string str)
		{
			return str.Any(c => c > 0xFF);
		}

		/// <summary>
		/// Replaces any instance of a character in the supplied sequence with the specified replacement character
		/// </summary>
		/// <param name="str"></param>
		/// <param name="replace"></param>
		/// <param name="replaceWith"></param>
		/// <returns></returns>
		public static string ReplaceAll(this string str, IEnumerable<char> replace, char replaceWith)
		{
			string replacement = Convert.ToString(replaceWith);

			return ReplaceAll(str, replace, replacement);
		}

		/// <summary>
		/// Replaces any instance of a character in the supplied sequence with the specified replacement string
		/// </summary>
		/// <param name="str"></param>
		/// <param name="replace"></param>
		/// <param name="replaceWith"></param>
		/// <returns></returns>
		public static string ReplaceAll(this string str, IEnumerable<char> replace, string replaceWith)
		{
			StringBuilder sb = new StringBuilder(str.Length);
			HashSet<char> toReplace = new HashSet<char>(replace.Distinct());

			for (var i = 0; i < str.Length; i++)
			{
				char c = str[i];
				
				if (toReplace.Contains(c))
				{
					sb.Append(replaceWith);
				}
				else
				{
					sb.Append(c);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Removes any and all characters defined as invalid for file names on this system
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static string RemoveInvalidFileCharacters(this string fileName)
		{
			return ReplaceInvalidFileCharacters(fileName, String.Empty);
		}

		/// <summary>
		/// Replaces any and all characters defined as invalid for file names on this system, with the supplied
		/// replacement text
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="replaceWith"></param>
		/// <returns></returns>
		public static string ReplaceInvalidFileCharacters(this string fileName, string replaceWith)
		{
			char[] invalid = Path.GetInvalidFileNameChars();

			return ReplaceAll(fileName, invalid, replaceWith);
		}

		public static byte[] GenerateSha1Hash(this string str)
		{
			return ChecksumUtilities.GenerateSha1Hash(str);
		}

		public static string GenerateFormattedSha1Hash(this string str, bool reverse = false)
		{
			byte[] hash = GenerateSha1Hash(str);
			return ChecksumUtilities.FormatBytesFromSHA1(hash, reverse);
		}

		/// <summary>
		/// Trims the <see cref="string">provided string</see> to the specified length
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see> to trim</param>
		/// <param name="maximumLength">The maximum length of the string</param>
		/// <param name="appendEllipsesIfTrimmed">Optional indicator specifying whether or not to append ellipses ('...') to the end of the string in the event it is shortened</param>
		/// <returns>The <see cref="string">provided string</see> either unchanged, or trimmed to the specified length</returns>
		public static string TrimToLength(this string str, int maximumLength, bool appendEllipsesIfTrimmed = false)
		{
			string newValue = str;
			
			if (str != null && str.Length > maximumLength)
			{
				if (appendEllipsesIfTrimmed && maximumLength > 3)
				{
					newValue = str.Substring(0, maximumLength - 3) + "...";
				}
				else
				{
					newValue = str.Substring(0, maximumLength);
				}
			}

			return newValue;
		}

		public static string ToTitleCase(this string str)
		{
			string result = str;

			if (!IsNullOrWhiteSpace(str))
			{
				var textInfo = CultureInfo.CurrentCulture.TextInfo;
				var temp = textInfo.ToLower(str);
				result = textInfo.ToTitleCase(temp);
			}

			return result;
		}

		public static string ToTitleCaseInvariant(this string str)
		{
			string result = str;

			if (!IsNullOrWhiteSpace(str))
			{
				var textInfo = CultureInfo.InvariantCulture.TextInfo;
				var temp = textInfo.ToLower(str);
				result = textInfo.ToTitleCase(temp);
			}

			return result;
		}

		public static string Reverse(this string str)
		{
			string result = str;

			if (!IsNullOrWhiteSpace(str))
			{
				char[] temp = str.ToCharArray();
				Array.Reverse(temp);

				result = new String(temp);
			}

			return result;
		}

		public static string FirstLine(this string str, bool trim = true)
		{
			string result = str;

			if (!String.IsNullOrEmpty(str))
			{
				int index = str.IndexOf(Environment.NewLine);
				if (index != -1)
				{
					result = str.Substring(0, index);
				}
			}

			if (trim && result != null && result.Length > 0)
			{
				result = result.Trim();
			}

			return result;
		}

		/// <summary>
		/// Strips any null characters (ASCII character 0) from the the end of the supplied <see cref="StringBuilder">builder</see> instance
		/// </summary>
		/// <param name="input">A <see cref="StringBuilder"/> instance</param>
		/// <returns>A <see cref="string"/> representation of the <see cref="StringBuilder"/>, with any trailing null characters removed</returns>
		public static string TrimNulls(this StringBuilder input)
		{
			string contents = input.ToString();
			return TrimNulls(contents);
		}

		/// <summary>
		/// Strips any null characters (ASCII character 0) from the the end of the supplied <see cref="string">source</see> instance
		/// </summary>
		/// <param name="input">A <see cref="string">string</see> instance</param>
		/// <returns>A <see cref="string"/> including any trailing null characters removed</returns>
		public static string TrimNulls(this string input)
		{
			string str = input;

			while (!IsNullOrEmpty(str))
			{
				int last = str.Length;
				if (str[last - 1] == 0)
				{
					str = str.Substring(0, last - 1);
				}
				else
				{
					break;
				}
			}
			return str;
		}

		private const string SINGLE_QUOTE = "'";
		/// <summary>
		/// Trims the single quotation character (') from the supplied string, if it exists at both the start and end of the string
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see></param>
		/// <returns>The <see cref="string">trimmed string</see>, or the <see cref="string">provided string</see> if it does not include quotes</returns>
		public static string RemoveSingleQuotes(this string str)
		{
			string result = str;
			if (str != null && str.Length >= 2)
			{
				if (str.StartsWith(SINGLE_QUOTE) && str.EndsWith(SINGLE_QUOTE))
				{
					result = str.Substring(1, str.Length - 2);
				}
			}
			return result;
		}

		private const string QUOTES = "\"";
		/// <summary>
		/// Trims the quotation character (") from the supplied string, if it exists at both the start and end of the string
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see></param>
		/// <returns>The <see cref="string">trimmed string</see>, or the <see cref="string">provided string</see> if it does not include quotes</returns>
		public static string RemoveQuotes(this string str)
		{
			string result = str;
			if (str != null && str.Length >= 2)
			{
				if (str.StartsWith(QUOTES) && str.EndsWith(QUOTES))
				{
					result = str.Substring(1, str.Length - 2);
				}
			}
			return result;
		}

		/// <summary>
		/// Removes a specified <see cref="char">character</see> from the beginning of the <see cref="string">provided string</see>
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see> to remove the <see cref="char">character</see> from</param>
		/// <param name="toRemove">The <see cref="char">character</see> to remove</param>
		/// <returns>An equivalent <see cref="string">string</see> with any leading <see cref="char">character</see> removed or the <see cref="string">provided string</see> if it does not contain the specified <see cref="char">character</see></returns>
		public static string RemoveLeading(this string str, char toRemove)
		{
			string converted = new string(toRemove, 1);
			return RemoveLeading(str, converted, false);
		}

		/// <summary>
		/// Removes a specified <see cref="string">string</see> from the beginning of the <see cref="string">provided string</see>
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see> to remove the <see cref="string">string</see> from</param>
		/// <param name="toRemove">The <see cref="string">string</see> to remove</param>
		/// <returns>An equivalent <see cref="string">string</see> with any leading <see cref="string">string</see> removed or the <see cref="string">provided string</see> if it does not contain the specified <see cref="string">string</see></returns>
		public static string RemoveLeading(this string str, string toRemove, bool trim = false)
		{
			if (str != null && str.Length >= toRemove.Length)
			{
				if (str.StartsWith(toRemove, StringComparison.OrdinalIgnoreCase))
				{
					string op = str.Substring(toRemove.Length);
					if (!trim)
					{
						return op;
					}
					return op.TrimStart();
				}
			}

			return str;
		}

		/// <summary>
		/// Removes a specified <see cref="char">character</see> from the end of the <see cref="string">provided string</see>
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see> to remove the <see cref="char">character</see> from</param>
		/// <param name="toRemove">The <see cref="char">character</see> to remove</param>
		/// <returns>An equivalent <see cref="string">string</see> with any trailing <see cref="char">character</see> removed or the <see cref="string">provided string</see> if it does not contain the specified <see cref="char">character</see></returns>
		public static string RemoveTrailing(this string str, char toRemove)
		{
			string converted = new string(toRemove, 1);
			return RemoveTrailing(str, converted, false);
		}

		/// <summary>
		/// Removes a specified <see cref="string">string</see> from the end of the <see cref="string">provided string</see>
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see> to remove the <see cref="string">string</see> from</param>
		/// <param name="toRemove">The <see cref="string">string</see> to remove</param>
		/// <returns>An equivalent <see cref="string">string</see> with any trailing <see cref="string">string</see> removed or the <see cref="string">provided string</see> if it does not contain the specified <see cref="string">string</see></returns>
		public static string RemoveTrailing(this string str, string toRemove, bool trim = false)
		{
			if (str != null && str.Length >= toRemove.Length)
			{
				if (str.EndsWith(toRemove, StringComparison.OrdinalIgnoreCase))
				{
					string op = str.Substring(0, str.Length - toRemove.Length);
					if (!trim)
					{
						return op;
					}
					return op.TrimEnd();
				}
			}

			return str;
		}

		/// <summary>
		/// Ensures that the provided <see cref="string">string</see> starts with the specified <see cref="char">character</see>
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see></param>
		/// <param name="startWith">The <see cref="char">character</see> that the string is required to start with</param>
		/// <returns>An equivalent <see cref="string">string</see> starting with the specified <see cref="char">character</see>, or the <see cref="string">provided string</see> which already starts with the specified <see cref="char">character</see></returns>
		public static string EnsureStartsWith(this string str, char startWith)
		{
			string toCheck = new string(startWith, 1);
			return EnsureStartsWith(str, toCheck);
		}

		/// <summary>
		/// Ensures that the provided <see cref="string">string</see> starts with the specified <see cref="string">string</see>
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see></param>
		/// <param name="startWith">The <see cref="string">string</see> that the <see cref="string">provided string</see> is required to start with</param>
		/// <returns>An equivalent <see cref="string">string</see> starting with the specified <see cref="char">character</see>, or the <see cref="string">provided string</see> which already starts with the specified <see cref="char">character</see></returns>
		public static string EnsureStartsWith(this string str, string startWith)
		{
			if (!IsNullOrWhiteSpace(str))
			{
				if (!str.StartsWith(startWith, StringComparison.OrdinalIgnoreCase))
				{
					return startWith + str;
				}
			}

			return str;
		}

		/// <summary>
		/// Ensures that the provided <see cref="string">string</see> ends with the specified <see cref="char">character</see>
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see></param>
		/// <param name="endWith">The <see cref="char">character</see> that the string is required to end with</param>
		/// <returns>An equivalent <see cref="string">string</see> ending with the specified <see cref="char">character</see>, or the <see cref="string">provided string</see> which already ends with the specified <see cref="char">character</see></returns>
		public static string EnsureEndsWith(this string str, char endWith)
		{
			string toCheck = new string(endWith, 1);
			return EnsureEndsWith(str, toCheck);
		}

		/// <summary>
		/// Ensures that the provided <see cref="string">string</see> ends with the specified <see cref="string">string</see>
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see></param>
		/// <param name="endWith">The <see cref="string">string</see> that the <see cref="string">provided string</see> is required to end with</param>
		/// <returns>An equivalent <see cref="string">string</see> ending with the specified <see cref="char">character</see>, or the <see cref="string">provided string</see> which already ends with the specified <see cref="char">character</see></returns>
		public static string EnsureEndsWith(this string str, string endWith)
		{
			if (!IsNullOrWhiteSpace(str))
			{
				if (!str.EndsWith(endWith, StringComparison.OrdinalIgnoreCase))
				{
					return str + endWith;
				}
			}

			return str;
		}

		/// <summary>
		/// Ensures that the provided string is enclosed within single-quotation marks (')
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see></param>
		/// <returns></returns>
		public static string EnsureSingleQuoted(this string str)
		{
			if (!str.StartsWith(SINGLE_QUOTE) || !str.EndsWith(SINGLE_QUOTE))
			{
				return (str.StartsWith(SINGLE_QUOTE) ? String.Empty : SINGLE_QUOTE) + str + (str.EndsWith(SINGLE_QUOTE) ? String.Empty : SINGLE_QUOTE);
			}

			return str;
		}

		/// <summary>
		/// Ensures that the provided string is enclosed within quotation marks (")
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see></param>
		/// <returns></returns>
		public static string EnsureQuoted(this string str)
		{
			if (!str.StartsWith(QUOTES) || !str.EndsWith(QUOTES))
			{
				return (str.StartsWith(QUOTES) ? String.Empty : QUOTES) + str + (str.EndsWith(QUOTES) ? String.Empty : QUOTES);
			}

			return str;
		}

		/// <summary>
		/// Replaces multiple whitespace characters in a string with single whitespace
		/// </summary>
		/// <param name="str">The <see cref="string">provided string</see></param>
		/// <returns>An equivalent <see cref="string">string</see> with all sequential whitespace characters replaced with a single space.</returns>
		// https://stackoverflow.com/questions/5185577/how-can-i-remove-duplicate-white-spaces-in-strings
		public static string NormaliseWhitespace(this string str, bool includeNewLines = true)
		{
			string result = str;

			if (result != null)
			{
				if (includeNewLines)
				{
					result = result.Replace("\r", " ");
					result = result.Replace("\n", " ");
				}
				result = result.Replace("\t", " ");

				while (result.Contains("  "))
				{
					result = result.Replace("  ", " ");
				}

				result = result.Trim();
			}

			return result;
		}

		public static bool HasTextInRange(this string str, int startIndex, int length)
		{
			bool result = false;

			if (length > 0)
			{
				if (startIndex < str.Length)
				{
					int end = length;
					if (startIndex + end > str.Length)
					{
						end = str.Length - startIndex;
					}

					var span = str.AsSpan(startIndex, end);
					for (int i = 0; i < span.Length && !result; i++)
					{
						var c = span[i];
						result = Char.IsLetterOrDigit(c);
					}
				}
			}

			return result;
		}

		public static string[] SplitIfNotNullOrWhiteSpace(this string str, char[] separators, StringSplitOptions options = StringSplitOptions.None)
		{
			if (!IsNullOrWhiteSpace(str))
			{
				return str.Split(separators, options);
			}

			return Array.Empty<string>();
		}

		public static bool Contains(this string str, string value, StringComparison comparison)
		{
			return (str.IndexOf(value, comparison) != -1);
		}

		public static string GetContentBefore(this string str, string separator)
		{
			Guard.NotNull(str);
			Guard.NotNullOrEmpty(nameof(separator), separator);

			int index = str.IndexOf(separator);
			if (index != -1)
				return str.Substring(0, index);

			return str;
		}

		public static string GetContentAfter(this string str, string separator)
		{
			Guard.NotNull(str);
			Guard.NotNullOrEmpty(nameof(separator), separator);

			int index = str.IndexOf(separator);

			if (index == -1)
				return str;

			return str.Substring(index + separator.Length);
		}

		/// <summary>
		/// Determines whether a spplied <see cref="string">string</see> is null, <see cref="string.Empty"/> or whitespace
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		/// <remarks>Convenience alias for <see cref="String.IsNullOrWhiteSpace"/></remarks>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNullOrWhiteSpace([NotNullWhen(false)] this string? str) => String.IsNullOrWhiteSpace(str);

        /// <summary>
		/// Determines whether a spplied <see cref="string">string</see> is null or <see cref="string.Empty"/>
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		/// <remarks>Convenience alias for <see cref="String.IsNullOrEmpty"/></remarks>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNullOrEmpty([NotNullWhen(false)] this string? str) => String.IsNullOrEmpty(str);

		public static bool IsNullOrWhiteSpace([NotNullWhen(false)] this string? str, int startIndex, int? length = null)
		{
			if (str == null)
				return true;

			if (startIndex < 0 || startIndex > str.Length)
				throw new ArgumentOutOfRangeException("startIndex", "Start Index must refer to a location within the string.");

			if (length != null && length.Value < 0)
				throw new ArgumentOutOfRangeException("length", "Length must not be a negative value.");

			int len = length ?? str.Length - startIndex;

			if (len == 0)
				return true;

			int end = startIndex + len - 1;

			for (int i = startIndex; i < str.Length; i++)
			{
				if (i > end)
					break;

				var c = str[i];
				if (!Char.IsWhiteSpace(c))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Returns an alternative string if the supplied string is null or does not include non-white space characters
		/// </summary>
		/// <param name="str"></param>
		/// <param name="alternative"></param>
		/// <returns></returns>
		public static string OrIfNullOrWhiteSpace(this string str, string alternative)
		{
			if (str != null && !str.IsNullOrWhiteSpace())
				return str;

			return alternative;
		}

		/// <summary>
		/// Returns an alternative string if the supplied string is null or does not include non-white space characters
		/// </summary>
		/// <param name="str"></param>
		/// <param name="alternative"></param>
		/// <returns></returns>
		public static string OrIfNullOrWhiteSpace(this string str, Func<string> alternative)
		{
			if (str != null && !str.IsNullOrWhiteSpace())
				return str;

			return alternative();
		}

		public static bool TryParseToInt16(this string str, out short value)
		{
			return Int16.TryParse(str, out value);
		}

		public static bool TryParseToInt32(this string str, out int value)
		{
			return Int32.TryParse(str, out value);
		}

		public static bool TryParseToInt64(this string str, out long value)
		{
			return Int64.TryParse(str, out value);
		}

		public static bool TryParseToUInt16(this string str, out ushort value)
		{
			return UInt16.TryParse(str, out value);
		}

		public static bool TryParseToUInt32(this string str, out uint value)
		{
			return UInt32.TryParse(str, out value);
		}

		public static bool TryParseToUInt64(this string str, out ulong value)
		{
			return UInt64.TryParse(str, out value);
		}

		public static bool TryParseToBoolean(this string str, out bool value)
		{
			return Boolean.TryParse(str, out value);
		}
	}
}
