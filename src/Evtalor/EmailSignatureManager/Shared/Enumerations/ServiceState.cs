/*
 * Current activity of the service, from Idle at zero through scanning, updating and cleanup to
 * Restarting and Stopped.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum ServiceState
    {
        [SerialisableEnum("Idle")]
        Idle = 0,

        [SerialisableEnum("ScanningActiveDirectory")]
        ScanningActiveDirectory = 1,

        [SerialisableEnum("UpdatingSignatures")]
        UpdatingSignatures = 2,

        [SerialisableEnum("CleaningUpOldUsers")]
        CleaningUpOldUsers = 3,

        [SerialisableEnum("Restarting")]
        Restarting = 4,

        [SerialisableEnum("Stopped")]
        Stopped = 5,

        /// <summary>
        /// Unlike the states above it, this has no text name.
        /// </summary>
        Unknown = 6
    }
}
