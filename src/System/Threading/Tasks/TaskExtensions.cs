using System.Diagnostics;

namespace System.Threading.Tasks;

public static class TaskExtensions
{
    /// <summary>
    ///  Waits for the <see cref="Task"/> to complete execution, ignoring the normal exception that wraps or
    ///  replaces those thrown within the task.
    /// </summary>
    /// <remarks>
    ///  Based on code found in several StackOverflow posts, but consumes all exceptions and is documented
    ///  that way.
    /// </remarks>
    public static void WaitWithoutException(
        this Task task
    )
    {
        Debug.Assert(task != null);

        WaitWithoutException(task, CancellationToken.None);
    }

    public static void WaitWithoutException(
        this Task task,
        CancellationToken cancellationToken
    )
    {
        Debug.Assert(task != null);

        if (task != null)
        {
            try
            {
                task.Wait(cancellationToken);
            }
            catch (AggregateException ex)
            {
                ex.Handle((x) => true);
            }
            catch   // Nothing.
            {
            }
        }
    }
}
