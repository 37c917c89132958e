/*
 * Sets a LoggerConfiguration's minimum level from a LogEventLevel, using the dedicated Verbose and
 * Debug calls for those two levels and MinimumLevel.Is for all others.
 */
using Serilog.Events;


namespace Serilog
{
	public static partial class LoggerConfigurationExtensions
	{

		public static LoggerConfiguration SetMinimumLevel(this LoggerConfiguration loggerConfiguration, LogEventLevel level)
		{
			if (level == LogEventLevel.Verbose) {
				return loggerConfiguration.MinimumLevel.Verbose();
			}
			else if (level == LogEventLevel.Debug) {
				return loggerConfiguration.MinimumLevel.Debug();
			}

			return loggerConfiguration.MinimumLevel.Is(level);
		}

	}

}
