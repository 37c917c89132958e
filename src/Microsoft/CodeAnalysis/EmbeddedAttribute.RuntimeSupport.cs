#pragma warning disable 1591

// ReSharper disable once CheckNamespace
namespace Microsoft.CodeAnalysis
{
	using System;

	/// <summary>
	/// Indicates that the specified declaration should be hidden from the user, for example
	/// by omitting it from code completion and quick info, and marking the symbol as browsable = false.
	/// 
	/// Per https://github.com/dotnet/roslyn/blob/dbfba58f7ac47e03c73c914abb384d0c798fbf49/src/Compilers/Core/Portable/InternalUtilities/EmbeddedAttribute.cs
	/// </summary>
	internal sealed class EmbeddedAttribute : Attribute
	{
	} // EmbeddedAttribute
} // Microsoft.CodeAnalysis
