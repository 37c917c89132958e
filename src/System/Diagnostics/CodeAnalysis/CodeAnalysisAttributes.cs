using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

#if !NET5_0_OR_GREATER
namespace System.Diagnostics.CodeAnalysis
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, Inherited = false)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class NotNullAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = false)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class AllowNullAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = false)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class DisallowNullAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, Inherited = false)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class MaybeNullAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class NotNullWhenAttribute : Attribute
	{
		/// <summary>
		/// Gets the return value condition.
		/// If the method returns this value, the associated parameter will not be null.
		/// </summary>
		public bool ReturnValue { get; }

		/// <summary>
		/// Initializes the attribute with the specified return value condition.
		/// </summary>
		/// <param name="returnValue">
		/// The return value condition. If the method returns this value, the associated parameter will not be null.
		/// </param>
		[DebuggerNonUserCode]
		public NotNullWhenAttribute(bool returnValue)
		{
			ReturnValue = returnValue;
		}
	}

	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class MaybeNullWhenAttribute : Attribute
	{
		/// <summary>
		/// Gets the return value condition.
		/// If the method returns this value, the associated parameter may be null.
		/// </summary>
		public bool ReturnValue { get; }

		/// <summary>
		/// Initializes the attribute with the specified return value condition.
		/// </summary>
		/// <param name="returnValue">
		/// The return value condition. If the method returns this value, the associated parameter may be null.
		/// </param>
		[DebuggerNonUserCode]
		public MaybeNullWhenAttribute(bool returnValue)
		{
			ReturnValue = returnValue;
		}
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class MemberNotNullAttribute : Attribute
	{
		/// <summary>
		/// Initializes the attribute with a field or property member.
		/// </summary>
		/// <param name="member">
		/// The field or property member that is promised to be not-null.
		/// </param>
		[DebuggerNonUserCode]
		public MemberNotNullAttribute(string member)
		{
			Members = new[] { member };
		}

		/// <summary>
		/// Initializes the attribute with the list of field and property members.
		/// </summary>
		/// <param name="members">
		/// The list of field and property members that are promised to be not-null.
		/// </param>
		[DebuggerNonUserCode]
		public MemberNotNullAttribute(params string[] members)
		{
			Members = members;
		}

		/// <summary>The field or property members that are promised to be non-null.</summary>
		public string[] Members { get; }
	}

	/// <summary>
	/// Applied to a method that will never return under any circumstance.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class DoesNotReturnAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class DoesNotReturnIfAttribute : Attribute
	{
		/// <summary>
		/// Gets the condition parameter value. Code after the method will be considered unreachable
		/// by diagnostics if the argument to the associated parameter matches this value.
		/// </summary>
		public bool ParameterValue { get; }

		/// <summary>
		/// Initializes the attribute with the specified parameter value.
		/// </summary>
		/// <param name="parameterValue">
		/// The condition parameter value. Code after the method will be considered unreachable 
		/// by diagnostics if the argument to the associated parameter matches this value.
		/// </param>
		[DebuggerNonUserCode]
		public DoesNotReturnIfAttribute(bool parameterValue)
		{
			ParameterValue = parameterValue;
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = true, Inherited = false)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class NotNullIfNotNullAttribute : Attribute
	{
		/// <summary>Initializes the <see cref="NotNullIfNotNullAttribute"/> with the associated parameter name.</summary>
		/// <param name="parameterName">
		/// The associated parameter name. The output will be non-null if the argument to the parameter specified is non-null.
		/// </param>
		[DebuggerNonUserCode]
		public NotNullIfNotNullAttribute(string parameterName)
		{
			ParameterName = parameterName;
		}

		/// <summary>Gets the associated parameter name.</summary>
		public string ParameterName { get; }
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
	[ExcludeFromCodeCoverage]
	[DebuggerNonUserCode]
	internal sealed class MemberNotNullWhenAttribute : Attribute
	{
		/// <summary>
		/// Gets the return value condition.
		/// If the method returns this value, the associated field or property member will not be null.
		/// </summary>
		public bool ReturnValue { get; }

		/// <summary>Gets field or property members associated with the return value whose nullability will be asserted not to be null.</summary>
		public string[] Members { get; }

		/// <summary>
		/// Initializes the attribute with a field or property member.
		/// </summary>
		/// <param name="returnValue">
		/// The return value condition.
		/// If the method returns this value, the associated field or property member will not be null.
		/// </param>
		/// <param name="member">
		/// The field or property member that is promised to be not-null.
		/// </param>
		[DebuggerNonUserCode]
		public MemberNotNullWhenAttribute(bool returnValue, string member)
		{
			ReturnValue = returnValue;
			Members = new[] { member };
		}

		/// <summary>
		/// Initializes the attribute with the specified return value condition and a field or property member.
		/// </summary>
		/// <param name="returnValue">
		/// The return value condition.
		/// If the method returns this value, the associated field or property member will not be null.
		/// </param>
		/// <param name="members">
		/// The list of field and property members that are promised to be not-null.
		/// </param>
		[DebuggerNonUserCode]
		public MemberNotNullWhenAttribute(bool returnValue, params string[] members)
		{
			ReturnValue = returnValue;
			Members = members;
		}
	}
}
#endif
