using System;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// Indicates the up-to-date status of the current deployment configuration
    /// </summary>
    [Serializable]
    public enum DeploymentConfigurationState
    {
        /// <summary>
        /// The deployment configuration is up to date
        /// </summary>
        UpToDate = 0,

        /// <summary>
        /// The deployment configuration has been updated but not applied to production data
        /// </summary>
        ChangesRequireApplying = 1,

        /// <summary>
        /// The deployment configuration is currently being applied
        /// </summary>
        ChangesBeingApplied = 2,

        /// <summary>
        /// The state of the deployment configuration is not known
        /// </summary>
        Unknown = 3
    }
}
