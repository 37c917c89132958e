using System;

namespace Evtalor.RuntimeSupport.ActiveDirectory.Enumerations
{
    /// <summary>
    /// Encapsulates the flags of a field, such as whether it should automatically be populated from AD.
    /// </summary>
    [Flags]
    public enum ActiveDirectoryFieldFlags
    {
        /// <summary>
        /// Indicates no flags.
        /// </summary>
        None = 0,

        /// <summary>
        /// The field is auto-populated from AD.
        /// </summary>
        AutoPopulate = 1,

        /// <summary>
        /// The field uses a custom set accessor.
        /// </summary>
        UseCustomSetHandler = 2,

        /// <summary>
        /// The field is Exchange specific and should only be loaded when the Exchnge flag is set.
        /// </summary>
        ExchangeSpecific = 4,

        /// <summary>
        /// The field contains a distinguished name and should be quoted for slash characters on usage.
        /// </summary>
        DistinguishedName = 8,

        /// <summary>
        /// The field contains an array of values from a multi-valued attribte.
        /// </summary>
        MultiValueProperty = 16,

        /// <summary>
        /// The field is computed after being loaded and not directly populated by an attribute.
        /// </summary>
        Computed = 32,

        /// <summary>
        /// The field is a non-essential property and should only be loaded when needed by the calling code, using the specified or explicit load-flags.
        /// </summary>
        NonEssential = 64
    }
}
