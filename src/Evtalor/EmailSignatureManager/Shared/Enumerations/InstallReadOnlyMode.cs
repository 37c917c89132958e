/*
 * Per-template choice of how installed signatures are written, where zero, UseGlobalSetting,
 * defers to the global setting.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum InstallReadOnlyMode
    {
        [SerialisableEnum("UseGlobalSetting")]
        UseGlobalSetting = 0,

        [SerialisableEnum("InstallSignaturesReadOnly")]
        InstallSignaturesReadOnly = 1,

        /// <summary>
        /// The text name differs from the member name: this member is written and read as
        /// OverwriteInstalledSignatures.
        /// </summary>
        [SerialisableEnum("OverwriteInstalledSignatures")]
        AlwaysWriteInstalledSignatures = 2,

        [SerialisableEnum("OnlyWriteModifiedSignatures")]
        OnlyWriteModifiedSignatures = 3
    }
}
