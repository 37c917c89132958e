/*
 * Serilog sink that renders each event through the supplied formatter into a string buffer, then
 * writes the result as one line to System.Diagnostics.Trace.
 */
using System;
using System.IO;
using System.Diagnostics;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Evtalor.Common;


namespace Serilog
{
	/// <summary>
	/// A <see cref="ILogEventSink" /> that writes log events to a Windows Trace.
	/// </summary>
	public class TraceSink : ILogEventSink
	{
		#region Fields

		private readonly ITextFormatter _textFormatter;

		#endregion

		#region Constructors

		public TraceSink(ITextFormatter textFormatter)
		{
			Guard.NotNull(nameof(textFormatter), textFormatter);

			this._textFormatter = textFormatter;
		}

		#endregion

		#region ILogEventSink members

		void ILogEventSink.Emit(LogEvent logEvent)
		{
			// Null events are ignored.
			if (logEvent != null) {
				using (var buffer = new StringWriter()) {
					_textFormatter.Format(logEvent, buffer);
					// Trimming removes the template's trailing newline, which would otherwise add
					// a blank line after Trace.WriteLine adds its own.
					var message = buffer.ToString().Trim();
					Trace.WriteLine(message);
				}
			}
		}

		#endregion

	}

}
