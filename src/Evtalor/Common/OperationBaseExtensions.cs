/*
 * Logging helpers for `OperationBase`. `TcpIp` reports only when `ApplicationLog.TcpIpLogging` is
 * on. `RawData` reports at Serilog's Verbose level. `Report` converts a `ReportLogLevel` before
 * reporting. `SetSilentIf` and `SetSilentIfNot` silence the operation conditionally and return it
 * so calls can be chained.
 */
using Serilog.Events;
using Evtalor.RuntimeSupport;

namespace Evtalor.Common;

public static partial class OperationBaseExtensions
{
    /// <summary>
    /// Returns the same operation whether or not anything was logged, so calls can be chained.
    /// </summary>
    public static OperationBase TcpIp(this OperationBase operation, ReportLogLevel level, string msg)
    {
        if (ApplicationLog.TcpIpLogging)
        {
            operation.Report(level, msg);
        }
        return operation;
    }

    public static void RawData(this OperationBase operation, string message)
    {
        operation.Report(LogEventLevel.Verbose, message, null, null);
    }

    public static void RawData(this OperationBase operation, string template, params object[] values)
    {
        operation.Report(LogEventLevel.Verbose, template, values, null);
    }

    public static void Report(this OperationBase operation, ReportLogLevel level, string template, params object[] properties)
    {
        // properties can be null.
        LogEventLevel logEventLevel = LoggingExtensions.ToLogEventLevel(level);
        operation.Report(logEventLevel, template, properties, null);
    }

    /// <summary>
    /// The generic parameter lets the caller keep the derived operation type when chaining.
    /// </summary>
    public static TOperationType SetSilentIf<TOperationType>(this TOperationType operation, bool predicate)
        where TOperationType : OperationBase
    {
        if (predicate)
        {
            operation.SetSilent();
        }

        return operation;
    }

    /// <summary>
    /// The inverse of `SetSilentIf`: the operation is silenced when the predicate is false.
    /// </summary>
    public static TOperationType SetSilentIfNot<TOperationType>(this TOperationType operation, bool predicate)
        where TOperationType : OperationBase
    {
        if (!predicate)
        {
            operation.SetSilent();
        }

        return operation;
    }
}
