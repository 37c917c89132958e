/*
 * Adds an operation's source context and context data to a Serilog event. Error and Fatal events
 * also get the operation's method stack; other levels get its full name instead. Every property is
 * added only when absent, so values already on the event win.
 */
using System;
using System.Collections.Generic;


namespace Serilog.Events
{
	internal static class LogEventExtensions
	{

		public static LogEvent AddContextFor(this LogEvent logEvent, Evtalor.Common.OperationBase operation)
		{

			const String propertyName = "SourceContext";

			var value = operation.GetSourceContext();

			// SourceContext is added before the context data, so a context-data key with that name
			// is ignored.
			logEvent.AddPropertyIfAbsent(propertyName, value).AddContextData(operation.ContextData);
			if (logEvent.Level == LogEventLevel.Error || logEvent.Level == LogEventLevel.Fatal) {
				return logEvent.AddPropertyIfAbsent("MethodStack", operation.Stack);
			}
			else {
				return logEvent.AddPropertyIfAbsent("MethodName", operation.FullName);
			}

		}

		public static LogEvent AddContextData(this LogEvent logEvent, IDictionary<String, Object> contextData)
		{
			if (!contextData.IsNullOrEmpty()) {
				foreach (var kvp in contextData) {
					logEvent.AddPropertyIfAbsent(kvp.Key, kvp.Value);
				}
			}

			return logEvent;

		}

		public static LogEvent AddPropertyIfAbsent(this LogEvent logEvent, String name, Object value)
		{

			// ScalarValue wraps the object as it is, without destructuring it.
			var prop = new LogEventProperty(name, new ScalarValue(value));
			logEvent.AddPropertyIfAbsent(prop);

			return logEvent;

		}

	}

}
