/*
 * Bit flags summing up one template install, one bit per outcome, so a single value can mix
 * successes and failures.
 */
using System;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [Flags]
    internal enum TemplateInstallResultFlags
    {
        Unknown = 0,

        /// <summary>
        /// For example, Outlook installed but OWA failed gives 1 | 8 = 9.
        /// </summary>
        InstalledToOutlook = 0b1,
        OutlookInstallFailed = 0b10,
        InstalledToOWA = 0b100,
        OWAInstallFailed = 0b1000,
        /// <summary>
        /// These mobile bits, 16 and 32, are marked obsolete, and the bits after them keep their
        /// own values.
        /// </summary>
        [Obsolete("There are no longer any direct installations to mobile devices")]
        InstalledToMobileAll = 0b10000,
        [Obsolete("There are no longer any direct installations to mobile devices")]
        MobileInstallFailed = 0b100000,
        InstallNotRequired = 0b1000000,
        LicenseReachedOrExceeded = 0b10000000,
        ExceptionThrown = 0b100000000
    }
}
