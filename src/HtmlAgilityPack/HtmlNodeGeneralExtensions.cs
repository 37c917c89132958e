/*
 * General HtmlNode helpers for the signature code: name tests, ancestor walks, emptiness and
 * new-line checks, sibling searches, text encoding, charset nodes and offsets into the original
 * text. The static constructor fetches HtmlNode's private _outerlength field once by reflection.
 * GetOuterLength reads that field, and GetOriginalHtml and GetOriginalEndIndex combine it with
 * OuterStartIndex. If the field is missing, type initialization fails and the whole class becomes
 * unusable. Many helpers take an optional EmailHtmlBodySource and pass it on to the pass-through
 * methods.
 */
using Evtalor.Common;
using Evtalor.Common.Signatures.Injection;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;

namespace HtmlAgilityPack;

public static partial class HtmlNodeGeneralExtensions
{
	/// <summary>
	/// Set only in the static constructor, so it is non-null once the type has initialized.
	/// </summary>
	private static FieldInfo OuterLengthFieldInfo { get; }

	static HtmlNodeGeneralExtensions()
	{
		try
		{
			Type htmlNodeType = typeof(HtmlNode);
			FieldInfo? outerLengthFieldInfo = htmlNodeType.GetField("_outerlength", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);

			if (outerLengthFieldInfo != null)
			{
				OuterLengthFieldInfo = outerLengthFieldInfo;
			}
			else
			{
				// A missing field is raised as an exception so that the catch below reports it as
				// a TypeInitializationException naming this class.
				throw new NullReferenceException("The Type.GetField() method returned null");
			}
		}
		catch (Exception e)
		{
			throw new TypeInitializationException(nameof(HtmlNodeGeneralExtensions), e);
		}
	}

	/// <summary>
	/// True when the node is an element whose name matches any of up to three names; text, comment
	/// and null nodes give false.
	/// </summary>
	public static bool IsElementNamed([NotNullWhen(true)] this HtmlNode? node, string? name, string? alternateOne = null, string? alternateTwo = null)
	{
		bool isNamed = false;
		if (node != null)
		{
			if (node.NodeType == HtmlNodeType.Element)
			{
				isNamed = HtmlUtilities.NodeNameMatches(node.Name, name)
					|| HtmlUtilities.NodeNameMatches(node.Name, alternateOne)
					|| HtmlUtilities.NodeNameMatches(node.Name, alternateTwo);
			}
		}
		return isNamed;
	}

	internal static bool IsNewLineElement([NotNullWhen(true)] this HtmlNode? node, EmailHtmlBodySource? source = null)
	{
		bool newLine = false;
		// br, hr and table count as new lines only when they are outside every table, so a br
		// inside a cell or a nested table does not count.
		if (node.IsElementNamed("br", "hr", "table"))
		{
			bool inTable = node.IsInTableNode();
			newLine = !inTable;
		}
		else if (node.IsElementNamed("div", "p"))
		{
			// ignore any child nodes in a table
			if (node.IsInTableNode())
			{
				newLine = false;
			}
			// it ignore empty nodes
			else if (node.IsEmptyNode(source))
			{
				newLine = false;
			}
			else if (node.ContainsDescendantNode("img", source))
			{
				// A div or p that holds an image counts as a new line even if it also contains
				// nested new lines.
				newLine = true;
			}
			else
			{
				// newline div and p elements that don't contain any nested newlines
				bool containsNewline = node.ContainsDescendantNewlineNode(source);
				// Only the innermost block counts. With no source, <div><p>x</p></div> makes the p
				// a new line but not the div, because the div contains that p.
				newLine = !containsNewline;
			}
		}
		return newLine;
	}

	/// <summary>
	/// Recursive emptiness test: whitespace-only text is empty, while images, br and hr are
	/// content. Names starting with "/" are empty, and an element is empty only if every child is,
	/// so a childless element is empty. Comments and any other node type count as not empty.
	/// </summary>
	internal static bool IsEmptyNode([NotNullWhen(true)] this HtmlNode? node, EmailHtmlBodySource? source = null)
	{
		bool empty = false;
		if (node != null)
		{
			// only text nodes can be whitespace...
			if (node.NodeType == HtmlNodeType.Text)
			{
				// A null result from the whitespace test counts as not empty.
				empty = node.IsWhiteSpaceTextNode(source, wasEmptyNodeNull: false).GetValueOrDefault();
			}
			// an image is considered to be content.
			else if (node.IsImageElement())
			{
				empty = false;
			}
			else if (node.IsElementNamed("br", "hr"))
			{
				empty = false;
			}
			// </xyz>
			else if (node.Name.StartsWith("/"))
			{
				empty = true;
			}
			// recursively check the children of any other sort of node
			else if (node.NodeType == HtmlNodeType.Element)
			{
				// all children have to be empty to make a node empty itself
				empty = true;

				HtmlNodeCollection? childNodes = node.ChildNodes;
				if (!childNodes.IsNullOrEmpty())
				{
					foreach (HtmlNode child in childNodes)
					{
						// any child node that isn't empty marks its parents as also not empty.
						bool childEmpty = child.IsEmptyNode(source);
						if (!childEmpty)
						{
							empty = false;
							break;
						}
					}
				}
			}
		}
		return empty;
	}

	internal static bool IsHeadElement(this HtmlNode? node)
	{
		return node.IsElementNamed("head");
	}

	internal static bool IsBodyElement(this HtmlNode? node)
	{
		return node.IsElementNamed("body");
	}

	public static bool IsDivElement(this HtmlNode? node)
	{
		return node.IsElementNamed("div");
	}

	internal static bool IsHrElement(this HtmlNode? node)
	{
		return node.IsElementNamed("hr");
	}

	public static bool IsBlockQuoteElement(this HtmlNode? node)
	{
		return node.IsElementNamed("blockquote");
	}

	internal static bool IsPreElement(this HtmlNode? node)
	{
		return node.IsElementNamed("pre");
	}

	internal static bool IsTableElement(this HtmlNode? node)
	{
		return node.IsElementNamed("table");
	}

	internal static bool IsImageElement(this HtmlNode? node)
	{
		return node.IsElementNamed("img");
	}

	/// <summary>
	/// Requires both a div element and the missive_quote class as reported by HasClass.
	/// </summary>
	internal static bool IsMissiveQuote(this HtmlNode? node)
	{
		return node.IsElementNamed("div") && node.HasClass("missive_quote");
	}

	/// <summary>
	/// Walks up from the parent: true at the first body, false at the first head, and null if the
	/// root is reached without meeting either.
	/// </summary>
	internal static bool? IsInBodyNode(this HtmlNode node)
	{
		bool? isInBody = null;
		HtmlNode? current = node.ParentNode;
		while (current != null && isInBody == null)
		{
			bool isHead = current.IsHeadElement();
			bool isBody = current.IsBodyElement();
			if (isBody)
			{
				isInBody = true;
			}
			else if (isHead)
			{
				isInBody = false;
			}
			else
			{
				current = current.ParentNode;
			}
		}
		return isInBody;
	}

	/// <summary>
	/// Only ancestors are checked, so a table element itself is not "in" a table unless it is
	/// nested inside another one.
	/// </summary>
	internal static bool IsInTableNode(this HtmlNode node)
	{
		bool isInTable = false;
		HtmlNode? current = node.ParentNode;
		while (current != null && !isInTable)
		{
			if (current.IsTableElement())
			{
				isInTable = true;
				break;
			}
			current = current.ParentNode;
		}
		return isInTable;
	}

	/// <summary>
	/// Only text nodes qualify, and only when no ancestor is head, script or style; elements and
	/// comments are always excluded.
	/// </summary>
	internal static bool IncludeInTextGeneration(this HtmlNode node)
	{
		// we're only interested in text...
		bool include = false;

		if (node.NodeType == HtmlNodeType.Text)
		{
			include = true;

			// exclude text inside the head, script and style elements...
			HtmlNode? current = node.ParentNode;
			while (current != null && include)
			{
				if (current.IsElementNamed("head", "script", "style"))
				{
					include = false;
					break;
				}
				current = current.ParentNode;
			}
		}

		return include;
	}

	/// <summary>
	/// Scans the node and its following siblings for the first element with the given name. The
	/// name check runs first, so a match is returned even if it is also a new line. When
	/// skipNewLines is false, a new-line node met earlier stops the scan with null. When
	/// skipEmptyText is false, a node whose whitespace test returns true or null does the same.
	/// </summary>
	internal static HtmlNode? GetSelfOrFirstSiblingNamed(this HtmlNode node, string name, EmailHtmlBodySource? source = null,
		bool skipNewLines = true, bool skipEmptyText = true)
	{
		HtmlNode? toReturn = node;
		while (toReturn != null)
		{
			if (toReturn.IsElementNamed(name))
			{
				break;
			}

			if (!skipNewLines && toReturn.IsNewLine(source))
			{
				toReturn = null;
				break;
			}

			// NOTE: If the result is null, consider the node empty...
			if (!skipEmptyText && (toReturn.IsWhiteSpaceTextNode(source, wasEmptyNodeNull: false) ?? true))
			{
				toReturn = null;
				break;
			}

			toReturn = toReturn.NextSibling;
		}
		return toReturn;
	}

	/// <summary>
	/// A null node or a node with no children gives null; otherwise the sibling scan starts at the
	/// first child with the same flags.
	/// </summary>
	internal static HtmlNode? GetFirstChildElementNamed(this HtmlNode? node, string name, EmailHtmlBodySource source,
		bool skipNewLines = true, bool skipEmptyText = true)
	{
		if (node != null && node.FirstChild != null)
		{
			return node.FirstChild.GetSelfOrFirstSiblingNamed(name, source, skipNewLines: skipNewLines, skipEmptyText: skipEmptyText);
		}
		return null;
	}

	/// <summary>
	/// Each text node's text is replaced by the encoded form of its decoded form, with the same
	/// preserveNonBreakingSpaces flag for both calls. Recursion then applies this to every
	/// descendant.
	/// </summary>
	internal static void EncodeText(this HtmlNode node, bool preserveNonBreakingSpaces)
	{
		if (node.NodeType == HtmlNodeType.Text)
		{
			// Sometimes we get the &nbsp; and sometimes we don't!
			// Normalize this to just encode &nbsp; to work without regard to earlier decoding.
			HtmlTextNode textNode = (HtmlTextNode)node;

			string decodedText = CoreHtmlUtilities.DecodeHtmlFragment(textNode.Text, preserveNonBreakingSpaces: preserveNonBreakingSpaces);
			string encodedText = CoreHtmlUtilities.EncodeHtmlFragment(decodedText, preserveNonBreakingSpaces: preserveNonBreakingSpaces);
			textNode.Text = encodedText;
		}

		if (node.ChildNodes != null)
		{
			foreach (HtmlNode child in node.ChildNodes)
			{
				child.EncodeText(preserveNonBreakingSpaces);
			}
		}
	}

	/// <summary>
	/// Returns the first node, in enumeration order, that IsCharacterSetNode accepts, or null.
	/// </summary>
	public static HtmlNode? FindCharacterSetDeclaration(this IEnumerable<HtmlNode> nodes)
	{
		return nodes.FirstOrDefault(n => IsCharacterSetNode(n));
	}

	internal static Encoding? GetCharacterSet(this HtmlNode node)
	{
		string? charsetName = node.GetCharacerSetName();
		return HtmlUtilities.GetEncodingFromCharset(charsetName);
	}

	/// <summary>
	/// The encoding is stored by its WebName, such as utf-8 for UTF-8.
	/// </summary>
	internal static bool SetCharacerSet(this HtmlNode node, Encoding encoding)
	{
		return node.SetCharacerSet(encoding.WebName);
	}

	internal static int RemoveCharacterSetNodes(this HtmlNode node)
	{
		int count = 0;
		// Matches are collected into a list first so the tree is not changed while Descendants is
		// still being enumerated. Only descendants are checked, never the node itself, and the
		// return value is how many were removed.
		List<HtmlNode> charsetNodes = node.Descendants().Where(c => c.IsCharacterSetNode()).ToList();
		if (!charsetNodes.IsNullOrEmpty())
		{
			foreach (HtmlNode charsetNode in charsetNodes)
			{
				charsetNode.Remove();
				count += 1;
			}
		}
		return count;
	}

	/// <summary>
	/// Slices the owner document's Text from OuterStartIndex for the parsed outer length; returns
	/// null when either value is negative.
	/// </summary>
	public static string? GetOriginalHtml(this HtmlNode node)
	{
		int outerLength = node.GetOuterLength();
		if (node.OuterStartIndex >= 0 && outerLength >= 0)
		{
			return node.OwnerDocument.Text.Substring(node.OuterStartIndex, outerLength);
		}
		return null;
	}

	/// <summary>
	/// Gives the offset just past the node's markup; for example, start 120 with outer length 30
	/// gives 150, and either value being negative gives -1. RemoveAllBefore and
	/// DetermineDefaultInjectionIndex compare nodes by this value.
	/// </summary>
	public static int GetOriginalEndIndex(this HtmlNode node)
	{
		int outerLength = node.GetOuterLength();
		if (node.OuterStartIndex >= 0 && outerLength >= 0)
		{
			return node.OuterStartIndex + outerLength;
		}
		return -1;
	}

	/// <summary>
	/// Reads the private field through the cached FieldInfo and converts the result to int.
	/// </summary>
	internal static int GetOuterLength(this HtmlNode node)
	{
		var value = OuterLengthFieldInfo.GetValue(node);
		int outerLength = Convert.ToInt32(value);
		return outerLength;
	}
}
