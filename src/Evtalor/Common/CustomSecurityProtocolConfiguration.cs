/*
 * Chooses the TLS protocol setting and passes it to Runtime.ConfigureSecurityProtocols.
 * ApplyFromRegistry reads the "Security Protocol" value under SOFTWARE\Evtalor in the 64-bit
 * registry view, trying LocalMachine first, then CurrentUser, and falling back to Default.
 * LoadFrom returns null rather than a setting when a hive has no usable value, and the OrLoadFrom
 * extension uses that null to decide whether to try the next hive. Exceptions are logged through
 * the operation and are not rethrown.
 */
using System;
using System.Net;
using Microsoft.Win32;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.Common
{
    public static class CustomSecurityProtocolConfiguration
    {
        public static void Apply(CustomSecurityProtocolSetting setting, OperationBase parentOperation)
        {
            using (var operation = new CommonOperation(nameof(CustomSecurityProtocolConfiguration), nameof(Apply), parentOperation))
            {
                // Maps the setting to a nullable SecurityProtocolType; only Default passes null.
                switch (setting)
                {
                    case CustomSecurityProtocolSetting.Default:
                        // Default passes null, which is different from an unrecognised setting;
                        // that case passes SystemDefault.
                        Runtime.ConfigureSecurityProtocols(default(SecurityProtocolType?), operation);
                        break;
                    case CustomSecurityProtocolSetting.Tls11:
                        Runtime.ConfigureSecurityProtocols(SecurityProtocolType.Tls11, operation);
                        break;
                    case CustomSecurityProtocolSetting.Tls12:
                        Runtime.ConfigureSecurityProtocols(SecurityProtocolType.Tls12, operation);
                        break;
                    case CustomSecurityProtocolSetting.Tls13:
                        // TLS 1.3 uses the Tls13 constant from SecurityProtocolTypeExtensions
                        // instead of a member of the enum.
                        Runtime.ConfigureSecurityProtocols(SecurityProtocolTypeExtensions.Tls13, operation);
                        break;
                    // Any value outside the four named cases, such as an out-of-range cast, ends
                    // up as SystemDefault.
                    default:
                        Runtime.ConfigureSecurityProtocols(SecurityProtocolType.SystemDefault, operation);
                        break;
                }
            }
        }

        public static void ApplyFromRegistry(OperationBase parentOperation = null)
        {
            // The operation is built through OperationFactory and the parent is attached
            // afterwards; parentOperation may be left at its null default.
            using (var operation = OperationFactory.Default.Build<CommonOperation>(nameof(CustomSecurityProtocolConfiguration), nameof(ApplyFromRegistry)))
            {
                operation.WithParentOperation(parentOperation);

                try
                {
                    // The first hive with a usable value wins. For example, if LocalMachine has no
                    // value and CurrentUser holds "Tls12", the result is Tls12; if neither hive
                    // has one, it is Default. When LocalMachine has a value, CurrentUser is never
                    // read.
                    var setting = LoadFrom(RegistryHive.LocalMachine, operation)
                        .OrLoadFrom(RegistryHive.CurrentUser, operation)
                        .GetValueOrDefault(CustomSecurityProtocolSetting.Default);

                    Apply(setting, operation);
                }
                catch (System.Exception ex)
                {
                    operation.HandleException(ex, "An unexpected exception occurred applying the security protocol setting");
                }
            }
        }

        internal static CustomSecurityProtocolSetting? LoadFrom(RegistryHive hive, OperationBase parentOperation)
        {
            CustomSecurityProtocolSetting? setting = null;

            using (var operation = new CommonOperation(nameof(CustomSecurityProtocolConfiguration), nameof(LoadFrom), parentOperation))
            {
                try
                {
                    // The 64-bit view is opened explicitly, whatever the bitness of the process.
                    using (var key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                    {
                        // The key is opened read-only; if it is missing, setting stays null and
                        // the caller can try the next hive.
                        using (var environmentKey = key.OpenSubKey("SOFTWARE\\Evtalor", false))
                        {
                            if (environmentKey != null)
                            {
                                var value = environmentKey.GetValueEx<string>("Security Protocol");

                                // A missing or blank value leaves setting null; other text is
                                // parsed case-insensitively, with Default passed as the fallback.
                                if (!value.IsNullOrWhiteSpace())
                                    setting = value.DeserialiseCaseInsensitive(CustomSecurityProtocolSetting.Default);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception is logged and the method still returns setting, which is null
                    // if the failure came before it was assigned.
                    operation.HandleException(ex, "An unexpected exception occurred loading the security protocol setting from the registry");
                }
            }

            return setting;
        }
    }

    internal static class CustomSecurityProtocolSettingExtensions
    {
        /// <summary>
        /// Keeps an existing value and reads the given hive only when current is null, which allows
        /// the lookups to be chained.
        /// </summary>
        internal static CustomSecurityProtocolSetting? OrLoadFrom(this CustomSecurityProtocolSetting? current, RegistryHive hive, CommonOperation parentOperation)
        {
            if (current.HasValue)
                return current.Value;
            else
                return CustomSecurityProtocolConfiguration.LoadFrom(hive, parentOperation);
        }
    }
}
