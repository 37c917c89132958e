/*
 * Runs an external database utility executable to export data. Each export builds a command line
 * from the export settings, starts the utility and runs it to completion. The plain export has the
 * utility write the target file itself. The Signature 365 export has it fill a working folder,
 * which is then zipped into the export file. Failures after the null check are caught, logged on
 * the operation and returned inside the ExportResult rather than thrown. Build creates a manager
 * only when the executable exists on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Evtalor.Common;
using Evtalor.Cryptography;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.EmailSignatureManager.Shared.ImportExport;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.EmailSignatureManager.Shared
{
    public partial class DatabaseUtilityManager
    {
        private readonly FileInfo _utilityExecutable;

        protected DatabaseUtilityManager(FileInfo utilityExecutable)
        {
            Guard.NotNull(nameof(utilityExecutable), utilityExecutable);
            _utilityExecutable = utilityExecutable;
        }

        public ExportResult Export(ExportSettings settings, OperationBase parentOperation)
        {
            Guard.NotNull(nameof(settings), settings);

            // The operation is disposed on every path, including the exception path that returns a
            // failed result.
            using (var operation = new SharedOperation(nameof(DatabaseUtilityManager), nameof(Export), parentOperation))
            {
                try
                {
                    settings.EnsureExportFile();
                    operation.Debug("Exporting database to '" + settings.ExportFile.FullName + "'...");

                    var arguments = BuildExportArguments("Export", settings);
                    var startInfo = BuildStartInfo(arguments);
                    startInfo.RunProcessToCompletion(false, operation);

                    return new ExportResult(settings, null);
                }
                catch (Exception ex)
                {
                    operation.HandleException(ex, "An unexpected exception occurred exporting the database");
                    return new ExportResult(settings, ex);
                }
            }
        }

        public ExportResult ExportForSignature365(ExportSettings settings, OperationBase parentOperation)
        {
            Guard.NotNull(nameof(settings), settings);

            using (var operation = new SharedOperation(nameof(DatabaseUtilityManager), nameof(ExportForSignature365), parentOperation))
            {
                try
                {
                    settings.EnsureExportFile().EnsureWorkingFolder();
                    operation.Debug($"Exporting database for migration to Signature 365 to working folder '{settings.WorkingFolder.FullName}'...");

                    // The target file is left off the command line so the utility writes only into
                    // the working folder; the zip step below produces the export file.
                    var arguments = BuildExportArguments("ExportForSignature365", settings, includeTargetFile: false);
                    var startInfo = BuildStartInfo(arguments);
                    startInfo.RunProcessToCompletion(false, operation);

                    // Compression happens only when an export file is set and the working folder
                    // still exists. Otherwise success is returned with no zip written.
                    if (settings.ExportFile != null && settings.WorkingFolder.Exists)
                    {
                        operation.Debug($"Compressing export working folder '{settings.WorkingFolder.FullName}' to '{settings.ExportFile.FullName}'...");
                        settings.WorkingFolder.CompressToZipFile(settings.ExportFile, operation);
                    }

                    return new ExportResult(settings, null);
                }
                catch (Exception ex)
                {
                    operation.HandleException(ex, "An unexpected exception occurred exporting the database for Signature 365");
                    return new ExportResult(settings, ex);
                }
            }
        }

        /// <summary>
        /// For example, command Export with types serialising to T and export file C:\Out\a.zip
        /// gives /Export /Types="T" /TargetFile="C:\Out\a.zip". The working folder and store
        /// settings switches follow when present, then /RawData /CalledFromUI. Paths are quoted so
        /// spaces in them survive argument parsing.
        /// </summary>
        private StringBuilder BuildExportArguments(string command, ExportSettings settings, bool includeTargetFile = true, bool includeWorkingFolder = true)
        {
            var arguments = new StringBuilder();
            arguments.Append("/");
            arguments.Append(command);
            arguments.Append(" /Types=\"");
            arguments.Append(settings.Types.Serialise());
            arguments.Append("\"");
            if (settings.ExportFile != null && includeTargetFile)
            {
                arguments.Append(" /TargetFile=\"");
                arguments.Append(settings.ExportFile.FullName);
                arguments.Append("\"");
            }
            if (settings.WorkingFolder != null && includeWorkingFolder)
            {
                arguments.Append(" /WorkingFolder=\"");
                arguments.Append(settings.WorkingFolder.FullName);
                arguments.Append("\"");
            }
            if (settings.StoreSettings != null)
            {
                // Store settings are serialised, encoded as UTF-16 and converted to Base64, and
                // the payload is appended without quotes.
                var payload = Base64Cryptography.EncodeToBase64(settings.StoreSettings.Serialise(), Encoding.Unicode);
                arguments.Append(" /StoreSettings=");
                arguments.Append(payload);
            }
            arguments.Append(" /RawData /CalledFromUI");
            return arguments;
        }

        #region Execution and utility location

        /// <summary>
        /// Returns null when the lookup yields no file or a file that does not exist, so callers
        /// must check for null.
        /// </summary>
        public static DatabaseUtilityManager Build(bool throwIfNotFound = false)
        {
            var executable = GetUtilityExecutable(throwIfNotFound);
            if (executable != null && executable.Exists)
            {
                return new DatabaseUtilityManager(executable);
            }
            return null;
        }

        #endregion
    }
}
