using HtmlAgilityPack;
using System;
using System.Linq;
using System.Text;

namespace Evtalor.Common.Signatures.Injection;

internal partial class BestLocationInjectionRule
{
	/// <summary>
	/// Injects unless the message (the part before the first separator, or all of it with AnywhereInMessage) contains the
	/// DoNotAddIfMessageContains text, or the HTML already holds the content to inject. The body node scopes the search.
	/// </summary>
	private ShouldInjectDefaultResult ShouldInjectDefault(EmailHtmlBodySource source, string contentToInject, OperationBase parentOperation)
	{
		HtmlNode? bodyNode = source.FirstOrDefault(n => n.IsBodyElement());
		bool shouldInject = true;

		if (!string.IsNullOrWhiteSpace(contentToInject) && source.Html.IndexOf(contentToInject, StringComparison.Ordinal) != -1)
		{
			parentOperation.Debug("The HTML content already holds the content to inject");
			shouldInject = false;
		}
		else if (!string.IsNullOrWhiteSpace(_options.DoNotAddIfMessageContains))
		{
			int lastIndex = source.Count;
			if (!_options.AnywhereInMessage && source.FirstSeparator != null)
			{
				lastIndex = source.IndexOf(source.FirstSeparator);
			}
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < lastIndex; i++)
			{
				if (source[i].IncludeInTextGeneration())
				{
					text.Append(source[i].GetDecodedText(source));
				}
			}
			if (text.ToString().IndexOf(_options.DoNotAddIfMessageContains, StringComparison.OrdinalIgnoreCase) != -1)
			{
				parentOperation.Debug("The HTML content contains {DoNotAddIfMessageContains}", _options.DoNotAddIfMessageContains);
				shouldInject = false;
			}
		}
		return new ShouldInjectDefaultResult(shouldInject, bodyNode);
	}

	/// <summary>
	/// Plain text: nothing when the text already holds the content to inject; above the first separator when asked to stop
	/// there, else after the last non-whitespace character.
	/// </summary>
	protected override EmailContentTransformation? TryApplyTo(EmailPlainTextBodySource source, string contentToInject, InjectionEngineOptions options, OperationBase parentOperation)
	{
		using (InjectionOperation operation = new InjectionOperation(nameof(BestLocationInjectionRule), nameof(TryApplyTo), parentOperation))
		{
			string text = source.PlainText;
			if (!string.IsNullOrWhiteSpace(contentToInject) && text.IndexOf(contentToInject, StringComparison.Ordinal) != -1)
			{
				operation.Debug("The plain-text content already holds the content to inject");
				return null;
			}
			int separatorIndex = options.StopAtFirstSeparator ? source.SeparatorIndex : -1;
			int searchLength = _options.AnywhereInMessage || separatorIndex == -1 ? text.Length : separatorIndex;
			if (!string.IsNullOrWhiteSpace(_options.DoNotAddIfMessageContains)
				&& text.IndexOf(_options.DoNotAddIfMessageContains, 0, searchLength, StringComparison.OrdinalIgnoreCase) != -1)
			{
				operation.Debug("The plain-text content contains {DoNotAddIfMessageContains}", _options.DoNotAddIfMessageContains);
				return null;
			}
			if (separatorIndex != -1)
			{
				return EmailContentTransformation.Build(contentToInject, separatorIndex, 0, 0, 2, false, "signature", operation);
			}
			int endIndex = text.TrimEnd().Length;
			return EmailContentTransformation.Build(contentToInject, endIndex, 0, endIndex == 0 ? 0 : 2, 0, false, "signature", operation);
		}
	}
}
