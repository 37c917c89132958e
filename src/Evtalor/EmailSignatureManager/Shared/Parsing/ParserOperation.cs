/*
 * Writes the detailed parse log for TemplateParser: a start banner with the whole template, one
 * line per fragment or tag with control characters shown as escapes, and an end banner with a
 * count of resolved fields. Detail lines are written only while TemplateParser.DetailedLogging is
 * set, but the opening Debug line is written either way. ReportParseDetail sets
 * _includeFullNameAndTimeStamp just for its RawData call and then resets it to true, and
 * FormatEventMessage formats with whatever value is current.
 */
using System;
using System.Diagnostics;
using Serilog.Events;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	/// <summary>
	///	Represents an operation, performed by <see cref="TemplateParser"/>, that can be reported
	/// on 'real-time' by the owning application.
	/// </summary>
	public class ParserOperation : OperationBase
	{
		// fields...
		private bool _includeFullNameAndTimeStamp = true;

		// constructors...
		private ParserOperation (string className, string methodName) : base(className, methodName)	{ }
		/// <summary>
		/// TemplateParser nests one of these under the caller's operation for each Parse call.
		/// </summary>
		internal ParserOperation (string className, string methodName, OperationBase parentOperation) : base(className, methodName, parentOperation)	{ }

		// methods...
		internal void ReportParseStarting (ParseEngine engine, string template, bool parseCommands)
		{
			if (parseCommands)
			{
				Debug("Parsing commands in the template");
			}
			else
			{
				Debug("Parsing fields in the template");
			}

			// Only the template dump carries the full name and timestamp; the banner and the
			// per-tag lines are written without them.
			ReportParseDetail("The current definition of the template is as follows:" + Environment.NewLine + template, true);
			ReportParseDetail("~~~~ START TEMPLATE PARSE ~~~~", false);
		}

		internal void ReportParsedValue (string value, string prefix)
		{
			// Control characters become visible escapes so a multi-line fragment stays on one log
			// line; value must not be null.
			string displayValue = value.Replace("\n", @"\n").Replace("\r", @"\r").Replace("\t", @"\t");
			displayValue = prefix + " " + displayValue;

			this.ReportParseDetail(displayValue, false);
		}

		internal void ReportParseFinished (ParseEngine engine, bool parseCommands, IFieldValueResolver resolver)
		{
			// Counts are reported only after the field pass of the Classic engine with a resolver;
			// for example, three resolved fields give "3 fields were updated".
			if ((!parseCommands) && (engine == ParseEngine.Classic) && (resolver != null))
			{
				ResolvedFieldCollection resolvedFields = resolver.GetResolvedFields();
				if ((resolvedFields == null) || (resolvedFields.Count == 0))
				{
					ReportParseDetail("There were no updated fields", false);
				}
				else if (resolvedFields.Count == 1)
				{
					ReportParseDetail("One field was updated", false);
				}
				else
				{
					ReportParseDetail(String.Format("{0} fields were updated", resolvedFields.Count), false);
				}
			}

			ReportParseDetail("~~~~~ END TEMPLATE PARSE ~~~~~", false);
		}

		private void ReportParseDetail (string message, bool includeFullNameAndTimeStamp)
		{
			if (TemplateParser.DetailedLogging)
			{
				// The default is true, and it is restored after the call, so the per-message
				// choice affects only this entry.
				_includeFullNameAndTimeStamp = includeFullNameAndTimeStamp;

				// since the next call will route through Serilog's formatting messages, we need to escape the handlebars
				// to stop their contents being considered as positional tokens...
				string displayMessage = message.Replace("{", "{{").Replace("}", "}}");

        // For example, "{FIRSTNAME}" is passed on as "{{FIRSTNAME}}".
        this.RawData(displayMessage);

				_includeFullNameAndTimeStamp = true;
			}
		}

		protected override string FormatEventMessage (DateTime whenReported, LogEventLevel level, string message)
		{
			// The same flag is passed for two of the base arguments, and the last is fixed at
			// false.
			return base.FormatEventMessage(whenReported, level, message, _includeFullNameAndTimeStamp, _includeFullNameAndTimeStamp, false);
		}

		// properties...
		protected override string NamespaceName
		{
			get { return "Evtalor.EmailSignatureManager.Shared.Parsing"; }
		}
	}
}
