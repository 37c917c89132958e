/*
 * Wraps a raw Win32 registry key handle, obtained through advapi32 P/Invoke, so that keys can be
 * opened or created in a chosen 32-bit or 64-bit registry view, and their values read, written,
 * listed and deleted. The static OpenKey and CreateKey methods first normalise the requested view.
 * They then build an access mask, call the native function and wrap the returned handle in an
 * instance that records the hive, path and view; OpenSubKey and CreateSubKey reuse that view and
 * hive with a combined path. Each public operation runs inside an AuditedBlock built from an
 * operation object and writes its progress lines to it, and nested calls during recursive deletion
 * share the caller's block. An instance owns its handle until disposed, and a static flag shared
 * by all instances remembers whether RegDeleteKeyEx could be called.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Text;
using Evtalor.Common;
using Evtalor.Common.Singleton;
using Evtalor.RuntimeSupport.Operations;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Exceptions;
using Microsoft.Win32;
using Serilog;
using System.Collections.Generic;

namespace Evtalor.RuntimeSupport
{
    // http://www.pinvoke.net/default.aspx/advapi32/RegSetValueEx.html
    // http://www.pinvoke.net/default.aspx/advapi32/RegQueryValueEx.html
    // http://www.pinvoke.net/default.aspx/advapi32/RegCreateKeyEx.html
    // http://www.pinvoke.net/default.aspx/advapi32/RegEnumValue.html
    // http://msdn.microsoft.com/en-us/library/windows/desktop/ms724923.aspx

    public class RegistryKeyEx : IDisposableWithState
    {
        /// <summary>
        /// Shared by every instance. It is Unknown until the first key deletion, then True once
        /// RegDeleteKeyEx has returned, or False once its entry point was missing; after that,
        /// deletions go straight to RegDeleteKey.
        /// </summary>
        static TripleState sIsRegDeleteKeyExAvailable = TripleState.Unknown;

        /// <summary>
        /// Passed to Guard.NotDisposed by each method that checks for disposal.
        /// </summary>
        const string CLASS_NAME = "Evtalor.RuntimeSupport.RegistryKeyEx";

        /// <summary>
        /// Native option, access-mask and disposition values that are passed to the advapi32 calls
        /// below or compared with their results; the HKEY values are the predefined root handles
        /// that GetHivePointer hands to RegOpenKeyEx and RegCreateKeyEx.
        /// </summary>
        static class Constants
        {
            internal const uint REG_OPTION_NON_VOLATILE = 0;
            /// <summary>
            /// OR-ed into an access mask to pick the 32-bit or 64-bit view; UpdateRightsForOption
            /// and DeleteSubKey choose one of these two from the key's option.
            /// </summary>
            internal const int KEY_WOW64_32KEY = 0x200;
            internal const int KEY_WOW64_64KEY = 0x100;
            internal const int REG_CREATED_NEW_KEY = 1;
            internal const int REG_OPENED_EXISTING_KEY = 2;
            /// <summary>
            /// Buffer sizes in characters: EnumerateSubKeys allocates MAXIMUM_KEY_NAME_LENGTH on
            /// each call, and EnumerateValues caps its growing buffer at MAXIMUM_VALUE_NAME_LENGTH.
            /// </summary>
            internal const int MAXIMUM_KEY_NAME_LENGTH = 256;
            internal const int MAXIMUM_VALUE_NAME_LENGTH = 16384;
            internal static readonly UIntPtr HKEY_CLASSES_ROOT = new UIntPtr(0x80000000);
            internal static readonly UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001);
            internal static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002);
            internal static readonly UIntPtr HKEY_USERS = new UIntPtr(0x80000003);
            internal static readonly UIntPtr HKEY_CURRENT_CONFIG = new UIntPtr(0x80000005);
        }

        /// <summary>
        /// Every import returns a Win32 error code rather than throwing, and callers compare it
        /// with Win32ResultCode values. CharSet.Unicode means strings cross as UTF-16, so byte
        /// counts are twice the character counts.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegCreateKeyEx(UIntPtr hKey, string lpSubKey,
            uint dwReserved, string lpClass, uint dwOptions, int samDesired,
            UIntPtr lpSecurityAttributes, out UIntPtr phkResult,
            out int lpdwDisposition);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegOpenKeyEx(UIntPtr hKey, string subKey,
            int ulOptions, int samDesired, out UIntPtr hkResult);

        /// <summary>
        /// These RegQueryValueEx overloads differ only in the data parameter. GetValueEx calls the
        /// IntPtr form with IntPtr.Zero to learn the type and size, then picks the StringBuilder,
        /// int, long or byte[] form that matches that type.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName,
            int lpReserved, out RegistryValueKind lpType, IntPtr lpData,
            ref uint lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName,
            int lpReserved, out RegistryValueKind lpType, StringBuilder lpData,
            ref uint lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName,
            int lpReserved, out RegistryValueKind lpType, ref int lpData, ref uint lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName,
            int lpReserved, out RegistryValueKind lpType, ref long lpData, ref uint lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName,
            int lpReserved, out RegistryValueKind lpType, byte[] lpData, ref uint lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegEnumKeyEx(UIntPtr hkey, uint index, StringBuilder lpName,
            ref uint lpcbName, UIntPtr reserved, UIntPtr lpClass, UIntPtr lpcbClass,
            UIntPtr lpftLastWriteTime);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegEnumValue(UIntPtr hKey, uint dwIndex, StringBuilder lpValueName,
            ref uint lpcValueName, UIntPtr lpReserved, out RegistryValueKind lpType,
            UIntPtr lpData, UIntPtr lpcbData);

        /// <summary>
        /// One RegSetValueEx overload per data shape; SetValueEx passes the byte count explicitly
        /// for each one.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegSetValueEx(UIntPtr hKey, string lpValueName, UIntPtr reserved,
            RegistryValueKind dwType, string lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegSetValueEx(UIntPtr hKey, string lpValueName, UIntPtr reserved,
            RegistryValueKind dwType, byte[] lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegSetValueEx(UIntPtr hKey, string lpValueName, UIntPtr reserved,
            RegistryValueKind dwType, ref int lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegSetValueEx(UIntPtr hKey, string lpValueName, UIntPtr reserved,
            RegistryValueKind dwType, ref long lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegDeleteValue(UIntPtr hKey, string lpValueName);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegDeleteKey(UIntPtr hKey, string lpValueName);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegDeleteKeyEx(UIntPtr hKey, string lpValueName, int samDesired, int reserved);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegCloseKey(UIntPtr hKey);

        /// <summary>
        /// Native handle owned by this instance; set only by the constructor and reset to zero by
        /// Dispose after RegCloseKey.
        /// </summary>
        UIntPtr mKeyPointer = UIntPtr.Zero;

        /// <summary>
        /// Only the static OpenKey and CreateKey build instances, passing a handle that native code
        /// has already opened and the option as normalised.
        /// </summary>
        private RegistryKeyEx(UIntPtr keyPointer, OpenRegistryKeyOption option, RegistryHive hive, string name, bool writable)
        {
            mKeyPointer = keyPointer;
            Option = option;
            Hive = hive;
            Name = name;

            // KeyName is the text after the last backslash, or the whole name when there is none.
            // For example, 'Software\Vendor\App' gives KeyName 'App', while FullName prefixes the
            // hive's English name to the full path.
            var lastDelimiter = name.LastIndexOf(@"\");

            if (lastDelimiter != -1)
            {
                KeyName = name.Substring(lastDelimiter + 1);
            }
            else
            {
                KeyName = name;
            }

            FullName = string.Format(@"{0}\{1}", Hive.ToEnglishName(), Name);
            IsWritable = writable;
            IsDisposed = false;
        }

        /// <summary>
        /// Defaults to Use64BitView. GetNormalisedOption turns this into None in a 64-bit process
        /// or on a 32-bit OS, so only a 32-bit process on a 64-bit OS ends up adding the
        /// KEY_WOW64_64KEY flag.
        /// </summary>
        public static RegistryKeyEx OpenKey(RegistryHive hive, string name, bool writable = false)
        {
            return OpenKey(OpenRegistryKeyOption.Use64BitView, hive, name, writable);
        }

        public static RegistryKeyEx OpenKey(OpenRegistryKeyOption option, RegistryHive hive, string name)
        {
            return OpenKey(option, hive, name, false);
        }

        /// <summary>
        /// Returns null rather than throwing when the key is missing, or when RegOpenKeyEx returns
        /// 1018, which this code logs as a key marked for deletion. Access denied becomes a
        /// SecurityException, and any other code becomes a COMException carrying that code.
        /// </summary>
        public static RegistryKeyEx OpenKey(
            OpenRegistryKeyOption option, RegistryHive hive, string name, bool writable)
        {
            RegistryKeyEx registryKey = null;

            using (var auditedBlock = new AuditedBlock(
                new OpenRegistryKeyOperation("RegistryKeyEx.OpenKey", option, hive, name, writable)))
            {
                var hivePointer = GetHivePointer(hive);
                option = GetNormalisedOption(option);

                // A read-only open asks only to query values and list sub-keys. Writable adds
                // set-value, create-sub-key and delete rights, so a key opened read-only lacks the
                // rights that changing values through its handle asks for.
                var samDesired = Convert.ToInt32(RegistryRights.QueryValues)
                    | Convert.ToInt32(RegistryRights.EnumerateSubKeys);

                if (writable)
                {
                    samDesired |= Convert.ToInt32(RegistryRights.SetValue)
                        | Convert.ToInt32(RegistryRights.CreateSubKey)
                        | Convert.ToInt32(RegistryRights.Delete);
                }

                // Must come after normalisation: a None option adds no view flag, so the process's
                // own view is used.
                samDesired = UpdateRightsForOption(samDesired, option, auditedBlock);

                UIntPtr result;

                // name is relative to the hive root, not to any other open key; OpenSubKey and
                // CreateSubKey rely on this by combining paths first.
                int errorCode = RegOpenKeyEx(hivePointer, name, 0, samDesired, out result);

                if (errorCode == Win32ResultCode.Success)
                {
                    registryKey = new RegistryKeyEx(result, option, hive, name, writable);

                    auditedBlock.WriteLine("The key was successfully opened");
                }
                else if (errorCode == Win32ResultCode.FileNotFound)
                {
                    auditedBlock.WriteLine("The key does not exist");
                }
                else if (errorCode == 1018)
                {
                    auditedBlock.WriteLine("The key has been marked for deletion");
                }
                else if (errorCode == Win32ResultCode.AccessDenied)
                {
                    throw new SecurityException("Access to the registry key is denied");
                }
                else
                {
                    throw new COMException("Unexpected error code returned from RegOpenKeyEx", errorCode);
                }
            }

            return registryKey;
        }

        /// <summary>
        /// Like OpenKey, defaults to the 64-bit view.
        /// </summary>
        public static RegistryKeyEx CreateKey(RegistryHive hive, string name)
        {
            return CreateKey(OpenRegistryKeyOption.Use64BitView, hive, name);
        }

        /// <summary>
        /// RegCreateKeyEx also opens an existing key, so this returns a writable instance either
        /// way, and only the audit line shows which case happened. Unlike OpenKey, it never returns
        /// null, because every failure throws.
        /// </summary>
        public static RegistryKeyEx CreateKey(OpenRegistryKeyOption option, RegistryHive hive, string name)
        {
            RegistryKeyEx registryKey = null;

            using (var auditedBlock = new AuditedBlock(
                new CreateRegistryKeyOperation("RegistryKeyEx.CreateKey", option, hive, name)))
            {
                var hivePointer = GetHivePointer(hive);

                // Always requests the full read-write mask, matching the instance being marked
                // writable.
                var samDesired = Convert.ToInt32(RegistryRights.QueryValues)
                    | Convert.ToInt32(RegistryRights.EnumerateSubKeys)
                    | Convert.ToInt32(RegistryRights.SetValue)
                    | Convert.ToInt32(RegistryRights.CreateSubKey)
                    | Convert.ToInt32(RegistryRights.Delete);

                option = GetNormalisedOption(option);
                samDesired = UpdateRightsForOption(samDesired, option, auditedBlock);

                UIntPtr result;
                int disposition;

                // Passes an empty class string, non-volatile storage and no security attributes.
                int errorCode = RegCreateKeyEx(
                    hivePointer, name, 0, String.Empty,
                    Constants.REG_OPTION_NON_VOLATILE, samDesired,
                    UIntPtr.Zero, out result, out disposition);

                if (errorCode == Win32ResultCode.Success)
                {
                    registryKey = new RegistryKeyEx(result, option, hive, name, true);

                    // The disposition only changes the audit text; an unrecognised value is logged
                    // and the key is still returned.
                    if (disposition == Constants.REG_CREATED_NEW_KEY)
                    {
                        auditedBlock.WriteLine("The key was successfully created");
                    }
                    else if (disposition == Constants.REG_OPENED_EXISTING_KEY)
                    {
                        auditedBlock.WriteLine("The key already existed and was successfully opened");
                    }
                    else
                    {
                        auditedBlock.WriteLine("The call to RegCreateKeyEx() succeeded but the returned deposition flag was not recognised");
                    }
                }
                else if (errorCode == Win32ResultCode.AccessDenied)
                {
                    throw new SecurityException("Access to the registry key is denied");
                }
                else
                {
                    throw new COMException("Unexpected error code returned from RegOpenKeyEx", errorCode);
                }
            }

            return registryKey;
        }

        /// <summary>
        /// Maps the managed hive enum to its predefined root handle; any other hive, such as
        /// PerformanceData, throws ArgumentException.
        /// </summary>
        private static UIntPtr GetHivePointer(RegistryHive hive)
        {
            if (hive == RegistryHive.ClassesRoot)
            {
                return Constants.HKEY_CLASSES_ROOT;
            }

            if (hive == RegistryHive.LocalMachine)
            {
                return Constants.HKEY_LOCAL_MACHINE;
            }

            if (hive == RegistryHive.CurrentUser)
            {
                return Constants.HKEY_CURRENT_USER;
            }

            if (hive == RegistryHive.Users)
            {
                return Constants.HKEY_USERS;
            }

            if (hive == RegistryHive.CurrentConfig)
            {
                return Constants.HKEY_CURRENT_CONFIG;
            }

            throw new ArgumentException(
                "Registry hive '" + hive.ToEnglishName() + "' is not supported", "hive");
        }

        /// <summary>
        /// Reduces a view request to None when it names the process's own view, or when 64-bit is
        /// asked for on a 32-bit OS. For example, a 32-bit process asking for Use32BitView gets
        /// None, while a 64-bit process asking for Use32BitView keeps it, and that is what later
        /// adds KEY_WOW64_32KEY.
        /// </summary>
        private static OpenRegistryKeyOption GetNormalisedOption(OpenRegistryKeyOption option)
        {
            if (Runtime.Is64BitAssembly && (option == OpenRegistryKeyOption.Use64BitView))
            {
                option = OpenRegistryKeyOption.None;
            }
            else if (!Runtime.Is64BitAssembly && (option == OpenRegistryKeyOption.Use32BitView))
            {
                option = OpenRegistryKeyOption.None;
            }
            else if (!OSDetails.Is64BitOperatingSystem && (option == OpenRegistryKeyOption.Use64BitView))
            {
                option = OpenRegistryKeyOption.None;
            }

            return option;
        }

        /// <summary>
        /// Adds the WOW64 view flag named by the option and logs which view is in use; for None it
        /// only logs the process's default view and returns the mask unchanged.
        /// </summary>
        private static int UpdateRightsForOption(
            int samDesired, OpenRegistryKeyOption option, AuditedBlock auditedBlock)
        {
            if (option == OpenRegistryKeyOption.Use32BitView)
            {
                samDesired |= Constants.KEY_WOW64_32KEY;
                auditedBlock.WriteLine("Option has been specified to use the 32-bit registry");
            }
            else if (option == OpenRegistryKeyOption.Use64BitView)
            {
                samDesired |= Constants.KEY_WOW64_64KEY;
                auditedBlock.WriteLine("Option has been specified to use the 64-bit registry");
            }
            else if (Runtime.Is64BitAssembly)
            {
                auditedBlock.WriteLine("Using the default 64-bit registry");
            }
            else
            {
                auditedBlock.WriteLine("Using the default 32-bit registry");
            }

            return samDesired;
        }

        /// <summary>
        /// Path joining is delegated to RegistryUtilities.Combine, the same helper that OpenSubKey
        /// and CreateSubKey use.
        /// </summary>
        public static string Combine(string rootKeyName, string subKeyName)
        {
            return RegistryUtilities.Combine(rootKeyName, subKeyName);
        }

        /// <summary>
        /// Returns the boxed string, int, long or byte[] read by GetValueEx. It returns null when
        /// the value is missing, when its kind is unsupported, or when the result reports that no
        /// data was read.
        /// </summary>
        public object GetValue(string valueName)
        {
            var registryValue = GetValueEx(valueName);

            if (registryValue != null && registryValue.DataRead)
            {
                return registryValue.Data;
            }
            
            return null;
        }

        /// <summary>
        /// Conversion to TDataType is left to RegistryValue.GetData with the same default;
        /// defaultIfMissing is returned directly only when GetValueEx found nothing usable.
        /// </summary>
        public TDataType GetValue<TDataType>(string valueName, TDataType defaultIfMissing = default)
        {
            var registryValue = GetValueEx(valueName);

            if (registryValue != null)
            {
                return registryValue.GetData(defaultIfMissing);
            }
            
            return defaultIfMissing;
        }

        /// <summary>
        /// Pairs with SetValue(string, DateTime), which stores the date as a string. A missing
        /// value gives defaultIfMissing, and parsing with its fallback is done by
        /// DeserialiseToDateTime.
        /// </summary>
        public DateTime GetDateTime(string name, DateTime defaultIfMissing, DateTimeKind kind)
        {
            var serialised = GetValue<string>(name, null);
            
            if (serialised != null)
            {
                return serialised.DeserialiseToDateTime(kind, defaultIfMissing);
            }
            
            return defaultIfMissing;
        }
        
        /// <summary>
        /// Reads a value in two native calls. The first passes no buffer, so it reports only the
        /// type and the size in bytes; the second reads into a buffer shaped for that type. Returns
        /// null when the value is absent or its kind is not String, ExpandString, DWord, QWord or
        /// Binary; any other error code from the first call throws COMException.
        /// </summary>
        public RegistryValue GetValueEx(string valueName)
        {
            Guard.NotDisposed(this, CLASS_NAME);

            RegistryValue registryValue = null;

            using (var auditedBlock = new AuditedBlock(
                new GetRegistryValueOperation("RegistryKeyEx.GetValueEx", this, valueName)))
            {
                uint bufferSize = 0;
                RegistryValueKind valueType;

                // bufferSize starts at zero and comes back as the value's size in bytes, which
                // sizes the buffers below.
                int errorCode = RegQueryValueEx(mKeyPointer, valueName, 0, out valueType, IntPtr.Zero, ref bufferSize);

                if (errorCode == Win32ResultCode.Success)
                {
                    object data = null;
                    var success = true;

                    if ((valueType == RegistryValueKind.String) || (valueType == RegistryValueKind.ExpandString))
                    {
                        // The size is in bytes of UTF-16 text, so halving it gives characters: a
                        // stored 'abc' with its terminator is 8 bytes, giving a capacity of 4.
                        var valueData = new StringBuilder(Convert.ToInt32(bufferSize / 2));
                        errorCode = RegQueryValueEx(mKeyPointer, valueName, 0, out valueType, valueData, ref bufferSize);
                        var stringData = valueData.ToString();

                        // Environment variable references in ExpandString values are expanded on
                        // read, so the returned text can differ from what is stored; SetValueEx
                        // writes text as given.
                        if (valueType == RegistryValueKind.ExpandString)
                        {
                            stringData = Environment.ExpandEnvironmentVariables(stringData);
                        }

                        auditedBlock.WriteLine("Read string '{0}'", stringData);
                        data = stringData;
                    }
                    else if (valueType == RegistryValueKind.DWord)
                    {
                        int valueData = 0;
                        errorCode = RegQueryValueEx(mKeyPointer, valueName, 0, out valueType, ref valueData, ref bufferSize);
                        auditedBlock.WriteLine("Read DWORD {0:X}", valueData);
                        data = valueData;
                    }
                    else if (valueType == RegistryValueKind.QWord)
                    {
                        long valueData = 0;
                        errorCode = RegQueryValueEx(mKeyPointer, valueName, 0, out valueType, ref valueData, ref bufferSize);
                        auditedBlock.WriteLine("Read QWORD {0:X}", valueData);
                        data = valueData;
                    }
                    else if (valueType == RegistryValueKind.Binary)
                    {
                        // Binary data gets a byte array of exactly the reported size; a
                        // zero-length value gives an empty array.
                        var valueData = new byte[bufferSize];
                        errorCode = RegQueryValueEx(mKeyPointer, valueName, 0, out valueType, valueData, ref bufferSize);
                        auditedBlock.WriteLine("Read {0} byte(s) of data", valueData.Length);
                        data = valueData;
                    }
                    else
                    {
                        auditedBlock.WriteLine("Unable to use the value (kind = {0})", valueType);
                        success = false;
                    }

                    if (success)
                    {
                        registryValue = new RegistryValue(valueName, valueType, data);
                    }
                }
                else if (errorCode == Win32ResultCode.FileNotFound)
                {
                    auditedBlock.WriteLine("Value '{0}' is not defined in this key", valueName);
                }
                else
                {
                    throw new COMException("Unexpected error code returned from RegQueryValueEx", errorCode);
                }
            }

            return registryValue;
        }

        /// <summary>
        /// Lists the names of direct sub-keys only. The private overload is shared with
        /// DeleteSubKey, which passes in its own audit block.
        /// </summary>
        public ReadOnlyCollection<string> EnumerateSubKeys()
        {
            Guard.NotDisposed(this, CLASS_NAME);

            using (var auditedBlock = new AuditedBlock(
                new EnumerateSubKeysOperation("RegistryKeyEx.EnumerateSubKeys", this)))
            {
                return EnumerateSubKeys(auditedBlock, false);
            }
        }

        /// <summary>
        /// Walks indices from zero until RegEnumKeyEx returns something other than success or 1018,
        /// and a 1018 result skips that index without adding a name. The loop ending on anything
        /// but NoMoreItems throws; isNestedOperation only suppresses the count line.
        /// </summary>
        private ReadOnlyCollection<string> EnumerateSubKeys(AuditedBlock auditedBlock, bool isNestedOperation)
        {
            var subKeys = new List<string>();

            uint index = 0;
            StringBuilder buffer;
            uint bufferSize;
            int errorCode;

            do
            {
                // A fresh 256-character buffer each pass, and bufferSize is reset because the
                // native call overwrites it with the returned name length.
                buffer = new StringBuilder(Constants.MAXIMUM_KEY_NAME_LENGTH);
                bufferSize = Convert.ToUInt32(buffer.Capacity);

                errorCode = RegEnumKeyEx(mKeyPointer, index,
                    buffer, ref bufferSize, UIntPtr.Zero, UIntPtr.Zero,
                    UIntPtr.Zero, UIntPtr.Zero);

                if (errorCode == Win32ResultCode.Success)
                {
                    var subKey = buffer.TrimNulls();
                    subKeys.Add(subKey);
                    index += 1;
                }
                else if (errorCode == 1018)
                {
                    index += 1;
                }
            }
            // ReSharper disable LoopVariableIsNeverChangedInsideLoop
            while ((errorCode == Win32ResultCode.Success) || (errorCode == 1018));
            // ReSharper restore LoopVariableIsNeverChangedInsideLoop

            if (errorCode != Win32ResultCode.NoMoreItems)
            {
                // Reached for any code that ended the loop other than NoMoreItems, such as access
                // denied.
                throw new COMException("Unexpected error code returned from RegEnumKeyEx", errorCode);
            }

            if (!isNestedOperation)
            {
                auditedBlock.WriteLine("Found {0} sub-keys", subKeys.Count);
            }

            return subKeys.AsReadOnly();
        }

        /// <summary>
        /// Counts by enumerating every sub-key name, so each call is a full RegEnumKeyEx walk in
        /// its own audit block.
        /// </summary>
        public int GetSubKeyCount()
        {
            return EnumerateSubKeys().Count;
        }

        /// <summary>
        /// The child path is joined to this key's Name and reopened from the hive root with this
        /// key's view, not through this handle. Like OpenKey, it returns null when the child is
        /// missing.
        /// </summary>
        public RegistryKeyEx OpenSubKey(string name, bool writable = false)
        {
            var fullValueName = RegistryUtilities.Combine(Name, name);

            return OpenKey(Option, Hive, fullValueName, writable);
        }

        /// <summary>
        /// Lists names and kinds only: RegEnumValue is called without a data buffer, so each
        /// RegistryValue built here carries no data.
        /// </summary>
        public RegistryValueCollection EnumerateValues()
        {
            Guard.NotDisposed(this, CLASS_NAME);

            using (var auditedBlock = new AuditedBlock(
                new EnumerateValuesOperation("RegistryKeyEx.EnumerateValues", this)))
            {
                return EnumerateValues(auditedBlock, false);
            }
        }

        /// <summary>
        /// Enumerates by index with a name buffer that starts at 1024 characters and grows by 1024
        /// on each MoreData result for the same index, up to 16384. For a 1500-character name, the
        /// first try at 1024 returns MoreData and the second at 2048 succeeds; the factor then
        /// resets to 1 for the next index.
        /// </summary>
        private RegistryValueCollection EnumerateValues(AuditedBlock auditedBlock, bool isNestedOperation)
        {
            var values = new List<RegistryValue>();

            uint index = 0;
            var bufferSizeFactor = 1;
            int errorCode;

            do
            {
                // Recomputed every pass because the native call overwrites bufferSize with the
                // length it used.
                var bufferSize = Convert.ToUInt32(bufferSizeFactor * 1024);

                if (bufferSize > (Constants.MAXIMUM_VALUE_NAME_LENGTH))
                {
                    bufferSize = Constants.MAXIMUM_VALUE_NAME_LENGTH;
                }

                var buffer = new StringBuilder(Convert.ToInt32(bufferSize));

                errorCode = RegEnumValue(mKeyPointer, index, buffer, ref bufferSize,
                    UIntPtr.Zero, out var valueType, UIntPtr.Zero, UIntPtr.Zero);

                var proceed = false;

                if (errorCode == Win32ResultCode.Success)
                {
                    RegistryValue value = new RegistryValue(buffer.TrimNulls(), valueType);
                    values.Add(value);
                    proceed = true;
                }
                else if (errorCode == 1018)
                {
                    proceed = true;
                }
                else if (errorCode == Win32ResultCode.MoreData)
                {
                    // When bufferSize is at least 16383 after a MoreData result, the loop throws
                    // instead of retrying.
                    if (bufferSize >= Convert.ToUInt32(16383))
                    {
                        throw new COMException("Name of value is too long");
                    }

                    // index is not advanced, so the same value is retried with a larger buffer.
                    bufferSizeFactor += 1;
                }
                else if (errorCode == Win32ResultCode.NoMoreItems)
                {
                    // The only normal exit; any other unexpected code throws below.
                    break;
                }
                else
                {
                    throw new COMException("Unexpected error code returned from RegEnumValue", errorCode);
                }

                // Success and 1018 both move on to the next index; a 1018 result skips the value
                // without adding it.
                if (proceed)
                {
                    index += 1;
                    bufferSizeFactor = 1;
                }
            }
            // ReSharper disable LoopVariableIsNeverChangedInsideLoop
            while ((errorCode == Win32ResultCode.Success) || (errorCode == 1018) || (errorCode == Win32ResultCode.MoreData));
            // ReSharper restore LoopVariableIsNeverChangedInsideLoop

            if (!isNestedOperation)
            {
                // Records the count as the block's method result rather than as a plain line,
                // unlike the other enumerations.
                auditedBlock.SetMethodResult("Found {0} values", values.Count);
            }

            return new RegistryValueCollection(values);
        }

        /// <summary>
        /// Counts by enumerating all values, so each call does a full walk in its own audit block.
        /// </summary>
        public int GetValueCount()
        {
            return EnumerateValues().Count;
        }

        /// <summary>
        /// Each typed overload builds a RegistryValue of the matching kind and passes it to
        /// SetValueEx, which does the native write.
        /// </summary>
        public void SetValue(string name, int data)
        {
            var registryValue = new RegistryValue(name, RegistryValueKind.DWord);
            registryValue.SetData(data);

            SetValueEx(registryValue);
        }

        public void SetValue(string name, long data)
        {
            var registryValue = new RegistryValue(name, RegistryValueKind.QWord);
            registryValue.SetData(data);

            SetValueEx(registryValue);
        }

        public void SetValue(string name, string data, bool isExpandable = false)
        {
            var kind = isExpandable ? RegistryValueKind.ExpandString : RegistryValueKind.String;
            var registryValue = new RegistryValue(name, kind);
            registryValue.SetData(data);
            
            SetValueEx(registryValue);
        }
        
        /// <summary>
        /// bool, DateTime and Enum values are stored as plain String values made by their Serialise
        /// extensions; GetDateTime is the matching reader for dates.
        /// </summary>
        public void SetValue(string name, bool value)
        {
            var serialised = value.Serialise();
            SetValue(name, serialised);
        }
            
        public void SetValue(string name, DateTime value)
        {
            var serialised = value.Serialise();
            SetValue(name, serialised);
        }
            
        public void SetValue(string name, Enum value)
        {
            var serialised = value.Serialise();
            SetValue(name, serialised);
        }
            
        public void SetValue(string name, byte[] data)
        {
            var registryValue = new RegistryValue(name, RegistryValueKind.Binary);
            registryValue.SetData(data);

            SetValueEx(registryValue);
        }

        /// <summary>
        /// Writes through this handle and needs the set-value right that a writable open requests;
        /// access denied surfaces as SecurityException. The byte count is fixed at 4 for DWord and
        /// 8 for QWord, and computed for strings and binary data. Any kind other than these five
        /// throws ArgumentException before any native call.
        /// </summary>
        public void SetValueEx(RegistryValue value)
        {
            Guard.NotDisposed(this, CLASS_NAME);
            Guard.NotNull(nameof(value), value);

            using (var auditedBlock = new AuditedBlock(
                new SetRegistryValueOperation("RegistryKeyEx.SetValueEx", this, value.Name)))
            {
                var errorCode = 0;

                if (value.Kind == RegistryValueKind.DWord)
                {
                    // Convert.ToInt32 accepts any convertible Data, so, for example, a long that
                    // does not fit in an int throws OverflowException before the write.
                    var data = Convert.ToInt32(value.Data);
                    errorCode = RegSetValueEx(mKeyPointer, value.Name,
                        UIntPtr.Zero, value.Kind, ref data, 4);
                }
                else if (value.Kind == RegistryValueKind.QWord)
                {
                    var data = Convert.ToInt64(value.Data);

                    errorCode = RegSetValueEx(mKeyPointer, value.Name,
                        UIntPtr.Zero, value.Kind, ref data, 8);
                }
                else if ((value.Kind == RegistryValueKind.String) || (value.Kind == RegistryValueKind.ExpandString))
                {
                    // A terminating null is appended and the length doubled for UTF-16, so 'abc'
                    // becomes four characters passed as 8 bytes. string.Format turns a null Data
                    // into an empty string, which writes just the terminator.
                    var data = string.Format("{0}\0", value.Data);
                    // ReSharper disable once SuggestVarOrType_BuiltInTypes
                    int dataLength = data.Length * 2;

                    errorCode = RegSetValueEx(mKeyPointer, value.Name,
                        UIntPtr.Zero, value.Kind, data, dataLength);
                }
                else if (value.Kind == RegistryValueKind.Binary)
                {
                    // Data must be a byte array here, otherwise the cast throws
                    // InvalidCastException; the whole array is written.
                    var data = (byte[])value.Data;
                    var dataLength = data.Length;

                    errorCode = RegSetValueEx(mKeyPointer, value.Name,
                        UIntPtr.Zero, value.Kind, data, dataLength);
                }
                else
                {
                    throw new ArgumentException(string.Format(
                        "The value kind '{0}' is not supported", value.Kind), "value");
                }

                if (errorCode == Win32ResultCode.Success)
                {
                    auditedBlock.WriteLine("Value was successfully set");
                }
                else if (errorCode == Win32ResultCode.AccessDenied)
                {
                    throw new SecurityException("Access to the registry key is denied");
                }
                else
                {
                    throw new COMException("Unexpected error code returned from RegSetValueEx", errorCode);
                }
            }
        }

        /// <summary>
        /// Creates or opens the child from the hive root under this key's path and view; the result
        /// is always writable and must be disposed by the caller.
        /// </summary>
        public RegistryKeyEx CreateSubKey(string name)
        {
            var fullValueName = RegistryUtilities.Combine(Name, name);

            return CreateKey(Option, Hive, fullValueName);
        }
        /// <summary>
        /// A missing value, or one for which the call returns 1018, is logged as already gone
        /// rather than treated as an error.
        /// </summary>
        public void DeleteValue(string name)
        {
            Guard.NotDisposed(this, CLASS_NAME);

            using (var auditedBlock = new AuditedBlock(
                new DeleteRegistryValueOperation("RegistryKeyEx.DeleteValue", this, name)))
            {
                DeleteValue(name, auditedBlock, false);
            }
        }

        /// <summary>
        /// Shared with DeleteSubKey, which passes isNestedOperation as true so that no per-value
        /// lines are logged; errors still throw in both cases.
        /// </summary>
        private void DeleteValue(string name, AuditedBlock auditedBlock, bool isNestedOperation)
        {
            int errorCode = RegDeleteValue(mKeyPointer, name);

            if (errorCode == Win32ResultCode.Success)
            {
                if (!isNestedOperation)
                {
                    auditedBlock.WriteLine("Operation completed successfully");
                }
            }
            else if (errorCode == Win32ResultCode.FileNotFound)
            {
                if (!isNestedOperation)
                {
                    auditedBlock.WriteLine("Value already deleted");
                }
            }
            else if (errorCode == 1018)
            {
                if (!isNestedOperation)
                {
                    auditedBlock.WriteLine("Value already marked for deletion");
                }
            }
            else if (errorCode == Win32ResultCode.AccessDenied)
            {
                throw new SecurityException("Access to the registry key is denied");
            }
            else
            {
                throw new COMException("Unexpected error code returned from RegDeleteValue", errorCode);
            }
        }

        /// <summary>
        /// Without recursive, a sub-key that has children of its own throws
        /// RegistryKeyNotEmptyException before anything is deleted. In both modes that sub-key's
        /// own values are removed before the key itself. A missing sub-key is silently ignored.
        /// </summary>
        public void DeleteSubKey(string name, bool recursive = false)
        {
            Guard.NotDisposed(this, CLASS_NAME);

            using (var auditedBlock = new AuditedBlock(
                new DeleteRegistrySubKeyOperation(
                    "RegistryKeyEx.DeleteSubKey", this, name, recursive)))
            {
                DeleteSubKey(name, recursive, auditedBlock);
            }
        }

        /// <summary>
        /// Empties the child through its own writable handle: it recurses into grandchildren depth
        /// first, deletes the child's values, and closes it at the end of the using block. Only
        /// then does it delete the child by name through this key's handle. deleted stays false
        /// when OpenSubKey returns null, so nothing more happens.
        /// </summary>
        private void DeleteSubKey(string name, bool recursive, AuditedBlock auditedBlock)
        {
            var deleted = false;
            string fullName = null;

            using (var subKey = OpenSubKey(name, writable: true))
            {
                if (subKey != null)
                {
                    // Nested calls share the caller's audit block and skip their count lines.
                    var subKeyNames = subKey.EnumerateSubKeys(auditedBlock, true);

                    if ((subKeyNames != null) && (subKeyNames.Count > 0))
                    {
                        if (recursive)
                        {
                            auditedBlock.WriteLine("Deleting {0} sub-keys in key '{1}'...",
                                subKeyNames.Count, subKey.FullName);

                            foreach (var subSubKeyName in subKeyNames)
                            {
                                // Recursion runs on the child instance, so each level opens its
                                // own children relative to its own path.
                                subKey.DeleteSubKey(subSubKeyName, true, auditedBlock);
                            }
                        }
                        else
                        {
                            auditedBlock.WriteLine("The key '{0}' is not empty; aborting...", subKey.FullName);
                            throw new RegistryKeyNotEmptyException(subKey);
                        }
                    }

                    // Enumerates names only, then deletes each value by name through the child's
                    // handle.
                    var values = subKey.EnumerateValues(auditedBlock, true);

                    if ((values != null) && (values.Count > 0))
                    {
                        auditedBlock.WriteLine("Deleting {0} values in key '{1}'...", values.Count, subKey.FullName);

                        foreach (var value in values)
                        {
                            subKey.DeleteValue(value.Name, auditedBlock, true);
                        }
                    }

                    deleted = true;
                    // Captured here for the log lines written after the child has been closed.
                    fullName = subKey.FullName;
                }
            }
            
            if (deleted)
            {
                int errorCode = 0;
                
                // The first deletion tries RegDeleteKeyEx. A missing entry point raises
                // EntryPointNotFoundException at call time, which sets the shared flag, so this
                // deletion and every later one use RegDeleteKey, which takes no view flag.
                if (sIsRegDeleteKeyExAvailable != TripleState.False)
                {
                    try
                    {
                        // samDesired carries only the view flag matching this key's option; a None
                        // option passes zero.
                        int samDesired = 0;

                        if (Option == OpenRegistryKeyOption.Use32BitView)
                        {
                            samDesired = Constants.KEY_WOW64_32KEY;
                        }
                        else if (Option == OpenRegistryKeyOption.Use64BitView)
                        {
                            samDesired = Constants.KEY_WOW64_64KEY;
                        }

                        errorCode = RegDeleteKeyEx(mKeyPointer, name, samDesired, 0);
                        
                        // Reached only when the native call itself returned, whatever its error
                        // code, so availability is recorded before the result is checked.
                        sIsRegDeleteKeyExAvailable = TripleState.True;
                    }
                    catch (EntryPointNotFoundException)
                    {
                        auditedBlock.WriteLine("The entry point for method RegDeleteKeyEx() was not found; using RegDeleteKey() instead");
                        sIsRegDeleteKeyExAvailable = TripleState.False;
                    }
                }
                
                // Also reached on the very call that found the entry point missing, so that
                // deletion is still attempted.
                if (sIsRegDeleteKeyExAvailable == TripleState.False)
                {
                    errorCode = RegDeleteKey(mKeyPointer, name);
                }

                if (errorCode == Win32ResultCode.Success)
                {
                    auditedBlock.WriteLine("Registry key '{0}' was successfully deleted", fullName);
                }
                else if (errorCode == Win32ResultCode.AccessDenied)
                {
                    throw new SecurityException("Access to the registry key is denied");
                }
                else if (errorCode == Win32ResultCode.FileNotFound)
                {
                    auditedBlock.WriteLine("Registry key '{0}' was already deleted", fullName);
                }
                else if (errorCode == 1018)
                {
                    auditedBlock.WriteLine("Registry key '{0}' was marked for deletion", fullName);
                }
                else if (sIsRegDeleteKeyExAvailable == TripleState.True)
                {
                    throw new COMException("Unexpected error code returned from RegDeleteKeyEx", errorCode);
                }
                else
                {
                    throw new COMException("Unexpected error code returned from RegDeleteKey", errorCode);
                }
            }
        }

        /// <summary>
        /// Option holds the normalised view, which OpenSubKey, CreateSubKey and DeleteSubKey reuse.
        /// </summary>
        public OpenRegistryKeyOption Option { get; }
        public RegistryHive Hive { get; }
        public string Name { get; }
        public string KeyName { get; }
        public string FullName { get; }
        public bool IsWritable { get; }
        /// <summary>
        /// Set only by Dispose and checked through Guard.NotDisposed by the methods that guard
        /// against disposal.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Implemented explicitly, so callers dispose through IDisposable, typically with a using
        /// block as DeleteSubKey does.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Acts only once, since IsDisposed makes later calls do nothing. RegCloseKey's result is
        /// ignored and any exception it throws is swallowed, and the handle is zeroed in finally so
        /// it is not passed to RegCloseKey again.
        /// </summary>
        private void Dispose(bool cleanDisposal)
        {
            if (!IsDisposed)
            {
                if (mKeyPointer != UIntPtr.Zero)
                {
                    try
                    {
                        // ReSharper disable once UnusedVariable
                        var errorCode = RegCloseKey(mKeyPointer);
                    }
                    catch
                    {
                        // Suppress any exceptions.  If we are disposing
                        // cleanly we want to avoid throwing any exception
                        // that may have made us try to dispose in the 
                        // first place.  If we are being disposed during
                        // garbage collection we do not want to make things
                        // worse.
                    }
                    finally
                    {
                        mKeyPointer = UIntPtr.Zero;
                    }
                }

                IsDisposed = true;
            }
        }
    }
}
