/*
 * Span checks that tolerate a null search string, plus a Trim that runs only when asked.
 */
using System.Runtime.CompilerServices;

namespace System;

public static partial class ReadOnlySpanExtensions
{
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal static bool SafeStartsWith(this ReadOnlySpan<char> span, string? value, StringComparison comparisonType)
	{
		// A null value makes the lifted comparison false, so both null and "" skip the search and
		// count as a match: "abc".AsSpan().SafeStartsWith(null, comparison) returns true.
		if (value?.Length > 0)
		{
			return span.StartsWith(value.AsSpan(), comparisonType);
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal static bool SafeContains(this ReadOnlySpan<char> span, string? value, StringComparison comparisonType)
	{
		if (value?.Length > 0)
		{
			return span.Contains(value.AsSpan(), comparisonType);
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal static bool SafeEndsWith(this ReadOnlySpan<char> span, string? value, StringComparison comparisonType)
	{
		if (value?.Length > 0)
		{
			return span.EndsWith(value.AsSpan(), comparisonType);
		}
		return true;
	}

	/// <summary>
	/// Trims only when asked, so callers can make trimming conditional without branching.
	/// </summary>
	internal static ReadOnlySpan<char> Trim(this ReadOnlySpan<char> span, bool when = true)
	{
		// When false, the span comes back unchanged.
		if (when)
		{
			return span.Trim();
		}
		return span;
	}
}
