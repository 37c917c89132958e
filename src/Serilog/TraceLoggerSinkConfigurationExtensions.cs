/*
 * Registers a Trace sink in a Serilog configuration. The arguments are checked first. A
 * message-template formatter is then built from the output template. That formatter goes to a
 * TraceSink, which is added with the given minimum level and optional level switch.
 */
using System;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;
using Evtalor.Common;


namespace Serilog
{
	public static class TraceLoggerSinkConfigurationExtensions
	{
		/// <summary>
		/// Renders the time stamp with its offset, the level, the message, then a newline and any
		/// exception.
		/// </summary>
		private const String DefaultOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}";

		public static LoggerConfiguration Trace
		(
			 this LoggerSinkConfiguration sinkConfiguration,
			LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
			String outputTemplate = DefaultOutputTemplate,
			IFormatProvider formatProvider = null,
			LoggingLevelSwitch levelSwitch = null
		)
		{
			Guard.NotNull(sinkConfiguration);
			// A blank template is rejected before the formatter is built.
			Guard.NotNullEmptyOrWhitespace(nameof(outputTemplate), outputTemplate);

			var textFormatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);

			var sink = new TraceSink(textFormatter);

			return sinkConfiguration.Sink(sink, restrictedToMinimumLevel, levelSwitch);
		}

	}

}
