namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Options shared by every rule: the kinds of content the rule applies to (both by default).
	/// </summary>
	public abstract class InjectionRuleOptionsBase
	{
		public bool ApplyToHtmlContent { get; set; } = true;

		public bool ApplyToPlainTextContent { get; set; } = true;
	}
}
