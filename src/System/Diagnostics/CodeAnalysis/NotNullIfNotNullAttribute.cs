// Copied from the following source file:
//
// source\runtime-7.0.10\src\libraries\System.Private.CoreLib\src\System\Diagnostics\CodeAnalysis\NotNullAttribute.cs
//
// That source shows SOME attributes being included using #if directives that need to be present, so that
// .NET source shipped by Microsoft doesn't lose important attributes and that .NET code annotations continue
// to work after Microsoft releases new .NET source completely unlike the code that was (supposedly) compiled
// to build the .NET assemblies that we develop on.

using System;

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Specifies that an output is not <see langword="null" /> even if the corresponding
    /// type allows it. Specifies that an input argument was not <see langword="null" />.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Allows multiple parameters to receive the same parameter name.
    /// </para>
    /// </remarks>
    [AttributeUsage(
        AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.ReturnValue,
        AllowMultiple = true,
        Inherited = false)]
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    sealed class NotNullIfNotNullAttribute : Attribute
    {
        public string ParameterName { get; }
        public NotNullIfNotNullAttribute(string parameterName) => ParameterName = parameterName;
    }
}
