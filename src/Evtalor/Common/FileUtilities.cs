/*
 * Changes file attributes, deletes files and directories, and builds folder paths under an Evtalor
 * folder in shared application data or the temp folder. The attribute-reset and deleting methods
 * each open a child CommonOperation from the optional parent through BuildChild and pass it down.
 * This nests their logging: DeleteDirectory calls EmptyDirectory, which calls DeleteFile, which
 * calls SetFileNormal. Because of that chain, every file has its attributes reset to Normal before
 * it is removed.
 */
using System;
using System.IO;
using System.Linq;

namespace Evtalor.Common
{
    /// <summary>
    /// Provides some convenience helpers for I/O operations.
    /// </summary>
    public static class FileUtilities
    {
        /// <summary>
        /// Sets the specified path element as read-only.
        /// </summary>
        public static void SetFileReadOnly(string fileName)
        {
            // A null, blank or missing path is skipped without an exception.
            if (!fileName.IsNullOrWhiteSpace() && File.Exists(fileName))
            {
                var currentAttributes = File.GetAttributes(fileName);
                // OR adds the ReadOnly bit while keeping any other attribute bits already set,
                // such as Hidden.
                currentAttributes |= FileAttributes.ReadOnly;
                File.SetAttributes(fileName, currentAttributes);
            }
        }

        /// <summary>
        /// Sets the specified path element as read-write.
        /// </summary>
        public static void SetFileReadWrite(string fileName)
        {
            if (!fileName.IsNullOrWhiteSpace() && File.Exists(fileName))
            {
                var currentAttributes = File.GetAttributes(fileName);
                // AND with the complement clears only the ReadOnly bit and leaves the rest as they
                // were.
                currentAttributes &= ~FileAttributes.ReadOnly;
                File.SetAttributes(fileName, currentAttributes);
            }
        }
        
        /// <summary>
        /// Sets the specified path element as having normal attributes.
        /// </summary>
        public static void SetFileNormal(string fileName, bool report = false, OperationBase parentOperation = null)
        {
            // BuildChild marks the parent as optional, so a null parentOperation gives a child
            // with no parent set.
            using (var operation = parentOperation.BuildChild<CommonOperation>(nameof(FileUtilities), nameof(SetFileNormal)))
            {
                if (!fileName.IsNullOrWhiteSpace() && File.Exists(fileName))
                {
                    // Both start as null so the finally block can tell which step failed: only a
                    // completed read or write assigns a value.
                    FileAttributes? currentAttributes = null;
                    FileAttributes? updatedAttributes = null;
                    try
                    {
                        currentAttributes = File.GetAttributes(fileName);
                        File.SetAttributes(fileName, FileAttributes.Normal);
                        // Reading the attributes again records what the file system actually
                        // applied rather than assuming Normal was kept.
                        updatedAttributes = File.GetAttributes(fileName);
                    }
                    finally
                    {
                        // The finally block reports even when GetAttributes or SetAttributes
                        // throws; the exception still propagates after the report.
                        if (report)
                        {
                            if (!currentAttributes.HasValue)
                            {
                                operation.Warning("Failed to read the attributes on file {FileName}", fileName);
                            }
                            else if (!updatedAttributes.HasValue)
                            {
                                // Reached when the first read worked but setting or re-reading the
                                // attributes threw.
                                operation.Warning("Failed to update the attributes on file {FileName}; the current attributes are [{CurrentAttributes}]", fileName, currentAttributes);
                            }
                            else if (currentAttributes == updatedAttributes)
                            {
                                // Equal values mean nothing changed, for example when the file was
                                // already Normal.
                                operation.Verbose("The attributes on file {FileName} are [{UpdatedAttributes}]", fileName, updatedAttributes);
                            }
                            else
                            {
                                operation.Verbose("The attributes on file {FileName} have been updated from [{CurrentAttributes}] to [{UpdatedAttributes}]", fileName, currentAttributes, updatedAttributes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the specified file (however any content missing without exception).
        /// </summary>
        public static bool DeleteFile(string fileName, bool rethrow = true, OperationBase parentOperation = null)
        {
            // Returns true only when the file existed and File.Delete completed; a blank or
            // missing name returns false.
            var result = false;
            using (var operation = parentOperation.BuildChild<CommonOperation>(nameof(FileUtilities), nameof(DeleteFile)))
            {
                // The exception filter means that with rethrow true nothing is caught and the
                // exception reaches the caller; with rethrow false it is reported and false is
                // returned.
                try
                {
                    if (!fileName.IsNullOrWhiteSpace() && File.Exists(fileName))
                    {
                        // Resetting to Normal first clears ReadOnly, because File.Delete refuses
                        // read-only files; report stays false, so this step logs nothing.
                        SetFileNormal(fileName, parentOperation: operation);                        
                        File.Delete(fileName);
                        result = true;
                    }
                }
                catch (Exception ex) when (!rethrow)
                {
                    var message = $"An unexpected exception occurred deleting file '{fileName}'";
                    operation.HandleException(ex, message, HandleExceptionBehaviour.ReportSummary);
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes all the specified filenames.
        /// </summary>
        public static void DeleteFiles(System.Collections.Generic.IEnumerable<string> fileNames, TimeSpan? age = null, OperationBase parentOperation = null)
        {
            using (var operation = parentOperation.BuildChild<CommonOperation>(nameof(FileUtilities), nameof(DeleteFiles)))
            {
                // The sequence is enumerated once, and each name is checked for age separately.
                foreach (var fileName in fileNames)
                {
                    var deleteFile = true;
                    // With an age of 10 minutes, a file last written 12 minutes ago is deleted and
                    // one written 5 minutes ago is kept.
                    if (age.HasValue)
                    {
                        // Second-precision (at best) on some file systems.
                        var fileAge = DateTime.UtcNow - File.GetLastWriteTimeUtc(fileName);
                        deleteFile = fileAge >= age.Value;
                    }

                    if (deleteFile)
                    {
                        // Passing rethrow as false means one failing file is reported and the loop
                        // goes on to the rest.
                        DeleteFile(fileName, false, operation);
                    }
                }
            }
        }
        
        /// <summary>
        /// Deletes the contents of the specified directory.
        /// </summary>
        public static void EmptyDirectory(string path, bool recursive = false, OperationBase parentOperation = null)
        {
            using (var operation = parentOperation.BuildChild<CommonOperation>(nameof(FileUtilities), nameof(EmptyDirectory)))
            {
                // A blank or missing directory is skipped without an exception.
                if (!path.IsNullOrWhiteSpace() && Directory.Exists(path))
                {
                    // Recursive mode reaches files in subdirectories, but the subdirectories
                    // themselves are left in place.
                    var searchOption = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

                    // The full list is gathered before anything is deleted, so deleting does not
                    // disturb the enumeration.
                    var fileNames = Directory.GetFiles(path, "*", searchOption);
                    foreach (var fileName in fileNames)
                    {
                        // Passing rethrow as true means the first failure stops the loop and
                        // propagates to the caller.
                        DeleteFile(fileName, true, operation);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the specified directory (however any content missing without exception).
        /// </summary>
        public static bool DeleteDirectory(string path, bool deleteParentIfEmpty = false, bool rethrow = true, OperationBase parentOperation = null)
        {
            // Returns true only when the directory existed and Directory.Delete completed.
            var result = false;
            using (var operation = parentOperation.BuildChild<CommonOperation>(nameof(FileUtilities), nameof(DeleteDirectory)))
            {
                // As in DeleteFile, the filter lets exceptions through when rethrow is true and
                // reports them instead when it is false.
                try
                {
                    if (!path.IsNullOrWhiteSpace() && Directory.Exists(path))
                    {
                        // Emptying first sends every file through DeleteFile, which clears
                        // read-only attributes so that the recursive Directory.Delete can succeed.
                        EmptyDirectory(path, true, operation);
                        Directory.Delete(path, true);
                        result = true;
                    }

                    // This step runs even when the directory was already gone, so an empty parent
                    // left by an earlier removal is still cleaned up.
                    if (!path.IsNullOrWhiteSpace() && deleteParentIfEmpty)
                    {
                        var parentDirectory = Directory.GetParent(path);
                        // The parent must hold no subdirectories and no files before it is
                        // removed.
                        if (parentDirectory.Exists && !parentDirectory.EnumerateDirectories().Any() && !parentDirectory.EnumerateFiles().Any())
                        {
                            parentDirectory.Delete(false); // Only if they are truly empty
                        }
                    }
                }
                catch (Exception ex) when (!rethrow)
                {
                    var message = $"An unexpected exception occurred deleting directory '{path}'";
                    operation.HandleException(ex, message, HandleExceptionBehaviour.ReportSummary);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the top-level directory for accessing common application data for all users.
        /// The top-level Evtalor data folder is automatically added to the path (before any optional sub folder), and is what's typically
        /// cleared down on uninstall/reinstall.
        /// </summary>
        public static DirectoryInfo GetCommonApplicationDataFolder(string subFolderName = null)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // The Evtalor folder is always appended, and the sub folder is added only when it is
            // not blank.
            var fullPath = Path.Combine(path, "Evtalor");
            if (!subFolderName.IsNullOrWhiteSpace())
            {
                fullPath = Path.Combine(fullPath, subFolderName);
            }

            // A DirectoryInfo is only built for the path; nothing is created on disk, so the
            // caller must create the folder if it needs one.
            return new DirectoryInfo(fullPath);
        }

        /// <summary>
        /// Gets the temporary working folder for the application.
        /// </summary>
        public static DirectoryInfo GetTemporaryWorkingFolder(string subFolderName = null)
        {
            var path = Path.GetTempPath();

            // This uses the same Evtalor and sub folder layout as GetCommonApplicationDataFolder,
            // but under the user's temp path.
            var fullPath = Path.Combine(path, "Evtalor");
            if (!subFolderName.IsNullOrWhiteSpace())
            {
                fullPath = Path.Combine(fullPath, subFolderName);
            }

            return new DirectoryInfo(fullPath);
        }
    }
}
