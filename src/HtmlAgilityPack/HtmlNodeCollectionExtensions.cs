using Evtalor.Common.Signatures.Injection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HtmlAgilityPack;

internal static class HtmlNodeCollectionExtensions
{
	/// <summary>
	/// Collects the line-break nodes that close the given range, scanning backward until real text
	/// appears. The result is in document order, so the last entry is the closing break.
	/// </summary>
	public static IList<HtmlNode> GetNewLineNodesAtEnd(this IEnumerable<HtmlNode> nodes, EmailHtmlBodySource? source = null)
	{
		// Convert to a list in document order.
		List<HtmlNode> nodesInDocumentOrder = nodes.GetInDocumentOrder();

		List<HtmlNode> newLineNodes = new();

		// track anything we could consider out of place at the end of the document (not children, as those are a part of a parent we already validated)
		HtmlNode? priorTable = null;
		HtmlNode? priorImage = null;

		// Work backward from the end of the document.
		for (int i = nodesInDocumentOrder.Count - 1; i >= 0; i--)
		{
			// It is hard to detect that nothing was added after the last element, so we go node by node.
			// There could be any number of text, HTML comment, and empty nodes after that last element.
			HtmlNode current = nodesInDocumentOrder[i];

			// could be: text, comment, empty element
			if (current.NodeType == HtmlNodeType.Text)
			{
				// A null result, meaning the node is empty, is treated as content here and falls
				// through to the parent check.
				if (current.IsWhiteSpaceTextNode(source, wasEmptyNodeNull: false) == true)
				{
					continue; // skip text nodes with only white space
				}

				// No matter what we found, as long as we haven't already parsed it, check our parent.
				HtmlNode? parent = current.ParentNode;
				while (parent != null)
				{
					// Walks up from trailing text so that an enclosing div or p made only of
					// permitted nodes can count as the break. It stops at the first ancestor that
					// is accepted.
					bool stopChecking = parent.ValidateAndAdd(source, newLineNodes, nodesInDocumentOrder);

					if (stopChecking)
					{
						break;
					}

					parent = parent.ParentNode;
				}

				// if we find any text that's not white space, and we haven't found a new line, stop searching. there's nothing to find!
				if (current.IsWhiteSpaceTextNode(source, wasEmptyNodeNull: true) != true)
				{
					break;
				}
			}
			else if (current.NodeType == HtmlNodeType.Element)
			{
				// only the first table node is valid for new lines
				if (priorTable == null && current.IsTableElement())
				{
					priorTable = current;
				}
				else if (priorImage == null && current.IsImageElement())
				{
					priorImage = current;
				}

				// Elements are never a stopping point, so trailing break elements keep piling up
				// until text is reached.
				current.ValidateAndAdd(source, newLineNodes, nodesInDocumentOrder);
			}
		}

		// the list is generated in reverse order...sort it into document order...
		newLineNodes.SortInDocumentOrder();

		if (priorTable != null)
		{
			// Once a table ends the content, breaks inside it and anything ending before the table
			// starts are dropped, leaving only breaks that follow the table.
			newLineNodes.RemoveAll(node => node.IsInTableNode());
			newLineNodes.RemoveAllBefore(priorTable);
		}

		if (priorImage != null)
		{
			// NOTE: The goal is to capture place signature widgets after anything else we might have found...
			newLineNodes.RemoveAllBefore(priorImage);
		}

		return newLineNodes;
	}

	/// <summary>
	/// Returns true only when the node was newly added as a break; a node added before returns
	/// false, so the upward walk goes on to the next ancestor.
	/// </summary>
	private static bool ValidateAndAdd(this HtmlNode node, EmailHtmlBodySource? source, IList<HtmlNode> newLineNodes, IList<HtmlNode> permitted)
	{
		bool stop = false;

		bool alreadyParsed = newLineNodes.Contains(node);
		if (!alreadyParsed)
		{
			bool validChildren = node.ValidateChildNodes(source, permitted);
			if (validChildren)
			{
				bool isNewLine = node.IsNewLine(source);
				if (isNewLine)
				{
					newLineNodes.Add(node);
					stop = true;
				}
			}
		}

		return stop;
	}

	/// <summary>
	/// Every descendant must be in the permitted range. A node with any content from outside the
	/// range, or from before it, is rejected.
	/// </summary>
	private static bool ValidateChildNodes(this HtmlNode node, EmailHtmlBodySource? source, IList<HtmlNode> permitted)
	{
		bool valid = true;

		IReadOnlyList<HtmlNode> descendants = node.GetDescendants(source);
		if (descendants != null)
		{
			foreach (HtmlNode descendant in descendants)
			{
				if (!permitted.Contains(descendant))
				{
					valid = false;
					break;
				}
			}
		}

		return valid;
	}

	public static void RemoveAllBefore(this List<HtmlNode> nodes, HtmlNode node)
	{
		// Removes nodes whose original end is at or before the anchor's start. For example, an
		// anchor starting at 120 removes a node spanning 100 to 120 but keeps one ending at 121. A
		// node with no recorded length has end -1 and is always removed.
		nodes.RemoveAll(n => n.GetOriginalEndIndex() <= node.OuterStartIndex);
	}

	public static IList<HtmlNode> GetRange(this IEnumerable<HtmlNode> nodes, int index, int count)
	{
		if (nodes is List<HtmlNode> list)
		{
			return list.GetRange(index, count);
		}

		List<HtmlNode> newList = new(nodes);
		return newList.GetRange(index, count);
	}

	public static List<HtmlNode> GetInDocumentOrder(this IEnumerable<HtmlNode> nodes)
	{
		return new List<HtmlNode>(nodes).SortInDocumentOrder();
	}

	public static List<HtmlNode> SortInDocumentOrder(this List<HtmlNode> nodes)
	{
		// Ordering uses the position in the original markup, so nodes added or moved since
		// parsing, which carry no real position, will not sort meaningfully.
		nodes.Sort((x, y) => x.OuterStartIndex.CompareTo(y.OuterStartIndex));
		return nodes;
	}
}
