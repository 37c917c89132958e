// Copied from the following source file:
//
// source\runtime-7.0.10\src\libraries\System.Private.CoreLib\src\System\Diagnostics\CodeAnalysis\NotNullAttribute.cs
//
// That source shows SOME attributes being included using #if directives that need to be present, so that
// .NET source shipped by Microsoft doesn't lose important attributes and that .NET code annotations continue
// to work after Microsoft releases new .NET source completely unlike the code that was (supposedly) compiled
// to build the .NET assemblies that we develop on.

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Specifies that a <see langword="null" /> value is disallowed as an input even if the corresponding
    /// type allows it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = false)]
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    sealed class DisallowNullAttribute : Attribute
    { }
}
