using System;
using System.IO;

namespace Evtalor.Common
{
   public static class IOExtentions
   {
      private static readonly bool IsUnixFileSystem = Path.DirectorySeparatorChar.Equals('/');

      /// <summary>
      ///    Gets a directory that is relative to this one, so you don't have to use Path.Combine yourself.
      /// </summary>
      /// <param name="folder">The containing folder.</param>
      /// <param name="subFolderName">The sub folder name.</param>
      /// <returns>The full path of the subfolder.</returns>
      public static DirectoryInfo GetDirectory(this DirectoryInfo folder, string subFolderName)
      {
         return new DirectoryInfo(Path.Combine(folder.FullName, subFolderName));
      }

      /// <summary>
      ///    Gets a file in this folder, so you don't have to call Path.Combine. Can also change the extension.
      /// </summary>
      /// <param name="folder">The containing folder.</param>
      /// <param name="fileName">Name of the file within that folder.</param>
      /// <param name="newExtension">An optional extension to replace.</param>
      /// <returns>The fully-qualified file.</returns>
      public static FileInfo GetFile(this DirectoryInfo folder, string fileName, string newExtension = null)
      {
         var name = Path.GetFileName(fileName);
         if (newExtension != null)
            name = Path.ChangeExtension(name, newExtension);

         return new FileInfo(Path.Combine(folder.FullName, name));
      }

      public static FileInfo ChangeExtension(this FileInfo info, string extension)
      {
         var newName = Path.ChangeExtension(info.Name, extension);
         return info.Directory.GetFile(newName);
      }

      public static bool IsSameAs(this DirectoryInfo me, DirectoryInfo other)
      {
         return me.IsSameAs(other?.FullName);
      }

      public static bool IsSameAs(this DirectoryInfo me, string other)
      {
         var s = other?.Trim();
         if (me == null || string.IsNullOrWhiteSpace(s))
            return false;

         var left = Path.GetFullPath(me.FullName).EnsureEndsWith(Path.DirectorySeparatorChar);
         var right = Path.GetFullPath(other).EnsureEndsWith(Path.DirectorySeparatorChar);
         return string.Equals(left, right, IsUnixFileSystem ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
      }

      public static bool IsSameAs(this FileInfo me, FileInfo other)
      {
         return me.IsSameAs(other?.FullName);
      }

      public static bool IsSameAs(this FileInfo me, string other)
      {
         var s = other?.Trim();
         if (me == null || string.IsNullOrWhiteSpace(s))
            return false;

         var left = Path.GetFullPath(me.FullName);
         var right = Path.GetFullPath(other);
         return string.Equals(left, right, IsUnixFileSystem ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
      }

      public static bool IsArchiveAttributeSet(this FileInfo info)
      {
         return info.Attributes.HasFlag(FileAttributes.Archive);
      }
   }
}
