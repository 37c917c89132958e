/*
 * Names what sent a request; Unknown, at two, has no text name, unlike the two agents.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum RequestSource
    {
        [SerialisableEnum("DeploymentAgent")]
        DeploymentAgent = 0,

        [SerialisableEnum("TransportAgent")]
        TransportAgent = 1,

        Unknown = 2
    }
}
