using System;
using Evtalor.Common;

namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>Values used to represent if a property has been set, and if set its value.</summary>
    /// <remarks>Not the same as <c>Nullable&lt;Boolean&gt;</c>, because the default value represents the <c>I Don't Know. Not Specified</c> case.</remarks>
    public enum TripleState
        : short
    {
        /// <summary>Represents the <c>Yes</c> case, whatever convention is used for the <c>Boolean</c> case.</summary>
        [SerialisableEnum("True", "true")]
        True = 1,

        /// <summary>Represents the <c>No</c> case, whatever convention is used for the <c>Boolean</c> case.</summary>
        [SerialisableEnum("False", "false")]
        False,

        /// <summary>Represents the <c>Always use defaults</c> case.</summary>
        [SerialisableEnum("Unknown")]
        Unknown = 0,

        // Other names callers use for the same three values.
        [SerialisableEnum("True", "true")] Yes = True,
        [SerialisableEnum("True", "true")] On = True,
        [SerialisableEnum("True", "true")] SuccessOrTrue = True,
        [SerialisableEnum("False", "false")] No = False,
        [SerialisableEnum("False", "false")] Off = False,
        [SerialisableEnum("False", "false")] FailureOrFalse = False,
        [SerialisableEnum("Unknown")] Unset = Unknown,
        [SerialisableEnum("Unknown")] Undefined = Unknown,
        [SerialisableEnum("Unknown")] None = Unknown,
        [SerialisableEnum("Unknown")] Error = Unknown,
        [SerialisableEnum("Unknown")] NotSet = Unknown,
        [SerialisableEnum("Unknown")] NotTested = Unknown,
        [SerialisableEnum("Unknown")] Undetermined = Unknown,
        [SerialisableEnum("Unknown")] UseDefault = Unknown
    }
}
