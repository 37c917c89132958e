/*
 * Picks the HTML or plain-text overload from the source's runtime type, and calls it only when the
 * rule's matching Inject flag is set. A null result means the rule did not apply, whether because
 * the kind is switched off, the source is of another kind, or the overload found nothing.
 * Subclasses supply both overloads and the four descriptive properties.
 */
namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Base for the built-in rules: hands a body source to the HTML or plain-text overload, when the rule applies to that kind
	/// of content.
	/// </summary>
	public abstract class InjectionRuleBase : IInjectionRule
	{
		public abstract string Name { get; }

		public abstract InjectionMethod Method { get; }

		public abstract bool InjectIntoHtmlContent { get; }

		public abstract bool InjectIntoPlainTextContent { get; }

		public EmailContentTransformation? TryApplyTo(EmailBodySourceBase source, string contentToInject, InjectionEngineOptions options, OperationBase parentOperation)
		{
			// Only source and options are checked here; contentToInject and parentOperation pass
			// to the overload unchecked.
			Guard.NotNull(nameof(source), source);
			Guard.NotNull(nameof(options), options);

			if (source is EmailHtmlBodySource html)
			{
				return InjectIntoHtmlContent ? TryApplyTo(html, contentToInject, options, parentOperation) : null;
			}
			if (source is EmailPlainTextBodySource plainText)
			{
				return InjectIntoPlainTextContent ? TryApplyTo(plainText, contentToInject, options, parentOperation) : null;
			}
			// Any other subclass of EmailBodySourceBase falls through to null rather than
			// throwing.
			return null;
		}

		protected abstract EmailContentTransformation? TryApplyTo(EmailHtmlBodySource source, string contentToInject, InjectionEngineOptions options, OperationBase parentOperation);

		protected abstract EmailContentTransformation? TryApplyTo(EmailPlainTextBodySource source, string contentToInject, InjectionEngineOptions options, OperationBase parentOperation);
	}
}
