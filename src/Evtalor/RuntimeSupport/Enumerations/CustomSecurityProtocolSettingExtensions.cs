/*
 * Converts the application's security-protocol setting to SecurityProtocolType and lets a caller
 * fall back to a setting loaded from the registry. OrLoadFrom reads the given hive only when the
 * current value is null, so an explicit setting always wins; the parent operation is passed
 * through to the loader.
 */
using System.Net;
using Microsoft.Win32;
using Evtalor.Common;

namespace Evtalor.RuntimeSupport.Enumerations;

internal static class CustomSecurityProtocolSettingExtensions
{
    private const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

    internal static SecurityProtocolType? ToSecurityProtocolType(this CustomSecurityProtocolSetting setting)
    {
        return setting switch
        {
            CustomSecurityProtocolSetting.Tls11 => SecurityProtocolType.Tls11,
            CustomSecurityProtocolSetting.Tls12 => SecurityProtocolType.Tls12,
            CustomSecurityProtocolSetting.Tls13 => Tls13,
            CustomSecurityProtocolSetting.OperatingSystemDefault => SecurityProtocolType.SystemDefault,
            _ => default
        };
    }

    internal static CustomSecurityProtocolSetting? OrLoadFrom(this CustomSecurityProtocolSetting? current, RegistryHive hive, OperationBase? parentOperation)
    {
        return current ?? CustomSecurityProtocolConfiguration.LoadFrom(hive, parentOperation);
    }
}
