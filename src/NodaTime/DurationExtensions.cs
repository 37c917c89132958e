/*
 * Helpers that test, clamp and convert NodaTime durations.
 */
using System;
using Evtalor.Common;


namespace NodaTime
{
	public static class DurationExtensions
	{

		public static Boolean IsNonZero(this Duration duration, DurationBasis basis = DurationBasis.Milliseconds)
		{
			switch (basis) {
				case DurationBasis.Days:
					// For the coarse bases a whole unit is needed, so 59 minutes is not non-zero
					// by Hours; the default branch counts any positive length, and negative
					// durations give false in every case.
					return duration.TotalDays >= 1d;
				case DurationBasis.Hours:
					return duration.TotalHours >= 1d;
				case DurationBasis.Minutes:
					return duration.TotalMinutes >= 1d;
				case DurationBasis.Seconds:
					return duration.TotalSeconds >= 1d;
				default:
					return duration.TotalMilliseconds > 0d;
			}
		}

		public static Duration EnsureNotLessThan(this Duration duration, Duration minimum)
		{
			if (duration < minimum) {
				return minimum;
			}
			else {
				return duration;
			}
		}

		public static Duration EnsureNotGreaterThan(this Duration duration, Duration maximum)
		{
			if (duration > maximum) {
				return maximum;
			}
			else {
				return duration;
			}
		}

		public static Int32 GetTotalMillisecondsAsInt32(this Duration duration)
		{
			// Values outside the Int32 range are clamped, e.g. 30 days gives Int32.MaxValue.
			if (duration.TotalMilliseconds > Int32.MaxValue) {
				return Int32.MaxValue;
			}
			else if (duration.TotalMilliseconds < Int32.MinValue) {
				return Int32.MinValue;
			}
			else {
				// Convert.ToInt32 rounds to the nearest even integer on a tie, so 2.5 ms becomes
				// 2.
				return Convert.ToInt32(duration.TotalMilliseconds);
			}
		}

	}

}
