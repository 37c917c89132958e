/*
 * Provides null-tolerant string helpers for injection: length, matching either of two strings, and
 * counting non-whitespace characters.
 */
using System.Runtime.CompilerServices;

namespace System;

public static partial class StringExtensions
{
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal static int SafeGetLength(this string? str)
	{
		if (str == null)
		{
			return 0;
		}
		return str.Length;
	}

	/// <summary>
	/// A null str gives false even when one or two is null; the comparison defaults to ordinal,
	/// ignoring case.
	/// </summary>
	public static bool Equals(this string? str, string? one, string? two, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
	{
		if (str == null)
		{
			return false;
		}
		return str.Equals(one, comparison) || str.Equals(two, comparison);
	}

	/// <summary>
	/// Null gives null rather than 0, unlike SafeGetLength; "a b\tc" gives 3.
	/// </summary>
	public static int? GetNonWhitespaceLength(this string? str)
	{
		if (str == null)
		{
			return null;
		}
		int length = 0;
		for (int i = 0; i < str.Length; i++)
		{
			if (!str[i].IsWhiteSpace())
			{
				length++;
			}
		}
		return length;
	}
}
