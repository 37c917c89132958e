using Evtalor.Common.Signatures.Injection;
using System;
using System.Diagnostics.CodeAnalysis;

namespace HtmlAgilityPack;

public static partial class HtmlNodeSearchExtensions
{
	/// <summary>
	/// Elements that start a new line where they open and close.
	/// </summary>
	private static bool IsBlockElement(HtmlNode node)
	{
		return node.NodeType == HtmlNodeType.Document
			|| node.IsElementNamed("div", "p", "br") || node.IsElementNamed("hr", "table", "tr") || node.IsElementNamed("td", "th", "li")
			|| node.IsElementNamed("body", "html", "blockquote") || node.IsElementNamed("ul", "ol", "pre")
			|| node.IsElementNamed("h1", "h2", "h3") || node.IsElementNamed("h4", "h5", "h6");
	}

	/// <summary>
	/// True when a line starts before the node (or before the match in its text): only whitespace lies between it and the start
	/// of the enclosing block, a break or a block element. With text, matchedIndex and matchedLength, the text before the match
	/// in the node must be whitespace too.
	/// </summary>
	internal static bool HasNewLineBefore([NotNullWhen(true)] this HtmlNode? node, EmailHtmlBodySource? source, string? text, int? matchedIndex, int? matchedLength)
	{
		if (node == null)
		{
			return false;
		}
		if (text != null && matchedIndex.HasValue
			&& !PlainTextUtilities.NewLineBeforeMatchedContent(text, matchedIndex.Value, matchedLength.GetValueOrDefault()))
		{
			return false;
		}
		return IsLineBoundary(node, source, forward: false);
	}

	/// <summary>
	/// As <see cref="HasNewLineBefore(HtmlNode?, EmailHtmlBodySource?, string?, int?, int?)"/>, after the node or match.
	/// </summary>
	internal static bool HasNewLineAfter([NotNullWhen(true)] this HtmlNode? node, EmailHtmlBodySource? source, string? text, int? matchedIndex, int? matchedLength)
	{
		if (node == null)
		{
			return false;
		}
		if (text != null && matchedIndex.HasValue
			&& !PlainTextUtilities.NewLineAfterMatchedContent(text, matchedIndex.Value, matchedLength.GetValueOrDefault()))
		{
			return false;
		}
		return IsLineBoundary(node, source, forward: true);
	}

	private static bool IsLineBoundary(HtmlNode node, EmailHtmlBodySource? source, bool forward)
	{
		HtmlNode current = node;
		while (true)
		{
			HtmlNode? sibling = forward ? current.NextSibling : current.PreviousSibling;
			while (sibling != null)
			{
				if (sibling.NodeType == HtmlNodeType.Element)
				{
					if (IsBlockElement(sibling))
					{
						return true;
					}
					if (!sibling.IsEmptyNode(source))
					{
						return false; // inline content such as <b>text</b>
					}
				}
				else if (sibling.NodeType == HtmlNodeType.Text && sibling.IsWhiteSpaceTextNode(source, wasEmptyNodeNull: false) != true)
				{
					return false;
				}
				sibling = forward ? sibling.NextSibling : sibling.PreviousSibling;
			}
			HtmlNode? parent = current.ParentNode;
			if (parent == null || IsBlockElement(parent))
			{
				return true;
			}
			current = parent;
		}
	}
}
