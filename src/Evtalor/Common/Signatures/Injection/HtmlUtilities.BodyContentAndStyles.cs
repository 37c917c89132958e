using HtmlAgilityPack;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Evtalor.Common.Signatures.Injection
{
	public static partial class HtmlUtilities
	{
		/// <summary>
		/// CSS keywords for the legacy font sizes 1 to 7.
		/// </summary>
		private static readonly string[] FontSizeKeywords = { "x-small", "small", "medium", "large", "x-large", "xx-large", "xxx-large" };

		/// <summary>
		/// Gets the content of the &lt;body&gt; element (or the whole fragment when there is none), treated per the options.
		/// </summary>
		/// <exception cref="BodyHtmlContainsMetaTagsException">With <see cref="ExtractBodyContentOptions.VerifyNoMetaTags"/>, if the content holds a &lt;meta&gt; tag</exception>
		public static ExtractBodyContentResult ExtractBodyContentHtml(string html, ExtractBodyContentOptions options, OperationBase? parentOperation)
		{
			Guard.NotNull(nameof(html), html);
			using (var operation = new InjectionOperation(nameof(HtmlUtilities), nameof(ExtractBodyContentHtml), parentOperation))
			{
				try
				{
					var document = new HtmlDocument();
					document.LoadHtml(html);
					document.OptionWriteEmptyNodes = options.HasFlag(ExtractBodyContentOptions.FullyWriteSelfClosingTags);

					var headDefinesStyles = document.ContainsStylesInHead();
					var body = document.DocumentNode.Descendants().FirstOrDefault(n => n.IsBodyElement());
					var container = body ?? document.DocumentNode;
					var startIndex = body is null ? 0 : body.InnerStartIndex;
					var length = body is null ? html.Length : body.InnerLength;

					if (options.HasFlag(ExtractBodyContentOptions.RemoveCharacerSetMetaTags))
					{
						var removed = container.RemoveCharacterSetNodes();
						operation.Verbose("Removed {CharacterSetNodeCount} character set declarations", removed);
					}
					if (options.HasFlag(ExtractBodyContentOptions.VerifyNoMetaTags) && container.Descendants().Any(n => n.IsElementNamed("meta")))
					{
						throw new BodyHtmlContainsMetaTagsException();
					}
					if (options.HasFlag(ExtractBodyContentOptions.EnsureFullyEncoded))
					{
						container.EncodeText(options.HasFlag(ExtractBodyContentOptions.PreserveNonBreakingSpaces));
					}
					var content = body is null ? document.DocumentNode.OuterHtml : body.InnerHtml;
					return new ExtractBodyContentResult(content, startIndex, length, headDefinesStyles, body is not null, body?.HasAttributes == true);
				}
				catch (Exception ex) when (!(ex is BodyHtmlContainsMetaTagsException))
				{
					operation.HandleException(ex, "Unable to extract the body content");
					if (options.HasFlag(ExtractBodyContentOptions.ReturnOriginalOnFailure))
					{
						return new ExtractBodyContentResult(html, 0, html.Length, false, false, false);
					}
					return new ExtractBodyContentResult(null, -1, 0, false, false, false);
				}
			}
		}

		/// <summary>
		/// Splits a style attribute into its declarations, ignoring semicolons inside quotes or brackets (e.g. data URLs).
		/// </summary>
		public static IEnumerable<string> SplitStyle(string? style)
		{
			var result = new List<string>();
			if (!string.IsNullOrWhiteSpace(style))
			{
				var depth = 0;
				char? quote = null;
				var start = 0;
				for (var i = 0; i <= style.Length; i++)
				{
					var c = i < style.Length ? style[i] : ';';
					if (quote != null)
					{
						if (c == quote) quote = null;
					}
					else if (c == '"' || c == '\'') quote = c;
					else if (c == '(') depth++;
					else if (c == ')' && depth > 0) depth--;
					else if (c == ';' && depth == 0)
					{
						var property = style.Substring(start, Math.Min(i, style.Length) - start).Trim();
						if (property.Length != 0)
						{
							result.Add(property);
						}
						start = i + 1;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Microsoft Word (mso-*) properties are not kept, whatever the context (null for an inline style, e.g. "page" for a
		/// style sheet rule).
		/// </summary>
		public static bool ShouldPreserveStyle(string name, string? context)
		{
			return !string.IsNullOrWhiteSpace(name) && !IsMsoStyleName(name.Trim());
		}

		/// <summary>
		/// The encoding named by a charset, or null when the name is empty or unknown.
		/// </summary>
		public static Encoding? GetEncodingFromCharset(string? charset)
		{
			if (!string.IsNullOrWhiteSpace(charset))
			{
				try
				{
					return Encoding.GetEncoding(charset.Trim());
				}
				catch (ArgumentException)
				{
				}
			}
			return null;
		}

		/// <summary>
		/// Appends the body content of the second fragment to the first, before its closing body tag if it has one.
		/// </summary>
		public static string MergeFragments(string? first, string? second)
		{
			if (string.IsNullOrEmpty(first))
			{
				return second ?? string.Empty;
			}
			if (string.IsNullOrEmpty(second))
			{
				return first!;
			}
			var content = ExtractBodyContentHtml(second!, ExtractBodyContentOptions.ReturnOriginalOnFailure, null).BodyContent ?? second!;
			var index = first!.LastIndexOf(BODY_CLOSE_TAG, StringComparison.OrdinalIgnoreCase);
			return index == -1 ? first + content : first.Insert(index, content);
		}

		/// <summary>
		/// The CSS font-size for a legacy &lt;font size&gt; value ("1" to "7", or relative to 3 as "+1", "-2"), or null.
		/// </summary>
		public static string? ConvertFontSizeToCssEquivalent(string? size)
		{
			var value = size?.Trim();
			if (string.IsNullOrEmpty(value) || !int.TryParse(value!.TrimStart('+'), out var number))
			{
				return null;
			}
			if (value.StartsWith("+") || value.StartsWith("-"))
			{
				number += 3;
			}
			number = Math.Max(1, Math.Min(7, number));
			return FontSizeKeywords[number - 1];
		}
	}
}
