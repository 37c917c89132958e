using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.Licensing.Enumerations
{
    /// <summary>
    /// An enumeration providing the <see cref="LicenceIssueBasis"/> options.
    /// </summary>
    [DoNotPruneType]
    public enum LicenceIssueBasis
    {
        /// <summary>
        /// "Unknown" [Do not use].
        /// </summary>
        [SerialisableEnum("Unknown")] Unknown = 0,

        /// <summary>
        /// [Displays as "Per Computer" in the UI].
        /// </summary>
        [SerialisableEnum("PC")] PerComputer = 1,

        /// <summary>
        /// [Displays as "Per User" in the UI].
        /// </summary>
        [SerialisableEnum("PU")] PerUser = 2,

        /// <summary>
        /// [Displays as "Per Mailbox" in the UI].
        /// </summary>
        [SerialisableEnum("PM")] PerMailbox = 3,

        /// <summary>
        /// Per Licence: the limit is the number of licences (013 SignRuntime). The stored code is not
        /// known from the tree; "PL" follows the pattern of the codes above.
        /// </summary>
        [SerialisableEnum("PL")] PerLicence = 4,

        /// <summary>
        /// "RESERVED" [Do not use].
        /// </summary>
        [SerialisableEnum("Reserved")] Reserved = 99
    }
}
