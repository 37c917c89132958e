using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using Evtalor.Common;

namespace System.IO
{
	public static class DirectoryInfoExtensions
	{
		public static DirectoryInfo GetDirectory([NotNull] this DirectoryInfo folder, string subFolderName)
		{
			Guard.NotNull(folder);

			string subPath = Path.Combine(folder.FullName, subFolderName);
			return new DirectoryInfo(subPath);
		}

		/// <summary>
		/// Returns a <see cref="FileInfo">file</see> that refers to the name of the supplied file within the specified <see cref="DirectoryInfo">directory</see>
		/// </summary>
		/// <param name="folder">A <see cref="DirectoryInfo">directory</see></param>
		/// <param name="basis">A file whose name is used</param>
		/// <returns></returns>
		public static FileInfo GetFile([NotNull] this DirectoryInfo folder, FileInfo basis, string? newExtension = null)
		{
			Guard.NotNull(folder);
			return GetFile(folder, basis.Name, newExtension);
		}

		/// <summary>
		/// Returns a <see cref="FileInfo">file</see> that refers to the specified file name within the specified <see cref="DirectoryInfo">directory</see>
		/// </summary>
		/// <param name="folder">A <see cref="DirectoryInfo">directory</see></param>
		/// <param name="fileName">An absolute or relative name for the file</param>
		/// <returns></returns>
		public static FileInfo GetFile([NotNull] this DirectoryInfo folder, string fileName, string? newExtension = null, bool canBeRelative = false)
		{
			Guard.NotNull(folder);

			// If we want to support relative file paths, use GetFullPath to convert
			string? dest = null;
			if (!canBeRelative)
			{
				dest = Path.Combine(folder.FullName, Path.GetFileName(fileName));
			}
			else
			{
				dest = Path.GetFullPath(Path.Combine(folder.FullName, fileName));
			}

			if (!string.IsNullOrWhiteSpace(newExtension))
			{
				dest = Path.ChangeExtension(dest, newExtension);
			}

			var checkInfo = new FileInfo(dest);

			return checkInfo;
		}

		/// <summary>
		/// Indicates whether both instances refer to the same path
		/// </summary>
		/// <param name="me"></param>
		/// <param name="other"></param>
		/// <returns></returns>
		public static bool IsSameAs([NotNull] this DirectoryInfo me, DirectoryInfo other)
		{
			Guard.NotNull(me);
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
		public static bool IsSameAs([NotNull] this DirectoryInfo me, string other)
		{
			Guard.NotNull(me);
			if (!other.IsNullOrWhiteSpace())
			{
				string thisPath = Path.GetFullPath(me.FullName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				string thatPath = Path.GetFullPath(other).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

				return String.Equals(thisPath, thatPath, Path.DirectorySeparatorChar == '/' ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
			}

			return false;
		}

		public static bool Delete(this DirectoryInfo info, bool deleteParentIfEmpty = false, bool rethrow = true, OperationBase? parentOperation = null)
		{
			if (info != null)
			{
				bool result = FileUtilities.DeleteDirectory(info.FullName, deleteParentIfEmpty, rethrow, parentOperation);
				info.Refresh();
				return result;
			}

			return false;
		}

		public static void EnsureExists([NotNull] this DirectoryInfo info, bool refresh = true)
		{
			Guard.NotNull(info);

			if (refresh)
				info.Refresh();

			if (!info.Exists)
				throw new DirectoryNotFoundException("Directory '" + info.FullName + "' does not exist");
		}

		public static void Empty([NotNull] this DirectoryInfo info, bool recursive, OperationBase? parentOperation = null)
		{
			Guard.NotNull(info);

			FileUtilities.EmptyDirectory(info.FullName, recursive, parentOperation);
		}

		public static void CompressToZipFile([NotNull] this DirectoryInfo folder, FileInfo zipFile, OperationBase parentOperation)
		{
			Guard.NotNull(folder);
			Guard.NotNull(nameof(zipFile), zipFile);

			using (CommonOperation operation = new CommonOperation(nameof(DirectoryInfoExtensions), nameof(CompressToZipFile), parentOperation))
			{
				zipFile.Delete(true, operation);

				using (var stream = new FileStream(zipFile.FullName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
				{
					using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, false))
					{
						// We want to ensure that files in a directory are added first 
						// which makes larger zips stream a little faster as a result of
						// CentralDirectory positioning in the archive...

						zip.AddFiles(folder, "*.*", 0, operation);
						zip.AddChildFolders(folder, "*.*", 1, operation);
					}
				}
				zipFile.Refresh();
			}
		}
	}
}
