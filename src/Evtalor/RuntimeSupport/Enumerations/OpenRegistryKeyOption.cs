namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>Defines options to use when opening registry keys.</summary>
    public enum OpenRegistryKeyOption
    {
        /// <summary>No special options are used.</summary>
        None,

        /// <summary>The sub key is opened using the 32-bit view.</summary>
        Use32BitView,

        /// <summary>The sub key is opened using the 64-bit view.</summary>
        Use64BitView,

        // Other names callers use for the same values.
        ReadOnly = None,
        Read32Bit = Use32BitView,
        Read64Bit = Use64BitView
    }
}
