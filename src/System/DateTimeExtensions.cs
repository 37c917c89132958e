namespace System
{
    using Evtalor.Common;

    public static partial class DateTimeExtensions
	{
        /// <summary>
        /// Generate a new date and time with a millisecond component always set to zero.
        /// </summary>
        /// <param name="dateTime">
        /// The date and time to be truncated.
        /// </param>
        /// <param name="kind">
        /// <see cref="DateTimeKind"/> the resulting value should have.  If null, the input value's kind is used.
        /// </param>
        /// <returns>
        /// <see cref="DateTime"/> without a non-zero millisecond part.
        /// </returns>
        /// <remarks>
        /// Definitely allocates memory.
        /// </remarks>
        public static DateTime RemoveMilliseconds( this DateTime dateTime, DateTimeKind? kind = null )
        {
            if ( dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue )
            {
                return dateTime;
            }

            if ( !kind.HasValue && dateTime.Millisecond == 0 )
            {
                return dateTime;
            }

            if ( kind.HasValue && dateTime.Kind == kind.Value && dateTime.Millisecond == 0 )
            {
                return dateTime;
            }

            DateTimeKind dtk = kind.GetValueOrDefault( dateTime.Kind );
            return new DateTime( dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dtk );
        }

        public static string Serialise( this DateTime value )
        {
            return SerialisationUtilities.SerialiseDateTime( value );
        }

        /// <summary>
        /// Format a date or time value using the <c>en-US</c> <see cref="Globalization.CultureInfo"/> and the specified format.
        /// </summary>
        /// <param name="value">
        /// The <see cref="DateTime"/> value to format.
        /// </param>
        /// <param name="format">
        /// The format to use.  Defaults to a medium data format, with an unabbreviated month name, and a two-digit day of the month, for example "21 July 2021".
        /// </param>
        /// <returns>
        /// A <see cref="String"/> representing the expressed date and time.
        /// </returns>
        public static string FormatInEnglish( this DateTime value, string format = "dd MMMM yyyy" )
        {
            var culture = FormattingHelpers.GetEnglishCultureInfo();
            return value.ToString( format, culture );
        }
	}
}
