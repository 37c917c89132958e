using System;
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// 	Indicates the result of a signature deployment process
    /// </summary>
    [DoNotPruneType, Serializable]
    public enum DeploymentStatusResult
    {
        #region 6.x values (in addition to the 5.x values)

        /// <summary>
        /// 	Deployment completed
        /// </summary>
        [SerialisableEnum("OK")]
        OK = 1,

        /// <summary>
        /// 	An error occurred
        /// </summary>
        [SerialisableEnum("Error")]
        Error = 0,

        /// <summary>
        /// 	Skipped processing the user instance, typically because they were processed more recentlt than the 
        /// 	configured processing frequency
        /// </summary>
        [SerialisableEnum("Skipped")]
        Skipped = -3,

        /// <summary>
        /// 	Skipped processing the user instance because the user is excluded from signature processing
        /// </summary>
        [SerialisableEnum("Excluded")]
        Excluded = -4,

        /// <summary>
        /// 	Deployment failed because the license was invalid
        /// </summary>
        [SerialisableEnum("InvalidLicense")]
        InvalidLicense = -1,

        /// <summary>
        /// 	Deployment failed because the license limit was exceeded
        /// </summary>
        [SerialisableEnum("LicenseExceeded")]
        LicenseExceeded = -2,

        #endregion
    }
}
