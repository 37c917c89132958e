using System;

namespace Evtalor.Common
{
	public static class IDisposableExtensions
	{
		/// <summary>
		/// Disposes of the specified object (i.e. invokes its <see cref="IDisposable.Dispose()"/> method, if it is not <c>null</c>).
		/// </summary>
		/// <param name="disposable">The disposable object to be disposed.</param>
		/// <remarks>Any exceptions thrown will be swallowed.</remarks>
		public static void DisposeWithoutException(this IDisposable disposable)
		{
			try
			{
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			catch
			{
				// Ignore any exception.
			}
		}
	}
}
