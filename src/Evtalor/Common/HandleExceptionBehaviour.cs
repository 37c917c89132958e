using System;

namespace Evtalor.Common
{
    /// <summary>
    /// Defines how [HandleException] will behave upon entry to the method
    /// </summary>
    /// <remarks>
    /// <para>
    /// The values are designed so that they can be combined using a bitwise OR operator.
    /// </para>
    /// </remarks>
    [Flags]
    public enum HandleExceptionBehaviour
    {
        /// <summary>
        /// Report the error to the log.
        /// </summary>
        Report = 0x00000001,
        
        /// <summary>
        /// Report the summary of the error to the log.
        /// </summary>
        ReportSummary = 0x00000002,
        
        /// <summary>
        /// Throw the original exception.
        /// </summary>
        Throw = 0x00000004,
        
        /// <summary>
        /// Do not throw a OperationCanceledException to ensure the cancellation exception 
        /// is not wrapped by the HandleExceptionVoid method
        /// </summary>
        DoNotRethrowCancellation = 0x00000008,

        /// <summary>
        /// Report the summary of the error to the log as a warning.
        /// </summary>
        Warning = 0x00000010,

        // Names used by older code.
        Rethrow = Report | Throw,
        LogExceptionAndRethrowException = Report | Throw,
        Swallow = Report,
        LogExceptionAndSwallowException = Report,
        LogError = Report,
        ReturnFalse = Report,
        DC_ContinueProcessing = ReportSummary
    }
}
