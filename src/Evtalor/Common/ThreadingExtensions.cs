/*
 * Extension methods that wait on tasks, join threads and cancel token sources while absorbing the
 * exceptions those calls raise. The three WaitWithoutException overloads all funnel into the
 * CancellationToken version; a missing token source, or no token at all, becomes
 * CancellationToken.None. JoinWithoutException builds a readable label for the thread, reports
 * progress and failures through the optional OperationBase, and falls back to Abort once the
 * timeout passes. The methods share no state, so each call stands alone and they can be used in
 * any order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Evtalor.Common
{
    public static class ThreadingExtensions
    {
        /// <summary>
        /// Waits for the task to complete, ignoring exceptions of any kind. This prevents the
        /// exception being re-thrown and wrapped in a new AggregateException when waiting for the task
        /// t complete.
        /// </summary>
        /// <param name="task">The task to wait for; may be null in which case nothing is done,</param>
        public static void WaitWithoutException(this Task task)
        {
            // With CancellationToken.None the wait cannot be cut short, so it lasts until the task
            // finishes, faults or is cancelled.
            WaitWithoutException(task, CancellationToken.None);
        }

        /// <summary>
        /// Waits for the task to complete, ignoring exceptions of any kind. This prevents the
        /// exception being re-thrown and wrapped in a new AggregateException when waiting for the task
        /// t complete.
        /// </summary>
        /// <param name="task">The task to wait for; may be null in which case nothing is done,</param>
        /// <param name="cts">The token that will cancel the wait if cancelled</param>
        public static void WaitWithoutException(this Task task, CancellationTokenSource cts)
        {
            // A null source is treated exactly like passing no token.
            if(cts != null)
                WaitWithoutException(task, cts.Token);
            else
                WaitWithoutException(task, CancellationToken.None);
        }

        /// <summary>
        /// Waits for the task to complete, ignoring exceptions of any kind. This prevents the
        /// exception being re-thrown and wrapped in a new AggregateException when waiting for the task
        /// t complete.
        /// </summary>
        /// <param name="task">The task to wait for; may be null in which case nothing is done,</param>
        /// <param name="cancellationToken">The token that will cancel the wait if cancelled</param>
        /// <remarks>
        /// If the task is waited for before it has been cancelled - because of cancellationToken -
        /// any exception raised by the task is not swallowed.
        /// </remarks>
        public static void WaitWithoutException(this Task task, CancellationToken cancellationToken)
        {
            // A null task returns at once without waiting.
            if(task != null)
            {
                // The bare catch below absorbs whatever is not an AggregateException, such as the
                // OperationCanceledException thrown when the token is cancelled before the task
                // finishes.
                try
                {
                    // Wait throws AggregateException when the task faulted or was cancelled,
                    // wrapping the task's own exceptions.
                    task.Wait(cancellationToken);
                }
                catch(AggregateException ex)
                {
                    // The predicate returns true for every inner exception, so Handle marks them
                    // all handled and rethrows nothing.
                    ex.Handle((inner) => {
                        return true;
                    });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Waits for the thread to complete, ignoring exceptions of any kind.
        /// </summary>
        /// <param name="thread">The thread to wait for.</param>
        /// <param name="reportTo">The operation that the thread belongs to.</param>
        /// <param name="friendlyName">An optional name for the thread useful when producing informative diagnostic output.</param>
        /// <param name="timeout">Optional timeout in milliseconds; defaults to 30 seconds.</param>
        /// <remarks>
        /// <para>
        /// Will report the name of the thread in an output message to <paramref name="reportTo"/>. If a friendly name
        /// has been supplied then it will be prefixed with "the ", otherwise the thread's name is used, and if the
        /// thread's name is empty then the thread's numeric ID is used to identify the thread.
        /// </para>
        /// <para>
        /// Messages will be suppressed if reportTo is null.
        /// </para>
        /// <para>
        /// If the thread does not shut down within <paramref name="timeout"/> milliseconds, then <see cref="Thread.Abort()"/> 
        /// is called. In .NET 5 and above Abort was dropped and calling this will throw a PlatformNotSupported exception. 
        /// That is also caught.
        /// </para>
        /// </remarks>
        public static void JoinWithoutException(this Thread thread, OperationBase reportTo = null, string friendlyName = null, int timeout = 30000)
        {
            // A null thread returns before anything is reported.
            if(thread == null) return;

            // The label prefers the friendly name, then the thread's name, then its ID;
            // whitespace-only names fall through. For example, friendlyName "worker" gives "the
            // worker thread", and an unnamed thread with ID 7 gives "thread #7".
            string threadName;
            if(!string.IsNullOrWhiteSpace(friendlyName)) {
                threadName = $"the {friendlyName} thread";
            } else if(!string.IsNullOrWhiteSpace(thread.Name)) {
                threadName = $"thread '{thread.Name}'";
            } else {
                threadName = $"thread #{thread.ManagedThreadId}";
            }

            try
            {
                reportTo?.RawData($"Joining {threadName}...");
                // Join returns false only when the timeout elapses first; with the default that is
                // 30000 ms. Calling Join on a thread that was never started throws
                // ThreadStateException, which the general catch below reports.
                if(!thread.Join(timeout)) {
                    reportTo?.RawData($"WARNING: Failed to join {threadName}; using the Abort() method instead...");
                    // Abort is reached only when the join timed out.
                    thread.Abort();
                }
            } catch(PlatformNotSupportedException) {
                // The runtime does not support Thread.Abort(); ignore.
            } catch(Exception ex) {
                // The extra data records the raw name and ID, so an unnamed thread with ID 7
                // appears as " (7)".
                var data = new Dictionary<string, object>() {
                    ["ExtensionMethod"] = "Thread.JoinWithoutException",
                    ["ThreadName"] = $"{thread.Name} ({thread.ManagedThreadId})"
                };

                // With no reportTo the exception is dropped silently.
                reportTo?.HandleException(ex, $"An unexpected exception occurred joining {threadName}", HandleExceptionBehaviour.ReportSummary, data);
            }
        }

        /// <summary>
        /// Calls the Cancel method on the token source, capturing and discarding any exceptions.
        /// </summary>
        /// <param name="cts">The token source to cancel.</param>
        public static void CancelWithoutException(this CancellationTokenSource cts)
        {
            if(cts != null) {
                try {
                    // Cancel runs the registered callbacks, and exceptions thrown by those
                    // callbacks come back wrapped in an AggregateException.
                    cts.Cancel();
                } catch(ObjectDisposedException) {
                    // There's nothing we can do about it.
                } catch(AggregateException ae) {
                    // Only OperationCanceledException is treated as handled; any other inner
                    // exception makes Handle throw a new AggregateException holding the rest.
                    ae.Handle((ex) => {
                        return ex is OperationCanceledException;
                    });
                }
            }
        }
    }
}
