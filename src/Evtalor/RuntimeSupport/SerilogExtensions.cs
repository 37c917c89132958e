/*
 * Maps the logging flags to a Serilog minimum level, with raw data taking priority over verbose.
 */
namespace Evtalor.RuntimeSupport
{
    public static class SerilogExtensions
    {
        public static Serilog.LoggerConfiguration SetMinimumLevelFrom(this Serilog.LoggerConfiguration loggerConfiguration, ILoggingConfiguration config)
        {
            // A null flag counts as off; with neither flag set, the level is Information.
            if (config.RawDataLogging ?? false)
            {
                return loggerConfiguration.MinimumLevel.Verbose();
            }
            if (config.VerboseLogging ?? false)
            {
                return loggerConfiguration.MinimumLevel.Debug();
            }
            return loggerConfiguration.MinimumLevel.Information();
        }
    }
}
