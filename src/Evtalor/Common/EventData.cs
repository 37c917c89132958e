using NodaTime;
using Serilog.Events;
using System;

namespace Evtalor.Common
{
    /// <summary>
    /// Data associated with a recorded event.
    /// </summary>
    public class EventData
    {
        internal EventData(LogEventLevel level, string message)
        {
            Level = level;
            Message = message;
            WhenReported = SystemClock.Instance.GetCurrentInstant();
        }

        internal EventData(string message, Exception ex)
            : this(LogEventLevel.Error, message)
        {
            Exception = ex;
        }

        /// <summary>
        /// The timestamp at which the event was reported.
        /// </summary>
        public Instant WhenReported { get; }

        /// <summary>
        /// The severity of the event.
        /// </summary>
        public LogEventLevel Level { get; }

        /// <summary>
        /// The message (if any) for the event.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// The exception (if any) for the event.
        /// </summary>
        public Exception Exception { get; }
    }
}
