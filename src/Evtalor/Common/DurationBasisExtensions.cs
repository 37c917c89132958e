/*
 * Converts a DurationBasis unit and an unsigned count into a NodaTime Duration.
 */
using NodaTime;
using System;

namespace Evtalor.Common
{
    public static class DurationBasisExtensions
    {
        /// <summary>
        /// Builds a duration for the basis and the given value.
        /// </summary>
        public static Duration ToDuration(this DurationBasis basis, uint value)
        {
            // Each case passes the count to the matching factory, so Hours with 3 gives a
            // three-hour Duration; the uint parameter rules out negative durations.
            switch (basis)
            {
                case DurationBasis.Days:
                    return Duration.FromDays(value);
                case DurationBasis.Hours:
                    return Duration.FromHours(value);
                case DurationBasis.Minutes:
                    return Duration.FromMinutes(value);
                case DurationBasis.Seconds:
                    return Duration.FromSeconds(value);
                case DurationBasis.Milliseconds:
                    return Duration.FromMilliseconds(value);
                // Any other value, such as an undefined integer cast to DurationBasis, throws
                // ArgumentException.
                default:
                    throw new ArgumentException("Invalid basis");
            }
        }
    }
}
