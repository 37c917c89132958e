/*
 * Gives diagnostic details of the running application from one assembly, chosen once at type load.
 * That assembly backs the base class details, the static executable properties and the text that
 * AddToStringBuilder appends to exception reports.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Evtalor.ExceptionHandling;

namespace Evtalor.Common.Singleton
{
    /// <summary>The running application (its entry assembly and executable), for logs and exception reports.</summary>
    public sealed class ApplicationDetails : CoreApplicationDetails, IExtendedExceptionDetails
    {
        /// <summary>
        /// GetEntryAssembly can return null, for instance when called from unmanaged code, so this
        /// library's own assembly is used instead.
        /// </summary>
        private static readonly Assembly sAssembly = Assembly.GetEntryAssembly() ?? typeof(ApplicationDetails).Assembly;

        public static readonly ApplicationDetails Instance = new ApplicationDetails();

        public ApplicationDetails()
            : base(sAssembly)
        {
        }

        /// <summary>The full path of the running executable.</summary>
        public static string ExecutableFullFileName
        {
            get
            {
                string location = sAssembly.Location;
                // Location is empty for assemblies loaded from bytes or bundled into a single
                // file, so the process's main module path is used instead; that path can itself be
                // null.
                return string.IsNullOrEmpty(location) ? Process.GetCurrentProcess().MainModule?.FileName : location;
            }
        }

        /// <summary>The file name (without folder) of the running executable.</summary>
        public static string ExecutableFileName => Path.GetFileName(ExecutableFullFileName);

        /// <summary>
        /// Falls back to the assembly name when the base class has no title.
        /// </summary>
        public static string ExecutableTitle => Instance.Title ?? sAssembly.GetName().Name;

        public static Version ExecutableVersion => Instance.Version ?? sAssembly.GetName().Version;

        public void AddToStringBuilder(StringBuilder sb)
        {
            sb.AppendLine("Application details:");
            sb.AppendLine($"  Title: {ExecutableTitle}");
            sb.AppendLine($"  Version: {ExecutableVersion}");
            sb.AppendLine($"  Executable: {ExecutableFullFileName}");
            // Reports the runtime version and the bitness of the process, which can differ from
            // the operating system's bitness.
            sb.AppendLine($"  Runtime: {Environment.Version} ({(Environment.Is64BitProcess ? "64-bit" : "32-bit")} process)");
        }
    }
}
