using System;
using System.Linq;

namespace System
{
    public static partial class DateTimeExtensions
    {
        #region "DateTimeOffsetHelper"

        /// <summary>
        /// Transforms <see cref="DateTime"/> values to a <see cref="DateTimeOffset"/> based on their <see cref="DateTime.Kind"/>.
        /// </summary>
        /// <param name="value">Value helper object.</param>
        /// <returns><see cref="DateTimeOffset"/> based on the <see cref="DateTime.Kind"/> value read from the data value.</returns>
        public static DateTimeOffset ToDateTimeOffset(this DateTime value)
        {
            // An Unspecified time is taken as local time, so the offset is the machine's local
            // offset. Utc and Local values keep their own kind.
            if (value.Kind == DateTimeKind.Unspecified)
            {
                return new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Local));
            }

            return new DateTimeOffset(value);
        }
        #endregion
    }
}
