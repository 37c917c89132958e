/*
 * Per-template choice about other signatures, where zero, UseGlobalSetting, defers to the global
 * setting.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum RemoveOtherSignaturesMode
    {
        [SerialisableEnum("UseGlobalSetting")]
        UseGlobalSetting = 0,

        [SerialisableEnum("RemoveOtherSignatures")]
        RemoveOtherSignatures = 1,

        [SerialisableEnum("PreseveOtherSignatures")]
        PreseveOtherSignatures = 2
    }
}
