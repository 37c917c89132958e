namespace System
{
	public static partial class ReadOnlySpanExtensions
	{
		/// <summary>
		/// Reports the zero-based index of the first occurrence in this instance of
		/// the specified character, starting from the specified position.
		/// </summary>
		/// <param name="span">
		/// </param>
		/// <param name="c">
		/// The character to seek.
		/// </param>
		/// <param name="startIndex">
		/// The starting index at which the leftmost character is to be found within <paramref name="span"/>.
		/// </param>
		/// <returns>
		/// Start index within <paramref name="span"/>, or -1 if no such location.
		/// </returns>
		public static int IndexOf( this ReadOnlySpan<char> span, char c, int startIndex )
		{
			var slicedSpan = span.Slice( startIndex );
			int index = slicedSpan.IndexOf( c );

			// if the return result is not -1, add back the start index offset
			// for the total index location
			if ( index != -1 )
			{
				return startIndex + index;
			}

			return -1;
		}
	}
}
