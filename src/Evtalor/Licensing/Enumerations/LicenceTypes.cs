using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.Licensing.Enumerations
{
    /// <summary>
    /// An enumeration providing the types of available licence.
    /// </summary>
    [DoNotPruneType]
    public enum LicenceTypes
    {
        /// <summary>
        /// "Unknown" [Do not use].
        /// </summary>
        [SerialisableEnum("Unknown")] Unknown = 0,

        /// <summary>
        /// "STD" [Displays as "Standard Edition"] [This is the default setting for the product].
        /// </summary>
        [SerialisableEnum("STD")] Standard = 1,
        
        /// <summary>
        /// "SBE" [Displays as "Small Business Edition"].
        /// </summary>
        [SerialisableEnum("SBE")] SmallBusiness = 2,

        /// <summary>
        /// "RESERVED" [Do not use].
        /// </summary>
        [SerialisableEnum("Reserved")] Reserved = 99
    }
}
