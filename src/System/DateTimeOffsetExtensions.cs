namespace System
{
    public static class DateTimeOffsetExtensions
    {
        /// <summary>
        /// Generate a new date and time with a millisecond component always set to zero.
        /// </summary>
        /// <param name="dateTimeOffset">
        /// The date and time to be truncated.
        /// </param>
        /// <returns>
        /// <see cref="DateTimeOffset"/> without a non-zero millisecond part.
        /// </returns>
        /// <remarks>
        /// Definitely allocates memory.
        /// </remarks>
        public static DateTimeOffset RemoveMilliseconds( this DateTimeOffset dateTimeOffset )
        {
            return new DateTimeOffset( dateTimeOffset.Year, dateTimeOffset.Month, dateTimeOffset.Day, dateTimeOffset.Hour,
                dateTimeOffset.Minute, dateTimeOffset.Second, 0, dateTimeOffset.Offset );
        }
    }
}
