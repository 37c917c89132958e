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
    /// Specifies that the method or property will ensure that the listed field and property members have
    /// non-<see langword="null"/> values.
    /// </summary>
    /// <remarks>
    /// Allows multiple non-conditional arguments.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    internal sealed class MemberNotNullAttribute : Attribute
    {
        public string[] Members { get; }
        public MemberNotNullAttribute(string member) => Members = new string[] { member };
        public MemberNotNullAttribute(params string[] members) => Members = members;
    }
}
