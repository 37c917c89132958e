/*
 * Adds a Serilog configuration method that sends log events to TraceSink. It checks its arguments,
 * builds a MessageTemplateTextFormatter from the output template and format provider, and
 * registers the sink with the minimum level and the optional level switch.
 */
using System;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;

namespace Evtalor.Common.Serilog
{
    public static class TraceLoggerSinkConfigurationExtensions
    {
        /// <summary>
        /// Timestamp with milliseconds and UTC offset, then the level, message, a newline and any
        /// exception.
        /// </summary>
        private const string DefaultOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}";

        public static LoggerConfiguration Trace(
                  this LoggerSinkConfiguration sinkConfiguration,
                  LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
                  string outputTemplate = DefaultOutputTemplate,
                  IFormatProvider formatProvider = null,
                  LoggingLevelSwitch levelSwitch = null)
        {
            Guard.NotNull(nameof(sinkConfiguration), sinkConfiguration);
            // A template that is null, empty or whitespace is rejected before the formatter is
            // built.
            Guard.NotNullEmptyOrWhitespace(nameof(outputTemplate), outputTemplate);

            var formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);

            var sink = new TraceSink(formatter);
            return sinkConfiguration.Sink(sink, restrictedToMinimumLevel, levelSwitch);
        }
    }
}
