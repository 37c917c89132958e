/*
 * Adds NodaTime helpers that measure the time from an instant to a given basis or to the system
 * clock's current instant.
 */
using System;
using NodaTime;

namespace Evtalor.Common
{
	public static class NodaTimeExtensions
	{
		public static bool IsNonZero(this Duration duration, DurationBasis basis = DurationBasis.Milliseconds)
		{
			switch (basis)
			{
				case DurationBasis.Hours:
					// The coarser bases need at least one whole unit, so 59 seconds counts as
					// non-zero by Seconds but not by Minutes, while the default only needs a
					// positive number of milliseconds.
					return (duration.TotalHours >= 1);

				case DurationBasis.Minutes:
					return (duration.TotalMinutes >= 1);

				case DurationBasis.Seconds:
					return (duration.TotalSeconds >= 1);

				default:
					return (duration.TotalMilliseconds > 0);
			}
		}

		public static Duration Elapsed(this Instant instant, Instant? basis = null)
		{
			Instant basisInstant;
			if (basis != null)
				basisInstant = basis.Value;
			else
				basisInstant = SystemClock.Instance.GetCurrentInstant();

			// Basis minus instant is positive when the instant is earlier and negative when it
			// lies after the basis.
			var elapsed = (basisInstant - instant);
			return (elapsed);
		}

		public static TimeSpan ElapsedAsTimespan(this Instant instant, DateTime? basisUtc = null)
		{
			Instant basisInstant;
			// Instant.FromDateTimeUtc throws unless the DateTime's Kind is Utc.
			if (basisUtc != null)
				basisInstant = Instant.FromDateTimeUtc(basisUtc.Value);
			else
				basisInstant = SystemClock.Instance.GetCurrentInstant();

			var duration = (basisInstant - instant);
			return (duration.ToTimeSpan());
		}
	}
}
