using System;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Contents the result of attempting to inject Html into an email message body.
	/// </summary>
	/// <remarks>
	/// Even with a successful result, <see cref="Success"/>, it is important to evaluate <see cref="WasCharacterSetUpdated"/>
	/// which may indicate that the insertion method overwrote a charset designation node in the Html, and which may reflect
	/// that the HTML metadata no longer accurately aligns with the Html content in memory.
	/// </remarks>
	public class HtmlInjectionResult : InjectionResultBase
	{
		private readonly bool _wasCharacterSetUpdated;
		/// <summary>
		/// Creates a new result object
		/// </summary>
		/// <param name="originalContent">The original content (this will be converted to fully-encoded)</param>
		/// <param name="updatedContent">The updated content (this will be converted to fully-encoded)</param>
		/// <param name="options">The options used to perform the injection</param>
		/// <param name="rulesDefined">Number of rules initially apply</param>
		/// <param name="rulesEvaluated">Number of rules attempted</param>
		/// <param name="matchedRule">The matching rule</param>
		/// <param name="beforeFirstSeparator">See <see cref="InjectionResultBase.BeforeFirstSeparator"/></param>
		/// <param name="characterSetUpdated">See <see cref="WasCharacterSetUpdated"/></param>
		internal HtmlInjectionResult(string originalContent, string updatedContent, InjectionEngineOptions options, int rulesDefined, int rulesEvaluated, IInjectionRule matchedRule, bool? beforeFirstSeparator, bool characterSetUpdated)
			: base(originalContent, updatedContent, options, rulesDefined, rulesEvaluated, matchedRule, beforeFirstSeparator)
		{
			// When true, the charset metadata in the HTML may no longer match the content held in
			// memory.
			_wasCharacterSetUpdated = characterSetUpdated;
		}
		/// <summary>
		/// Creates a new result object
		/// </summary>
		/// <param name="options">Required options</param>
		/// <param name="rulesDefined">Number of rules initially apply</param>
		/// <param name="rulesEvaluated">Number of rules attempted</param>
		/// <param name="thrownException">An Injection that occurred</param>
		internal HtmlInjectionResult(InjectionEngineOptions options, int rulesDefined = 0, int rulesEvaluated = 0, Exception thrownException = null)
			: base(rulesDefined, rulesEvaluated, thrownException)
		{
		}
		/// <summary>
		/// Indicates that the content is of type Html
		/// </summary>
		public override bool ContentIsHtml => true;
		/// <summary>
		/// Gets a value indicating if the character set was updated as a result of the injection, either automatic or a custom rule
		/// </summary>
		public bool WasCharacterSetUpdated => _wasCharacterSetUpdated;
	}
}
