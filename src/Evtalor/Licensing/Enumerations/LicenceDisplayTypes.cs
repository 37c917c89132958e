using System;
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.Licensing.Enumerations
{
    /// <summary>
    /// An enumeration providing the type of license to display in the UI. This has no bearing on
    /// the actual license type, which is defined in <see cref="LicenceTypes"/>.
    /// </summary>
    [DoNotPruneType]
    public enum LicenceDisplayTypes
    {
        /// <summary>
        /// "Unknown" [Do not use].
        /// </summary>
        [SerialisableEnum("Unknown")] Unknown = 0,

        /// <summary>
        /// "STD" [This is the default setting for the product].
        /// </summary>
        [SerialisableEnum("STD")] Standard = 1,

        /// <summary>
        /// "EV" [Displays as "Evaluation Version"].
        /// </summary>
        [SerialisableEnum("EV")] EvaluationVersion = 2,

        /// <summary>
        /// "AE" [Displays as "Academic Edition"].
        /// </summary>
        [SerialisableEnum("AE")] AcademicEdition = 3,

        /// <summary>
        /// "NFR" [Displays as "Not For Resale"].
        /// </summary>
        [SerialisableEnum("NFR")] NotForResale = 4,

        /// <summary>
        /// "RESERVED" [Do not use].
        /// </summary>
        [SerialisableEnum("Reserved")] Reserved = 99,

        /// <summary>
        /// "TMP" [Displays as "Temporary"].
        /// </summary>
        [SerialisableEnum("TMP")] Temporary = 5
    }
}
