/*
 * Static helpers for the running process and machine: OS and process bitness, a trimmed stack
 * trace, PE header inspection, exception formatting, TLS and certificate settings, SHA-1 hashing
 * with grouped hex output, large object heap compaction and working set trimming. The static
 * constructor sets Is64BitOperatingSystem once from environment variables, and the other members
 * compute their values on each call. Changes to ServicePointManager and GCSettings apply to the
 * whole process until changed again, so callers decide the order of ConfigureSecurityProtocols,
 * AcceptAllCertificates and ApplyDefaultCertificateHandling. GetExecutableType and
 * GetPublicIPAddress log their failures and return Unknown or null instead of throwing.
 */
using Org.BouncyCastle.Crypto.Digests;
using Evtalor.RuntimeSupport;
using Evtalor.Common.Singleton;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;

namespace Evtalor.Common
{
    /// <summary>
    /// Provides supporting methods around .NET runtime
    /// </summary>
    public static class Runtime
    {
        /// <summary>
        /// Windows process status API call that asks the OS to trim the given process's working
        /// set; SetLastError lets EmptyMyWorkingSet read the failure code through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("psapi.dll", EntryPoint = "EmptyWorkingSet", SetLastError = true)]
        public static extern bool EmptyWorkingSet(IntPtr hProcess);

        /// <summary>
        /// Represents the "TLS 1.3" security protocol
        /// </summary>
        private const int SECURITY_PROTOCOL_TLS13 = 12288; // 0x00003000; the Tls13 flag is not accessible before .NET 4.7.


        /// <summary>
        /// Static constructor
        /// </summary>
        static Runtime()
        {
            // Both variables are read once, and the result is kept for the life of the process, so
            // later changes to the environment are not seen.
            string value = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            string w6432 = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");
            if (!string.IsNullOrWhiteSpace(w6432))
            {
                Is64BitOperatingSystem = true; // this means process runs under 32-bit emulation on a 64-bit environment (IsWow64)
            }
            else if (!string.IsNullOrWhiteSpace(value))
            {
                // Any value other than x86, such as AMD64, counts as 64-bit; case is ignored.
                Is64BitOperatingSystem = !value.Equals("x86", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                // With neither variable set, the OS is taken to be 32-bit.
                Is64BitOperatingSystem = false;
            }
        }

        /// <summary>
        /// Gets a value which indicates whether the process is running on .NET Core or later versions.
        /// </summary>
        public static bool IsNetCore
        {
            get
            {
                return false; // always false for .NET 4.*
            }
        }

        /// <summary>
        /// Indicates whether the operating system is 64-bit
        /// </summary>
        public static bool Is64BitOperatingSystem { get; private set; }

        /// <summary>
        /// Indicates whether a 64-bit process is running
        /// </summary>
        public static bool Is64BitAssembly
        {
            get
            {
                // Pointers are 8 bytes only in a 64-bit process, so a 32-bit process on a 64-bit
                // OS gets false here and true from Is64BitOperatingSystem.
                return IntPtr.Size == 8;
            }
        }

        /// <summary>
        /// Cuts the current call stack down to the application frames. Leading frames that contain
        /// " System." are skipped, the first frame after them is dropped, and the output stops at
        /// the next " System." frame. Any exception during trimming is swallowed, and the raw
        /// Environment.StackTrace is returned instead.
        /// </summary>
        public static string StackTrace
        {
            get
            {
                string value = Environment.StackTrace;

                try
                {
                    string[] lines = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    if (lines != null)
                    {
                        int? startLine = null;
                        int? endLine = null;
                        for (int i = 0; i < lines.Length; i++)
                        {
                            // A frame counts as framework code when " System." appears anywhere in
                            // it, matched without regard to case.
                            int index = lines[i].IndexOf(" System.", StringComparison.OrdinalIgnoreCase);
                            if (index == -1 && !startLine.HasValue)
                            {
                                startLine = i;
                            }
                            else if (index != -1 && startLine.HasValue)
                            {
                                endLine = i;
                                break;
                            }
                        }

                        // No application frame was found, so the start is 0, which the increment
                        // below turns into 1.
                        if (!startLine.HasValue)
                        {
                            startLine = 0;
                        }

                        if (!endLine.HasValue)
                        {
                            // No framework frame follows the application frames, so the output
                            // runs to the end of the trace.
                            endLine = lines.Length - 1;
                        }

                        startLine = startLine + 1;

                        StringBuilder sb = new StringBuilder();

                        // The end is inclusive, so the first framework frame after the application
                        // frames is kept. If start passes end, as with a one-line trace, the
                        // result is empty.
                        for (int i = startLine.Value; i <= endLine.Value; i++)
                        {
                            string line = lines[i];
                            sb.AppendLine(line);
                        }

                        // The marker is appended only when frames after endLine were cut.
                        if (endLine.Value < lines.Length - 1)
                        {
                            sb.AppendLine("   ...additional system calls removed...");
                        }


                        value = sb.ToString();
                    }
                }
                catch { }

                return value;
            }
        }

        /// <summary>
        /// Gets the executable type for the specified executable
        /// </summary>
        public static ExecutableType GetExecutableType(FileInfo info)
        {
            // info must not be null; only its full path is used.
            return GetExecutableType(info.FullName);
        }

        /// <summary>
        /// Gets the executable type for the file at the specifed full name
        /// </summary>
        public static ExecutableType GetExecutableType(string fullName)
        {
            ExecutableType result = ExecutableType.Unknown;
            LegacyRuntimeSupportOperation operation = new LegacyRuntimeSupportOperation("Runtime.GetExecutableType");

            // Begin and result are not logged automatically; the finally block below sets the
            // value to record.
            using (var op = new AuditedBlock(operation, logBegin: false, logResult: false))
            {
                try
                {
                    using (FileStream fs = System.IO.File.Open(fullName, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader reader = new BinaryReader(fs))
                        {
                            ushort peMarker = reader.ReadUInt16();
                            // A file that does not start with the DOS signature stays Unknown,
                            // without an error.
                            if (peMarker == 23117) // MZ
                            {
                                // Offset 0x3C of the DOS header holds the file offset of the PE
                                // header.
                                fs.Position = 0x3C;
                                uint peHeaderOffset = reader.ReadUInt32();
                                // Skips the 4-byte PE signature so that the next read is the COFF
                                // machine field. Example: a header offset of 0x80 puts the machine
                                // field at 0x84.
                                fs.Position = peHeaderOffset + 4;
                                // Any machine value other than the three below leaves the result
                                // Unknown.
                                ushort machine = reader.ReadUInt16();
                                if (machine == 0x14c) // I386
                                {
                                    result = ExecutableType.Exe32Bit;
                                }
                                else if (machine == 0x8664) // AMD64
                                {
                                    result = ExecutableType.Exe64Bit;
                                }
                                else if (machine == 0x200) // IA64
                                {
                                    // Itanium images are reported as 64-bit, the same as AMD64.
                                    result = ExecutableType.Exe64Bit;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Missing, locked or truncated files end up here; the error is logged at
                    // medium level and Unknown is returned.
                    ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Medium);
                }
                finally
                {
                    // Runs on both success and failure, so the audit entry always holds the
                    // English name of the result, including Unknown.
                    string name = result.ToEnglishName();
                    op.SetReturnValue(name);
                }
            }

            return result;
        }

        internal static string GetBitnessString(bool is64Bit)
        {
            if (is64Bit)
            {
                return "64-bit (x64)";
            }
            return "32-bit (x86)";
        }

        /// <summary>
        /// Formats the specified exception including details about the loaded assemblies and the operating system.
        /// </summary>
        public static string FormatException(Exception ex, bool includeApplicationAndOSDetails)
        {
            StringBuilder sb = new StringBuilder();
            // The exception text comes first, then the optional application and OS sections with a
            // blank line between them.
            WriteException(ex, sb, includeApplicationAndOSDetails);
            return sb.ToString();
        }

        /// <summary>
        /// Writes the specified exception to the specified string builder including details about the loaded assemblies and the operating system.
        /// </summary>
        public static void WriteException(Exception ex, StringBuilder sb, bool includeApplicationAndOSDetails)
        {
            ex.WriteTo(sb);

            if (includeApplicationAndOSDetails)
            {
                ApplicationDetails application = new ApplicationDetails();
                application.AddToStringBuilder(sb);
                sb.AppendLine();

                OSDetails os = new OSDetails();
                os.AddToStringBuilder(sb);
            }
        }

        /// <summary>
        /// Applies a certificate handler that accepts certificates which pass the platform's validation.
        /// </summary>
        public static void AcceptAllCertificates()
        {
            // Replaces any earlier callback for the whole process. The callback accepts a
            // certificate only when the platform reported no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationCallBack);
        }

        /// <summary>
        /// Callback method for accepting certificates that pass the platform's validation
        /// </summary>
        private static bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Any policy error, such as a name mismatch or an untrusted chain, rejects the
            // connection.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public static void ApplyDefaultCertificateHandling()
        {
            // Setting null restores the built-in validation and also removes any callback set
            // elsewhere in the process.
            ServicePointManager.ServerCertificateValidationCallback = null;
        }

        /// <summary>
        /// Gets the public IP address of this machine
        /// </summary>
        public static IPAddress GetPublicIPAddress()
        {
            IPAddress result = null;
            try
            {
                using (WebClient client = new WebClient())
                {
                    // Downloads this machine's address as plain text from a public service. This
                    // needs outbound HTTPS and blocks until the response arrives.
                    string value = client.DownloadString("https://ipinfo.io/ip");
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        // Trim removes surrounding whitespace such as a trailing newline. Text
                        // that is not an address makes Parse throw, and the error is logged below.
                        result = IPAddress.Parse(value.Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at high level; the caller only sees null.
                ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.High);
            }
            return result;
        }

        public static byte[] GenerateSha1Hash(string s)
        {
            // Hashes the UTF-16 little-endian bytes of the string, so the digest differs from a
            // UTF-8 hash of the same text; a null string throws.
            return GenerateSha1Hash(Encoding.Unicode.GetBytes(s));
        }

        public static string GenerateFormattedSha1Hash(string s)
        {
            return GenerateFormattedSha1Hash(s, false);
        }

        public static string GenerateFormattedSha1Hash(string s, bool reverse)
        {
            byte[] bytes = GenerateSha1Hash(s);
            return FormatBytesFromSHA1(bytes, reverse);
        }

        public static byte[] GenerateSha1Hash(byte[] bytes)
        {
            byte[] hash = null;

            // Feeds all bytes into the BouncyCastle SHA-1 digest, then DoFinal writes the 20-byte
            // result into hash.
            Sha1Digest diggest = new Sha1Digest();
            diggest.BlockUpdate(bytes, 0, bytes.Length);
            hash = new byte[diggest.GetDigestSize()];
            diggest.DoFinal(hash, 0);

            return hash;
        }

        public static string GenerateFormattedSha1Hash(byte[] bytes)
        {
            return GenerateFormattedSha1Hash(bytes, false);
        }

        public static string GenerateFormattedSha1Hash(byte[] bytes, bool reverse)
        {
            byte[] hashBytes = GenerateSha1Hash(bytes);
            return FormatBytesFromSHA1(hashBytes, reverse);
        }

        public static byte[] GenerateSha1Hash(FileInfo info)
        {
            byte[] hash = null;

            using (FileStream stream = File.OpenRead(info.FullName))
            {
                Sha1Digest diggest = new Sha1Digest();
                // The file is fed to the digest in 2048-byte chunks, so memory use does not grow
                // with file size; bytesRead limits the last, partly filled chunk.
                byte[] buffer = new byte[2048];
                int bytesRead = 0;
                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    diggest.BlockUpdate(buffer, 0, bytesRead);
                }

                hash = new byte[diggest.GetDigestSize()];
                diggest.DoFinal(hash, 0);
            }

            return hash;
        }

        public static string GenerateFormattedSha1Hash(FileInfo info)
        {
            return GenerateFormattedSha1Hash(info, false);
        }

        public static string GenerateFormattedSha1Hash(FileInfo info, bool reverse)
        {
            byte[] hashBytes = GenerateSha1Hash(info);
            return FormatBytesFromSHA1(hashBytes, reverse);
        }

        public static string FormatBytesFromSHA1(byte[] bytes)
        {
            return FormatBytesFromSHA1(bytes, false);
        }

        public static string FormatBytesFromSHA1(byte[] bytes, bool reverse)
        {
            // A 20-byte hash becomes 40 uppercase hex characters once the dashes that BitConverter
            // inserts are removed.
            string result = BitConverter.ToString(bytes);
            result = result.Replace("-", string.Empty).ToUpperInvariant();
            if (reverse)
            {
                // When requested, the hex string is reversed before grouping.
                result = result.Reverse();
            }
            // Splits the 40 characters into six groups of 6 and one of 4 (6×6+4=40). Fewer than 40
            // characters make Substring throw, and characters after the 40th are dropped.
            result = string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}", result.Substring(0, 6), result.Substring(6, 6), result.Substring(12, 6), result.Substring(18, 6), result.Substring(24, 6), result.Substring(30, 6), result.Substring(36, 4));
            return result;
        }

        public static string FormatBytesFromMD5(byte[] bytes)
        {
            return FormatBytesFromMD5(bytes, false);
        }

        public static string FormatBytesFromMD5(byte[] bytes, bool reverse)
        {
            string result = BitConverter.ToString(bytes);
            result = result.Replace("-", string.Empty).ToUpperInvariant();
            if (reverse)
            {
                result = result.Reverse();
            }
            // An MD5 hash is 16 bytes, or 32 hex characters, split into eight groups of 4. Shorter
            // input throws, and longer input is cut to 32 characters.
            result = string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}", result.Substring(0, 4), result.Substring(4, 4), result.Substring(8, 4), result.Substring(12, 4), result.Substring(16, 4), result.Substring(20, 4), result.Substring(24, 4), result.Substring(28, 4));
            return result;
        }

        public static void ConfigureSecurityProtocols(SecurityProtocolType? protocol = null, OperationBase parentOperation = null)
        {
            using (RuntimeSupportOperation op = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>("Runtime", nameof(ConfigureSecurityProtocols)))
            {
                op.WithParentOperation(parentOperation);
                if (protocol != null)
                {
                    // An explicit protocol replaces the whole set, so TLS 1.3 is not added in this
                    // branch.
                    ServicePointManager.SecurityProtocol = protocol.Value;
                }
                else
                {
                    // By default, sets TLS 1.0, 1.1 and 1.2, then ORs TLS 1.3 in separately so
                    // that a runtime rejecting that flag keeps the other three.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    ConfigureSecurityProtocol(SECURITY_PROTOCOL_TLS13);
                }
                // Logs the value in effect after the assignments above.
                op.Debug("The .NET runtime is configured to use the following security protocol(s): {SecurityProtocol}", ServicePointManager.SecurityProtocol);
            }
        }

        private static void ConfigureSecurityProtocol(int protocol)
        {
            try
            {
                // ORs the flag into the protocols already set instead of replacing them.
                ServicePointManager.SecurityProtocol |= (SecurityProtocolType)protocol;
            }
            catch { } // just ignore the protocol not being supported; i.e. when the OS version is not new enough
        }

        public static bool IsLogonToLocalMachine
        {
            get
            {
                bool result = false;

                string domain = Environment.UserDomainName;
                string machineName = Environment.MachineName;
                if (domain != null && machineName != null)
                {
                    // True only for a local account, where the user's domain name equals the
                    // machine name (case ignored); a domain account gives false.
                    result = domain.Equals(machineName, StringComparison.OrdinalIgnoreCase);
                }

                return result;
            }
        }

        /// <summary>
        /// Sets the current process to compact the Large Object Heap during the next available garbage collection cycle
        /// </summary>
        public static void CompactLargeObjectHeap(bool collectNow)
        {
            using (AuditedBlock op = new AuditedBlock(new LegacyRuntimeSupportOperation("Runtime.CompactLargeObjectHeap"), logBegin: true, logResult: false))
            {
                // CompactOnce covers only the next blocking full collection; the runtime then
                // resets the mode to its default.
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;

                long totalMemory = 0;
                if (collectNow)
                {
                    op.WriteLine("Performing garbage collection with Large Object Heap compaction...");
                    // A forced full collection performs the compaction right away.
                    GC.Collect();
                    // Passing false reports the managed heap size without forcing another
                    // collection.
                    totalMemory = GC.GetTotalMemory(false);
                    op.WriteLine("Garbage collection completed; total memory = {0:#,##0} bytes", totalMemory);
                }
                else
                {
                    // Without collectNow, the flag stays set until the runtime's next blocking
                    // full collection.
                    totalMemory = GC.GetTotalMemory(false);
                    op.WriteLine("Garbage collector has been flagged to compact the Large Object Heap on the next collection; total memory = {0:#,##0} bytes", totalMemory);
                }
            }
        }

        /// <summary>
        /// These three obsolete properties forward to the matching OSDetails members.
        /// </summary>
        [Obsolete("Use OSDetails.OSProductName instead")]
        public static string OSProductName
        {
            get
            {
                return OSDetails.OSProductName;
            }
        }

        [Obsolete("Use OSDetails.OSCurrentVersion instead")]
        public static string OSCurrentVersion
        {
            get
            {
                return OSDetails.OSCurrentVersion;
            }
        }

        [Obsolete("Use OSDetails.OSLatestServicePack instead")]
        public static string OSLatestServicePack
        {
            get
            {
                return OSDetails.OSLatestServicePack;
            }
        }

        public static bool EmptyMyWorkingSet()
        {
            // Errors are swallowed and show up only as a false result.
            return EmptyMyWorkingSet(false);
        }

        /// <summary>
        /// Empties working set of the current process
        /// </summary>
        public static bool EmptyMyWorkingSet(bool throwOnError)
        {
            bool result = false;
            try
            {
                using (Process current = Process.GetCurrentProcess())
                {
                    result = EmptyWorkingSet(current.Handle);
                    // The non-short-circuit & gives the same result as && here. With throwOnError
                    // false, a failed call just returns false.
                    if (!result & throwOnError)
                    {
                        // Builds the exception from the error code saved because of SetLastError
                        // on the import.
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
            }
            catch
            {
                // Rethrows both the Win32Exception above and any error from getting the process;
                // otherwise false is returned.
                if (throwOnError)
                {
                    throw;
                }
            }
            return result;
        }
    }
}
