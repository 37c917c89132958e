using System;

namespace Evtalor.Common.Signatures.Injection;

public partial class HtmlDirectReplacementMatcher
{
	/// <summary>
	/// Finds the term in HTML, from startIndex on: any run of whitespace in the term matches any run of whitespace (or
	/// non-breaking space entities) in the HTML.
	/// </summary>
	/// <returns>The index of the match, or -1; length is the length of the matched HTML</returns>
	public int FindIn(string html, bool caseSensitive, out int length, int startIndex = 0)
	{
		length = 0;
		int candidate = CalculateStartIndex(html, caseSensitive, startIndex - 1);
		while (candidate != -1)
		{
			int matched = MatchAt(html, candidate, caseSensitive);
			if (matched > 0)
			{
				length = matched;
				return candidate;
			}
			candidate = CalculateStartIndex(html, caseSensitive, candidate);
		}
		return -1;
	}

	private int MatchAt(string html, int index, bool caseSensitive)
	{
		int i = 0;
		int j = index;
		while (i < _term.Length)
		{
			if (IsSpace(_term, i, out int termSpace))
			{
				if (!IsSpace(html, j, out _))
				{
					return -1;
				}
				while (IsSpace(_term, i, out termSpace))
				{
					i += termSpace;
				}
				while (IsSpace(html, j, out int htmlSpace))
				{
					j += htmlSpace;
				}
				continue;
			}
			if (j >= html.Length)
			{
				return -1;
			}
			char a = _term[i];
			char b = html[j];
			if (a != b && (caseSensitive || char.ToUpperInvariant(a) != char.ToUpperInvariant(b)))
			{
				return -1;
			}
			i++;
			j++;
		}
		return j - index;
	}

	/// <summary>
	/// Whitespace, a non-breaking space, or the entity &amp;nbsp; / &amp;#160; at the index; count is its length.
	/// </summary>
	private static bool IsSpace(string text, int index, out int count)
	{
		count = 0;
		if (index < text.Length)
		{
			if (char.IsWhiteSpace(text[index]))
			{
				count = 1;
			}
			else if (string.CompareOrdinal(text, index, "&nbsp;", 0, 6) == 0)
			{
				count = 6;
			}
			else if (string.CompareOrdinal(text, index, "&#160;", 0, 6) == 0)
			{
				count = 6;
			}
		}
		return count != 0;
	}
}
