using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Serilog;

namespace Evtalor.Common
{
    /// <summary>
    /// Builds operations (whose constructors are usually not public) and gives them the logger and message formatter to use.
    /// </summary>
    public class OperationFactory
    {
        /// <summary>The factory used when none other is configured.</summary>
        public static OperationFactory Default { get; set; } = new OperationFactory();

        /// <summary>The logger operations report to; null means Serilog's global <see cref="Log.Logger"/>.</summary>
        public ILogger Logger { get; set; }

        /// <summary>Formats the text of cached events.</summary>
        public IEventMessageFormatter Formatter { get; set; } = new DefaultEventMessageFormatter();

        /// <summary>Whether the thread id is included in formatted event messages.</summary>
        public bool IncludeThreadInLogEntries { get; set; }

        /// <summary>The Windows event log source exceptions are written to (none when null).</summary>
        public string EventLogSourceName { get; set; }

        /// <summary>Builds an operation through its (string className, string methodName) constructor; the method name defaults to the caller's.</summary>
        public T Build<T>(string className, [CallerMemberName] string methodName = null) where T : OperationBase
        {
            var operation = (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { className, methodName }, null);
            operation.Factory = this;
            if (Logger != null)
                operation.SetLogger(Logger);
            return operation;
        }
    }
}
