/*
 * Turns a user-defined rule into a concrete injection rule based on its options type.
 * Best-location options give a BestLocationInjectionRule, and match-and-replace options give a
 * MatchAndReplaceInjectionRule. Inactive rules and any other options type yield null, and an
 * inactive rule's options are never built.
 */
namespace Evtalor.Common.Signatures.Injection;

public static partial class IUserDefinedInjectionRuleExtensions
{
	public static IInjectionRule? BuildConcreteRule(this IUserDefinedInjectionRule rule)
	{
		IInjectionRule? abstractRule = null;

		if (rule.Active)
		{
			InjectionRuleOptionsBase options = rule.BuildOptions();
			if (options is BestLocationInjectionOptions bestLocationOptions)
			{
				abstractRule = new BestLocationInjectionRule(rule.Name, bestLocationOptions);
			}
			// NOTE: We won't always return a rule, it may be a special rule...
			else if (options is MatchAndReplaceInjectionOptions matchAndReplaceOptions)
			{
				abstractRule = new MatchAndReplaceInjectionRule(rule.Name, matchAndReplaceOptions);
			}
		}

		return abstractRule;
	}
}
