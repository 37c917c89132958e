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
    /// Specifies that when a method returns <see cref="ReturnValue"/>, the parameter will not be <see langword="null" />
    /// even if the corresponding type allows it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    sealed class NotNullWhenAttribute : Attribute
    {
        public bool ReturnValue { get; }
        public NotNullWhenAttribute(bool returnValue) => ReturnValue = returnValue;
    }
}
