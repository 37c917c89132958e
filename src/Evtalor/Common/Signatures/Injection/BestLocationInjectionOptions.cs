/*
 * Defines the options and the rule that insert signature content into an email's HTML at a chosen
 * spot. TryApplyTo first asks ShouldInjectDefault whether to inject and which body node applies.
 * It then collects trailing new-line nodes from the content before the first separator, from the
 * body's descendants, or from the whole source. The number of those nodes decides the offset and
 * the indexToInjectAfter value. Fallbacks use the separator, the closing body tag, the closing
 * html tag or the end of the text. The result is an EmailContentTransformation, or null when
 * ShouldInjectDefault declines.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;

namespace Evtalor.Common.Signatures.Injection;

public class BestLocationInjectionOptions : InjectionRuleOptionsBase
{
	internal BestLocationInjectionOptions()
	{
	}

	public string? DoNotAddIfMessageContains { get; set; }

	public bool AnywhereInMessage { get; set; }
}

internal partial class BestLocationInjectionRule : InjectionRuleBase
{
	/// <summary>
	/// Pairs the decision from ShouldInjectDefault with the body node it found; the node can be
	/// null even when injection goes ahead.
	/// </summary>
	private class ShouldInjectDefaultResult
	{
		internal ShouldInjectDefaultResult(bool shouldInject, HtmlNode? bodyNode)
		{
			ShouldInject = shouldInject;
			BodyNode = bodyNode;
		}

		public bool ShouldInject { get; }
		public HtmlNode? BodyNode { get; }
	}

	private readonly string _name;
	protected readonly BestLocationInjectionOptions _options;

	/// <summary>
	/// Guard rejects a null, empty or whitespace name and a null options object before either is
	/// stored.
	/// </summary>
	public BestLocationInjectionRule(string name, BestLocationInjectionOptions options)
	{
		Guard.NotNullEmptyOrWhitespace("name", name);
		Guard.NotNull("options", options);

		_name = name;
		_options = options;
	}

	// interface properties...
	public override string Name => _name;
	public override InjectionMethod Method => InjectionMethod.BestLocation;
	public override bool InjectIntoHtmlContent => _options.ApplyToHtmlContent;
	public override bool InjectIntoPlainTextContent => _options.ApplyToPlainTextContent;

	internal BestLocationInjectionOptions Options => _options;

	protected override EmailContentTransformation? TryApplyTo(
		EmailHtmlBodySource source,
		string contentToInject,
		InjectionEngineOptions options,
		OperationBase parentOperation
	)
	{
		EmailContentTransformation? transformation = null;

		// The operation is disposed when the block ends, including when the unclosed-body
		// exception below is thrown.
		using (InjectionOperation operation = new InjectionOperation($"{nameof(BestLocationInjectionRule)}", nameof(TryApplyTo), parentOperation))
		{
			ShouldInjectDefaultResult injectDefaultResult = ShouldInjectDefault(source, contentToInject, operation);

			if (injectDefaultResult.ShouldInject)
			{
				HtmlNode? bodyNode = injectDefaultResult.BodyNode;

				// With StopAtFirstSeparator off, any separator the source has is ignored, and the
				// scan covers the body or the whole source.
				HtmlNode? firstSeparator = options.StopAtFirstSeparator ? source.FirstSeparator : null;
				IList<HtmlNode>? newLineNodes = null;
				int indexToInjectAfter = -1;
				int injectionIndex = -1;

				// only consider the content before the first separator...
				if (firstSeparator != null)
				{
					int firstSeparatorIndex = source.IndexOf(firstSeparator);
					// Only nodes that come before the separator in the source's order are scanned
					// for trailing new lines.
					IList<HtmlNode> toConsider = source.GetRange(0, firstSeparatorIndex);
					newLineNodes = toConsider.GetNewLineNodesAtEnd(source);
				}
				else if (bodyNode != null)
				{
					IReadOnlyList<HtmlNode> descendants = bodyNode.GetDescendants(source);
					newLineNodes = descendants.GetNewLineNodesAtEnd(source);
				}
				else
				{
					newLineNodes = source.GetNewLineNodesAtEnd();
				}

				// With no trailing new-line node, indexToInjectAfter is 2; with one, it is 1. In
				// both cases the offset comes from the fallback below. With two nodes, the offset
				// comes from whichever node ends later. With three or more, the offset is the
				// start of the third node in document order.
				if (newLineNodes.IsNullOrEmpty())
				{
					indexToInjectAfter = 2;
				}
				else if (newLineNodes.Count == 1)
				{
					indexToInjectAfter = 1;
				}
				else if (newLineNodes.Count == 2)
				{
					indexToInjectAfter = 0;
					// DetermineDefaultInjectionIndex can return -1, and then the fallback below
					// still supplies an offset.
					injectionIndex = DetermineDefaultInjectionIndex(newLineNodes[0], newLineNodes[1]);
				}
				else
				{
					// Example: if the nodes start at outer offsets 10, 40 and 90, the content is
					// inserted at offset 90, in front of the third node.
					HtmlNode injectNode = newLineNodes[2];
					injectionIndex = injectNode.OuterStartIndex;
					indexToInjectAfter = 0;
				}

				// If we still don't have an injection point, we did our best...
				if (injectionIndex == -1)
				{
					string html = source.Html;
					if (firstSeparator != null)
					{
						injectionIndex = firstSeparator.OuterStartIndex;
					}
					else if (bodyNode != null)
					{
						injectionIndex = html.IndexOf("</body>", StringComparison.OrdinalIgnoreCase);
						// A missing </body> is an error only when the source has not enabled
						// HandleUnclosedBodyTags; otherwise the search goes on to </html>.
						if (injectionIndex == -1 && !source.Options.HandleUnclosedBodyTags)
						{
							throw new SignatureInjectionException("unclosed_body_tag", html, impliesMalformedSource: true);
						}
					}

					// Possibly get above the ending html tag if we couldn't find matching content...
					if (injectionIndex == -1)
					{
						injectionIndex = html.IndexOf("</html>", StringComparison.OrdinalIgnoreCase);
						if (injectionIndex == -1)
						{
							// Appending at html.Length means the fallback never leaves the offset
							// at -1.
							injectionIndex = html.Length;
						}
					}
				}

				if (injectionIndex >= 0)
				{
					if (indexToInjectAfter == -1)
					{
						indexToInjectAfter = 1;
					}
					transformation = EmailContentTransformation.Build(contentToInject,
						injectionIndex, 0, indexToInjectAfter, 1, false,
						"signature", operation);
				}
			}
		}
		return transformation;
	}

	/// <summary>
	/// Takes whichever of the two nodes ends later in the original text and climbs through any
	/// enclosing span elements. It returns the end offset of the outermost span reached, or -1 when
	/// that offset can't be computed. Example: a br inside two nested spans yields the offset just
	/// past the outer span's closing tag.
	/// </summary>
	internal static int DetermineDefaultInjectionIndex(HtmlNode one, HtmlNode two)
	{
		// When both end offsets are equal, the second node is chosen.
		HtmlNode selectedNode = one.GetOriginalEndIndex() > two.GetOriginalEndIndex() ? one : two;
		HtmlNode? toReturn = selectedNode.ParentNode;
		while (toReturn != null && toReturn.IsElementNamed("span"))
		{
			selectedNode = toReturn;
			toReturn = selectedNode.ParentNode;
		}

		int index = selectedNode.GetOriginalEndIndex();
		if (index >= 0)
		{
			return index;
		}
		return -1;
	}
}
