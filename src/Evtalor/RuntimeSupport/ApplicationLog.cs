using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Evtalor.Common;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// The application-wide log used by legacy code (audited blocks and framework exceptions): writes lines through Serilog
    /// (and optionally to <see cref="Trace"/>), can cache them, be silenced, and holds the logging switches.
    /// </summary>
    public static class ApplicationLog
    {
        private static OperationFactory _operationFactory;
        private static readonly object _sync = new object();
        private static List<string> _cachedOutput;
        private static readonly List<Exception> _exceptionsHandledSilently = new List<Exception>();

        [ThreadStatic] private static int _silentDepth;
        [ThreadStatic] private static bool _handlingExceptionsSilently;

        /// <summary>The factory that builds operations for legacy code.</summary>
        public static OperationFactory OperationFactory
        {
            get => _operationFactory ?? Common.OperationFactory.Default;
            set => _operationFactory = value;
        }

        /// <summary>The verbose-logging switch as set (null when never set).</summary>
        public static bool? VerboseLoggingRaw { get; set; }

        /// <summary>The raw-data-logging switch as set (null when never set).</summary>
        public static bool? RawDataLoggingRaw { get; set; }

        /// <summary>Whether verbose entries are logged (off unless set).</summary>
        public static bool VerboseLogging => VerboseLoggingRaw ?? false;

        /// <summary>Whether raw data is logged (off unless set).</summary>
        public static bool RawDataLogging => RawDataLoggingRaw ?? false;

        public static bool TcpIpLogging { get; set; }

        public static bool RegistryLogging { get; set; }

        /// <summary>Whether lines are also written to <see cref="Trace"/>.</summary>
        public static bool WriteToTraceObject { get; set; }

        /// <summary>The name of the log file the running log was set up with.</summary>
        public static string LogFileBasisName { get; set; }

        /// <summary>
        /// Initialises the running log from a configuration: applies its switches, writes at the level they imply and, when it
        /// names a log file, to that file as well as to the given sinks.
        /// </summary>
        public static void Initialise(ILoggingConfiguration config, params ILogEventSink[] sinks)
        {
            config.Apply();
            LogFileBasisName = config.LogFileName;

            var loggerConfiguration = new LoggerConfiguration().SetMinimumLevelFrom(config);
            if (!string.IsNullOrWhiteSpace(LogFileBasisName))
                loggerConfiguration.WriteTo.File(LogFileBasisName);
            foreach (var sink in sinks)
                loggerConfiguration.WriteTo.Sink(sink);

            Log.CloseAndFlush();
            Log.Logger = loggerConfiguration.CreateLogger();
        }

        #region Silence and silent exception handling

        /// <summary>Stops the current thread writing to the log until the returned object is disposed.</summary>
        public static IDisposable MakeSilent()
        {
            _silentDepth++;
            return new SilentScope();
        }

        private sealed class SilentScope : IDisposable
        {
            private bool _disposed;

            public void Dispose()
            {
                if (!_disposed)
                {
                    _disposed = true;
                    _silentDepth--;
                }
            }
        }

        public static void SetHandleExceptionsSilently() => _handlingExceptionsSilently = true;

        public static void SetHandleExceptionsNormally() => _handlingExceptionsSilently = false;

        public static bool IsHandlingExceptionsSilently() => _handlingExceptionsSilently;

        /// <summary>Records an exception that was handled without being reported to the event log.</summary>
        public static void RecordExceptionHandledSilently(Exception ex)
        {
            if (ex == null)
                return;
            lock (_exceptionsHandledSilently)
            {
                _exceptionsHandledSilently.Add(ex);
            }
            Write(LogEventLevel.Debug, "Exception handled silently: " + ex.GetType().FullName + ": " + ex.Message, null, null);
        }

        #endregion

        #region Output caching

        /// <summary>Holds log lines back until <see cref="WriteCachedOutput"/> or <see cref="DisableOutputCaching"/>.</summary>
        public static void EnableOutputCaching()
        {
            lock (_sync)
            {
                _cachedOutput = _cachedOutput ?? new List<string>();
            }
        }

        public static void DisableOutputCaching()
        {
            WriteCachedOutput();
            lock (_sync)
            {
                _cachedOutput = null;
            }
        }

        /// <summary>Writes out (and clears) the lines held back by output caching.</summary>
        public static void WriteCachedOutput()
        {
            string[] lines;
            lock (_sync)
            {
                if (_cachedOutput == null || _cachedOutput.Count == 0)
                    return;
                lines = _cachedOutput.ToArray();
                _cachedOutput.Clear();
            }
            var logger = Logger;
            foreach (var line in lines)
                logger.Information("{Line:l}", line);
        }

        #endregion

        #region Writing

        public static void WriteLine(ReportLogLevel level, bool withTimeStamp, string format, params object[] args)
        {
            if (level == ReportLogLevel.None)
                return;
            // TimedEvent lines are written at Information level.
            Write(level.ToLogEventLevel(), Format(withTimeStamp, format, args), null, null);
        }

        public static void WriteLine(LogLineType lineType, bool withTimeStamp, string format, params object[] args)
        {
            var text = Format(withTimeStamp, format, args);
            if (lineType == LogLineType.Indented)
                text = "    " + text;
            Write(LogEventLevel.Information, text, null, null);
        }

        public static void WriteFrameworkException(Exception ex)
        {
            WriteFrameworkException(ex, null, ExceptionLogLevel.High);
        }

        public static void WriteFrameworkException(Exception ex, ExceptionLogLevel level)
        {
            WriteFrameworkException(ex, null, level);
        }

        public static void WriteFrameworkException(Exception ex, LegacyOperationBase operation)
        {
            WriteFrameworkException(ex, operation, ExceptionLogLevel.High);
        }

        /// <summary>Writes an exception (message, or full details with stack traces) at the severity the level implies.</summary>
        public static void WriteFrameworkException(Exception ex, LegacyOperationBase operation, ExceptionLogLevel level)
        {
            if (ex == null)
                return;

            var sb = new StringBuilder();
            sb.Append("Exception");
            if (operation != null)
                sb.Append(" in ").Append(operation.MethodName);
            sb.Append(": ");
            if (level == ExceptionLogLevel.ExceptionOnly)
            {
                sb.Append(ex.GetType().FullName).Append(": ").Append(ex.Message);
            }
            else
            {
                sb.AppendLine();
                ex.WriteTo(sb);
                if (!string.IsNullOrWhiteSpace(operation?.StackTrace))
                    sb.AppendLine().AppendLine("Stack Trace:").Append(operation.StackTrace);
                if (!string.IsNullOrWhiteSpace(operation?.EventLogDetail))
                    sb.AppendLine().AppendLine("Additional Information:").Append(operation.EventLogDetail);
            }

            Write(ToLogEventLevel(level), sb.ToString(), null, operation?.MethodName);
        }

        private static LogEventLevel ToLogEventLevel(ExceptionLogLevel level)
        {
            switch (level)
            {
                case ExceptionLogLevel.Verbose:
                    return LogEventLevel.Verbose;
                case ExceptionLogLevel.Ignorable:
                case ExceptionLogLevel.NoVisibleError:
                case ExceptionLogLevel.ExceptionOnly:
                    return LogEventLevel.Debug;
                case ExceptionLogLevel.Low:
                case ExceptionLogLevel.Warning:
                case ExceptionLogLevel.As_Warning:
                    return LogEventLevel.Warning;
                case ExceptionLogLevel.Critical:
                case ExceptionLogLevel.Alarm:
                    return LogEventLevel.Fatal;
                default:
                    return LogEventLevel.Error;
            }
        }

        private static string Format(bool withTimeStamp, string format, object[] args)
        {
            var text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
            return withTimeStamp ? DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture) + "\t" + text : text;
        }

        private static ILogger Logger => OperationFactory.Logger ?? Log.Logger;

        /// <summary>Writes one line (nothing while silent; held back while output caching is on).</summary>
        internal static void Write(LogEventLevel level, string text, Exception ex, string methodName)
        {
            if (_silentDepth > 0)
                return;

            if (WriteToTraceObject)
                Trace.WriteLine(text);

            lock (_sync)
            {
                if (_cachedOutput != null)
                {
                    _cachedOutput.Add(text);
                    return;
                }
            }

            var logger = Logger;
            if (methodName != null)
                logger = logger.ForContext("MethodName", methodName);
            logger.Write(level, ex, "{Line:l}", text);
        }

        #endregion
    }
}

namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>How a line written by <see cref="ApplicationLog.WriteLine(LogLineType, bool, string, object[])"/> is laid out.</summary>
    public enum LogLineType
    {
        Normal,
        Plain,
        Indented,
        Header,
        Footer,
        Trailing,
        Trailing2,
    }

    /// <summary>The severity with which an exception is written to the log.</summary>
    public enum ExceptionLogLevel
    {
        Verbose,
        Ignorable,
        NoVisibleError,
        ExceptionOnly,
        Low,
        Warning,
        As_Warning,
        Medium,
        ErrorButNotSevere,
        Error,
        Environment,
        ExceptionDataAndTrace,
        High,
        Critical,
        Alarm,
    }
}
