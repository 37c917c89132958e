/*
 * Translates report log levels into Serilog levels, mapping RawData to Verbose and the others by
 * name; any unlisted value falls back to Information instead of throwing.
 */
using Serilog.Events;

namespace Evtalor.RuntimeSupport;

public static class LoggingExtensions
{
    public static LogEventLevel ToLogEventLevel(this ReportLogLevel level)
    {
        return level switch
        {
            ReportLogLevel.RawData => LogEventLevel.Verbose,
            ReportLogLevel.Debug => LogEventLevel.Debug,
            ReportLogLevel.Information => LogEventLevel.Information,
            ReportLogLevel.Warning => LogEventLevel.Warning,
            ReportLogLevel.Error => LogEventLevel.Error,
            ReportLogLevel.Fatal => LogEventLevel.Fatal,
            _ => LogEventLevel.Information
        };
    }
}
