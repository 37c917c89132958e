/*
 * Lists how global client settings apply to templates; NotInUse is zero, so an unset value selects
 * neither of the other two modes.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum GlobalClientSettingsUsage
    {
        [SerialisableEnum("OverrideTemplateSettings")]
        OverrideTemplateSettings = 1,

        [SerialisableEnum("DeployWithTemplatesMissingOwnSettings")]
        DeployWithTemplatesMissingOwnSettings = 2,

        [SerialisableEnum("NotInUse")]
        NotInUse = 0
    }
}
