/*
 * Measures the time from an instant to a given end or to the system clock, and strips the
 * milliseconds from instants.
 */
using System;


namespace NodaTime
{
	public static class InstantExtensions
	{

		public static Duration Elapsed(this Instant instant, Instant? basis = null)
		{
			var end = basis ?? SystemClock.Instance.GetCurrentInstant();
			// The result is negative when the instant is later than the end.
			return end - instant;
		}

		public static TimeSpan ElapsedAsTimespan(this Instant instant, DateTime? basisUtc = null)
		{
			// Instant.FromDateTimeUtc throws unless basisUtc has Kind Utc.
			var end = basisUtc.HasValue ? Instant.FromDateTimeUtc(basisUtc.Value) : SystemClock.Instance.GetCurrentInstant();
			return (end - instant).ToTimeSpan();
		}

		public static Instant? RemoveMilliseconds(this Instant? instant)
		{
			if (instant.HasValue) {
				return instant.Value.RemoveMilliseconds();
			}
			else {
				return null;
			}
		}

		public static Instant RemoveMilliseconds(this Instant instant)
		{
			// Truncation goes through a UTC DateTime and the DateTime helper, then back to an
			// Instant.
			var value = instant.ToDateTimeUtc().RemoveMilliseconds(null);
			return Instant.FromDateTimeUtc(value);
		}

	}

}
