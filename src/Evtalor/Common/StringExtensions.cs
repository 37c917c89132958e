using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Evtalor.Common
{
    /// <summary>
    /// Additional methods for dealing with <see cref="string"/> types.
    /// </summary>
    public static class StringExtensions
    {
        private const string QUOTES = "\"";

        #region Serialisation Methods

        #region Deserialise

        /// <summary>
        /// Static extension method to deserialise a string value to an Enum value (if possible).
        /// </summary>
        /// <typeparam name="TEnumType">Type to which we are deserialising</typeparam>
        /// <param name="str">String to deserialise</param>
        /// <returns>Deserialised value of enum type</returns>
        public static TEnumType Deserialise<TEnumType>( this string str )
            where TEnumType : Enum
        {
            return SerialisationUtilities.DeserialiseEnumValue<TEnumType>( str );
        }

        /// <summary>
        /// Static extension method to deserialise a string value to an Enum value (if possible).
        /// </summary>
        /// <typeparam name="TEnumType">Type to which we are deserialising</typeparam>
        /// <param name="str">String to deserialise</param>
        /// <param name="defaultValue">Default value to use if string cannot be deserialised</param>
        /// <returns>Deserialised value of enum type</returns>
        public static TEnumType Deserialise<TEnumType>( this string str, TEnumType defaultValue )
            where TEnumType : Enum
        {
            return SerialisationUtilities.DeserialiseEnumValue<TEnumType>( str, defaultValue );
        }

        /// <summary>
        /// Static extension method to deserialise a string value to a <see cref="DateTime"/> value (if possible).
        /// </summary>
        /// <param name="str">String to deserialise</param>
        /// <param name="kind">Kind of datetime to return</param>
        /// <returns>Deserialised value as <see cref="DateTime"/></returns>
        public static DateTime DeserialiseToDateTime( this string str, DateTimeKind kind )
        {
            return SerialisationUtilities.DeserialiseDateTime( str, kind, DateTime.MinValue );
        }

        /// <summary>
        /// Static extension method to deserialise a string value to a <see cref="DateTime"/> value (if possible).
        /// </summary>
        /// <param name="str">String to deserialise</param>
        /// <param name="kind">Kind of datetime to return</param>
        /// <param name="defaultValue">Default value to use if string cannot be deserialised</param>
        /// <returns>Deserialised value as <see cref="DateTime"/></returns>
        public static DateTime DeserialiseToDateTime( this string str, DateTimeKind kind, DateTime defaultValue )
        {
            return SerialisationUtilities.DeserialiseDateTime( str, kind, defaultValue );
        }

        /// <summary>
        /// Static extension method to deserialise a string value to a boolean value (if possible).
        /// </summary>
        /// <param name="str">String to deserialise</param>
        /// <param name="defaultValue">Default value to use if string cannot be deserialised (optional)</param>
        /// <returns>Deserialised value as boolean</returns>
        public static bool DeserialiseToBoolean( this string str, bool defaultValue = false )
        {
            return SerialisationUtilities.DeserialiseBoolean( str, defaultValue );
        }

        #endregion

        #endregion

        #region Manipulation Methods

        #region RemoveQuotes

        /// <summary>
        /// Returns a new string with any leading and trailing <c>"</c> characters removed.
        /// <para>
        /// OK if the string is null.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <returns>String without leading and trailing <c>"</c> characters</returns>
        public static string RemoveQuotes( this string str )
        {
            if ( str != null && str.Length >= 2 && str.StartsWith( QUOTES ) && str.EndsWith( QUOTES ) )
            {
                return str.Substring( 1, str.Length - 2 );
            }

            return str;
        }

        #endregion

        #region RemoveLeading

        /// <summary>
        /// Returns a new string with the leading character removed.
        /// <para>
        /// OK if the string is null, or the string does not start with <paramref name="toRemove"/>.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <param name="toRemove">Character to remove</param>
        /// <returns>String without the leading character specified</returns>
        public static string RemoveLeading( this string str, char toRemove )
        {
            string toRemoveString = new string( toRemove, 1 );
            return RemoveLeading( str, toRemoveString );
        }

        /// <summary>
        /// Returns a new string with the leading string removed.
        /// <para>
        /// OK if the string is null, or the string does not start with <paramref name="toRemove"/>.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <param name="toRemove">String to remove</param>
        /// <returns>String without the leading string specified</returns>
        public static string RemoveLeading( this string str, string toRemove )
        {
            if ( str != null && str.Length >= toRemove.Length && str.StartsWith( toRemove, StringComparison.OrdinalIgnoreCase ) )
            {
                return str.Substring( toRemove.Length );
            }

            return str;
        }

        #endregion

        #region RemoveTrailing

        /// <summary>
        /// Returns a new string with the trailing character removed.
        /// <para>
        /// OK if the string is null, or the string does not end with <paramref name="toRemove"/>.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <param name="toRemove">Character to remove</param>
        /// <returns>String without the trailing character specified</returns>
        public static string RemoveTrailing( this string str, char toRemove )
        {
            string toRemoveString = new string( toRemove, 1 );
            return RemoveTrailing( str, toRemoveString );
        }

        /// <summary>
        /// Returns a new string with the trailing string removed.
        /// <para>
        /// OK if the string is null, or the string does not end with <paramref name="toRemove"/>.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <param name="toRemove">String to remove</param>
        /// <returns>String without the trailing string specified</returns>
        public static string RemoveTrailing( this string str, string toRemove )
        {
            if ( str != null && str.Length >= toRemove.Length && str.EndsWith( toRemove, StringComparison.OrdinalIgnoreCase ) )
            {
                return str.Substring( 0, str.Length - toRemove.Length );
            }

            return str;
        }

        #endregion

        #region EnsureStartsWith

        /// <summary>
        /// Ensures that the string starts with a certain character.
        /// <para>
        /// If the string already starts with that character, the original string is
        /// returned, otherwise the character is added to the start.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <param name="startWith">Character that the string should start with</param>
        /// <returns>New string starting with required character, or original if already in place</returns>
        public static string EnsureStartsWith( this string str, char startWith )
        {
            string startWithString = new string( startWith, 1 );
            return EnsureStartsWith( str, startWithString );
        }

        /// <summary>
        /// Ensures that the string starts with a string.
        /// <para>
        /// If the string already starts with that string, the original string is
        /// returned, otherwise the string is added to the start.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <param name="startWith">String that the string should start with</param>
        /// <returns>New string starting with required string, or original if already in place</returns>
        public static string EnsureStartsWith( this string str, string startWith )
        {
            if ( !string.IsNullOrWhiteSpace( str ) && !str.StartsWith( startWith, StringComparison.OrdinalIgnoreCase ) )
            {
                return startWith + str;
            }

            return str;
        }

        #endregion

        #region EnsureEndsWith

        /// <summary>
        /// Ensures that the string ends with a certain character.
        /// <para>
        /// If the string already ends with that character, the original string is
        /// returned, otherwise the character is added to the end.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <param name="endWith">Character that the string should end with</param>
        /// <returns>New string ending with required character, or original if already in place</returns>
        public static string EnsureEndsWith( this string str, char endWith )
        {
            string endWithString = new string( endWith, 1 );
            return EnsureEndsWith( str, endWithString );
        }

        /// <summary>
        /// Ensures that the string ends with a string.
        /// <para>
        /// If the string already ends with that string, the original string is
        /// returned, otherwise the string is added to the end.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <param name="endWith">String that the string should end with</param>
        /// <returns>New string ending with required string, or original if already in place</returns>
        public static string EnsureEndsWith( this string str, string endWith )
        {
            if ( !string.IsNullOrWhiteSpace( str ) && !str.EndsWith( endWith, StringComparison.OrdinalIgnoreCase ) )
            {
                return str + endWith;
            }

            return str;
        }

        #endregion

        #region EnsureQuoted

        /// <summary>
        /// Ensures that the string is quoted with a <c>"</c> character either side.
        /// </summary>
        /// <param name="str">String to use</param>
        /// <returns>String quoted with leading and trailing <c>"</c> characters</returns>
        public static string EnsureQuoted( this string str )
        {
            bool endsWithQuotes = str.EndsWith( QUOTES );

            if ( !str.StartsWith( QUOTES ) )
            {
                str = QUOTES + str;
            }

            if ( !endsWithQuotes )
            {
                str = str + QUOTES;
            }

            return str;
        }

        #endregion

        #region NormaliseWhitespace

        /// <summary>
        /// Replaces any whitespace characters in the string (including tabs, possibly carriage returns and new lines)
        /// with a single space.
        /// <para>
        /// Also trims the string.
        /// </para>
        /// </summary>
        /// <param name="str">String to 'normalise'</param>
        /// <param name="includeNewLines">
        /// Whether or not to include new lines (<c>\r</c> and <c>\n</c>) in the set of whitespace characters to be replaced or not.
        /// <para>
        /// Optional, default is true.
        /// </para>
        /// </param>
        /// <returns>'Normalised' string</returns>
        public static string NormaliseWhitespace( this string str, bool includeNewLines = true )
        {
            string result = str;

            if ( result != null )
            {
                if ( includeNewLines )
                {
                    result = result.Replace( "\r", " " );
                    result = result.Replace( "\n", " " );
                }

                result = result.Replace( "\t", " " );

                while ( result.Contains( "  " ) )
                {
                    result = result.Replace( "  ", " " );
                }

                result = result.Trim();
            }

            return result;
        }

        #endregion

        #region Case Conversions

        #region ToTitleCase

        /// <summary>
        /// Converts the string to Title Case (as per the current culture).
        /// </summary>
        /// <param name="str">String to use</param>
        /// <returns>Title Cased string</returns>
        public static string ToTitleCase( this string str )
        {
            if ( !string.IsNullOrWhiteSpace( str ) )
            {
                TextInfo textInfo = CultureInfo.CurrentCulture.TextInfo;

                var lower = textInfo.ToLower( str );
                return textInfo.ToTitleCase( lower );
            }

            return str;
        }

        #endregion

        #region ToTitleCaseInvariant

        /// <summary>
        /// Converts the string to Title Case (using the invariant culture).
        /// <para>
        /// The invariant culture is for cases where the result of the conversion will persisted or
        /// communicated to other applications (e.g. data files, network transmissions).
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <returns>Title Cased string</returns>
        /// <seealso href="https://learn.microsoft.com/en-us/dotnet/standard/base-types/best-practices-strings#using-string-comparison-in-culture-aware-tasks"/>
        public static string ToTitleCaseInvariant( this string str )
        {
            if ( !string.IsNullOrWhiteSpace( str ) )
            {
                TextInfo textInfo = CultureInfo.InvariantCulture.TextInfo;

                var lower = textInfo.ToLower( str );
                return textInfo.ToTitleCase( lower );
            }

            return str;
        }

        #endregion

        #endregion

        #region Reverse

        /// <summary>
        /// Simple form reverse function that simply reverses the whole string.
        /// <para>
        /// Uses ToCharArray() to create an array of characters
        /// from the original string, reverses the array using a static method, before
        /// creating a new string from the array.
        /// </para>
        /// </summary>
        /// <param name="str">String to use</param>
        /// <returns>String, reversed</returns>
        /// <remarks>This method assumes each string character can fit in a single character, and will break if characters such as Zalgo strings are used</remarks>
        public static string Reverse( this string str )
        {
            if ( !string.IsNullOrWhiteSpace( str ) )
            {
                char[] chars = str.ToCharArray();
                Array.Reverse( chars );
                return new string( chars );
            }

            return str;
        }

        #endregion

        #region FirstLine

        /// <summary>
        /// Returns the first line from the string.
        /// </summary>
        /// <param name="str">String to use</param>
        /// <param name="trim">Whether to trim the first line result</param>
        /// <returns>First line from string</returns>
        public static string FirstLine( this string str, bool trim = true )
        {
            string result = str;

            if ( !( str == null || str.Length == 0 ) )
            {
                var newLineIndex = str.IndexOf( Environment.NewLine );
                if ( newLineIndex != -1 )
                {
                    result = str.Substring( 0, newLineIndex );
                }
            }

            if ( trim && !( result == null || result.Length == 0 ) )
            {
                result = result.Trim();
            }

            return result;
        }

        #endregion

        #region TrimNulls

        /// <summary>
        /// Extension method to trim nulls from the end of a string using the StringExtensions.TrimNulls method.
        /// </summary>
        /// <param name="input">String builder to use</param>
        /// <returns>New string, trimmed of nulls at the end</returns>
        public static string TrimNulls( this StringBuilder input )
        {
            return TrimNulls( input.ToString() );
        }

        /// <summary>
        /// Extension method to trim nulls from the end of a string. This is particularly useful because entire double-byte characters
        /// may be converted to single charactes (null chars or question mark characters) if .NET has to convert from UTF-16 to
        /// any single-byte encoding, i.e. ASCII.
        /// <para>
        /// It is also necessary because StringBuilder.ToString() returns the entire StringBuilder string INCLUDING any trailing nulls.
        /// </para>
        /// </summary>
        /// <param name="input">String to use</param>
        /// <returns>New string, trimmed of nulls at the end</returns>
        public static string TrimNulls( this string input )
        {
            string retVal = input;
            while ( !string.IsNullOrEmpty( retVal ) )
            {
                var lastIndex = retVal.Length;
                if ( retVal[ lastIndex - 1 ] != 0 )
                {
                    break;
                }

                retVal = retVal.Substring( 0, lastIndex - 1 );
            }

            return retVal;
        }

        #endregion

        #region GetIndexicesOf
        
        /// <summary>
        /// Returns a list of every index of a character within a string.
        /// </summary>
        /// <param name="str">String to examine</param>
        /// <param name="c">Character to look for</param>
        /// <returns>List of the indexes at which the character occurs</returns>
        /// <seealso href="http://stackoverflow.com/a/2641122"/>
        public static IList<int> GetIndexicesOf( this string str, char c )
        {
            List<int> indexes = new List<int>();

            for ( int index = str.IndexOf( c ); index != -1; index = str.IndexOf( c, index + 1 ) )
            {
                indexes.Add( index );
            }

            return indexes;
        }

        #endregion

        #region Contains

        /// <summary>
        /// Method to check for the existence of a string value within a string, using <see cref="string.IndexOf(string,System.StringComparison)"/>.
        /// </summary>
        /// <param name="str">String value to examine</param>
        /// <param name="value">Value to look for</param>
        /// <param name="comparison">The type of comparison to use (recommended to use <see cref="StringComparison.InvariantCultureIgnoreCase"/>)</param>
        /// <returns>True if <paramref name="value"/> is contained within <paramref name="str"/>, false otherwise</returns>
        /// <seealso href="https://stackoverflow.com/q/444798"/>
        public static bool Contains(this string str, string value, StringComparison comparison)
        {
            return str.IndexOf(value, comparison) != -1;
        }

        #endregion

        #region Contains7BitCharactersOnly

        /// <summary>
        /// Determines whether the string contains only characters less than 128 (7-bit characters),
        /// i.e. can be represented as an ASCII string.
        /// </summary>
        /// <param name="str">String value to examine</param>
        /// <returns>
        /// A value of True means the string contains only 7-bit (ASCII) characters, a value of False
        /// means the string contains characters other than 7-bit (ASCII) characters.
        /// </returns>
        public static bool Contains7BitCharactersOnly( this string str )
        {
            return str.All( c => c <= 127 );
        }

        #endregion

        #region Contains16BitCharacters

        /// <summary>
        /// Determines whether the string contains any characters of more than 255 (i.e. characters
        /// that are 16-bit), i.e. cannot be represented as an ASCII string.
        /// </summary>
        /// <param name="str">String value to examine</param>
        /// <returns>
        /// A value of True means the string contains 16-bit characters, a value of False means
        /// the string does not contain 16-bit characters.
        /// </returns>
        public static bool Contains16BitCharacters( this string str )
        {
            return str.Any( c => c > 255 );
        }

        #endregion

        #region ReplaceAll

        /// <summary>
        /// Replaces all instances of a set of characters in a string with another character.
        /// </summary>
        /// <param name="str">String value to examine</param>
        /// <param name="replace">Characters to replace</param>
        /// <param name="replaceWith">Character to replace with</param>
        /// <returns>String in which characters are replaced</returns>
        public static string ReplaceAll( this string str, IEnumerable<char> replace, char replaceWith )
        {
            string replaceWithString = Convert.ToString( replaceWith );
            return str.ReplaceAll( replace, replaceWithString );
        }

        /// <summary>
        /// Replaces all instances of a set of characters in a string with a string.
        /// </summary>
        /// <param name="str">String value to examine</param>
        /// <param name="replace">Characters to replace</param>
        /// <param name="replaceWith">String to replace with</param>
        /// <returns>String in which characters are replaced</returns>
        public static string ReplaceAll( this string str, IEnumerable<char> replace, string replaceWith )
        {
            var result = new StringBuilder( str.Length );

            HashSet<char> charsToReplace = new HashSet<char>( replace.Distinct() );
            foreach ( var c in str )
            {
                if ( charsToReplace.Contains( c ) )
                {
                    result.Append( replaceWith );
                }
                else
                {
                    result.Append( c );
                }
            }

            return result.ToString();
        }

        #endregion

        #region RemoveInvalidFileCharacters

        /// <summary>
        /// Removes characters that are invalid in filenames.
        /// </summary>
        /// <param name="fileName">Filename to examine</param>
        /// <returns>String in which characters are removed</returns>
        public static string RemoveInvalidFileCharacters( this string fileName )
        {
            return fileName.ReplaceInvalidFileCharacters( string.Empty );
        }

        /// <summary>
        /// Replaces characters that are invalid in filenames with a string.
        /// </summary>
        /// <param name="fileName">Filename to examine</param>
        /// <param name="replaceWith">String to replace with</param>
        /// <returns>String in which characters are replaced</returns>
        public static string ReplaceInvalidFileCharacters( this string fileName, string replaceWith )
        {
            char[] replace = Path.GetInvalidFileNameChars();

            return fileName.ReplaceAll( replace, replaceWith );
        }

        #endregion

        #region GenerateSha1Hash

        /// <summary>
        /// Extension method to return a <see cref="byte"/> array containing the generated SHA1 hash for the string.
        /// <para>Calls the <see cref="ChecksumUtilities.GenerateSha1Hash(string)"/> method.</para>
        /// </summary>
        /// <param name="str">String to hash</param>
        /// <returns>Result of SHA1 hash of the string</returns>
        public static byte[] GenerateSha1Hash( this string str )
        {
            return ChecksumUtilities.GenerateSha1Hash( str );
        }

        /// <summary>
        /// Extension method to return the hash as a string of lower case hexadecimal numbers separated by <c>:</c>s, e.g. <c>53:b7:03:52:c0:58:e9:77:59:23:9c:cc:03:72:d1:07:a4:b8:b3:0d</c>.
        /// <para>
        /// By default, the hash will be in NATURAL order. Set <paramref name="reverse"/> to true to get LITTLE ENDIAN order.
        /// </para>
        /// <para>Calls the <see cref="ChecksumUtilities.GenerateSha1Hash(string)"/> and then <see cref="ChecksumUtilities.FormatBytesFromSHA1(byte[],bool)"/> methods.</para>
        /// </summary>
        /// <param name="str">String to hash</param>
        /// <param name="reverse">Whether the generated hash is in NATURAL or REVERSED order</param>
        /// <returns>String containing the generated SHA1 hash for the string</returns>
        public static string GenerateFormattedSha1Hash( this string str, bool reverse = false )
        {
            return ChecksumUtilities.FormatBytesFromSHA1( str.GenerateSha1Hash(), reverse );
        }

        #endregion

        #endregion
    }
}
