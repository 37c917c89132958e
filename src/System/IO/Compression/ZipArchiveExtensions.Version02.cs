using Evtalor.Common;

namespace System.IO.Compression
{
    /// <summary>
    ///  The <see cref="ZipArchiveExtensions"/> class defines extension methods on <see cref="ZipArchive"/>.
    /// </summary>
    /// <remarks>
    ///  Only a few methods are currently defined here, based on the functionality that I have been using in
    ///  my projects; additional methods will be added over time.
    /// </remarks>
    public static class ZipArchiveExtensions
    {
        /// <summary>
        ///  Adds the file(s) contained in the specified <paramref name="folder"/> to the specified
        ///  <see cref="ZipArchive"/>.
        /// </summary>
        /// <param name="archive">
        ///  The destination <see cref="ZipArchive"/> to which the folder's files will be added.
        /// </param>
        /// <param name="folder">
        ///  The source <see cref="DirectoryInfo"/> containing the selected <see cref="FileInfo">files</see>.
        /// </param>
        /// <param name="specification">
        ///  The search filter as a file specification (e.g. '*.dll').
        /// </param>
        /// <param name="depth"></param>
        /// <param name="parentOperation"></param>
        public static void AddFiles(this ZipArchive archive,
            DirectoryInfo folder, string specification, int depth,
            OperationBase? parentOperation)
        {
            using CommonOperation c = new(nameof(ZipArchiveExtensions), nameof(AddFiles), parentOperation);

            c.Verbose("Adding files in folder {FolderName} matching {Specification}...", folder.FullName, specification);

            int fileCount = 0;

            FileInfo[] files = folder.GetFiles(specification);
            foreach (FileInfo file in files)
            {
                c.Verbose("Adding file {FileName}...", file.FullName);

                string archiveEntryName = file.Name;

                if (depth > 0)
                {
                    DirectoryInfo? parentDirectory = file.Directory!;
                    for (int n = 0; n < depth; n++)
                    {
                        archiveEntryName = parentDirectory!.Name + "/" + archiveEntryName;
                        parentDirectory = parentDirectory.Parent;
                    }
                }

                ZipArchiveEntry entry = ZipFileExtensions.CreateEntryFromFile(archive, file.FullName, archiveEntryName,
                    CompressionLevel.Optimal);

                fileCount++;
            }

            c.Verbose("Added {FileCount:#,##0} file(s)", fileCount);
        }

        public static void AddChildFolders(this ZipArchive archive,
            DirectoryInfo folder, string specification, int depth,
            OperationBase? parentOperation)
        {
            using CommonOperation c = new(nameof(ZipArchiveExtensions), nameof(AddChildFolders), parentOperation);

            c.Verbose("Adding child folders in folder {FolderName}...", folder.FullName);

            int folderCount = 0;

            DirectoryInfo[] children = folder.GetDirectories();
            foreach (DirectoryInfo child in children)
            {
                c.Verbose("Adding child folder {FolderName}...", child.FullName);

                AddFiles(archive, child, specification, depth, c);
                AddChildFolders(archive, child, specification, depth + 1, c);

                folderCount++;
            }

            c.Verbose("Added {FolderCount:#,##0} child folders(s)", folderCount);
        }
    }
}
