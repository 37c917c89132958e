/*
 * Joins a thread within a timeout, falling back to Thread.Abort, and catches exceptions from the
 * join or abort, optionally reporting progress and failures to an OperationBase.
 */
using System.Collections.Generic;
using Evtalor.Common;

namespace System.Threading;

public static class ThreadExtensions
{
    public static void JoinWithoutException(this Thread? thread, OperationBase? reportTo = null, string? friendlyName = null,
        int timeout = 30_000)
    {
        if (thread == null)
            return;

        string threadIdent;
        // Label precedence: friendly name "cache" gives "the cache thread", else name "Worker"
        // gives "thread 'Worker'", else "thread #7".
        if (!friendlyName.IsNullOrWhiteSpace())
            threadIdent = "the " + friendlyName + " thread";
        else if (!thread.Name.IsNullOrWhiteSpace())
            threadIdent = "thread '" + thread.Name + "'";
        else
            threadIdent = $"thread #{thread.ManagedThreadId}";

        try
        {
            reportTo?.Verbose("Joining " + threadIdent + "...");
            // Join takes milliseconds (default 30,000) and returns false if the thread is still
            // running when it expires.
            bool success = thread.Join(timeout);
            if (!success)
            {
                reportTo?.Verbose("WARNING: Failed to join " + threadIdent + "; using the Abort() method instead...");
                // Where Abort is unsupported it throws PlatformNotSupportedException, which the
                // first catch ignores without reporting.
                thread.Abort();
            }
        }
        catch (PlatformNotSupportedException)
        {
        }
        catch (Exception ex)
        {
            Dictionary<string, object?> props = new()
            {
                ["ExtensionMethod"] = "Thread.JoinWithoutException",
                ["ThreadName"] = $"{thread.Name} ({thread.ManagedThreadId})",
            };
            // With no reportTo, the exception is dropped silently.
            reportTo?.HandleException(ex, "An unexpected exception occurred joining " + threadIdent,
                HandleExceptionBehaviour.ReportSummary, props);
        }
    }
}
