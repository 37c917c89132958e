/*
 * Reads the service's settings from values under one registry key in the local machine hive, and
 * removes the older interval values from that key. The static readers open the key read-only, fall
 * back to a fixed default when the key or value is absent, and swallow any exception.
 * LoadLegacyFromRegistry folds three older interval values into one Interval, and
 * DeleteLegacyFromRegistry deletes those values and then the key itself once it holds no values.
 * Every method opens and disposes its own key handle, so no registry state is shared between
 * calls.
 */
using Microsoft.Win32;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.EmailSignatureManager.Shared.Parsing;
using Evtalor.RuntimeSupport;
using System;

namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>
    /// Carries only the merged Interval; the private constructor means instances come only from
    /// LoadLegacyFromRegistry.
    /// </summary>
    public class ServiceSettings
    {
        /// <summary>
        /// Value names under DatabaseSettings.SERVICE_REGISTRY_PATH; the three interval names are
        /// both read by LoadLegacyFromRegistry and deleted by DeleteLegacyFromRegistry, so they
        /// must match.
        /// </summary>
        private const string VALUE_NAME_INTERVAL = "Interval";
        private const string VALUE_NAME_SIGNATURE_DEPLOYMENT_INTERVAL = "Signature Deployment Interval";
        private const string VALUE_NAME_SIGNATURE_GENERATION_INTERVAL = "Signature Generation Interval";
        private const string VALUE_NAME_PRCOESS_USERS_THREAD_COUNT = "Process Users Thread Count";
        private const string VALUE_NAME_DISABLE_DEPLOYMENT_CLEANUP = "Disable Deployment Cleanup";
        private const string VALUE_NAME_USE_ACTIVE_DIRECTORY_CACHING = "Use Active Directory Caching";
        private const string VALUE_NAME_PRESERVE_GENERATED_SIGNATURES = "Preserve Generated Signatures";
        private const string VALUE_NAME_DETAILED_TEMPLATE_LOGGING = "Detailed Template Logging";

        /// <summary>
        /// Stays 0 when no positive interval value is found and range enforcement is off.
        /// </summary>
        public int Interval { get; private set; }

        private ServiceSettings()
        {
            Interval = 0;
        }

        /// <summary>
        /// Returns defaultThreadCount when the key is missing, the stored value falls outside
        /// 0..65535, or anything throws. For example, a stored 70000 fails the range test and the
        /// default is returned, while a stored 0 is accepted.
        /// </summary>
        public static ushort GetProcessUsersThreadCount(ushort defaultThreadCount)
        {
            var threadCount = defaultThreadCount;

            try
            {
                using (var serviceRegistryKey =
                    RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, DatabaseSettings.SERVICE_REGISTRY_PATH, false))
                {
                    if (serviceRegistryKey != null)
                    {
                        // The -1 fallback lies outside the accepted range, so an absent value also
                        // leaves the default in place.
                        var value = serviceRegistryKey.GetValue<int>(VALUE_NAME_PRCOESS_USERS_THREAD_COUNT, -1);
                        // Checking the range first keeps Convert.ToUInt16 from throwing an
                        // OverflowException on large values.
                        if (value >= 0 && value <= UInt16.MaxValue)
                        {
                            threadCount = Convert.ToUInt16(value);
                        }
                    }
                }
            }
            catch
            {
            }

            return threadCount;
        }

        /// <summary>
        /// Defaults to false; the read happens inside the scope from ApplicationLog.MakeSilent,
        /// which is disposed when the block ends, and the current value is passed to
        /// ConvertArgToBoolean as its fallback.
        /// </summary>
        internal static bool GetDisableDeploymentCleanup()
        {
            bool value = false;

            using (ApplicationLog.MakeSilent())
            {
                try
                {
                    using (var serviceRegistryKey =
                        RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, DatabaseSettings.SERVICE_REGISTRY_PATH, false))
                    {
                        if (serviceRegistryKey != null)
                        {
                            value = AppCommandLineArguments.ConvertArgToBoolean(
                                serviceRegistryKey.GetValue<string>(VALUE_NAME_DISABLE_DEPLOYMENT_CLEANUP),
                                value);
                        }
                    }
                }
                catch
                {
                }
            }

            return value;
        }

        /// <summary>
        /// Same pattern as GetDisableDeploymentCleanup, but the default is true, so caching stays
        /// on unless the registry value converts to false.
        /// </summary>
        internal static bool GetEnableActiveDirectoryCaching()
        {
            bool value = true;

            using (ApplicationLog.MakeSilent())
            {
                try
                {
                    using (var serviceRegistryKey =
                        RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, DatabaseSettings.SERVICE_REGISTRY_PATH, false))
                    {
                        if (serviceRegistryKey != null)
                        {
                            value = AppCommandLineArguments.ConvertArgToBoolean(
                                    serviceRegistryKey.GetValue<string>(VALUE_NAME_USE_ACTIVE_DIRECTORY_CACHING),
                                    value);
                        }
                    }
                }
                catch
                {
                }
            }

            return value;
        }

        /// <summary>
        /// Same pattern with a default of false.
        /// </summary>
        internal static bool GetPreserveGeneratedSignatures()
        {
            bool value = false;

            using (ApplicationLog.MakeSilent())
            {
                try
                {
                    using (var serviceRegistryKey =
                        RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, DatabaseSettings.SERVICE_REGISTRY_PATH, false))
                    {
                        if (serviceRegistryKey != null)
                        {
                            value = AppCommandLineArguments.ConvertArgToBoolean(
                                    serviceRegistryKey.GetValue<string>(VALUE_NAME_PRESERVE_GENERATED_SIGNATURES),
                                    value);
                        }
                    }
                }
                catch
                {
                }
            }

            return value;
        }

        /// <summary>
        /// Unlike the other readers, this one does not run inside MakeSilent. It also stores its
        /// result in the static TemplateParser.DetailedLogging rather than returning it, so every
        /// call overwrites that flag, setting false when the key is missing or the read fails.
        /// </summary>
        public static void ApplyDetailedTemplateLogging()
        {
            var value = false;

            try
            {
                using (var serviceRegistryKey =
                    RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, DatabaseSettings.SERVICE_REGISTRY_PATH, false))
                {
                    if (serviceRegistryKey != null)
                    {
                        value = AppCommandLineArguments.ConvertArgToBoolean(
                            serviceRegistryKey.GetValue<string>(VALUE_NAME_DETAILED_TEMPLATE_LOGGING),
                            value);
                    }
                }
            }
            catch
            {
            }

            TemplateParser.DetailedLogging = value;
        }

        /// <summary>
        /// Has no try/catch, so an exception from opening the key or reading a value reaches the
        /// caller.
        /// </summary>
        internal static ServiceSettings LoadLegacyFromRegistry(bool ensureInRange = false)
        {
            var serviceSettings = new ServiceSettings();

            using (var serviceRegistryKey =
                RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, DatabaseSettings.SERVICE_REGISTRY_PATH, false))
            {
                if (serviceRegistryKey != null)
                {
                    // Load legacy value if it exists
                    var intervalValue = serviceRegistryKey.GetValue<int>(VALUE_NAME_INTERVAL);
                    // A positive "Interval" value takes precedence, and the two per-task values
                    // are consulted only when it is 0 or negative.
                    if (intervalValue > 0)
                    {
                        serviceSettings.Interval = intervalValue;
                    }
                    else
                    {
                        // Load legacy values if they exist

                        var deploymentInterval = serviceRegistryKey.GetValue<int>(VALUE_NAME_SIGNATURE_DEPLOYMENT_INTERVAL);
                        var generationInterval = serviceRegistryKey.GetValue<int>(VALUE_NAME_SIGNATURE_GENERATION_INTERVAL);

                        // When both are positive the smaller one wins: deployment 6 and generation
                        // 12 give an Interval of 6; if only one is positive it is used alone.
                        if (deploymentInterval > 0 && generationInterval > 0)
                        {
                            if (deploymentInterval < generationInterval)
                            {
                                serviceSettings.Interval = deploymentInterval;
                            }
                            else
                            {
                                serviceSettings.Interval = generationInterval;
                            }
                        }
                        else if (deploymentInterval > 0)
                        {
                            serviceSettings.Interval = deploymentInterval;
                        }
                        else if (generationInterval > 0)
                        {
                            serviceSettings.Interval = generationInterval;
                        }
                    }
                }
            }

            // Ensure in range
            if (ensureInRange)
            {
                // With ensureInRange, anything outside 1..24 becomes 24: a missing value (0) or 30
                // both become 24, while 5 is kept.
                if (serviceSettings.Interval < 1 || serviceSettings.Interval > 24)
                {
                    serviceSettings.Interval = 24;
                }
            }

            return serviceSettings;
        }

        /// <summary>
        /// Returns true only when the second pass finds the key already absent. If this call itself
        /// deletes the emptied key, isPresent was set true before that deletion, so the result is
        /// false.
        /// </summary>
        internal static bool DeleteLegacyFromRegistry()
        {
            bool deleted = false;

            var operation = new SignSharedOperation(nameof(ServiceSettings) + "." + "DeleteFromRegistry");
            using (var audit = new AuditedBlock(operation))
            {
                try
                {
                    // The first pass opens the key writable. An exception from any delete skips
                    // the remaining deletes in this block, is logged, and execution continues to
                    // the presence check.
                    audit.WriteLine("Opening service registry key to delete standard values...");
                    using (var serviceRegistryKey = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, DatabaseSettings.SERVICE_REGISTRY_PATH, true))
                    {
                        if (serviceRegistryKey != null)
                        {
                            // DatabaseSettings removes its own values through the same open handle
                            // before the interval values are removed.
                            DatabaseSettings.DeleteFromRegistry(serviceRegistryKey);
                            serviceRegistryKey.DeleteValue(VALUE_NAME_INTERVAL);
                            serviceRegistryKey.DeleteValue(VALUE_NAME_SIGNATURE_DEPLOYMENT_INTERVAL);
                            serviceRegistryKey.DeleteValue(VALUE_NAME_SIGNATURE_GENERATION_INTERVAL);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, operation);
                }
                // These defaults mean a failed check leaves the key treated as present and
                // non-empty, so nothing further is deleted.
                bool isPresent = true, isEmpty = false;
                try
                {
                    audit.WriteLine("Opening service registry key to determine if it is present/empty...");
                    using (var serviceRegistryKey = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, DatabaseSettings.SERVICE_REGISTRY_PATH, false))
                    {
                        if (serviceRegistryKey != null)
                        {
                            // Only values are counted, so a key that still holds subkeys but no
                            // values counts as empty.
                            isEmpty = serviceRegistryKey.EnumerateValues().Count == 0;
                        }
                        else
                        {
                            isPresent = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, operation);
                }
                finally
                {
                    // Runs in finally so the audit records the flags even when the check throws.
                    audit.WriteLine("isPresent = {0}, isEmpty = {1}", isPresent, isEmpty);
                }
                if (isPresent && isEmpty)
                {
                    // Splits the path at its last backslash: "A\\B\\C" gives parent "A\\B" and
                    // subkey name "C". The parent must be opened writable to delete a child key.
                    int index = DatabaseSettings.SERVICE_REGISTRY_PATH.LastIndexOf("\\");
                    string parentKeyPath = DatabaseSettings.SERVICE_REGISTRY_PATH.Substring(0, index);
                    string subKeyName = DatabaseSettings.SERVICE_REGISTRY_PATH.Substring(index + 1);
                    try
                    {
                        using (var parentKey = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, parentKeyPath, true))
                        {
                            if (parentKey != null)
                            {
                                parentKey.DeleteSubKey(subKeyName, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                    }
                }
                // An absent key means nothing remains to delete, which is the only case reported
                // as deleted.
                if (!isPresent)
                {
                    deleted = true;
                }
            }

            return deleted;
        }
    }
}
