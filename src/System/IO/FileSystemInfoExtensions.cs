/*
 * Polls a file or directory until its existence matches what the caller expects, after a create or
 * a delete. Both public methods share one private loop that refreshes the info every 500 ms until
 * the state matches or the timeout passes, checking the parent operation for cancellation between
 * polls. Cancellation is always rethrown; other exceptions are reported to the parent operation
 * and kept as the inner exception when one is given, and rethrown otherwise. A false result leads
 * to an exception only when the caller asks for one.
 */
using System.Diagnostics.CodeAnalysis;
using NodaTime;
using System.Threading;

namespace System.IO
{
	public static class FileSystemInfoExtensions
	{
		public static bool WaitToBeCreated(this FileSystemInfo info, TimeSpan timeout, bool throwIfNotFound = false, Evtalor.Common.OperationBase? parentOperation = null)
		{
			bool result = false;
			Exception? innerEx = null;
			try
			{
				// Wait for file to exist if move is asynchronous
				result = WaitForExistsToBecome(info, true, timeout, parentOperation);
			}
			catch (OperationCanceledException)
			{
				// Caught first so cancellation is never reported as an unexpected failure.
				throw;
			}
			catch (Exception ex)
			{
				if (parentOperation != null)
				{
					parentOperation.HandleException(ex, "An unexpected exception occurred waiting for the file or directory to be created", Evtalor.Common.HandleExceptionBehaviour.Report);
					// Result stays false here, so with throwIfNotFound the reported exception
					// becomes the inner exception of the one thrown below.
					innerEx = ex;
				}
				else
				{
					throw;
				}
			}

			if (!result && throwIfNotFound)
			{
				if (info is FileInfo fileInfo)
				{
					// The exception type follows the kind of info, and the path is also passed as
					// FileName.
					throw new FileNotFoundException("File '" + fileInfo.FullName + "' was not created within the specified timeout", fileInfo.FullName, innerEx);
				}
				else if (info is DirectoryInfo directoryInfo)
				{
					throw new DirectoryNotFoundException("Directory '" + directoryInfo.FullName + "' was not created within the specified timeout", innerEx);
				}
				else
				{
					throw new IOException("File or directory '" + info.FullName + "' was not created within the specified timeout", innerEx);
				}
			}

			return result;
		}

		public static bool WaitToBeDeleted(this FileSystemInfo info, TimeSpan timeout, bool throwIfNotDeleted = false, Evtalor.Common.OperationBase? parentOperation = null)
		{
			bool result = false;
			Exception? innerEx = null;
			try
			{
				// Wait for file to no longer exist if delete is asynchronous
				result = WaitForExistsToBecome(info, false, timeout, parentOperation);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				if (parentOperation != null)
				{
					parentOperation.HandleException(ex, "An unexpected exception occurred waiting for the file or directory to be deleted", Evtalor.Common.HandleExceptionBehaviour.Report);
					innerEx = ex;
				}
				else
				{
					throw;
				}
			}

			if (!result && throwIfNotDeleted)
			{
				if (info is FileInfo fileInfo)
				{
					// Deletion timeouts raise a plain IOException for every kind of info.
					throw new IOException("File '" + fileInfo.FullName + "' was not deleted within the specified timeout", innerEx);
				}
				else if (info is DirectoryInfo directoryInfo)
				{
					throw new IOException("Directory '" + directoryInfo.FullName + "' was not deleted within the specified timeout", innerEx);
				}
				else
				{
					throw new IOException("File or directory '" + info.FullName + "' was not deleted within the specified timeout", innerEx);
				}
			}

			return result;
		}
        private static bool WaitForExistsToBecome(this FileSystemInfo info, bool shouldBe, TimeSpan timeout, Evtalor.Common.OperationBase? parentOperation)
        {
			var stopwatch = SystemClock.Instance.GetCurrentInstant();
			var waitDuration = TimeSpan.FromMilliseconds(500);

			// FileSystemInfo caches Exists, so a refresh is needed before the first test; if the
			// state already matches, the loop never sleeps.
			info.Refresh();

			while (info.Exists != shouldBe)
			{
				Thread.Sleep(waitDuration);
				info.Refresh();

				// Checking this after we refresh means that we'll get at least one final check in before stopping the loop
				if (info.Exists != shouldBe)
				{
					var elapsed = stopwatch.ElapsedAsTimespan();
					// With a 2 s timeout, checks run about every 0.5 s and the loop breaks on the
					// first check after 2 s; a zero timeout still sleeps once and checks once.
					if (elapsed > timeout)
					{
						break;
					}

					// Cancellation is checked only while the state still differs.
					parentOperation?.ThrowIfCancelled();
				}
			}

			// The answer reflects the last refresh, including the final one that follows the
			// timeout.
			return (info.Exists == shouldBe);
		}
    }
}
