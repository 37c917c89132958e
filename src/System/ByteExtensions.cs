namespace System
{
	using System.Text;
	using Evtalor.Common;

	public static class ByteExtensions
	{
		/// <summary>
		/// Generate the SHA-1 checksum for the array of bytes.
		/// </summary>
		/// <param name="bytes">
		/// </param>
		/// <returns>
		/// </returns>
		public static byte[] GenerateSha1Hash( this byte[] bytes )
		{
			return ChecksumUtilities.GenerateSha1Hash( bytes );
		}

		/// <summary>
		/// Generate and format the SHA-1 checksum for the array of bytes.
		/// </summary>
		/// <param name="bytes">
		/// </param>
		/// <param name="reverse">
		/// </param>
		/// <returns>
		/// </returns>
		public static string GenerateFormattedSha1Hash( this byte[] bytes, bool reverse = false )
		{
			byte[] hash = bytes.GenerateSha1Hash();

			return ChecksumUtilities.FormatBytesFromSHA1( hash, reverse );
		}

		/// <summary>
		/// Convert the array of bytes to a string, with the bytes expressed in ASCII hexidecimal, octets and a prefix between each one.
		/// </summary>
		/// <remarks>
		/// This pattern is often used in LDAP strings.  For example, "\01\FE\0A\C3".
		/// </remarks>
		/// <param name="bytes">
		/// The bytes.
		/// </param>
		/// <param name="prefix">
		/// The prefix character to put at the start of each octet.
		/// Defaults to '\' - set to null to omit any prefix.
		/// </param>
		/// <returns>
		/// String with the octet byte values as 2-character strings with A-F as upper-case characters.
		/// </returns>
		public static string ToOctetString( this byte[] bytes, char? prefix = '\\' )
		{
			StringBuilder sb = new StringBuilder( bytes.Length * 3 );

			foreach ( byte b in bytes )
			{
				if ( prefix.HasValue )
				{
					sb.Append( prefix );
				}

				sb.Append( b.ToString( "X2" ) );
			}

			return sb.ToString();
		}

        /// <summary>
        /// Determines whether the beginning of the given array of bytes matches the supplied sequence of bytes.
        /// </summary>
        /// <param name="bytes">
        /// The bytes.
        /// </param>
        /// <param name="startsWith">
        /// A array-of-bytes pattern to compare to the front of <paramref name="bytes"/>.
        /// </param>
        /// <returns>
        /// Boolean value indicating whether the bytes matched.
        /// </returns>
        public static bool StartsWith( this byte[] bytes, byte[] startsWith )
        {
            var isMatch = true;
            if ( bytes.Length >= startsWith.Length )
            {
                for ( var i = 0; i < startsWith.Length && isMatch; i++ )
                {
                    isMatch &= bytes[i].Equals( startsWith[i] );
                }
            }
            else
            {
                isMatch = false;
            }

            return isMatch;
        }

        /// <summary>
        /// Converts the byte array to a string and ensures tht any UTF-8 or Unicode preambles are stripped off the output.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string SafeGetString( this byte[] bytes )
        {
            if ( StartsWith(bytes, UnicodePreamble) )
            {
                var length = bytes.Length - UnicodePreamble.Length;
                return Encoding.Unicode.GetString( bytes, UnicodePreamble.Length, length );
            }
            else if ( StartsWith(bytes, Utf8Preamble) )
            {
                var length = bytes.Length - Utf8Preamble.Length;
                return Encoding.UTF8.GetString( bytes, Utf8Preamble.Length, length );
            }
            else
            {
                return Encoding.UTF8.GetString( bytes );
            }
        }


        /// <summary>
        ///     All known unicode byte preambles.
        /// </summary>
        private static readonly byte[] UnicodePreamble = Encoding.Unicode.GetPreamble();

        private static readonly byte[] Utf8Preamble = Encoding.UTF8.GetPreamble();
    }
}
