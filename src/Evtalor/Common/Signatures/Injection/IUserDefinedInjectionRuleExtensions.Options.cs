/*
 * Turns a user-defined rule into options for its injection method. Only BestLocation, and
 * MatchAndReplaceText with some replacement text, produce options, and those also carry the rule's
 * HTML and plain-text flags.
 */
namespace Evtalor.Common.Signatures.Injection;

public static partial class IUserDefinedInjectionRuleExtensions
{
	/// <summary>
	/// Options for the rule's method; null for a custom rule, or a replacement rule with no text.
	/// </summary>
	public static InjectionRuleOptionsBase? BuildOptions(this IUserDefinedInjectionRule rule)
	{
		InjectionRuleOptionsBase? options = null;
		if (rule.Method == InjectionMethod.BestLocation)
		{
			options = new BestLocationInjectionOptions
			{
				DoNotAddIfMessageContains = rule.DoNotAddIfMessageContains,
				AnywhereInMessage = rule.AnywhereInMessage
			};
		}
		else if (rule.Method == InjectionMethod.MatchAndReplaceText && !string.IsNullOrWhiteSpace(rule.TextToReplace))
		{
			// At this point TextToReplace is known to hold non-whitespace text.
			options = new MatchAndReplaceInjectionOptions(rule.TextToReplace)
			{
				DirectReplacement = rule.DirectReplacement,
				RequiresNewLinePrefix = rule.CheckNewLinePrefix,
				RequiresNewLineSuffix = rule.CheckNewLineSuffix,
				IsCaseSensitive = rule.IsCaseSensitive
			};
		}
		// The apply flags are set only on options that were built, and a null result is returned
		// as is.
		if (options != null)
		{
			options.ApplyToHtmlContent = rule.ApplyToHtml;
			options.ApplyToPlainTextContent = rule.ApplyToPlainText;
		}
		return options;
	}
}
