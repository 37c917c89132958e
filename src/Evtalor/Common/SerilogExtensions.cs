using Evtalor.RuntimeSupport;
using System.Collections.Generic;
using Serilog;
using Serilog.Events;

namespace Evtalor.Common
{
	public static class SerilogExtensions
	{
		public static LoggerConfiguration SetMinimumLevelFrom(this LoggerConfiguration loggerConfiguration, ILoggingConfiguration config)
		{
			if (config.RawDataLogging == true)
				return (loggerConfiguration.MinimumLevel.Verbose());

			if (config.VerboseLogging == true)
				return (loggerConfiguration.MinimumLevel.Debug());

			return (loggerConfiguration.MinimumLevel.Information());
		}

		public static ReportLogLevel ToReportLogLevel(this LogEventLevel level)
		{
			switch (level)
			{
				case LogEventLevel.Verbose:
					return ReportLogLevel.RawData;

				case LogEventLevel.Debug:
					return ReportLogLevel.Debug;

				case LogEventLevel.Information:
					return ReportLogLevel.Information;

				case LogEventLevel.Warning:
					return ReportLogLevel.Warning;

				case LogEventLevel.Error:
					return ReportLogLevel.Error;

				case LogEventLevel.Fatal:
					return ReportLogLevel.Fatal;

				default:
					return ReportLogLevel.None;
			}
		}

		public static ILogger ForContext(this ILogger logger, IDictionary<string, object> contextData)
		{
			var contextualizedLogger = logger;

			if (contextData != null)
			{
				foreach (var entry in contextData)
				{
					contextualizedLogger = contextualizedLogger.ForContext(entry.Key, entry.Value);
				}
			}

			return (contextualizedLogger);
		}

		/// <summary>
		/// Gets a list of structured properties to represent the specified parameters based on the specified message template.
		/// </summary>
		/// <param name="template">The message template providing the names to be associated with each value.</param>
		/// <param name="values">The values for which to create associated properties.  These values should correspond to all place-holders arguments defined within the specified message template.</param>
		/// <returns>A list of structured properties representing the specified parameters.</returns>
		internal static List<LogEventProperty> GetProperties(this MessageTemplate template, params object[] values)
		{
			var properties = new List<LogEventProperty>();

			var names = template.GetPropertyNames();
			for (int index = 0; index < values.Length && index < names.Count; index++)
			{
				var name = names[index];
				var scalarValue = new ScalarValue(values[index]);
				var property = new LogEventProperty(name, scalarValue);
				properties.Add(property);
			}

			return (properties);
		}

		private static List<string> GetPropertyNames(this MessageTemplate template)
		{
			var names = new List<string>();

			foreach (var token in template.Tokens)
			{
				if (token is Serilog.Parsing.PropertyToken propertyToken)
				{
					names.Add(propertyToken.PropertyName);
				}
			}

			return (names);
		}
	}
}
