/*
 * Compares match and separator positions strictly, returning null if either is -1.
 */
namespace System;

public static partial class Int32Extensions
{
	public static bool? IsBeforeSeparator(this int matchIndex, int separatorIndex)
	{
		if (matchIndex != -1 && separatorIndex != -1)
		{
			return matchIndex < separatorIndex;
		}
		return null;
	}
}
