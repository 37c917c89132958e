/*
 * Serilog sink that renders each event to a string with the supplied formatter and writes it to
 * System.Diagnostics.Trace.
 */
using System.Diagnostics;
using System.IO;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;

namespace Evtalor.Common.Serilog
{
    public class TraceSink : ILogEventSink
    {
        readonly ITextFormatter _textFormatter;

        public TraceSink(ITextFormatter textFormatter)
        {
            Guard.NotNull(nameof(textFormatter), textFormatter);
            _textFormatter = textFormatter;
        }

        /// <summary>
        /// Explicit interface implementation, so Emit can only be called through ILogEventSink.
        /// </summary>
        void ILogEventSink.Emit(LogEvent logEvent)
        {
            Guard.NotNull(nameof(logEvent), logEvent);

            using (var writer = new StringWriter())
            {
                _textFormatter.Format(logEvent, writer);
                // Trim removes the trailing newline from the template, so Trace.WriteLine does not
                // produce blank lines; it also strips any leading whitespace.
                var message = writer.ToString().Trim();
                Trace.WriteLine(message);
            }
        }
    }
}
