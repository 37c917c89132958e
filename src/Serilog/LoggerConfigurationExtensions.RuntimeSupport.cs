/*
 * Chooses the Serilog minimum level from the logging configuration. Raw-data logging gives Verbose
 * and takes precedence over verbose logging, which gives Debug. Otherwise the level is
 * Information, and null flags count as false.
 */
using Serilog.Configuration;
using Evtalor.RuntimeSupport;

namespace Serilog;

public static partial class LoggerConfigurationExtensions
{
    public static LoggerConfiguration SetMinimumLevelFrom(this LoggerConfiguration loggerConfiguration, ILoggingConfiguration config)
    {
        if (config.RawDataLogging.GetValueOrDefault())
        {
            return loggerConfiguration.MinimumLevel.Verbose();
        }

        if (config.VerboseLogging.GetValueOrDefault())
        {
            return loggerConfiguration.MinimumLevel.Debug();
        }

        return loggerConfiguration.MinimumLevel.Information();
    }
}
