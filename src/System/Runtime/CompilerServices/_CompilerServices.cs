/*
 * Declares the attribute types in System.Runtime.CompilerServices that the C# compiler emits to
 * record nullability and ref-safety metadata.
 */
namespace System.Runtime.CompilerServices
{
    // Copied from:
    // AppData\Local\Temp\.NETStandard,Version=v2.0\ProjectRazorJSInterop.RazorComponent1.AssemblyInfo.cs

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Stores the single byte argument in Flag.
        /// </summary>
        public NullableContextAttribute(byte c) => Flag = c;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field
        | AttributeTargets.Event | AttributeTargets.Parameter
        | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false, Inherited = false)]
#pragma warning disable CA1813
    sealed partial class NullableAttribute : Attribute
#pragma warning restore CA1813
    {
        /// <summary>
        /// Wraps the single byte in a one-element array, so NullableFlags has the same shape as
        /// with the array constructor.
        /// </summary>
        public NullableAttribute(byte c) => NullableFlags = new byte[] { c };
        /// <summary>
        /// Keeps the caller's array itself as NullableFlags, not a copy.
        /// </summary>
        public NullableAttribute(byte[] c) => NullableFlags = c;
    }

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Stores the integer argument in Version.
        /// </summary>
        public RefSafetyRulesAttribute(int c) => Version = c;
    }
}
