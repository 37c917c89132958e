using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Evtalor.Common;

/// <summary>
/// Provides wildcard matching.
/// </summary>
// ReSharper disable once ClassNeverInstantiated.Global
public class Wildcard
{
    /// <summary>
    /// Initialises a new instance of the <see cref="Wildcard" /> class.
    /// </summary>
    /// <param name="pattern">The pattern you wish to use to perform wildcard matching.</param>
    /// <param name="compile">Set to true if you want to take the time to have the regex engine compile the pattern into an assembly.</param>
    /// <param name="isCaseSensitive">Whether the match to this wildcard is case-sensitive or not.</param>
    /// <param name="strictAlphaNumeric">Whether AlphaNumeric is restricted to [a-z0-9] instead of [\p{N}\p{L}].</param>
    /// <remarks>
    /// Allocates memory.
    /// </remarks>
    public Wildcard( string pattern, bool compile = false, bool isCaseSensitive = false, bool strictAlphaNumeric = false )
    {
        string regexPattern = BuildRegexForWildcard( pattern, strictAlphaNumeric: strictAlphaNumeric, matchEntireString: true );
        RegexOptions regexOptions = isCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase;
        if ( compile )
        {
            regexOptions |= RegexOptions.Compiled;
        }

        _matcher = new Regex( regexPattern, regexOptions );
    }

    /// <summary>
    /// Determines whether <paramref name="input"/> matches the wildcard expression given to the constructor.
    /// </summary>
    /// <param name="input">The string you want to check matches the expression.</param>
    /// <returns></returns>
    /// <remarks>
    /// Allocates memory.
    /// `Regex.IsMatch` is documented to be safe for multithreading.
    /// </remarks>
    public bool IsMatch( string input )
    {
        return _matcher.IsMatch( input );
    }

    /// <summary>
    /// Performs a replace on <paramref name="input"/> turning wildcards in the original pattern into captures
    /// and then substituting those captures via back-reference in <paramref name="replacement"/>.
    /// </summary>
    /// <param name="input">The string to perform the wildcard replace on.</param>
    /// <param name="replacement">
    /// A string containing back-references to captures performed in the original <paramref name="input"/>,
    /// back-references being like $0, $1 etc.  (See MSDN for the specifics, the only difference here being
    /// positional arguments start at 0 not 1, because the whole captured match effectively becomes a capture
    /// in its own right to keep the scheme simple.)
    /// </param>
    /// <returns>
    /// The result of performing the specified replacement on the specified <paramref name="input"/> based on the pattern matching captures
    /// performed.
    /// </returns>
    /// <remarks>
    /// Allocates memory.
    /// `Regex.Replace` is documented to be safe for multithreading.
    /// </remarks>
    public string Replace( string input, string replacement )
    {
        return _matcher.Replace( input, replacement );
    }

    /// <summary>
    /// Builds up a Regex compatible pattern string from a user's wildcard pattern.
    /// </summary>
    /// <param name="pattern">The wildcard pattern.</param>
    /// <param name="strictAlphaNumeric">Whether AlphaNumeric is restricted to [a-z0-9] instead of [\p{N}\p{L}].</param>
    /// <param name="matchEntireString">A value indicating whether to wrap the result with start (^) and end ($) matching characters so that the entire string must match.</param>
    /// <returns>The converted pattern.</returns>
    public static string BuildRegexForWildcard( string pattern, bool strictAlphaNumeric = false, bool matchEntireString = false )
    {
        string toReturn = Regex.Escape( pattern );
        string wildcardMatchExp = strictAlphaNumeric ? StrictAlphaNumeric : AllCategories;

        string alphaNumericMatchExp = @"\p{N}";

        toReturn = toReturn.Replace( @"\?\*", "[" + wildcardMatchExp + "]{1,}" );

        // Escaped wildcard characters are treated literally
        toReturn = toReturn.Replace( @"\\\*", "*" ); // * Escaped
        toReturn = toReturn.Replace( @"\\\?", "?" ); // ? Escaped
        toReturn = toReturn.Replace( @"\\\#", "#" ); // # Escaped

        StringBuilder sb = new StringBuilder( toReturn.Length );

        bool extendedEscape = false;
        for ( int c = 0; c < toReturn.Length; ++c )
        {
            char ch = toReturn[c];
            if ( ch == '*' )
            {
                if ( extendedEscape )
                {
                    sb.Append( "[" );
                    sb.Append( wildcardMatchExp );
                    sb.Append( "]{0,}" );
                    extendedEscape = false;
                }
                else
                {
                    sb.Append( @"\*" );
                }
            }
            else if ( ch == '?' )
            {
                if ( extendedEscape )
                {
                    sb.Append( "[" );
                    sb.Append( wildcardMatchExp );
                    sb.Append( "]{1}" );
                    extendedEscape = false;
                }
                else
                {
                    sb.Append( @"\?" );
                }
            }
            else if ( ch == '#' )
            {
                if ( extendedEscape )
                {
                    sb.Append( "[" );
                    sb.Append( alphaNumericMatchExp );
                    sb.Append( "]{1}" );
                    extendedEscape = false;
                }
                else
                {
                    sb.Append( @"\#" );
                }
            }
            else if ( ch == '\\' && !extendedEscape )
            {
                extendedEscape = true;
            }
            else if ( extendedEscape )
            {
                sb.Append( '\\' );
                sb.Append( ch );
                extendedEscape = false;
            }
            else
            {
                sb.Append( ch );
            }
        }

        toReturn = sb.ToString();

        if ( matchEntireString )
        {
            return "^" + toReturn + "$";
        }

        return toReturn;
    }

    /// <summary>
    /// Gets the strict alpha numeric range string to add to the regex as part of a set of alternatives.
    /// </summary>
    /// <remarks>
    /// Adapted from the following TechNet article:
    /// https://msdn.microsoft.com/en-us/library/20bw873z.aspx.
    /// </remarks>
    private static string StrictAlphaNumeric
    {
        get { return @"\p{L}\p{M}\p{N}"; }
    }

    /// <summary>
    /// Gets a simplified set of pattern matches for all current character categories.
    /// </summary>
    /// <remarks>
    /// The intent is to get all assigned and unassigned characters, in a more portable
    /// way than huge explicit \u1234 character ranges.  (See MSDN Regex Character Classes
    /// for more details.)
    /// </remarks>
    private static string AllCategories
    {
        get { return @"\P{Cn}"; }
    }

    /// <summary>
    /// The underlying regex used to match the user-supplied string/pattern.
    /// </summary>
    private readonly Regex _matcher;
}
