using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.Licensing.Enumerations
{
    /// <summary>
    /// An enumeration defining the results of a license upgrade process.
    /// </summary>
    [DoNotPruneType]
    public enum UpgradeLicenseResults
    {
        /// <summary>
        /// Unknown [Do not use].
        /// </summary>
        [SerialisableEnum("Unknown")]
        Unknown = 99,

        /// <summary>
        /// Success [No error, the license was succesfully upgraded].
        /// </summary>
        [SerialisableEnum("Success")]
        Success = 0,

        /// <summary>
        /// Legacy License [The license is for a legacy product and cannot be upgraded].
        /// </summary>
        [SerialisableEnum("LegacyLicense")]
        LegacyLicense = 1,

        /// <summary>
        /// Reissued [The license is a reissued licence and can only be upgraded manually].
        /// </summary>
        [SerialisableEnum("Reissued")]
        Reissued = 2,

        /// <summary>
        /// Revoked [The licence has been revoked and may no longer be used].
        /// </summary>
        [SerialisableEnum("Revoked")]
        Revoked = 3,

        /// <summary>
        /// Pending [The licence is not yet active because tghe initial waiting period
        /// has not expired].
        /// </summary>
        [SerialisableEnum("Pending")]
        Pending = 4,

        /// <summary>
        /// Expired [The license has expired and cannot be automatically upgraded].
        /// </summary>
        [SerialisableEnum("Expired")]
        Expired = 5,

        /// <summary>
        /// At Latest Version [The licence is already at the latest version and requires
        /// no upgrade].
        /// </summary>
        [SerialisableEnum("AtLatestVersion")]
        AtLatestVersion = 6,

        /// <summary>
        /// Target Version Not Available [The specified version is not available to upgrade
        /// to].
        /// </summary>
        [SerialisableEnum("TargetVersionNotAvailable")]
        TargetVersionNotAvailable = 7,

        /// <summary>
        /// Default Issue Basis Changed [The default issue basis has changed and the licence
        /// will need to be reissued manually].
        /// </summary>
        [SerialisableEnum("DefaultIssueBasisChanged")]
        DefaultIssueBasisChanged = 8,

        /// <summary>
        /// No Maintenance [The licence doesn't have a valid maintenance plan and cannot be
        /// upgraded automatically].
        /// </summary>
        [SerialisableEnum("NoMaintenance")]
        NoMaintenance = 9,

        /// <summary>
        /// Exception Throw [An excpetion was thrown upgrading the license].
        /// </summary>
        [SerialisableEnum("ExceptionThrown")]
        ExceptionThrown = 10
    }
}
