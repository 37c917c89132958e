/*
 * Descendant searches that stop at the first hit. One looks for an element with any of up to three
 * names; the other looks for any node that IsNewLine accepts, using the source when one is given.
 * A node with no descendants gives false. The HasNewLineBefore and HasNewLineAfter overloads
 * forward to versions that take three extra arguments, all passed as null.
 */
using Evtalor.Common.Signatures.Injection;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace HtmlAgilityPack;

public static partial class HtmlNodeSearchExtensions
{
	internal static bool HasNewLineBefore([NotNullWhen(true)] this HtmlNode? node, EmailHtmlBodySource? source = null)
	{
		return HasNewLineBefore(node, source, null, null, null);
	}

	internal static bool HasNewLineAfter([NotNullWhen(true)] this HtmlNode? node, EmailHtmlBodySource? source = null)
	{
		return HasNewLineAfter(node, source, null, null, null);
	}

	internal static bool ContainsDescendantNode(this HtmlNode node, string name, EmailHtmlBodySource? source = null, string? alternateOne = null, string? alternateTwo = null)
	{
		bool found = false;
		IReadOnlyList<HtmlNode> descendants = node.GetDescendants(source);
		if (!descendants.IsNullOrEmpty())
		{
			// Because the loop condition tests found, the scan ends right after the first match.
			for (int i = 0; i < descendants.Count && !found; i++)
			{
				HtmlNode descendant = descendants[i];
				found = descendant.IsElementNamed(name, alternateOne, alternateTwo);
			}
		}
		return found;
	}

	internal static bool ContainsDescendantNewlineNode(this HtmlNode node, EmailHtmlBodySource? source = null)
	{
		bool found = false;
		IReadOnlyList<HtmlNode> descendants = node.GetDescendants(source);
		if (!descendants.IsNullOrEmpty())
		{
			for (int i = 0; i < descendants.Count && !found; i++)
			{
				HtmlNode descendant = descendants[i];
				found = descendant.IsNewLine(source);
			}
		}
		return found;
	}
}
