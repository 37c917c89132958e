using System;
using System.Linq;
using System.Net.Mime;

using HtmlAgilityPack;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Implements signature injection.
	/// </summary>
	public partial class HtmlInjectionEngine : InjectionEngineBase
	{
		/// <summary>
		/// Initializes a new instance
		/// </summary>
		/// <param name="options">Required options</param>
		internal HtmlInjectionEngine(InjectionEngineOptions options) : base(options)
		{
		}
		/// <summary>
		/// Injects the Html content of the source email to get a <see cref="HtmlInjectionResult"/>
		/// </summary>
		/// <param name="source">The source email and body content</param>
		/// <param name="parentOperation">An optional parent for logging</param>
		/// <returns>The result of the injection</returns>
		public HtmlInjectionResult Inject(EmailHtmlBodySource source, OperationBase parentOperation)
		{
			Guard.NotNull(nameof(source), source);
			HtmlInjectionResult result = null;
			using (var operation = new InjectionOperation(nameof(HtmlInjectionEngine), nameof(Inject), parentOperation))
			{
				var rulesEvaluated = 0;
				var rules = _options.Rules;
				try
				{
					// Validation runs inside the try block, so an invalid source comes back as a
					// failed result instead of an exception.
					source.ThrowIfNotValidForInjection(_options);
					EmailContentTransformationEngine engine = new EmailContentTransformationEngine(source);
					/*
					 * Get the content to inject, and then: 
					 * allow processors to preprocess
					 * also allow them to build a list of rules to apply
					 * It is important to understand the sequence of calls
					 * 
					 * 1) PreProcess - Called once before any rules are attempted
					 * 2) BuildRules - Called once to obtain a potentially filtered set of rules to apply
					 * 3) PostProcess - Called once for the rule that generates a successful transform.
					*/
					var injectionContent = GetContentToInject(operation);
					// Each processor's rules replace the current rules, so the last processor that
					// returns a non-null list decides the rule set; returning null keeps the
					// current rules.
					foreach (var processor in _options.Processors)
					{
						processor.PreProcess(engine, _options, operation);
						var processorRules = processor.BuildRules(source, _options, operation);
						rules = processorRules ?? rules;
					}
					/* 
					 * Call the rules until one builds a successful transformation.
					 * Stop at the first successful insertion point.
					*/
					foreach (var rule in rules)
					{
						// A null return means the rule did not match and the next rule is tried;
						// rulesEvaluated counts each attempt.
						var transformation = rule.TryApplyTo(source, injectionContent, _options, operation);
						++rulesEvaluated;
						if (transformation != null)
						{
							engine.Add(transformation);
							/*
							 * If multiple processors are given, they are called in order
							 * To have an accumulation effect.
							*/
							foreach (var processor in _options.Processors)
							{
								processor.PostProcess(engine, rule, _options, operation);
							}
							var updatedContent = engine.Transform();
							var characterSetUpdated = false;
							// The character-set update is skipped when a blank signature is
							// injected.
							if (!rule.IsInjectBlankSignature())
							{
								var updatedContentWithHtmlEncoding = UpdateCharacterSet(updatedContent, source, operation);
								if (!(updatedContentWithHtmlEncoding is null))
								{
									updatedContent = updatedContentWithHtmlEncoding;
									characterSetUpdated = true;
								}
							}
							bool? beforeFirstSeparator = null;
							if (_options.StopAtFirstSeparator)
							{
								// Null means separator stopping was off; false means it was on but
								// no separator was found.
								beforeFirstSeparator = !(source.FirstSeparator is null);
							}
							result = new HtmlInjectionResult(engine.OriginalContent, updatedContent, _options, rules.Count, rulesEvaluated, rule, beforeFirstSeparator, characterSetUpdated);
							operation.Report(result);
							break;
						}
					}
					if (result == null)
					{
						// No rule matched. This is a result with no exception, as distinct from
						// the failure case below.
						result = new HtmlInjectionResult(_options, rules.Count, rulesEvaluated);
					}
				}
				catch (Exception ex)
				{
					operation.HandleException(ex, "An unexpected exception occurred injecting the signature");
					// The rule count comes from the processor-filtered list if the failure
					// happened after BuildRules ran.
					result = new HtmlInjectionResult(_options, rules.Count, rulesEvaluated, ex);
				}
			}
			return result;
		}
		/// <summary>
		/// Builds the Html content to inject
		/// </summary>
		/// <param name="parentOperation">An optional parent for logging and diagnostics</param>
		/// <returns>The Html content of the signature, or null</returns>
		protected override string BuildContentToInject(InjectionOperation parentOperation)
		{
			if (!(_options.Signature is null))
			{
				using (var operation = new InjectionOperation(nameof(HtmlInjectionEngine), nameof(BuildContentToInject), parentOperation))
				{
					var extractionOptions = _options.BuildExtractOptions();
					// The extraction flags come from the option settings and are added to the
					// defaults in GetHtmlContent.
					return _options.Signature.GetHtmlContent(extractionOptions, operation);
				}
			}
			return null;
		}
	}
}
