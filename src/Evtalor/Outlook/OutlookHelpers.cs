/*
 * Finds the installed Outlook executable and its bitness from the registry, and wraps the registry
 * and application-data reads and writes used for settings. GetOutlookExecutable tries a fixed
 * sequence of registry sources. It passes the result by reference, so each later lookup is skipped
 * once an existing file has been found. The executable lookup and GetOutlookBitness record their
 * steps and results in an audited block. The per-user getters and setters work under
 * HKEY_CURRENT_USER, while GetRegistrySetting3264Safe reads any hive through the 64-bit view first
 * and then the 32-bit view. The encoding setter writes byte-stored strings with a terminating
 * null, and DecodeStringValue removes trailing nulls when reading them.
 */
using System;
using Evtalor.Outlook.Enumerations;
using System.IO;
using System.Text;
using Evtalor.Common.Singleton;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.Outlook.Operations;

using Microsoft.Win32;


namespace Evtalor.Outlook
{
    public static class OutlookHelpers
    {
        #region Utility Methods

        /// <summary>
        ///     Tries to locate the file name of the executable that this operating system uses to run Outlook with.
        /// </summary>
        /// <returns>
        ///     If that executable is found, then it will be returned; otherwise, null will be returned. Note that null may be
        ///     returned if, for some reason, the exception prevents the method completing its attempt to locate the file.
        /// </returns>
        /// <remarks>
        ///     <para>
        ///     The method must externally text for a number of registry settings in order to try to locate the executable's path. If
        ///     it is successful in locating that setting, then it will only report that success back to the calling code if the 
        ///     located file actually exists.
        ///     </para>
        /// </remarks>
        internal static FileInfo GetOutlookExecutable()
        {
            FileInfo retVal = null;
            // All sources share this audited block, so missing files and exceptions from every
            // step are recorded under one operation. The final result is set on it before it is
            // disposed.
            using (var auditedBlock = new AuditedBlock(new OutlookSettingsOperation("OutlookHelpers.GetOutlookExeVersion")))
            {
                // First source: the mail client's open command, read from the key's default value
                // under HKEY_LOCAL_MACHINE and parsed by the string overload below.
                GetOutlookExecutable(@"Software\Clients\Mail\Microsoft Outlook\shell\open\command", string.Empty, ref retVal, auditedBlock);
                if (retVal == null)
                {
                    try
                    {
                        // Second source: the COM registration of Outlook.Application gives a class
                        // id. The LocalServer32 default value under that id is used as the path
                        // exactly as read, without the quote and argument stripping that the
                        // string overload applies. Exceptions here go to the audited block instead
                        // of escaping.
                        const string mailClass = @"Outlook.Application\CLSID";
                        string classId = GetRegistrySetting3264Safe(RegistryHive.ClassesRoot, mailClass, string.Empty);
                        if (!string.IsNullOrWhiteSpace(classId))
                        {
                            string classIdPath = $@"CLSID\{classId}\LocalServer32";
                            string value = GetRegistrySetting3264Safe(RegistryHive.ClassesRoot, classIdPath, string.Empty);

                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                retVal = new FileInfo(value);
                                if (!retVal.Exists)
                                {
                                    auditedBlock.WriteLine("Executable '{0}' does not exist", retVal.FullName);
                                    retVal = null;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        auditedBlock.HandleFrameworkException(ex);
                    }
                }

                if (retVal == null)
                {
                    // Some versions of Outlook have a InstallRoot path that points to where the executable lives
                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\16.0\Common\InstallRoot", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\15.0\Common\InstallRoot", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\14.0\Common\InstallRoot", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\12.0\Common\InstallRoot", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\11.0\Common\InstallRoot", ref retVal, auditedBlock);

                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\16.0\Outlook\InstallRoot", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\15.0\Outlook\InstallRoot", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\14.0\Outlook\InstallRoot", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\12.0\Outlook\InstallRoot", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(@"Software\Microsoft\Office\11.0\Outlook\InstallRoot", ref retVal, auditedBlock);
                }

                if (retVal == null)
                {
                    // Last sources: the install commands and the mailto icon entry. The string
                    // overload turns each into a path by cutting it at arguments or at an icon
                    // index.
                    string mailSettings = @"SOFTWARE\Clients\Mail\Microsoft Outlook\InstallInfo";
                    OutlookHelpers.GetOutlookExecutable(mailSettings, "HideIconsCommand", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(mailSettings, "ReinstallCommand", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(mailSettings, "ShowIconsCommand", ref retVal, auditedBlock);
                    OutlookHelpers.GetOutlookExecutable(@"SOFTWARE\Clients\Mail\Microsoft Outlook\Protocols\mailto\DefaultIcon", string.Empty, ref retVal, auditedBlock);
                }

                // Ensure that if we have a value, it actually points to an existing file
                if ((retVal != null) && retVal.Exists)
                {
                    auditedBlock.SetMethodResult("Found Outlook executable '{0}'", retVal.FullName);
                }
                else
                {
                    // A path found by any source is returned only if the file exists at this
                    // point. Otherwise the method returns null and records the failure.
                    auditedBlock.SetMethodResult("Failed to located the executable for the installed Outlook client");
                    retVal = null;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads a command-line style value and extracts the executable path; does nothing if info
        /// is already set. For example, "C:\X\OUTLOOK.EXE" /c ipm.note is trimmed, cut at the
        /// space-slash after outlook.exe, and stripped of quotes, giving C:\X\OUTLOOK.EXE.
        /// Likewise, C:\X\OUTLOOK.EXE,1 is cut at the comma. A value that does not contain
        /// outlook.exe, in any case, leaves info null.
        /// </summary>
        private static void GetOutlookExecutable(string keyName, string valueName, ref FileInfo info, AuditedBlock auditedBlock)
        {
            if (info == null)
            {
                try
                {
                    string s = OutlookHelpers.GetRegistrySetting3264Safe(RegistryHive.LocalMachine, keyName, valueName);
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        s = s.Trim();
                        int ix = s.IndexOf("outlook.exe", StringComparison.OrdinalIgnoreCase);
                        if (ix != -1)
                        {
                            // Both searches start at ix, so a slash or comma earlier in the path
                            // cannot cut it short.
                            int iy = s.IndexOf(" /", ix);
                            if (iy != -1)
                            {
                                s = s.Substring(0, iy);
                            }

                            int iz = s.IndexOf(",", ix);
                            if (iz != -1)
                            {
                                s = s.Substring(0, iz);
                            }

                            s = s.Replace("\"", string.Empty);

                            info = new FileInfo(s);
                            // A path that parses but names no existing file is logged and reset to
                            // null, so the next source in the chain still runs.
                            if (!info.Exists)
                            {
                                auditedBlock.WriteLine("Executable '{0}' does not exist", info.FullName);
                                info = null;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the registry read or the path are passed to the audited block's
                    // handler instead of escaping this method.
                    auditedBlock.HandleFrameworkException(ex);
                }
            }
        }

        /// <summary>
        /// Handles InstallRoot keys. Their Path value names a folder, and outlook.exe is appended
        /// to it. Like the other overload, it is skipped once info is set.
        /// </summary>
        private static void GetOutlookExecutable(string keyName, ref FileInfo info, AuditedBlock auditedBlock)
        {
            if (info == null)
            {
                try
                {
                    string path = OutlookHelpers.GetRegistrySetting3264Safe(RegistryHive.LocalMachine, keyName, "Path");
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        string semiPath = Path.Combine(path, "outlook.exe");
                        info = new FileInfo(semiPath);
                        if (!info.Exists)
                        {
                            auditedBlock.WriteLine("Executable '{0}' does not exist", info.FullName);
                            info = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
            }
        }

        /// <summary>
        /// Never returns null or blank. A failure to read the folder and an empty result both
        /// become OutlookSettingsException with AppDataUndefined; the first also keeps the original
        /// exception as the inner exception.
        /// </summary>
        internal static string GetApplicationDataPath()
        {
            string retVal = null;
            try
            {
                retVal = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            catch (Exception ex)
            {
                throw new Exceptions.OutlookSettingsException(OutlookSettingsError.AppDataUndefined,
                                                              "Error reading application data path", ex);
            }

            if (string.IsNullOrWhiteSpace(retVal))
            {
                throw new Exceptions.OutlookSettingsException(OutlookSettingsError.AppDataUndefined,
                                                              "Application data path could not be determined");
            }

            return retVal;
        }

        /// <summary>
        /// Maps a registry integer by its sign: any positive value is True, zero is Unset, and any
        /// negative value, such as -1, is False.
        /// </summary>
        private static TripleState ConvertRegValueToTripleState(Int32 value)
        {
            if (value > 0)
            {
                return TripleState.@True;
            }

            if (value == 0)
            {
                return TripleState.Unset;
            }

            return TripleState.@False;
        }

        /// <summary>
        /// Passes a null encoding, so a value stored as bytes makes DecodeStringValue throw
        /// ArgumentNullException. Use the encoding overload for such values.
        /// </summary>
        internal static string GetRegistrySetting(string subKeyPath, string valueName, bool trimSpaces)
        {
            return OutlookHelpers.GetRegistrySetting(subKeyPath, valueName, null, trimSpaces);
        }

        /// <summary>
        /// Reads under HKEY_CURRENT_USER. Returns null when the key cannot be opened or the value
        /// decodes to null or blank text.
        /// </summary>
        internal static string GetRegistrySetting(string subKeyPath, string valueName, Encoding encoding, bool trimSpaces)
        {
            string retVal = null;
            using (RegistryKeyEx k = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, subKeyPath, false))
            {
                if (k != null)
                {
                    retVal = OutlookHelpers.DecodeStringValue(k.GetValue(valueName), encoding, trimSpaces);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns defaultIfMissing when the key cannot be opened; otherwise the same default is
        /// passed to the value lookup.
        /// </summary>
        internal static TDataType GetRegistrySetting<TDataType>(string subKeyPath, string valueName, TDataType defaultIfMissing)
        {
            TDataType retVal = defaultIfMissing;
            using (RegistryKeyEx k = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, subKeyPath, false))
            {
                if (k != null)
                {
                    retVal = k.GetValue(valueName, defaultIfMissing);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads a value under any hive. On a 64-bit system it tries the 64-bit registry view first
        /// and falls back to the 32-bit view when that gives nothing or only whitespace; on a
        /// 32-bit system only the 32-bit view is read. Returns null if neither view yields data,
        /// but whitespace read from the 32-bit view is returned unchanged.
        /// </summary>
        internal static string GetRegistrySetting3264Safe(RegistryHive hive, string subKeyPath, string valueName)
        {
            string retVal = null;
            if (OSDetails.Is64BitOperatingSystem)
            {
                using (RegistryKeyEx k = RegistryKeyEx.OpenKey(OpenRegistryKeyOption.Read64Bit, hive, subKeyPath))
                {
                    if (k != null)
                    {
                        RegistryValue rv = k.GetValueEx(valueName);
                        if ((rv != null) && rv.DataRead)
                        {
                            // Convert.ToString turns non-string data, such as a DWORD, into its
                            // text form.
                            retVal = Convert.ToString(rv.Data);
                        }
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(retVal))
            {
                using (RegistryKeyEx k = RegistryKeyEx.OpenKey(OpenRegistryKeyOption.Read32Bit, hive, subKeyPath))
                {
                    if (k != null)
                    {
                        RegistryValue rv = k.GetValueEx(valueName);
                        if ((rv != null) && rv.DataRead)
                        {
                            retVal = Convert.ToString(rv.Data);
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Writes under HKEY_CURRENT_USER, creating the key if needed. Null, empty or whitespace
        /// data deletes the value by default, or stores an empty string when
        /// deleteIfEmptyOrWhitespace is false.
        /// </summary>
        internal static void SetRegistrySetting(string subKeyPath, string valueName, string valueData, bool deleteIfEmptyOrWhitespace = true)
        {
            using (RegistryKeyEx k = RegistryKeyEx.CreateKey(RegistryHive.CurrentUser, subKeyPath))
            {
                if (!string.IsNullOrWhiteSpace(valueData))
                {
                    k.SetValue(valueName, valueData, false);
                }
                else
                {
                    if (deleteIfEmptyOrWhitespace)
                    {
                        k.DeleteValue(valueName);
                    }
                    else
                    {
                        k.SetValue(valueName, string.Empty, false);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the text as bytes in the given encoding, with a terminating null added;
        /// DecodeStringValue reads this form back by trimming the nulls. Only null or empty data
        /// deletes the value, so whitespace-only text is written. encoding must not be null when
        /// there is data to write.
        /// </summary>
        internal static void SetRegistrySetting(string subKeyPath, string valueName, string valueData, Encoding encoding)
        {
            using (RegistryKeyEx k = RegistryKeyEx.CreateKey(RegistryHive.CurrentUser, subKeyPath))
            {
                if (!string.IsNullOrEmpty(valueData))
                {
                    string s = valueData + "\0";
                    byte[] bytes = encoding.GetBytes(s);
                    k.SetValue(valueName, bytes);
                }
                else
                {
                    k.DeleteValue(valueName);
                }
            }
        }

        /// <summary>
        /// Writes the integer every time it is called, creating the key if needed.
        /// </summary>
        internal static void SetRegistrySetting(string subKeyPath, string valueName, Int32 valueData)
        {
            using (RegistryKeyEx k = RegistryKeyEx.CreateKey(RegistryHive.CurrentUser, subKeyPath))
            {
                k.SetValue(valueName, valueData);
            }
        }

        /// <summary>
        /// Writes the bytes as given, creating the key if needed. Null and empty arrays are passed
        /// through unchecked.
        /// </summary>
        internal static void SetRegistrySetting(string subKeyPath, string valueName, byte[] valueBytes)
        {
            using (RegistryKeyEx k = RegistryKeyEx.CreateKey(RegistryHive.CurrentUser, subKeyPath))
            {
                k.SetValue(valueName, valueBytes);
            }
        }

        /// <summary>
        /// Opens the key for writing and does nothing if it cannot be opened, so deleting from a
        /// missing key raises no error here.
        /// </summary>
        internal static void DeleteRegistrySetting(string subKeyPath, string valueName)
        {
            using (RegistryKeyEx k = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, subKeyPath, true))
            {
                if (k != null)
                {
                    k.DeleteValue(valueName);
                }
            }
        }

        /// <summary>
        /// Turns a raw registry value into text. Strings pass through unchanged; byte arrays need
        /// an encoding and lose their trailing nulls; any other non-null value goes through
        /// Convert.ToString, so the integer 5 becomes "5". Null, empty and whitespace results all
        /// become null, and trimming applies only to what is left.
        /// </summary>
        internal static string DecodeStringValue(object value, Encoding encoding, bool trimSpaces = false)
        {
            string retVal = null;
            if (value is string valueAsString)
            {
                retVal = valueAsString;
            }
            else if (value is byte[] valueAsBytes)
            {
                if (encoding != null)
                {
                    retVal = encoding.GetString(valueAsBytes).TrimNulls();
                }
                else
                {
                    throw new ArgumentNullException(nameof(encoding), "Must supply an Encoding to de-code a string stored as a byte array");
                }
            }
            else if (value != null)
            {
                retVal = Convert.ToString(value);
            }

            if (string.IsNullOrWhiteSpace(retVal))
            {
                retVal = null;
            }
            else if (trimSpaces)
            {
                retVal = retVal.Trim();
            }

            return retVal;
        }

        #endregion Utility Methods

        /// <summary>
        /// Reads the Bitness value under the Outlook keys for Office 16.0, 15.0 and 14.0 in
        /// HKEY_LOCAL_MACHINE, stopping at the first non-blank one. x86 and x64, in any case, map
        /// to 32-bit and 64-bit. Any other text, or no value, leaves Unknown. The name of the
        /// result is recorded in the audited block.
        /// </summary>
        public static OutlookBitnessSetting GetOutlookBitness()
        {
            OutlookBitnessSetting retVal = OutlookBitnessSetting.Unknown;
            using (var auditedBlock = new AuditedBlock(new OutlookSettingsOperation("OutlookHelpers.GetOutlookBitness")))
            {
                string rawData = null;
                if (string.IsNullOrWhiteSpace(rawData))
                {
                    rawData = OutlookHelpers.GetRegistrySetting3264Safe(RegistryHive.LocalMachine, @"Software\Microsoft\Office\16.0\Outlook", "Bitness");
                }

                if (string.IsNullOrWhiteSpace(rawData))
                {
                    rawData = OutlookHelpers.GetRegistrySetting3264Safe(RegistryHive.LocalMachine, @"Software\Microsoft\Office\15.0\Outlook", "Bitness");
                }
                if (string.IsNullOrWhiteSpace(rawData))
                {
                    rawData = OutlookHelpers.GetRegistrySetting3264Safe(RegistryHive.LocalMachine, @"Software\Microsoft\Office\14.0\Outlook", "Bitness");
                }
                if (!string.IsNullOrWhiteSpace(rawData))
                {
                    if (rawData.Equals("x86", StringComparison.OrdinalIgnoreCase))
                    {
                        retVal = OutlookBitnessSetting.OutlookIs32Bit;
                    }
                    else if (rawData.Equals("x64", StringComparison.OrdinalIgnoreCase))
                    {
                        retVal = OutlookBitnessSetting.OutlookIs64Bit;
                    }
                }

                auditedBlock.SetReturnValue(retVal.ToEnglishName());
            }
            return retVal;
        }
    }
}
