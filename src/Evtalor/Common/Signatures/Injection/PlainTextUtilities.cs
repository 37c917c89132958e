using System;

namespace Evtalor.Common.Signatures.Injection;

public static partial class PlainTextUtilities
{
	/// <summary>
	/// Index of the start of the first line that opens a quoted earlier message, or -1: "-----Original Message-----" and
	/// similar dashed headers, a line of underscores (Outlook), "From:" followed by a "Sent:", "Date:" or "To:" line, and
	/// "On ... wrote:".
	/// </summary>
	public static int GetIndexOfSeparator(ReadOnlySpan<char> text)
	{
		int lineStart = 0;
		while (lineStart < text.Length)
		{
			int lineEnd = text.Slice(lineStart).IndexOfAny('\r', '\n');
			lineEnd = lineEnd == -1 ? text.Length : lineStart + lineEnd;
			ReadOnlySpan<char> line = text.Slice(lineStart, lineEnd - lineStart).Trim();
			if (IsSeparatorLine(line, NextLine(text, lineEnd)))
			{
				return lineStart;
			}
			lineStart = lineEnd + 1;
		}
		return -1;
	}

	private static ReadOnlySpan<char> NextLine(ReadOnlySpan<char> text, int lineEnd)
	{
		int start = lineEnd;
		// Skip the line break of the current line (and any blank lines).
		while (start < text.Length && (text[start] == '\r' || text[start] == '\n'))
		{
			start++;
		}
		ReadOnlySpan<char> rest = text.Slice(start);
		int end = rest.IndexOfAny('\r', '\n');
		return (end == -1 ? rest : rest.Slice(0, end)).Trim();
	}

	private static bool IsSeparatorLine(ReadOnlySpan<char> line, ReadOnlySpan<char> nextLine)
	{
		const StringComparison ignoreCase = StringComparison.OrdinalIgnoreCase;
		if (line.Length == 0)
		{
			return false;
		}
		if (line.StartsWith("--".AsSpan()) && line.EndsWith("--".AsSpan())
			&& (line.Contains("Original Message".AsSpan(), ignoreCase) || line.Contains("Forwarded message".AsSpan(), ignoreCase)))
		{
			return true;
		}
		if (line.Length >= 10 && line.Trim('_').Length == 0)
		{
			return true;
		}
		if (line.StartsWith("From:".AsSpan(), ignoreCase)
			&& (nextLine.StartsWith("Sent:".AsSpan(), ignoreCase) || nextLine.StartsWith("Date:".AsSpan(), ignoreCase) || nextLine.StartsWith("To:".AsSpan(), ignoreCase)))
		{
			return true;
		}
		return line.StartsWith("On ".AsSpan(), StringComparison.Ordinal) && line.EndsWith("wrote:".AsSpan(), StringComparison.Ordinal);
	}
}
