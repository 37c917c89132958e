/*
 * Adds path, attribute, hashing, process-launch and permission helpers to FileInfo, mostly by
 * passing its full path to shared file and checksum utilities. The methods that change attributes
 * or delete the file refresh the FileInfo once the call returns, so its cached Exists and
 * Attributes match the disk. A null FileInfo passed to those methods does nothing.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Text;
using Evtalor.Common;

namespace System.IO
{
	public static partial class FileInfoExtensions
	{
		public static FileInfo ChangeExtension(this FileInfo info, string extension)
		{
			// Only the name changes, so "report.txt" with "csv" becomes "report.csv" in the same
			// directory; a null extension gives "report".
			string newName = Path.ChangeExtension(info.Name, extension);

			return info.Directory.GetFile(newName);
		}

		/// <summary>
		/// Indicates whether both instances refer to the same path
		/// </summary>
		/// <param name="me"></param>
		/// <param name="other"></param>
		/// <returns></returns>
		public static bool IsSameAs(this FileInfo me, FileInfo other)
		{
			if (other != null)
				return me.IsSameAs(other.FullName);

			return false;
		}

		/// <summary>
		/// Indicates whether both instances refer to the same path
		/// </summary>
		/// <param name="me"></param>
		/// <param name="other"></param>
		/// <returns></returns>
		public static bool IsSameAs(this FileInfo me, string? other)
		{
			if (!other.IsNullOrWhiteSpace())
			{
				string thisPath = Path.GetFullPath(me.FullName);
				string thatPath = Path.GetFullPath(other);

				// Paths are compared exactly when the separator is '/', and ignoring case
				// otherwise. GetFullPath resolves relative paths and ".." segments first, so
				// "a/../b.txt" matches "b.txt" taken from the same current directory.
				return String.Equals(thisPath, thatPath, Path.DirectorySeparatorChar == '/' ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
			}

			return false;
		}

		public static bool IsArchiveAttributeSet(this FileInfo info)
		{
			return info.Attributes.HasFlag(FileAttributes.Archive);
		}

		public static void SetReadOnly(this FileInfo info)
		{
			if (info != null)
			{
				FileUtilities.SetFileReadOnly(info.FullName);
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

		public static void SetNormal(this FileInfo info, bool report = false, OperationBase? parentOperation = null)
		{
			if (info != null)
			{
				FileUtilities.SetFileNormal(info.FullName, report, parentOperation);
				info.Refresh();
			}
		}

		public static bool Delete(this FileInfo info, bool rethrow = true, OperationBase? parentOperation = null)
		{
			if (info != null)
			{
				// Refresh runs once the delete call has returned, so Exists reflects the disk and
				// not the earlier cached state.
				bool result = FileUtilities.DeleteFile(info.FullName, rethrow, parentOperation);
				info.Refresh();
				return result;
			}

			return false;
		}

		public static byte[]? GenerateSha1Hash(this FileInfo info) => ChecksumUtilities.GenerateSha1Hash(info);

		public static string? GenerateFormattedSha1Hash(this FileInfo info, bool reverse = false)
		{
			var hash = info.GenerateSha1Hash();
			return ChecksumUtilities.FormatBytesFromSHA1(hash, reverse);
		}

		/// <summary>
		/// Checks that the supplied <see cref="FileInfo">file</see> exists
		/// </summary>
		/// <param name="info">An object representing a <see cref="FileInfo"/></param>
		/// <param name="refresh">Indicates whether to update the refresh the file status prior to checking whether the file exists</param>
		public static void EnsureExists(this FileInfo info, bool refresh = true)
		{
			if (info == null)
				throw new NullReferenceException();

			// With refresh false, Exists uses whatever state the FileInfo cached earlier, which
			// may be stale if the file was created or removed since.
			if (refresh)
				info.Refresh();

			if (!info.Exists)
				throw new FileNotFoundException("File '" + info.FullName + "' does not exist", info.FullName);

		}

		public static ProcessStartInfo BuildStartInfo(this FileInfo executable, StringBuilder arguments)
		{
			string execArgs = arguments.ToString();
			return executable.BuildStartInfo(execArgs);
		}

		public static ProcessStartInfo BuildStartInfo(this FileInfo executable, string arguments)
		{
			// Both output streams are redirected, which needs UseShellExecute false. The caller
			// has to drain both streams, or a child process that fills a pipe buffer can block.
			return new ProcessStartInfo()
			{
				FileName = executable.FullName,
				Arguments = arguments,
				CreateNoWindow = true,
				WindowStyle = ProcessWindowStyle.Hidden,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
		}

		public static void EnsurePermissionsInherited(this FileInfo info, bool refresh = true)
		{
			if (refresh)
				info.Refresh();

			// A missing file is skipped without an error.
			if (info.Exists)
			{
				var security = info.GetAccessControl();
				// Passing false turns inheritance back on. The second argument is ignored in that
				// case, and the explicit rules already on the file remain.
				security.SetAccessRuleProtection(false, true);
				info.SetAccessControl(security);
			}
		}
	}
}
