namespace System
{
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Runtime.CompilerServices;
	using Evtalor.Common;

	public static class CharExtensions
	{
        /// <summary>
        /// Whether the character is white space according to 
        /// <see href="https://docs.microsoft.com/en-us/dotnet/api/system.char.iswhitespace?view=net-5.0#System_Char_IsWhiteSpace_System_Char_">
        /// Char.IsWhiteSpace
        /// </see>.
        /// </summary>
        /// <param name="c">
        /// The char.
        /// </param>
        /// <returns>
        /// True or false.
        /// </returns>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public static bool IsWhiteSpace( this char c )
		{
			return Char.IsWhiteSpace( c );
		}

        /// <summary>
        /// Compare two chars with specified comparison options.
        /// </summary>
        /// <param name="c">
        /// The char.
        /// </param>
        /// <param name="other">
        /// The other char.
        /// </param>
        /// <param name="comparison">
        /// The comparison options.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// True or false.
        /// </returns>
		public static bool Equals( this char c, char other, CharComparison comparison, CultureInfo? culture = null )
		{
			bool result = false;

			// We perform this check first because both ordinal and culture string equality start
			// with a quick ordinal check (however culture continues to do a => ordinal == 0 && !GlobalizationMode.Invariant)
			if ( c.Equals( other ) )
			{
				result = true;
			}

			else if ( comparison == CharComparison.OrdinalIgnoreCase )
			{
				// Ordinal ignore-case comparisons convert all to upper invariant before comparing
				// https://github.com/dotnet/corefx/blob/8f085ee1a605db0abf3d43a02528c6b15c9c2e84/src/Common/src/CoreLib/System/Char.cs#L492
				var upperLeft = Char.ToUpperInvariant( c );
				var upperRight = Char.ToUpperInvariant( other );
				result = upperLeft.Equals( upperRight );
			}
			else if ( comparison == CharComparison.CaseInsensitive )
			{
				// Managed ignore-case comparisons compare the lower cases first, then the upper cases
				// https://github.com/dotnet/corefx/blob/8f085ee1a605db0abf3d43a02528c6b15c9c2e84/src/Common/src/CoreLib/System/Char.cs#L540
				var ci = culture ?? CultureInfo.CurrentCulture;

				var lowerLeft = Char.ToLower( c, ci );
				var lowerRight = Char.ToLower( other, ci );
				result = lowerLeft.Equals( lowerRight );
				if ( !result ) // they didn't match, try uppercase
				{
					var upperLeft = Char.ToUpper( lowerLeft, ci );
					var upperRight = Char.ToUpper( lowerRight, ci );
					result = upperLeft.Equals( upperRight );
				}
			}

			return result;
		}
	}
}
