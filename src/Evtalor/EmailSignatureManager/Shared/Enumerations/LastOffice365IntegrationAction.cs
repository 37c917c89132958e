/*
 * Last Office 365 integration action; Unknown is zero and, unlike the other two, has no text name.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum LastOffice365IntegrationAction
    {
        [SerialisableEnum("Created")]
        Created = 1,

        [SerialisableEnum("Removed")]
        Removed = 2,

        Unknown = 0
    }
}
