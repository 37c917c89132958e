/*
 * Finds the configured text in an email body and returns one transformation that replaces it, or
 * null when nothing acceptable is found. HTML is searched in one of two ways: the raw markup
 * string through the direct-replacement matcher, or each node's decoded text, walked in order.
 * Plain text is searched as a single string. In every path the search can stop at the first
 * separator, and matches failing the optional new-line checks are skipped with the search resuming
 * one character later. Only the first match that passes is used.
 */
using HtmlAgilityPack;
using System;

namespace Evtalor.Common.Signatures.Injection;

/// <summary>
/// Replaces the first match of the text to match (a mobile footer, a placeholder) with the signature, or with nothing when
/// the rule injects a blank signature. With StopAtFirstSeparator, only matches before the first separator count.
/// </summary>
internal class MatchAndReplaceInjectionRule : InjectionRuleBase
{
	private readonly string _name;
	private readonly MatchAndReplaceInjectionOptions _options;

	public MatchAndReplaceInjectionRule(string name, MatchAndReplaceInjectionOptions options)
	{
		Guard.NotNullEmptyOrWhitespace("name", name);
		Guard.NotNull("options", options);

		_name = name;
		_options = options;
	}

	public override string Name => _name;
	public override InjectionMethod Method => InjectionMethod.MatchAndReplaceText;
	public override bool InjectIntoHtmlContent => _options.ApplyToHtmlContent;
	public override bool InjectIntoPlainTextContent => _options.ApplyToPlainTextContent;

	internal MatchAndReplaceInjectionOptions Options => _options;

	/// <summary>
	/// Both choices are ordinal, so culture rules never affect matching; only letter case differs.
	/// </summary>
	private StringComparison Comparison => _options.IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

	/// <summary>
	/// A blank-signature placeholder is removed, not replaced, whatever content is passed in.
	/// </summary>
	private string GetReplacement(string contentToInject) => _options.InjectBlankSignature ? string.Empty : contentToInject;

	protected override EmailContentTransformation? TryApplyTo(EmailHtmlBodySource source, string contentToInject, InjectionEngineOptions options, OperationBase parentOperation)
	{
		using (InjectionOperation operation = new InjectionOperation(nameof(MatchAndReplaceInjectionRule), nameof(TryApplyTo), parentOperation))
		{
			// A null separator means the search runs to the end of the markup or node list.
			HtmlNode? firstSeparator = options.StopAtFirstSeparator ? source.FirstSeparator : null;
			if (_options.DirectReplacement)
			{
				// Only the match's start is compared with the separator's outer start, so a match
				// starting at 40 is rejected when the separator also starts at 40.
				int endIndex = firstSeparator?.OuterStartIndex ?? source.Html.Length;
				HtmlDirectReplacementMatcher matcher = new HtmlDirectReplacementMatcher(_options.TextToMatch);
				// The replaced span uses the length reported by the matcher, not
				// TextToMatch.Length.
				int index = matcher.FindIn(source.Html, _options.IsCaseSensitive, out int length);
				if (index != -1 && index < endIndex)
				{
					return EmailContentTransformation.Build(GetReplacement(contentToInject), index, length, 0, 0, false, "matched HTML", operation);
				}
				return null;
			}

			// Nodes are scanned up to the separator node, which is itself excluded.
			int lastIndex = firstSeparator != null ? source.IndexOf(firstSeparator) : source.Count;
			for (int i = 0; i < lastIndex; i++)
			{
				HtmlNode node = source[i];
				if (!node.IncludeInTextGeneration())
				{
					continue;
				}
				string? text = node.GetDecodedText(source);
				// A node with null text yields -1, so the loop below is skipped.
				int matchIndex = text?.IndexOf(_options.TextToMatch, Comparison) ?? -1;
				while (matchIndex != -1)
				{
					int matchLength = _options.TextToMatch.Length;
					if ((!_options.RequiresNewLinePrefix || node.HasNewLineBefore(source, text, matchIndex, matchLength))
						&& (!_options.RequiresNewLineSuffix || node.HasNewLineAfter(source, text, matchIndex, matchLength)))
					{
						return BuildHtmlTransformation(node, source, text!, matchIndex, matchLength, GetReplacement(contentToInject), operation);
					}
					// Resuming one past the last start lets overlapping matches be tried: "aa" in
					// "aaa" is tested at 0, then 1.
					matchIndex = text!.IndexOf(_options.TextToMatch, matchIndex + 1, Comparison);
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Replaces the match in the text node: in place when the node's HTML is its text, else the whole node with the text
	/// around the match re-encoded.
	/// </summary>
	private static EmailContentTransformation? BuildHtmlTransformation(HtmlNode node, EmailHtmlBodySource source, string decodedText, int matchIndex, int matchLength, string replacement, OperationBase operation)
	{
		string? rawText = node.GetText(source);
		// Equal raw and decoded text means no entities, so decoded offsets map straight onto the
		// HTML. With raw "a &amp; b", decoded "a & b" and a match at decoded 4, the raw offset is
		// 8, so the node is rebuilt instead.
		if (rawText == decodedText)
		{
			return EmailContentTransformation.Build(replacement, node.OuterStartIndex + matchIndex, matchLength, 0, 0, false, "matched text", operation);
		}
		// The text around the match is re-encoded, but the replacement is inserted as given.
		string before = CoreHtmlUtilities.EncodeHtmlFragment(decodedText.Substring(0, matchIndex));
		string after = CoreHtmlUtilities.EncodeHtmlFragment(decodedText.Substring(matchIndex + matchLength));
		return EmailContentTransformation.ReplaceWholeNode(node, before + replacement + after, "matched text node", operation);
	}

	protected override EmailContentTransformation? TryApplyTo(EmailPlainTextBodySource source, string contentToInject, InjectionEngineOptions options, OperationBase parentOperation)
	{
		using (InjectionOperation operation = new InjectionOperation(nameof(MatchAndReplaceInjectionRule), nameof(TryApplyTo), parentOperation))
		{
			string text = source.PlainText;
			// A SeparatorIndex of -1 means no separator, so the whole text is searched.
			int endIndex = options.StopAtFirstSeparator && source.SeparatorIndex != -1 ? source.SeparatorIndex : text.Length;
			int matchLength = _options.TextToMatch.Length;
			int matchIndex = text.IndexOf(_options.TextToMatch, Comparison);
			// IndexOf yields ascending positions, so the first match at or past endIndex ends the
			// search.
			while (matchIndex != -1 && matchIndex < endIndex)
			{
				if ((!_options.RequiresNewLinePrefix || PlainTextUtilities.NewLineBeforeMatchedContent(text, matchIndex, matchLength))
					&& (!_options.RequiresNewLineSuffix || PlainTextUtilities.NewLineAfterMatchedContent(text, matchIndex, matchLength)))
				{
					return EmailContentTransformation.Build(GetReplacement(contentToInject), matchIndex, matchLength, 0, 0, false, "matched text", operation);
				}
				matchIndex = text.IndexOf(_options.TextToMatch, matchIndex + 1, Comparison);
			}
			return null;
		}
	}
}
