using System;
using Evtalor.Common.Attributes;


namespace Evtalor.Common
{
	/// <summary>
	/// Provides useful methods for use in console applications.
	/// </summary>

	public static class ConsoleUtilities
	{
		/// <summary>
		/// Sends to the console the standard header for Evtalor tools as defined by details included in the specified <paramref name="details"/>.
		/// </summary>

		public static void WriteStandardHeader(CoreApplicationDetails details = null, bool isBetaRelease = false, bool excludeRevisionInReportedVersion = false)
		{
			var appDetails = (details ?? CoreApplicationDetails.BuildForEntryAssembly());
			if (appDetails != null) {
				appDetails.WriteToConsole(isBetaRelease, excludeRevisionInReportedVersion);
			}
		}

		public static void ReportException(Exception ex, string title = null)
		{
			ex.ReportToConsole(title);
		}

	}

}
