namespace System;

/// <summary>
///     DateTime extension methods.
/// </summary>
public static partial class DateTimeExtensions
{
    /// <summary>
    ///     Makes the DateTime have kind Local.
    /// </summary>
    /// <param name="value">The DateTime value.</param>
    /// <returns>DateTime object with kind Local.</returns>
    public static DateTime MakeLocalDate(this DateTime value)
    {
        // The time of day is dropped, so 2024-03-05 17:40 UTC becomes 2024-03-05 00:00 Local; the
        // date parts are kept as they are, not converted.
        return new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, DateTimeKind.Local);
    }
}
