namespace System
{
	using Evtalor.Common;
	using System.Text;

	public static class TimeSpanExtensions
	{
        /// <summary>
        /// Formats the timespan.
        /// </summary>
        /// <returns>Formatted timespan.</returns>
		public static string Format( this TimeSpan ts )
        {
            return String.Format( "{0:00}:{1:00}:{2:00}", (long)ts.TotalHours, ts.Minutes, ts.Seconds );
        }

        /// <summary>
        /// Format the TimeSpan value in English, for example "3 seconds" or "5 hours, 2 minutes, 7 seconds".
        /// </summary>
        /// <param name="ts">
        /// The <see cref="TimeSpan"/> value representing a time duration.
        /// </param>
        /// <param name="largestUnitOnly">
        /// Whether to show only the largest whole unit of time, truncating any
        /// other longer or shorter unit of time from the string output.
        /// </param>
        /// <returns>
        /// A <see cref="String"/> representation of the time duration, e.g. "5 hours, 2 minutes, 7 seconds".
        /// Returns an empty string if the TimeSpan value has no whole seconds.
        /// </returns>
        public static string FormatInEnglish( this TimeSpan ts, bool largestUnitOnly = false )
		{
			string? days = null;
			string? hours = null;
			string? minutes = null;
			string? seconds = null;

			if ( ts.Days == 1 )
			{
				days = "1 day";
			}
			else if ( ts.Days > 1 )
			{
				days = $"{ts.Days} days";
			}

			if ( !largestUnitOnly || ts.Days == 0 )
			{
				if ( ts.Hours == 1 )
				{
					hours = "1 hour";
				}
				else if ( ts.Hours > 1 )
				{
					hours = $"{ts.Hours} hours";
				}
			}

			if ( !largestUnitOnly || ts.Days == 0 && ts.Hours == 0 )
			{
				if ( ts.Minutes == 1 )
				{
					minutes = "1 minute";
				}
				else if ( ts.Minutes > 1 )
				{
					minutes = $"{ts.Minutes} minutes";
				}
			}

			if ( !largestUnitOnly || ts.Days == 0 && ts.Hours == 0 && ts.Minutes == 0 )
			{
				if ( ts.Seconds == 1 )
				{
					seconds = "1 second";
				}
				else if ( ts.Seconds > 1 )
				{
					seconds = $"{ts.Seconds} seconds";
				}
			}

			System.Text.StringBuilder result = new System.Text.StringBuilder();

			if ( days != null )
			{
				result.Append( days );
			}

			if ( hours != null )
			{
				result.AppendIfNotEmpty( ", " ).Append( hours );
			}

			if ( minutes != null )
			{
				result.AppendIfNotEmpty( ", " ).Append( minutes );
			}

			if ( seconds != null )
			{
				result.AppendIfNotEmpty( ", " ).Append( seconds );
			}

			return result.ToString();
		}

		/// <summary>
		/// Ensure a timespan has a non-negative value.
		/// </summary>
		/// <param name="value">
		/// The value.
		/// </param>
		/// <returns>
		/// A TimeSpan instance which is not negative.
		/// </returns>
		public static TimeSpan EnsureNotNegative( this TimeSpan value )
		{
			if ( value > TimeSpan.Zero )
			{
				return value;
			}

			return TimeSpan.Zero;
		}
	}
}
