/*
 * Outcome of a run of template work, with each member carrying a text name equal to its own name.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum TemplatesWorkResult
    {
        [SerialisableEnum("Success")]
        Success = 0,

        [SerialisableEnum("SuccessWithErrors")]
        SuccessWithErrors = 1,

        [SerialisableEnum("Failed")]
        Failed = 2,

        /// <summary>
        /// The text name repeats the member's spelling exactly, so any text matched against it must
        /// use the same spelling.
        /// </summary>
        [SerialisableEnum("DatabaseImcompatible")]
        DatabaseImcompatible = 3,

        [SerialisableEnum("MissingOrInvalidLicense")]
        MissingOrInvalidLicense = 4,

        [SerialisableEnum("LicenseReachedOrExceeded")]
        LicenseReachedOrExceeded = 5,

        [SerialisableEnum("Skipped")]
        Skipped = 6,

        [SerialisableEnum("Excluded")]
        Excluded = 7,

        [SerialisableEnum("ExceptionThrown")]
        ExceptionThrown = 8,

        [SerialisableEnum("Cancelled")]
        Cancelled = 9,

        /// <summary>
        /// Unknown is the highest value, ten, not zero, so a default TemplatesWorkResult is Success
        /// rather than Unknown.
        /// </summary>
        [SerialisableEnum("Unknown")]
        Unknown = 10
    }
}
