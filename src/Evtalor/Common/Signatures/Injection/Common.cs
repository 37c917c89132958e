/*
 * Defines the common types for signature injection: signature models, result objects, exceptions,
 * option enums, rule and processor contracts, and helpers for plain text and checksums.
 * PlainTextInjectionEngine runs the plain-text path. It validates the source, lets each
 * IEmailContentProcessor pre-process the content and optionally replace the rule list, then tries
 * rules in order until one returns a transformation. Every processor post-processes that first
 * match, EmailContentTransformationEngine renders it, and it is wrapped in a
 * PlainTextInjectionResult. A run with no match, or one that throws inside the engine's try block,
 * still returns a result, and a failed run carries the exception.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Evtalor.EmailSignatureManager.Shared.Models;
using Newtonsoft.Json;

namespace Evtalor.Common.Signatures.Injection;

/// <summary>
/// Has two construction paths: a matched rule with updated content, or a failure. The no-match case
/// uses the failure path with a null exception, so every nullable member stays null.
/// </summary>
public abstract class InjectionResultBase
{
	public abstract bool ContentIsHtml
	{
		get;
	}

	public string? OriginalContent
	{
		get;
	}

	public string? UpdatedContent
	{
		get;
	}

	public IInjectionRule? MatchedRule
	{
		get;
	}

	public ISignature? Signature
	{
		get;
	}

	/// <summary>
	/// True only when content, rule and signature are all set, so results from the exception
	/// constructor always report false. After a true result, the attribute lets callers use those
	/// three members without null checks.
	/// </summary>
	[MemberNotNullWhen(true, "UpdatedContent", "MatchedRule", "Signature")]
	public bool WasUpdated
	{
		[MemberNotNullWhen(true, "UpdatedContent", "MatchedRule", "Signature")]
		get
		{
			if (UpdatedContent != null && MatchedRule != null)
			{
				return Signature != null;
			}
			return false;
		}
	}

	public bool? BeforeFirstSeparator
	{
		get;
	}

	public int RulesDefined
	{
		get;
	}

	public int RulesEvaluated
	{
		get;
	}

	public Exception? ThrownException
	{
		get;
	}

	protected InjectionResultBase(string originalContent, string updatedContent, InjectionEngineOptions options, int rulesDefined, int rulesEvaluated, IInjectionRule matchedRule, bool? beforeFirstSeparator)
	{
		OriginalContent = originalContent;
		UpdatedContent = updatedContent;
		RulesDefined = rulesDefined;
		RulesEvaluated = rulesEvaluated;
		MatchedRule = matchedRule;
		BeforeFirstSeparator = beforeFirstSeparator;
		// A blank-signature rule uses BlankSignature.Instance in place of the configured
		// signature. Otherwise options.Signature is taken as it is, and if it is null, WasUpdated
		// stays false even though UpdatedContent is set.
		if (!matchedRule.IsInjectBlankSignature())
		{
			Signature = options.Signature;
		}
		else
		{
			Signature = BlankSignature.Instance;
		}
	}

	/// <summary>
	/// Content, rule and signature stay null on this path, while the counts still show how far
	/// evaluation got before the failure.
	/// </summary>
	protected InjectionResultBase(int rulesDefined, int rulesEvaluated, Exception thrownException)
	{
		RulesDefined = rulesDefined;
		RulesEvaluated = rulesEvaluated;
		ThrownException = thrownException;
	}
}
public class InvalidSignatureContentException : Exception
{
	public string? Content
	{
		get;
	}

	internal InvalidSignatureContentException(string message, string? content)
		: base(message)
	{
		Content = content;
	}

	internal InvalidSignatureContentException(string message, string? content, Exception innerException)
		: base(message, innerException)
	{
		Content = content;
	}
}
public class MaximumNestedChildNodesExceededException : Exception
{
	public HtmlParseOptions Options
	{
		get;
	}

	internal MaximumNestedChildNodesExceededException(HtmlParseOptions options, Exception ex)
		: base("The specified HtmlParseOptions.MaximumNestedChildNodes was exceeded", ex)
	{
		Options = options;
	}
}
public class NameAndValuePairList : IEnumerable<KeyValuePair<string, string>>, IEnumerable
{
	private List<KeyValuePair<string, string>> _pairs;

	public int Count => _pairs.Count;

	/// <summary>
	/// Does a linear scan comparing keys ordinally, ignoring case, and gives null for a missing
	/// name. With duplicate names the first pair wins: pairs (Charset, utf-8) and (charset, ascii)
	/// with name "CHARSET" give "utf-8".
	/// </summary>
	public string? GetValue(string name)
	{
		string? result = null;
		foreach (KeyValuePair<string, string> pair in _pairs)
		{
			if (pair.Key.Equals(name, StringComparison.OrdinalIgnoreCase))
			{
				result = pair.Value;
				break;
			}
		}
		return result;
	}

	IEnumerator<KeyValuePair<string, string>> IEnumerable<KeyValuePair<string, string>>.GetEnumerator()
	{
		return _pairs.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return _pairs.GetEnumerator();
	}
}
public class NodeNotInCacheException : Exception
{
	internal NodeNotInCacheException(string message)
		: base(message)
	{
	}
}
public enum BlockQuoteSeparatorHandling
{
	Normal,
	Ignore
}
public class PlainTextInjectionEngine : InjectionEngineBase
{
	internal PlainTextInjectionEngine(InjectionEngineOptions options)
		: base(options)
	{
	}

	/// <summary>
	/// Supplies the signature's plain-text form to the base class, or null when the options carry
	/// no signature.
	/// </summary>
	protected override string BuildContentToInject(InjectionOperation parentOperation)
	{
		return _options.Signature?.PlainText;
	}

	/// <summary>
	/// Anything raised inside the try, including by validation, processors, rules or Transform, is
	/// caught and returned in the result's ThrownException instead of propagating.
	/// </summary>
	public PlainTextInjectionResult Inject(EmailPlainTextBodySource source, OperationBase? parentOperation)
	{
		Guard.NotNull("source", source);
		PlainTextInjectionResult plainTextInjectionResult = null;
		using (InjectionOperation injectionOperation = new InjectionOperation("PlainTextInjectionEngine", "Inject", parentOperation))
		{
			IReadOnlyList<IInjectionRule> rules = _options.Rules;
			int rulesEvaluated = 0;
			try
			{
				source.ThrowIfNotValidForInjection(_options);
				EmailContentTransformationEngine emailContentTransformationEngine = new EmailContentTransformationEngine(source);
				string contentToInject = GetContentToInject(injectionOperation);
				// Processors run in order and each may replace the rule list. A null from
				// BuildRules keeps the current list, so the last non-null list wins: if A returns
				// list X and B returns null, X is used.
				foreach (IEmailContentProcessor processor in _options.Processors)
				{
					processor.PreProcess(emailContentTransformationEngine, _options, injectionOperation);
					IReadOnlyList<IInjectionRule> processorRules = processor.BuildRules(source, _options, injectionOperation);
					rules = processorRules ?? rules;
				}
				// Rules run in list order, and only the first one that yields a transformation is
				// applied. The finally block disposes the enumerator on break and on exceptions
				// alike.
				IEnumerator<IInjectionRule> enumerator = rules.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						IInjectionRule current = enumerator.Current;
						EmailContentTransformation emailContentTransformation = current.TryApplyTo(source, contentToInject, _options, injectionOperation);
						// Counted before the null check, so the matching rule is included: if the
						// third rule matches, RulesEvaluated is 3.
						rulesEvaluated++;
						if (emailContentTransformation != null)
						{
							emailContentTransformationEngine.Add(emailContentTransformation);
							// Every processor receives the matched rule while the transformation
							// engine still holds unrendered transformations, before Transform
							// produces the final text.
							foreach (IEmailContentProcessor processor2 in _options.Processors)
							{
								processor2.PostProcess(emailContentTransformationEngine, current, _options, injectionOperation);
							}
							string updatedContent = emailContentTransformationEngine.Transform();
							bool? beforeFirstSeparator = null;
							// Only set when StopAtFirstSeparator is on; otherwise the value stays
							// null. With the separator at 120, a transformation at index 80 gives
							// true, and one at index 120 also gives true because the comparison is
							// <=.
							if (_options.StopAtFirstSeparator)
							{
								int separatorIndex = source.SeparatorIndex;
								beforeFirstSeparator = emailContentTransformation.Index <= separatorIndex;
							}
							// rules.Count reflects the list in effect after the processors ran,
							// not necessarily the configured options.Rules.
							plainTextInjectionResult = new PlainTextInjectionResult(emailContentTransformationEngine.OriginalContent, updatedContent, _options, rules.Count, rulesEvaluated, current, beforeFirstSeparator);
							injectionOperation.Report(plainTextInjectionResult);
							break;
						}
					}
				}
				finally
				{
					enumerator.Dispose();
				}
				// No rule matched, so the result has counts but no content, rule or exception, and
				// WasUpdated is false.
				if (plainTextInjectionResult == null)
				{
					plainTextInjectionResult = new PlainTextInjectionResult(_options, rules.Count, rulesEvaluated, null);
				}
			}
			catch (Exception thrownException)
			{
				// rules.Count here is the list in effect when the failure happened, which is still
				// the configured list if a processor threw before replacing it.
				plainTextInjectionResult = new PlainTextInjectionResult(_options, rules.Count, rulesEvaluated, thrownException);
			}
		}
		return plainTextInjectionResult;
	}
}
[DebuggerDisplay("HtmlDirectReplacementMatcher: {Term} ({Term.Length:#,##0} characters)")]
public partial class HtmlDirectReplacementMatcher
{
	private readonly string _term;

	private readonly string? _firstCharacterOfTerm;

	public string Term => _term;

	public HtmlDirectReplacementMatcher(string term)
	{
		// The term is trimmed first and must keep at least one character; an empty or
		// whitespace-only term makes _term[0] throw IndexOutOfRangeException.
		_term = term.Trim();
		_firstCharacterOfTerm = _term[0].ToString();
	}

	/// <summary>
	/// Finds the next occurrence of the term's first character strictly after currentIndex; the
	/// default of -1 starts the search at 0. For str "xAbcAb" and term "ab", case-insensitive, -1
	/// gives 1, then 1 gives 4, then 4 gives -1. currentIndex must stay between -1 and str.Length -
	/// 1, or IndexOf throws.
	/// </summary>
	private int CalculateStartIndex(string str, bool caseSensitive, int currentIndex = -1)
	{
		if (_firstCharacterOfTerm != null)
		{
			StringComparison comparisonType = ((!caseSensitive) ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
			return str.IndexOf(_firstCharacterOfTerm, currentIndex + 1, comparisonType);
		}
		return -1;
	}
}
public class PlainTextInjectionResult : InjectionResultBase
{
	public override bool ContentIsHtml => false;

	internal PlainTextInjectionResult(string originalContent, string updatedContent, InjectionEngineOptions options, int rulesDefined, int rulesEvaluated, IInjectionRule matchedRule, bool? beforeFirstSeparator)
		: base(originalContent, updatedContent, options, rulesDefined, rulesEvaluated, matchedRule, beforeFirstSeparator)
	{
	}

	internal PlainTextInjectionResult(InjectionEngineOptions options, int rulesDefined = 0, int rulesEvaluated = 0, Exception thrownException = null)
		: base(rulesDefined, rulesEvaluated, thrownException)
	{
	}
}
public static partial class PlainTextUtilities
{
	public static int GetIndexOfSeparator(string text)
	{
		ReadOnlySpan<char> span = text.AsSpan();
		return GetIndexOfSeparator(span);
	}

	public static bool NewLineBeforeMatchedContent(string content, int matchedIndex, int matchedLength)
	{
		ReadOnlySpan<char> span = content.AsSpan();
		return NewLineBeforeMatchedContent(span, matchedIndex, matchedLength);
	}

	/// <summary>
	/// Scans backwards from the character before the match. A CR or LF, or reaching the start of
	/// content, gives true, and any other non-whitespace character gives false. "Hi\n  --" with the
	/// match at 5 gives true; "Hi --" with the match at 3 gives false.
	/// </summary>
	public static bool NewLineBeforeMatchedContent(ReadOnlySpan<char> content, int matchedIndex, int matchedLength)
	{
		bool result = true;
		for (int i = matchedIndex - 1; i >= 0; i--)
		{
			char c = content[i];
			if (c == '\r' || c == '\n')
			{
				break;
			}
			if (!c.IsWhiteSpace())
			{
				result = false;
				break;
			}
		}
		return result;
	}

	public static bool NewLineAfterMatchedContent(string content, int matchedIndex, int matchedLength)
	{
		ReadOnlySpan<char> span = content.AsSpan();
		return NewLineAfterMatchedContent(span, matchedIndex, matchedLength);
	}

	/// <summary>
	/// Mirrors the backward check, scanning forward from the first character after the match; true
	/// at CR, LF or the end of content. "-- \r\nBob" with "--" at 0, length 2, passes one space,
	/// reaches '\r' and gives true; "-- Bob" gives false.
	/// </summary>
	public static bool NewLineAfterMatchedContent(ReadOnlySpan<char> content, int matchedIndex, int matchedLength)
	{
		bool result = true;
		for (int i = matchedIndex + matchedLength; i < content.Length; i++)
		{
			char c = content[i];
			if (c == '\r' || c == '\n')
			{
				break;
			}
			if (!c.IsWhiteSpace())
			{
				result = false;
				break;
			}
		}
		return result;
	}
}
public sealed class SignatureDefinition : ISignature
{
	private string? _name = null;

	/// <summary>
	/// Reading Name before it is set throws PropertyNotInitialisedException, and the setter rejects
	/// null, so an instance made with the parameterless constructor fails on first read until a
	/// name is assigned.
	/// </summary>
	[JsonProperty("name", Required = Required.Always, Order = 1)]
	public string Name
	{
		get
		{
			if (_name == null)
			{
				throw new PropertyNotInitialisedException("Name");
			}
			return _name;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException();
			}
			_name = value;
		}
	}

	/// <summary>
	/// DisallowNull with NullValueHandling.Ignore means a null value is left out when serialising,
	/// and an explicit null in the input JSON is rejected, though the property may be absent.
	/// </summary>
	[JsonProperty("html", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore, Order = 2)]
	public string? Html
	{
		get;
		set;
	}

	[JsonProperty("plainText", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore, Order = 3)]
	public string? PlainText
	{
		get;
		set;
	}

	[JsonProperty("imagesToEmbed", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore, Order = 4)]
	public ICollection<string?>? ImagesToEmbed
	{
		get;
		set;
	}

	/// <summary>
	/// Requires both HTML to embed into and at least one image URL.
	/// </summary>
	[JsonIgnore]
	public bool CanEmbedImages => Html != null && !ImagesToEmbed.IsNullOrEmpty();

	public SignatureDefinition()
	{
	}

	/// <summary>
	/// Reads basis.Name immediately, so a basis SignatureDefinition that has no name throws here.
	/// </summary>
	public SignatureDefinition(ISignature basis, IEnumerable<string>? imagesToEmbed = null)
		: this(basis.Name, basis.Html, basis.PlainText, imagesToEmbed)
	{
	}

	public SignatureDefinition(string name, string? html, string? plainText, IEnumerable<string?>? imagesToEmbed = null)
	{
		Name = name;
		Html = html;
		PlainText = plainText;
		// An empty sequence leaves ImagesToEmbed null, just like a null argument, so the property
		// is then omitted from JSON; otherwise the URLs are copied into a new list.
		if (!imagesToEmbed.IsNullOrEmpty())
		{
			ImagesToEmbed = new List<string>(imagesToEmbed);
		}
	}

	/// <summary>
	/// Returns this very instance rather than a copy, so changes made through the result affect
	/// this object.
	/// </summary>
	public SignatureDefinition ToSignatureDefinition()
	{
		return this;
	}
}
public class SignatureWithEmbeddedImages : ISignature
{
	public string Name
	{
		get;
	}

	public string Html
	{
		get;
	}

	public string? PlainText
	{
		get;
	}

	public EmbeddedImageCollection? Images
	{
		get;
	}

	[MemberNotNullWhen(true, "Images")]
	public bool HasEmbeddedImages
	{
		[MemberNotNullWhen(true, "Images")]
		get
		{
			return !Images.IsNullOrEmptyGeneric();
		}
	}

	private SignatureDefinition? _converted = null;

	internal SignatureWithEmbeddedImages(string name, string html, string plainText, EmbeddedImageCollection images)
	{
		Name = name;
		Html = html;
		PlainText = plainText;
		Images = images;
	}

	/// <summary>
	/// Converts once and caches the result, so later calls return the same SignatureDefinition. The
	/// image URLs keep the order of Images, and the constructor copies them into a list, so the
	/// lazy Select is evaluated at conversion time.
	/// </summary>
	public SignatureDefinition ToSignatureDefinition()
	{
		if (_converted == null)
		{
			if (HasEmbeddedImages)
			{
				IEnumerable<string> imagesToEmbed = Images.Select((EmbeddedImage i) => i.Url);
				_converted = new SignatureDefinition(this, imagesToEmbed);
			}
			else
			{
				_converted = new SignatureDefinition(this, null);
			}
		}
		return _converted;
	}
}
public class SourceNotValidForInjectionException : Exception
{
	public EmailBodySourceBase BodySource
	{
		get;
	}

	public SourceNotValidForInjectionException(string message, EmailBodySourceBase source)
		: base(message)
	{
		BodySource = source;
	}
}
/// <summary>
/// Each value is a separate bit, so options combine with | and None means no option is set.
/// </summary>
[Flags]
public enum ExtractBodyContentOptions
{
	None = 0,
	EnsureFullyEncoded = 1,
	PreserveNonBreakingSpaces = 2,
	FullyWriteSelfClosingTags = 4,
	RemoveCharacerSetMetaTags = 8,
	VerifyNoMetaTags = 0x10,
	ReturnOriginalOnFailure = 0x20
}
public interface IEmailContent
{
	bool HasHtmlContent
	{
		get;
	}

	bool HasPlainTextContent
	{
		get;
	}

	bool IsDigitallySigned
	{
		get;
	}

	bool HasRtfContent
	{
		get;
	}
}
/// <summary>
/// The plain-text engine calls PreProcess and then BuildRules on each processor before any rule
/// runs. PostProcess is called for every processor only after a rule matches, and before the
/// content is rendered. A null from BuildRules keeps the current rule list.
/// </summary>
public interface IEmailContentProcessor
{
	void PreProcess(EmailContentTransformationEngine transformer, InjectionEngineOptions options, OperationBase parentOperation);

	IReadOnlyList<IInjectionRule>? BuildRules(EmailBodySourceBase source, InjectionEngineOptions options, OperationBase parentOperation);

	void PostProcess(EmailContentTransformationEngine transformer, IInjectionRule matchedRule, InjectionEngineOptions options, OperationBase parentOperation);
}
public interface IEmailHtmlContent : IEmailContent
{
	EmailHtmlBodySource? Source
	{
		get;
	}
}
public interface IEmailPlainTextContent : IEmailContent
{
	EmailPlainTextBodySource? Source
	{
		get;
	}
}
public interface IEmbeddedImageLoader
{
	ImageData? GetImageData(string url, OperationBase parentOperation);

	string BuildNextFileName(string url, string extension, int count);

	string BuildContentIdentitifer(string url, string fileName);
}
public interface IInjectionRule
{
	string Name
	{
		get;
	}

	/// <summary>
	/// The engine treats a null return as "rule does not apply" and moves on to the next rule,
	/// while a non-null transformation ends rule evaluation.
	/// </summary>
	EmailContentTransformation? TryApplyTo(EmailBodySourceBase source, string contentToInject, InjectionEngineOptions options, OperationBase parentOperation);
}
public interface ISignature
{
	string Name
	{
		get;
	}

	string Html
	{
		get;
	}

	string? PlainText
	{
		get;
	}

	SignatureDefinition ToSignatureDefinition();
}
public interface ISignatureLoader
{
	string Domain
	{
		get;
	}

	Task<ISignature> LoadForAsync(string from, OperationBase parentOperation);

	ISignature LoadFor(string from, OperationBase parentOperation);
}
public static class InjectionConstants
{
	public const string EMAIL_SIGNATURE_MANAGER_SIGNATURE_ELEMENT_IDENTIFIER = "email-signature-manager-signature";

	public const string SIGNATURE_365_SIGNATURE_ELEMENT_IDENTIFIER = "signature-365-signature";

	public const string SIGNATURE_365_X_SIGNATURE_ELEMENT_IDENTIFIER = "x-signature-365-signature";

	public const string SIGNATURE_365_X_SIGNATURE_ELEMENT_IDENTIFIER_WITH_UNDERSCORE = "x_signature-365-signature";

	public const string MICROSOFT_MOBILE_SIGNATURE_DIV_ELEMENT_IDENTIFIER = "ms-outlook-mobile-signature";

	public const string SIGNATURE_365_FIXED_PLACEHOLDER_ONE = "{{Signature365Signature}}";

	public const string SIGNATURE_365_FIXED_PLACEHOLDER_TWO = "[[Signature365Signature]]";

	public const string NO_SIGNATURE_FIXED_PLACEHOLDER_ONE = "{{NoSignature}}";

	public const string NO_SIGNATURE_FIXED_PLACEHOLDER_TWO = "[[NoSignature]]";
}
/// <summary>
/// Normal and Default share their values with MatchAndReplaceText and BestLocation, so they compare
/// equal and cannot appear as separate cases in one switch.
/// </summary>
public enum InjectionMethod
{
	[SerialisableEnum("CustomRule", null, false)]
	CustomRule,
	[SerialisableEnum("ReplaceText", null, false)]
	MatchAndReplaceText,
	[SerialisableEnum("BestLocation", null, false)]
	BestLocation,
	/// <summary>
	/// Names used by part 013 (older engine).
	/// </summary>
	Normal = MatchAndReplaceText,
	Default = BestLocation
}
public interface IUserDefinedInjectionRule
{
	string Name
	{
		get;
		set;
	}

	InjectionMethod Method
	{
		get;
		set;
	}

	bool Active
	{
		get;
		set;
	}

	bool ApplyToHtml
	{
		get;
		set;
	}

	bool ApplyToPlainText
	{
		get;
		set;
	}

	string TextToReplace
	{
		get;
		set;
	}

	bool CheckNewLinePrefix
	{
		get;
		set;
	}

	bool CheckNewLineSuffix
	{
		get;
		set;
	}

	bool DirectReplacement
	{
		get;
		set;
	}

	bool AnywhereInMessage
	{
		get;
		set;
	}

	string DoNotAddIfMessageContains
	{
		get;
		set;
	}

	bool IsCaseSensitive
	{
		get;
		set;
	}
}
/// <summary>
/// Signature365Default is 0x3F, which is 1+2+4+8+0x10+0x20: every bit from
/// DefaultStandardReplacement through FixedPlaceholders. Normal and DirectReplacement are aliases
/// of the first two bits.
/// </summary>
[Flags]
public enum BuildStandardRulesOptions
{
	DefaultStandardReplacement = 1,
	DefaultDirectReplacement = 2,
	ExtendedStandardReplacement = 4,
	ExtendedDirectReplacement = 8,
	BestLocation = 0x10,
	FixedPlaceholders = 0x20,
	Signature365Default = 0x3F,
	None = 0,
	/// <summary>
	/// Names used by part 013 (older engine).
	/// </summary>
	Normal = DefaultStandardReplacement,
	DirectReplacement = DefaultDirectReplacement
}
public partial class TextChecksumGenerator : IDisposableWithState, IDisposable
{
	/// <summary>
	/// Holds the capacity in bytes; the constructor doubles the character count because each UTF-16
	/// char takes two bytes.
	/// </summary>
	private readonly int _sampleSize;

	/// <summary>
	/// Rented from ArrayPool, so it may be longer than _sampleSize; only the first _index bytes are
	/// meaningful and hashed. The buffer goes back to the pool on Dispose.
	/// </summary>
	private readonly byte[] _buffer;

	private int _index = 0;

	private bool _isDisposed = false;

	bool IDisposableWithState.IsDisposed => _isDisposed;

	public bool IsFull => _index >= _sampleSize;

	public TextChecksumGenerator(int sampleSize)
	{
		_sampleSize = sampleSize * 2;
		_buffer = ArrayPool<byte>.Shared.Rent(_sampleSize);
	}

	/// <summary>
	/// Copies words without their whitespace, so "a b" and "ab" fill the buffer identically, and
	/// scanning stops once the sample is full. A final word with no trailing whitespace is added
	/// after the loop.
	/// </summary>
	private void Add(ReadOnlySpan<char> content)
	{
		int startIndex = 0;
		int wordLength = 0;
		for (int i = 0; i < content.Length && !IsFull; i++)
		{
			if (!content[i].IsWhiteSpace())
			{
				wordLength++;
				continue;
			}
			if (wordLength != 0)
			{
				AddToBuffer(content, startIndex, wordLength);
			}
			startIndex = i + 1;
			wordLength = 0;
		}
		if (wordLength != 0)
		{
			AddToBuffer(content, startIndex, wordLength);
		}
	}

	/// <summary>
	/// Cuts the last word to fit the remaining room. With sampleSize 3 there are 6 bytes: "ab cd"
	/// adds "ab" as 4 bytes, then "cd" is cut to 2 bytes, so the sample holds "abc" and IsFull
	/// becomes true. MemoryMarshal.AsBytes copies the chars in the machine's byte order.
	/// </summary>
	private void AddToBuffer(ReadOnlySpan<char> content, int startIndex, int lengthToAdd)
	{
		int bytesToAdd = lengthToAdd * 2;
		if (_index + bytesToAdd > _sampleSize)
		{
			bytesToAdd = _sampleSize - _index;
		}
		ReadOnlySpan<char> chars = content.Slice(startIndex, bytesToAdd / 2);
		ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(chars);
		Span<byte> destination = new Span<byte>(_buffer, _index, bytesToAdd);
		bytes.CopyTo(destination);
		_index += bytesToAdd;
	}

	/// <summary>
	/// Returns the 64-byte SHA-512 of the collected bytes, or null when nothing was collected, such
	/// as for empty or all-whitespace text. The disposal guard comes first because after Dispose
	/// the buffer belongs to the pool again.
	/// </summary>
	public byte[]? GenerateChecksum()
	{
		Guard.NotDisposed(this);
		if (_index > 0)
		{
			using (SHA512 sha = SHA512.Create())
			{
				return sha.ComputeHash(_buffer, 0, _index);
			}
		}
		return null;
	}

	/// <summary>
	/// A non-positive sampleSize gives null without renting a buffer, and the using block returns
	/// the buffer even if hashing throws.
	/// </summary>
	public static byte[]? GenerateFor(string text, int sampleSize)
	{
		if (sampleSize > 0)
		{
			using (TextChecksumGenerator generator = new TextChecksumGenerator(sampleSize))
			{
				return generator.Add(text).GenerateChecksum();
			}
		}
		return null;
	}

	public void Dispose()
	{
		GC.SuppressFinalize(this);
		Dispose(finalised: false);
	}

	/// <summary>
	/// The _isDisposed flag makes repeated Dispose calls return the buffer to the pool only once.
	/// </summary>
	private void Dispose(bool finalised)
	{
		if (!_isDisposed)
		{
			ArrayPool<byte>.Shared.Return(_buffer);
			_isDisposed = true;
		}
	}
}
