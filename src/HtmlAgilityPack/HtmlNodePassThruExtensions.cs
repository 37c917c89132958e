/*
 * Routes node queries through an EmailHtmlBodySource when one is given. When it is null, they fall
 * back to plain HtmlAgilityPack behaviour: Descendants(), IsNewLineElement for elements only, and
 * the text node's own text. IsSeparator is the exception, since it guards the source as non-null
 * and has no fallback. The text getters return null for null or non-text nodes. Asking for decoded
 * text bypasses the source's raw-text lookup.
 */
using Evtalor.Common;
using Evtalor.Common.Signatures.Injection;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace HtmlAgilityPack;

public static class HtmlNodePassThruExtensions
{
	public static IReadOnlyList<HtmlNode> GetDescendants(this HtmlNode node, EmailHtmlBodySource? source)
	{
		if (source != null)
		{
			return source.GetDescendants(node);
		}
		// The descendants are copied into a list so that callers can index them and read Count.
		return node.Descendants().ToList();
	}

	public static bool IsNewLine([NotNullWhen(true)] this HtmlNode? node, EmailHtmlBodySource? source)
	{
		if (node == null)
		{
			return false;
		}
		if (source != null)
		{
			return source.IsNewLine(node);
		}
		if (node.NodeType != HtmlNodeType.Element)
		{
			return false;
		}
		return node.IsNewLineElement();
	}

	public static bool IsSeparator([NotNullWhen(true)] this HtmlNode? node, EmailHtmlBodySource? source)
	{
		Guard.NotNull("source", source);
		if (node != null)
		{
			return source.IsSeparator(node);
		}
		return false;
	}

	public static string? GetText(this HtmlNode? node, EmailHtmlBodySource? source, bool decode = false)
	{
		if (node == null || node.NodeType != HtmlNodeType.Text)
		{
			return null;
		}
		if (decode)
		{
			return node.GetDecodedText(source);
		}
		if (source != null)
		{
			return source.GetNodeText(node);
		}
		HtmlTextNode textNode = (HtmlTextNode)node;
		return textNode.Text;
	}

	public static string? GetDecodedText(this HtmlNode? node, EmailHtmlBodySource? source)
	{
		if (node == null || node.NodeType != HtmlNodeType.Text)
		{
			return null;
		}
		if (source != null)
		{
			return source.GetNodeDecodedText(node);
		}
		HtmlTextNode textNode = (HtmlTextNode)node;
		return Evtalor.Common.CoreHtmlUtilities.DecodeHtmlFragment(textNode.Text);
	}
}
