using System.IO;
using System.IO.Compression;

namespace Evtalor.Common
{
    /// <summary>
    /// Additional methods for dealing with compression types, such as <see cref="ZipArchive"/>.
    /// </summary>
    public static class CompressionExtensions
    {
        /// <summary>
        /// Adds files in a folder to a <see cref="ZipArchive"/>.
        /// </summary>
        /// <param name="archive">Archive to add files to</param>
        /// <param name="folder">Folder from which to add files</param>
        /// <param name="specification">File search pattern specificiation, e.g. <c>*.txt</c></param>
        /// <param name="includeParentInRelativePath">
        /// When Include Parent In Relative Path is True, the relative path includes the name of the folder that the file found by the search is in, for example, if
        /// <c>../results/a.txt</c> was found, the added archive file will be <c>results/a.txt</c>.
        /// When False, the added archive file will be <c>a.txt</c>.
        /// </param>
        /// <param name="parentOperation">Parent operation</param>
        public static void AddFiles( this ZipArchive archive, DirectoryInfo folder, string specification, bool includeParentInRelativePath, OperationBase parentOperation )
        {
            using ( var op = new CommonOperation( nameof( CompressionExtensions ), "AddFiles", parentOperation ) )
            {
                op.RawData( $"Adding files in folder '{folder.FullName}' matching '{specification}'..." );

                // Add files:
                int count = 0;
                foreach ( var fi in folder.GetFiles( specification ) )
                {
                    op.RawData( $"Adding file '{fi.FullName}'..." );

                    string relativePath = fi.Name;
                    if ( includeParentInRelativePath )
                    {
                        relativePath = fi.Directory.Name + "/" + relativePath;
                    }

                    archive.CreateEntryFromFile( fi.FullName, relativePath, CompressionLevel.Optimal );
                    count++;
                }

                op.RawData( $"Added {count:#,##0} file(s)" );
            }
        }
    }
}
