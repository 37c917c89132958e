using System;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Options for a rule that replaces given text (a mobile footer, a placeholder) with the signature.
	/// </summary>
	public class MatchAndReplaceInjectionOptions : InjectionRuleOptionsBase
	{
		public MatchAndReplaceInjectionOptions(string textToMatch)
		{
			Guard.NotNullEmptyOrWhitespace(nameof(textToMatch), textToMatch);
			TextToMatch = textToMatch;
		}

		public string TextToMatch { get; }

		/// <summary>
		/// True to match the text as HTML markup in the source, rather than as the text of a node.
		/// </summary>
		public bool DirectReplacement { get; set; }

		public bool RequiresNewLinePrefix { get; set; }

		public bool RequiresNewLineSuffix { get; set; }

		public bool IsCaseSensitive { get; set; } = true;

		/// <summary>
		/// The "no signature" placeholders are replaced with nothing.
		/// </summary>
		public bool InjectBlankSignature
			=> string.Equals(TextToMatch, InjectionConstants.NO_SIGNATURE_FIXED_PLACEHOLDER_ONE, StringComparison.OrdinalIgnoreCase)
			|| string.Equals(TextToMatch, InjectionConstants.NO_SIGNATURE_FIXED_PLACEHOLDER_TWO, StringComparison.OrdinalIgnoreCase);
	}
}
