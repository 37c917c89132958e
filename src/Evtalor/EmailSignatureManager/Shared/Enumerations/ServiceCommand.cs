/*
 * Commands that can be sent to the service; the zero default is Unknown, the only member without a
 * text name.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum ServiceCommand
    {
        [SerialisableEnum("QueryStatus")]
        QueryStatus = 1,

        [SerialisableEnum("DeployGenerateAllUsers")]
        DeployGenerateAllUsers = 2,

        [SerialisableEnum("UpdateSingleUser")]
        UpdateSingleUser = 3,

        Unknown = 0
    }
}
