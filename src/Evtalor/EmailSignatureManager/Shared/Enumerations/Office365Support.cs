/*
 * Whether and how Office 365 is used relative to internal handling; zero is NotInUse.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum Office365Support
    {
        [SerialisableEnum("NotInUse")]
        NotInUse = 0,

        /// <summary>
        /// The text names drop the Use prefix: Exclusive, BeforeInternal and AfterInternal.
        /// </summary>
        [SerialisableEnum("Exclusive")]
        UseExclusively = 1,

        [SerialisableEnum("BeforeInternal")]
        UseBeforeInternal = 2,

        [SerialisableEnum("AfterInternal")]
        UseAfterInternal = 3
    }
}
