/*
 * Bit flags choosing which parts of the application settings to save.
 */
using System;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [Flags]
    public enum SaveApplicationSettingsScope
    {
        GeneralSettings = 0b1,
        EWSEnvironment = 0b10,
        ADSearchConfiguration = 0b100,
        LastServiceWork = 0b1000,
        LastDeploymentConfigurationChange = 0b1_0000,
        LicenseData = 0b10_0000,

        /// <summary>
        /// All six scope bits, 1+2+4+8+16+32 = 63; Unknown is zero and selects no scope.
        /// </summary>
        All = 0b11_1111,

        Unknown = 0b0
    }
}
