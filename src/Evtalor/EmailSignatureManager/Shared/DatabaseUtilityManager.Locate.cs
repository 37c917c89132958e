/*
 * Locates the database utility executable in the running program's base directory, and builds
 * process start details by delegating to _utilityExecutable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Evtalor.EmailSignatureManager.Shared
{
    public partial class DatabaseUtilityManager
    {
        /// <summary>
        /// The database utility is installed beside the program's own executable.
        /// </summary>
        internal const string UTILITY_FILE_NAME = "Evtalor.EmailSignatureManager.DatabaseUtility.exe";

        private ProcessStartInfo BuildStartInfo(StringBuilder arguments)
        {
            return _utilityExecutable.BuildStartInfo(arguments);
        }

        /// <summary>
        /// With throwIfNotFound false the FileInfo is returned even when the file is missing, so
        /// the caller must check Exists.
        /// </summary>
        private static FileInfo GetUtilityExecutable(bool throwIfNotFound)
        {
            var file = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UTILITY_FILE_NAME));
            if (!file.Exists && throwIfNotFound)
            {
                throw new FileNotFoundException("The database utility was not found", file.FullName);
            }

            return file;
        }
    }
}
