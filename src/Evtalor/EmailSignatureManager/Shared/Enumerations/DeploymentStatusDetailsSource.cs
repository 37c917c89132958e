using System;
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// Indicates in which component a deployment status error occurred
    /// </summary>
    [DoNotPruneType, Serializable]
    public enum DeploymentStatusDetailsSource
    {
        /// <summary>
        /// 	The error occurred in the service sertup procedure
        /// </summary>
        [SerialisableEnum("Service")]
        Service = 0,

        /// <summary>
        /// 	The error occurred in the client agent
        /// </summary>
        [SerialisableEnum("Agent")]
        Agent = 1,

        /// <summary>
        /// 	The error occurred in the injection processor
        /// </summary>
        [SerialisableEnum("Injection")]
        Injection = 2,

        /// <summary>
        /// 	The error occurred on the local computer when running the sign.exe utility
        /// </summary>
        [SerialisableEnum("sign.exe")]
        Sign = 3,

        /// <summary>
        /// 	The error occurred during processing of a generator
        /// </summary>
        [SerialisableEnum("Generation")]
        Generation = 4
    }
}
