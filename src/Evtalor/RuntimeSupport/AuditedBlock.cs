using System;
using System.Globalization;
using Evtalor.ExceptionHandling;
using Evtalor.RuntimeSupport.Operations;
using Serilog.Events;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Audits a block of legacy code: writes method entry and exit (with the method's result), indented lines in between,
    /// and routes exceptions to the log and the <see cref="ExceptionManager"/>.
    /// </summary>
    public class AuditedBlock : IDisposable
    {
        private readonly object _sync = new object();
        private readonly bool _logBegin;
        private readonly bool _logResult;
        private readonly bool _alwaysLogEntryExit;
        private ConvertedOperation _convertedOperation;
        private string _methodResult;
        private bool _disposed;

        public AuditedBlock(LegacyOperationBase operation)
            : this(operation, true, true, false)
        {
        }

        /// <param name="overallToLog">Whether the block's entry and exit are written at all.</param>
        public AuditedBlock(LegacyOperationBase operation, bool overallToLog)
            : this(operation, overallToLog, overallToLog, false)
        {
        }

        /// <param name="traceOperation">Whether entry and exit are written even when verbose logging is off.</param>
        /// <param name="preventEntryExitLogging">Whether entry and exit are never written.</param>
        public AuditedBlock(LegacyOperationBase operation, bool traceOperation, bool preventEntryExitLogging)
            : this(operation, !preventEntryExitLogging, !preventEntryExitLogging, traceOperation)
        {
        }

        /// <param name="logBegin">Whether entry is written.</param>
        /// <param name="logResult">Whether exit (with the result) is written.</param>
        /// <param name="alwaysLogEntryExit">Whether entry and exit are written even when verbose logging is off.</param>
        public AuditedBlock(LegacyOperationBase operation, bool logBegin, bool logResult, bool alwaysLogEntryExit = false)
        {
            Operation = operation ?? throw new ArgumentNullException(nameof(operation));
            var forced = operation.ForceRecordMethodEntryExit || operation.ForceRawDataLogging;
            _logBegin = (logBegin || forced) && !operation.SuppressAuditedBlockOutput;
            _logResult = (logResult || forced) && !operation.SuppressAuditedBlockOutput;
            _alwaysLogEntryExit = alwaysLogEntryExit || forced;

            if (_logBegin)
                Write(EntryExitLevel, "Entering " + operation.MethodName);
        }

        public LegacyOperationBase Operation { get; }

        /// <summary>The operation (for code using <see cref="Common.OperationBase"/>) built from <see cref="Operation"/>.</summary>
        public ConvertedOperation ConvertedOperation
        {
            get
            {
                lock (_sync)
                {
                    return _convertedOperation ?? (_convertedOperation = ConvertedOperation.Build(Operation));
                }
            }
        }

        private LogEventLevel EntryExitLevel => _alwaysLogEntryExit ? LogEventLevel.Information : LogEventLevel.Debug;

        /// <summary>Writes an indented line (composite format, as <see cref="string.Format(string, object[])"/>).</summary>
        public void WriteLine(string format, params object[] args)
        {
            if (Operation.SuppressAuditedBlockOutput)
                return;
            var text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
            Write(Operation.ForceRawDataLogging ? LogEventLevel.Information : LogEventLevel.Debug, "    " + text);
        }

        /// <summary>Sets the text written as the method's result on exit.</summary>
        public void SetMethodResult(string format, params object[] args)
        {
            lock (_sync)
            {
                _methodResult = args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
            }
        }

        /// <summary>Sets the value written as the method's return value on exit.</summary>
        public void SetReturnValue(object value)
        {
            SetMethodResult("Returned {0}", value ?? "<null>");
        }

        /// <summary>Writes the exception to the log and passes it to the <see cref="ExceptionManager"/> (which throws <see cref="UnhandledException"/> if no handler handles it).</summary>
        public void HandleFrameworkException(Exception ex)
        {
            if (ExceptionManager.ExtendedHandler == null)
                ApplicationLog.WriteFrameworkException(ex, Operation);
            ExceptionManager.HandleFrameworkException(ex, Operation);
        }

        private void Write(LogEventLevel level, string text)
        {
            ApplicationLog.Write(level, text, null, Operation.MethodName);
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposed)
                    return;
                _disposed = true;
            }

            if (_logResult)
                Write(EntryExitLevel, "Leaving " + Operation.MethodName + (_methodResult == null ? string.Empty : ": " + _methodResult));

            if (Operation.ForceWriteOutputCacheOnDisposal)
                ApplicationLog.WriteCachedOutput();

            _convertedOperation?.Dispose();
        }
    }
}
