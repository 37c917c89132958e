/*
 * Disposes an object, doing nothing for null and swallowing any exception Dispose throws.
 */
namespace System
{
    public static class IDisposableExtensions
    {
        public static void DisposeWithoutException( this IDisposable? disposable )
        {
            try
            {
                disposable?.Dispose();
            }
            catch
            {
            }
        }
    }
}
