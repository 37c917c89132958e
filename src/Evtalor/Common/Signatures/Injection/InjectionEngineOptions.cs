using HtmlAgilityPack;

using System;
using System.Collections.Generic;

using static System.Net.Mime.MediaTypeNames;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Configures the injection engine for an injection operation.
	/// </summary>
	public class InjectionEngineOptions
	{
		private IReadOnlyList<IInjectionRule> _rules = null;
		private ISignature _signature = null;
		private bool _stopAtFirstSeparator = false;
		private List<IEmailContentProcessor> _processors = new List<IEmailContentProcessor>();
		private ISignatureLoader _signatureLoader = null;
		private bool _preserveNonBreakingSpaces = false;
		private bool _removeCharacterSetDefinitions = false;
		private bool _verifyNoMetaTags = false;
		private bool _skipExistingClientSignatureCheck = false;

		/// <summary>
		/// Initializes a new instance
		/// </summary>
		/// <param name="rules">Optional rules that can be applied later</param>
		/// <param name="signature">Optional signature that can be injected later</param>
		public InjectionEngineOptions(IReadOnlyList<IInjectionRule> rules = null, ISignature signature = null)
		{
			if (!(rules is null))
			{
				// WithRules and WithSignature are called only for non-null arguments, so omitted
				// values stay null and fail Validate.
				WithRules(rules);
			}
			if (!(signature is null))
			{
				WithSignature(signature);
			}
		}
		/// <summary>
		/// Sets the rules to use
		/// </summary>
		public InjectionEngineOptions WithRules(IReadOnlyList<IInjectionRule> rules)
		{
			this._rules = rules;
			return this;
		}
		/// <summary>
		/// Sets the signature injection to apply
		/// </summary>
		/// <param name="signature">The signature to inject</param>
		public InjectionEngineOptions WithSignature(ISignature signature)
		{
			this._signature = signature;
			return this;
		}
		/// <summary>
		/// Sets a value indicating whether to evaluate all content in the email when applying the rules, or at the first separator location.
		/// </summary>
		/// <param name="value">True to stop at the first separator</param>
		/// <returns>This instance, to support chaining</returns>
		public InjectionEngineOptions WithStopAtFirstSeparator(bool? value)
		{
			// A null value leaves the current setting in place, so it cannot be used to reset the
			// option.
			if (value.HasValue)
			{
				_stopAtFirstSeparator = value.Value;
			}
			return this;
		}
		/// <summary>
		/// Adds a processor that should be notified as rules are applied, to influence how the signature is injected
		/// </summary>
		/// <returns>This instance</returns>
		public InjectionEngineOptions AddProcessor(IEmailContentProcessor processor)
		{
			Guard.NotNull(nameof(processor), processor);
			// Processors are kept in the order they were added, which controls how the engine runs
			// PreProcess, BuildRules and PostProcess.
			_processors.Add(processor);
			return this;
		}
		/// <summary>
		/// Sets the signature loader
		/// </summary>
		/// <param name="value">The signature loader</param>
		/// <returns>This instance</returns>
		public InjectionEngineOptions WithSignatureLoader(ISignatureLoader value)
		{
			_signatureLoader = value;
			return this;
		}
		/// <summary>
		/// Sets the opton to evaluate all email content
		/// </summary>
		public InjectionEngineOptions EvaluateAllContent() => WithStopAtFirstSeparator(false);
		/// <summary>
		/// Sets the option to evaluate content only to the first separator
		/// </summary>
		public InjectionEngineOptions EvaluateToFirstSeparator() => WithStopAtFirstSeparator(true);

		/// <summary>
		/// Sets a value indicating whether non-breaking spaces (char 160) should be preserved in signature content.
		/// </summary>
		/// <param name="value">True to preserve non-breaking spaces</param>
		/// <returns>This instance</returns>
		public InjectionEngineOptions WithPreserveNonBreakingSpaces(bool value)
		{
			_preserveNonBreakingSpaces = value;
			return this;
		}
		/// <summary>
		/// Sets a value indicating whether meta tags that define character set properties should be removed in signature content.
		/// </summary>
		/// <param name="value">True to remove meta tags for character set</param>
		/// <returns>This instance</returns>
		public InjectionEngineOptions WithRemoveCharacterSetDefinitions(bool value)
		{
			_removeCharacterSetDefinitions = value;
			return this;
		}
		/// <summary>
		/// Sets a value indicating whether an error should be generated if meta tags are found in signature content, because they could impact email message semantics undesirably.
		/// </summary>
		/// <param name="value">True to generate an error if meta tags are found</param>
		/// <returns>This instance</returns>
		public InjectionEngineOptions WithVerifyNoMetaTags(bool value)
		{
			_verifyNoMetaTags = value;
			return this;
		}
		/// <summary>
		/// Sets a value indicating whether signatures should always be injected, regardless of the pre-existing check that occurs for client is already present in the body content
		/// </summary>
		/// <param name="value">True to skip the check</param>
		/// <returns>This instance</returns>
		public InjectionEngineOptions WithSkipExistingClientSignatureCheck(bool value)
		{
			_skipExistingClientSignatureCheck = value;
			return this;
		}
		/// <summary>
		/// Builds an engine suitable for injecting Html content
		/// </summary>
		/// <returns>A new instance</returns>
		/// <exception cref="ApplicationException">If any required options are missing</exception>
		public HtmlInjectionEngine BuildForHtml()
		{
			try
			{
				// Any validation failure comes out wrapped in an ApplicationException instead of
				// the original exception.
				Validate();
				return new HtmlInjectionEngine(this);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("This options are not correctly configured to construct an HTML engine.", ex);
			}
		}
		/// <summary>
		/// Builds an engine suitable for injecting plain-text content
		/// </summary>
		/// <returns>A new instance</returns>
		public PlainTextInjectionEngine BuildForPlainText()
		{
			try
			{
				// Validation for plain text is the same as for HTML: both rules and signature must
				// be set.
				Validate();
				return new PlainTextInjectionEngine(this);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("This options are not correctly configured to construct a plain-text engine.", ex);
			}
		}
		/// <summary>
		/// Ensures the options are in a state where the injection engine can be used
		/// </summary>
		/// <exception cref="ArgumentException">If a problem is detected</exception>
		internal void Validate()
		{
			// An empty rule list passes validation, because only null is rejected.
			Guard.NotNull("Options.Rules", _rules, "The rules for the injection must be specified.");
			Guard.NotNull("Options.Signature", _signature, "The signature for the injection must be specified.");
		}
		/// <summary>
		/// The injection rules that control where the signature will be inserted
		/// </summary>
		internal IReadOnlyList<IInjectionRule> Rules => _rules ?? new IInjectionRule[] { };
		/// <summary>
		/// Gets the signature that will be applied
		/// </summary>
		internal ISignature Signature => _signature;
		/// <summary>
		/// Gets a value indicating if the rules should be evaluated until the first separator is found
		/// </summary>
		public bool StopAtFirstSeparator => _stopAtFirstSeparator;

		/// <summary>
		/// The processors that can modify the injection
		/// </summary>
		internal IReadOnlyCollection<IEmailContentProcessor> Processors => _processors;
		/// <summary>
		/// The source of signatures that may be embedded
		/// </summary>
		public ISignatureLoader SignatureLoader => _signatureLoader;
		/// <summary>
		/// Indicates whether non-breaking spaces should be preserved.
		/// </summary>
		public bool PreserveNonBreakingSpaces => _preserveNonBreakingSpaces;
		/// <summary>
		/// Indicates whether meta tags that define character set properties should be removed in signature content.
		/// </summary>
		public bool RemoveCharacterSetDefinitions => _removeCharacterSetDefinitions;
		/// <summary>
		/// Indicates whether an error should be generated if meta tags are found in signature content, because they could impact email message semantics undesirably.
		/// </summary>
		public bool VerifyNoMetaTags => _verifyNoMetaTags;
		/// <summary>
		/// Indicates whether signatures should always be injected, regardless of the pre-existing check that occurs for client is already present in the body content
		/// </summary>
		public bool SkipExistingClientSignatureCheck => _skipExistingClientSignatureCheck;
		/// <summary>
		/// Indicates that the injection engines should always inject a signature into blank content
		/// </summary>
		public bool InjectIntoBlankHtmlContent => true;
		/// <summary>
		/// Indicates that the injection engines should never inject a signature into blank content
		/// </summary>
		public bool InjectIntoBlankPlainTextContent => false;
		/// <summary>
		/// Gets extraction flags appropriate for the option settings
		/// </summary>
		internal ExtractBodyContentOptions BuildExtractOptions()
		{
			// The flags start empty, and each option adds its own flag independently of the
			// others.
			var options = ExtractBodyContentOptions.None;
			if (PreserveNonBreakingSpaces)
			{
				options |= ExtractBodyContentOptions.PreserveNonBreakingSpaces;
			}
			if (RemoveCharacterSetDefinitions)
			{
				// The flag name is spelled RemoveCharacerSetMetaTags, and the code must use that
				// spelling.
				options |= ExtractBodyContentOptions.RemoveCharacerSetMetaTags;
			}
			if (VerifyNoMetaTags)
			{
				options |= ExtractBodyContentOptions.VerifyNoMetaTags;
			}
			return options;
		}
	}
}
