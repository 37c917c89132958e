/*
 * Kind of template, from Signature at zero to Campaign at three, each with a matching text name.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum TemplateType
    {
        [SerialisableEnum("Signature")]
        Signature = 0,

        [SerialisableEnum("Disclaimer")]
        Disclaimer = 1,

        [SerialisableEnum("Stationery")]
        Stationery = 2,

        [SerialisableEnum("Campaign")]
        Campaign = 3
    }
}
