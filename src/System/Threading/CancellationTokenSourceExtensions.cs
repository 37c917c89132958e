namespace System.Threading;

public static class CancellationTokenSourceExtensions
{
    public static void CancelWithoutException(this CancellationTokenSource? cts)
    {
        // Clunky because this attempt to cancel is momentary; there is no guarantee that the task reacts to
        // cancellation in a timely manner or even handles it at all.

        if (cts != null)
        {
            try
            {
                cts.Cancel();
            }
            catch (ObjectDisposedException)     // Based on our current usage.
            {
            }
            catch (AggregateException ex)
            {
                ex.Handle(e => e is OperationCanceledException);
            }
        }
    }
}
