/*
 * Describes the operating system for exception reports, reading each value from the Windows
 * CurrentVersion registry key and falling back, value by value, to Environment.OSVersion. Nothing
 * is cached: every property read opens the key again. AddToStringBuilder writes the values as
 * indented lines.
 */
using System;
using System.Text;
using Evtalor.ExceptionHandling;
using Microsoft.Win32;

namespace Evtalor.Common.Singleton
{
    /// <summary>
    /// The operating system, as Windows describes itself in HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion
    /// (ProductName, CurrentVersion, CSDVersion); where that key is absent, from the runtime's own OS version.
    /// </summary>
    public sealed class OSDetails : IExtendedExceptionDetails
    {
        private const string CURRENT_VERSION_KEY = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static readonly OSDetails Instance = new OSDetails();

        public OSDetails()
        {
        }

        public static bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;

        public static string OSProductName => ReadCurrentVersion("ProductName") ?? Environment.OSVersion.Platform.ToString();

        public static string OSCurrentVersion => ReadCurrentVersion("CurrentVersion") ?? Environment.OSVersion.Version.ToString();

        /// <summary>
        /// The fallback ServicePack is an empty string when no service pack is installed.
        /// </summary>
        public static string OSLatestServicePack => ReadCurrentVersion("CSDVersion") ?? Environment.OSVersion.ServicePack;

        private static string ReadCurrentVersion(string valueName)
        {
            // The 64-bit view makes a 32-bit process on 64-bit Windows read the native key rather
            // than the redirected one. The key is opened read-only, and a missing key gives null,
            // which key? turns into a null value.
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(CURRENT_VERSION_KEY, false))
            {
                string value = key?.GetValue(valueName) as string;
                // Missing, non-string and blank values all return null, so the caller's fallback
                // applies.
                return string.IsNullOrWhiteSpace(value) ? null : value;
            }
        }

        public void AddToStringBuilder(StringBuilder sb)
        {
            sb.AppendLine("Operating system details:");
            sb.AppendLine($"  Product: {OSProductName}");
            sb.AppendLine($"  Version: {OSCurrentVersion}");
            sb.AppendLine($"  Service pack: {OSLatestServicePack}");
            // This reports the OS bitness, unlike the process bitness given in the application
            // details.
            sb.AppendLine($"  64-bit: {Is64BitOperatingSystem}");
        }
    }
}
