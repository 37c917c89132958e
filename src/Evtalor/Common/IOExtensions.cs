/*
 * Extension methods for DirectoryInfo, FileInfo, FileSystemInfo and Stream. They build child
 * paths, compare paths, change attributes and delete through FileUtilities, wait for a file or
 * directory to appear, read a stream to the end and hash a file through ChecksumUtilities. Each
 * method that changes an item through FileUtilities calls Refresh afterwards, so the same info
 * object reports the new state.
 */
using System;
using System.IO;
using NodaTime;

namespace Evtalor.Common
{
	public static class IOExtensions
	{
		#region Paths

		/// <summary>
		/// Set once, when the type is first used. It is true when the directory separator is '/',
		/// which makes the path comparisons below ordinal and case-sensitive; otherwise they ignore
		/// case.
		/// </summary>
		private static readonly bool IsUnixFileSystem;

		static IOExtensions()
		{
			IsUnixFileSystem = Path.DirectorySeparatorChar.Equals('/');
		}

		public static DirectoryInfo GetDirectory(this DirectoryInfo folder, string subFolderName)
		{
			var fullPath = Path.Combine(folder.FullName, subFolderName);
			return (new DirectoryInfo(fullPath));
		}

		public static FileInfo GetFile(this DirectoryInfo folder, FileInfo basis, string newExtension = null)
		{
			return (GetFile(folder, basis.Name, newExtension));
		}

		/// <summary>
		/// Without canBeRelative only the name part of fileName is kept, so "sub/a.txt" gives
		/// folder/a.txt. With it the combined path is resolved, so "../a.txt" lands beside folder,
		/// and a rooted fileName replaces folder because Path.Combine returns it unchanged.
		/// newExtension is applied last, e.g. ".bak" turns folder/a.txt into folder/a.bak.
		/// </summary>
		public static FileInfo GetFile(this DirectoryInfo folder, string fileName, string newExtension = null, bool canBeRelative = false)
		{
			string fullPath = null;
			if (!canBeRelative)
			{
				fullPath = Path.Combine(folder.FullName, Path.GetFileName(fileName));
			}
			else
			{
				fullPath = Path.GetFullPath(Path.Combine(folder.FullName, fileName));
			}

			if (newExtension != null)
				fullPath = Path.ChangeExtension(fullPath, newExtension);

			return (new FileInfo(fullPath));
		}

		public static FileInfo ChangeExtension(this FileInfo info, string extension)
		{
			var newPath = Path.ChangeExtension(info.Name, extension);
			// The renamed file name goes to GetFile with canBeRelative false, so the result stays
			// in the same directory.
			return (info.Directory.GetFile(newPath));
		}

		public static bool IsSameAs(this DirectoryInfo me, DirectoryInfo other)
		{
			return (me.IsSameAs(other?.FullName));
		}

		public static bool IsSameAs(this DirectoryInfo me, string other)
		{
			// A null receiver or a null, empty or whitespace path gives false rather than
			// throwing.
			if ((me != null) && (!string.IsNullOrWhiteSpace(other)))
			{
				// GetFullPath resolves relative segments, so "x/../y" and "y" compare equal; both
				// sides get the same EnsureEndsWith call with the separator.
				var myPath = Path.GetFullPath(me.FullName).EnsureEndsWith(Path.DirectorySeparatorChar);
				var otherPath = Path.GetFullPath(other).EnsureEndsWith(Path.DirectorySeparatorChar);
				return (string.Equals(myPath, otherPath, IsUnixFileSystem ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
			}
			else
			{
				return (false);
			}
		}

		public static bool IsSameAs(this FileInfo me, FileInfo other)
		{
			return (me.IsSameAs(other?.FullName));
		}

		public static bool IsSameAs(this FileInfo me, string other)
		{
			if ((me != null) && (!string.IsNullOrWhiteSpace(other)))
			{
				var myPath = Path.GetFullPath(me.FullName);
				var otherPath = Path.GetFullPath(other);
				return (string.Equals(myPath, otherPath, IsUnixFileSystem ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
			}
			else
			{
				return (false);
			}
		}

		#endregion
		#region Attributes and lifetime

		public static bool IsArchiveAttributeSet(this FileInfo info)
		{
			return (info.Attributes.HasFlag(FileAttributes.Archive));
		}

		public static void SetReadOnly(this FileInfo info)
		{
			if (info != null)
			{
				FileUtilities.SetFileReadOnly(info.FullName);
				// Refresh makes this FileInfo's cached Attributes and Exists reflect the change.
				info.Refresh();
			}
		}

		public static void SetReadWrite(this FileInfo info)
		{
			if (info != null)
			{
				FileUtilities.SetFileReadWrite(info.FullName);
				info.Refresh();
			}
		}

		public static void SetNormal(this FileInfo info, bool report = false, OperationBase parentOperation = null)
		{
			if (info != null)
			{
				FileUtilities.SetFileNormal(info.FullName, report, parentOperation);
				info.Refresh();
			}
		}

		public static bool Delete(this FileInfo info, bool rethrow = true, OperationBase parentOperation = null)
		{
			if (info != null)
			{
				// The info is refreshed only when DeleteFile returns; if DeleteFile throws, the
				// exception passes straight through.
				var deleted = FileUtilities.DeleteFile(info.FullName, rethrow, parentOperation);
				info.Refresh();

				return (deleted);
			}
			else
			{
				return (false);
			}
		}

		public static bool Delete(this DirectoryInfo info, bool deleteParentIfEmpty = false, bool rethrow = true, OperationBase parentOperation = null)
		{
			if (info != null)
			{
				var deleted = FileUtilities.DeleteDirectory(info.FullName, deleteParentIfEmpty, rethrow, parentOperation);
				info.Refresh();

				return (deleted);
			}
			else
			{
				return (false);
			}
		}

		#endregion
		#region Reading

		public static byte[] ToByteArray(this Stream stream)
		{
			using (var memoryStream = new MemoryStream())
			{
				// Copies from the stream's current position to its end, so a stream that was
				// already partly read yields only the rest.
				stream.CopyTo(memoryStream);
				return (memoryStream.ToArray());
			}
		}

		/// <summary>
		/// Polls every 500 ms until the item exists, the timeout passes or the parent operation is
		/// cancelled. The timeout is checked only after each sleep, so the wait can overrun it by
		/// up to one interval. With a 1 s timeout the item is checked about three more times after
		/// the first check.
		/// </summary>
		public static bool WaitToExist(this FileSystemInfo info, TimeSpan timeout, bool throwIfNotFound = false, OperationBase parentOperation = null)
		{
			var exists = false;
			Exception innerException = null;

			try
			{
				var started = SystemClock.Instance.GetCurrentInstant();
				var sleptFor = TimeSpan.FromMilliseconds(500);
				// The first test uses whatever existence state the info already holds; later tests
				// follow Refresh.
				while (!info.Exists)
				{
					System.Threading.Thread.Sleep(sleptFor);
					info.Refresh();
					if (!info.Exists)
					{
						var elapsed = started.ElapsedAsTimespan();
						if (elapsed > timeout)
							break;

						if (parentOperation != null)
							parentOperation.ThrowIfCancelled();
					}
				}
				exists = (info.Exists);
			}
			catch (OperationCanceledException) // Always rethrow an OperationCanceledException, since we know it will be handled appropriately.
			{
				throw;
			}
			catch (Exception ex)
			{
				if (parentOperation != null)
				{
					parentOperation.HandleException(ex, "An unexpected exception occurred waiting for the file to be created");
					innerException = ex;
				}
				else
				{
					throw;
				}
			}

			// A timeout or a handled failure leaves exists false. Only throwIfNotFound turns that
			// into an exception, and its type matches the kind of info.
			if (!exists)
			{
				if (throwIfNotFound)
				{
					if (info is FileInfo fi)
						throw new FileNotFoundException("File '" + fi.FullName + "' was not created within the specified timeout", fi.FullName, innerException);
					else if (info is DirectoryInfo di)
						throw new DirectoryNotFoundException("Directory '" + di.FullName + "' was not created within the specified timeout", innerException);
					else
						throw new IOException("File or directory '" + info.FullName + "' was not created within the specified timeout", innerException);
				}
			}

			return (exists);
		}

		#endregion
		#region Hashing

		public static byte[] GenerateSha1Hash(this FileInfo info)
		{
			return (ChecksumUtilities.GenerateSha1Hash(info));
		}

		public static string GenerateFormattedSha1Hash(this FileInfo info, bool reverse = false)
		{
			return (ChecksumUtilities.FormatBytesFromSHA1(info.GenerateSha1Hash(), reverse));
		}

		#endregion
	}
}
