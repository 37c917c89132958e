/*
 * Builds one log line by appending optional parts in a fixed order: thread id, local time stamp,
 * the operation's full name, a level tag, then the message itself.
 */
using System;
using System.Text;


namespace Evtalor.Common
{
	internal class DefaultEventMessageFormatter : IEventMessageFormatter
	{
		public DefaultEventMessageFormatter()
		{
		}

		#region IEventMessageFormatter members

		String IEventMessageFormatter.Format(OperationBase operation, DateTime whenReported, Serilog.Events.LogEventLevel level, String message, Boolean withFullName, Boolean withTimeStamp, Boolean withLevel)
		{
			StringBuilder str = new StringBuilder();

			var factory = operation.Factory;
			// A null factory counts as not asking for thread ids.
			if (factory?.IncludeThreadInLogEntries == true) {
				str.Append("[Thread: ");
				str.Append(System.Threading.Thread.CurrentThread.ManagedThreadId);
				str.Append("] ");
			}

			if (withTimeStamp) {
				// Only UTC times are converted; Local and Unspecified times are printed as given.
				var whenLocal = (whenReported.Kind == DateTimeKind.Utc) ? whenReported.ToLocalTime() : whenReported;
				str.Append(whenLocal, "dd-MMM-yyyy HH:mm:ss.fff");
				str.Append("\t");
			}

			if (withFullName) {
				str.Append(operation.FullName);
				str.Append(": ");
			}

			if (withLevel) {
				// Only Fatal, Error and Warning get a tag; other levels add nothing even when
				// withLevel is true.
				if (level == Serilog.Events.LogEventLevel.Fatal) {
					str.Append("[FTL] ");
				}
				else if (level == Serilog.Events.LogEventLevel.Error) {
					str.Append("[ERR] ");
				}
				else if (level == Serilog.Events.LogEventLevel.Warning) {
					str.Append("[WRN] ");
				}
			}

			str.Append(message);

			return str.ToString();
		}

		#endregion

	}

}
