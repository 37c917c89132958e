using System.Collections.Generic;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Extends injection rules with helpers to read their options and to build rule collections.
	/// </summary>
	public static class IInjectionRuleExtensions
	{
		/// <summary>
		/// Returns injection options only if the type is <see cref="BestLocationInjectionOptions"/>
		/// </summary>
		/// <param name="rule">The rule whose options are to be retrieved</param>
		/// <returns>The options, or null</returns>
		public static BestLocationInjectionOptions GetBestLocationInjectionOptions(this IInjectionRule rule)
		{
			// Only a BestLocationInjectionRule carries these options; any other rule, or a null
			// rule, yields null rather than throwing.
			var wrapped = rule as BestLocationInjectionRule;
			return wrapped?.Options;
		}
		/// <summary>
		/// Returns injection options only if the type is <see cref="MatchAndReplaceInjectionOptions"/>
		/// </summary>
		/// <param name="rule">The rule whose options are to be retrieved</param>
		/// <returns>The options, or null</returns>
		public static MatchAndReplaceInjectionOptions GetMatchAndReplaceInjectionOptions(this IInjectionRule rule)
		{
			// Only a MatchAndReplaceInjectionRule yields options; a null rule or any other rule
			// type gives null.
			var wrapped = rule as MatchAndReplaceInjectionRule;
			return wrapped?.Options;
		}
		/// <summary>
		/// Indicates if the rule is to inject a blank signature
		/// </summary>
		/// <param name="rule">The rule to check</param>
		/// <returns>True, if the rule is cofigured to inject a blank signature</returns>
		internal static bool IsInjectBlankSignature(this IInjectionRule rule)
		{
			var matchAndReplaceOptions = GetMatchAndReplaceInjectionOptions(rule);
			// Comparing with true treats missing options as false, so a rule of any other type
			// never counts as a blank-signature rule.
			return matchAndReplaceOptions?.InjectBlankSignature == true;
		}
		/// <summary>
		/// Returns the injection method if the type is <see cref="InjectionRuleBase"/>
		/// </summary>
		/// <param name="rule">The rule to check</param>
		/// <returns>The injection method, or null</returns>
		internal static InjectionMethod? GetInjectionMethod(this IInjectionRule rule)
		{
			// Rules that implement IInjectionRule without deriving from InjectionRuleBase have no
			// method, so callers must handle null.
			if (rule is InjectionRuleBase w)
			{
				return w.Method;
			}
			return null;
		}
		/// <summary>
		/// Returns the value of <see cref="InjectionRuleBase.InjectIntoHtmlContent"/>
		/// </summary>
		internal static bool? GetInjectIntoHtmlContent(this IInjectionRule rule)
		{
			// Null means the rule does not derive from InjectionRuleBase, which is not the same as
			// false.
			if (rule is InjectionRuleBase r)
			{
				return r.InjectIntoHtmlContent;
			}
			return null;
		}
		/// <summary>
		/// Returns the value of <see cref="InjectionRuleBase.InjectIntoPlainTextContent"/>
		/// </summary>
		internal static bool? GetInjectIntoPlainTextContent(this IInjectionRule rule)
		{
			// As with the HTML flag, null means the flag is not known, not that it is turned off.
			if (rule is InjectionRuleBase r)
			{
				return r.InjectIntoPlainTextContent;
			}
			return null;
		}
		/// <summary>
		/// Adds a replacement rule that will rely on the built-in defaults
		/// </summary>
		/// <param name="rules">The collection that receive the new rule</param>
		/// <param name="name">The name of the rule to add</param>
		/// <param name="textToReplace">The text or Html to replace</param>
		/// <param name="when">True to add the rule, false to skip.</param>
		/// <returns>The input collection so that calls can be chained</returns>
		internal static IList<IInjectionRule> AddStandardReplacement(this IList<IInjectionRule> rules, string name, string textToReplace, bool when = true)
		{
			// The when flag lets callers build a rule list as a single chain with conditional
			// entries, rather than breaking it up with if statements.
			if (when)
			{
				// The match must be preceded and followed by a new line; this is what separates a
				// standard replacement from a direct one.
				var options = new MatchAndReplaceInjectionOptions(textToReplace)
				{
					RequiresNewLinePrefix = true,
					RequiresNewLineSuffix = true
				};
				rules.Add(new MatchAndReplaceInjectionRule(name, options));
			}
			return rules;
		}
		/// <summary>
		/// Adds a replacement rule that will not rely on any of the defaults and use the textToSearch as is.
		/// </summary>
		/// <param name="rules">The collection that receive the new rule</param>
		/// <param name="name">The name of the rule to add</param>
		/// <param name="htmlToReplace">The HTML or text to replace</param>
		/// <param name="when">True to add the rule, false to skip.</param>
		/// <returns>The input collection so that calls can be chained</returns>
		internal static IList<IInjectionRule> AddDirectReplacement(this IList<IInjectionRule> rules, string name, string htmlToReplace, bool when = true)
		{
			if (when)
			{
				// Direct replacement uses the given text exactly as written, with no new-line
				// requirements around it.
				var options = new MatchAndReplaceInjectionOptions(htmlToReplace)
				{
					DirectReplacement = true,
				};
				rules.Add(new MatchAndReplaceInjectionRule(name, options));
			}
			return rules;
		}
		/// <summary>
		/// Adds the "best" location rule to the end of the collection
		/// </summary>
		/// <param name="rules">The collection that receive the new rule</param>
		/// <param name="when">True to add the rule, false to skip.</param>
		/// <returns>The input collection so that calls can be chained</returns>
		internal static IList<IInjectionRule> AddBestLocation(this IList<IInjectionRule> rules, bool when = true)
		{
			// Adding this rule last makes it the fallback, because the engine stops at the first
			// rule that produces a transformation.
			if (when)
			{
				var options = new BestLocationInjectionOptions();
				rules.Add(new BestLocationInjectionRule("Best Location", options));
			}
			return rules;
		}
		/// <summary>
		/// Provides a read-only view of the input collection
		/// </summary>
		/// <param name="rules">The rules to convert</param>
		/// <returns>The input, as a read-only view</returns>
		internal static IReadOnlyList<IInjectionRule> ToReadOnly(this IList<IInjectionRule> rules)
		{
			// This wraps the list rather than copying it, so any later change to the source list
			// shows through the view.
			return new System.Collections.ObjectModel.ReadOnlyCollection<IInjectionRule>(rules);
		}
	}
}
