/*
 * Time units, from milliseconds up to days, for expressing a duration.
 */
namespace Evtalor.Common
{
    public enum DurationBasis
    {
        Milliseconds,
        Seconds,
        Minutes,
        Hours,
        Days
    }
}
