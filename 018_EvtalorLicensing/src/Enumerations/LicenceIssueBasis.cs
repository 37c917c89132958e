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
        /// "RESERVED" [Do not use].
        /// </summary>
        [SerialisableEnum("Reserved")] Reserved = 99
    }
}
