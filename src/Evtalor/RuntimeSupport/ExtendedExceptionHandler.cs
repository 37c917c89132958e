/*
 * Singleton that lets the shared exception-handling library report errors through ApplicationLog
 * and obtain application and operating-system details. Report logs every exception at High level.
 * It attaches the operation only when it is a LegacyOperationBase; any other operation, or none,
 * is logged without one.
 */
using System;
using Evtalor.Common.Singleton;
using Evtalor.ExceptionHandling;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.RuntimeSupport;

public class ExtendedExceptionHandler : IExtendedExceptionHandler
{
    public static ExtendedExceptionHandler Instance = new ExtendedExceptionHandler();

    private ExtendedExceptionHandler() { }

    void IExtendedExceptionHandler.Report(Exception ex, IHandlingOperation operation = null)
    {
        if (operation is LegacyOperationBase legacyOperation)
        {
            ApplicationLog.WriteFrameworkException(ex, legacyOperation, ExceptionLogLevel.High);
        }
        else
        {
            ApplicationLog.WriteFrameworkException(ex, null, ExceptionLogLevel.High);
        }
    }

    IExtendedExceptionDetails IExtendedExceptionHandler.ApplicationDetails => ApplicationDetails.Instance;
    IExtendedExceptionDetails IExtendedExceptionHandler.OperatingSystemDetails => OSDetails.Instance;
}
