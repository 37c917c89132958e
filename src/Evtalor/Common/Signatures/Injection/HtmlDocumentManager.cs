/*
 * Holds the parsed document, the source HTML and the parse errors, all fixed at construction.
 * BuildFor checks its arguments and is the only way to build one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Parses an e-mail body with HtmlAgilityPack under the given parse options.
	/// </summary>
	internal class HtmlDocumentManager
	{
		private readonly HtmlDocument _document;

		private HtmlDocumentManager(string html, HtmlParseOptions options)
		{
			Html = html;
			Options = options;
			_document = new HtmlDocument();
			if (options.MaximumNestedChildNodes.HasValue)
			{
				_document.OptionMaxNestedChildNodes = options.MaximumNestedChildNodes.Value;
			}
			// The filter wraps only an exception of the exact base Exception type, and only when a
			// limit was set; every other exception passes through unchanged.
			try
			{
				_document.LoadHtml(html);
			}
			catch (Exception ex) when (options.MaximumNestedChildNodes.HasValue && ex.GetType() == typeof(Exception))
			{
				// HtmlAgilityPack (1.12.4) throws a plain Exception when OptionMaxNestedChildNodes is exceeded.
				throw new MaximumNestedChildNodesExceededException(options, ex);
			}
			// ParseErrors may be null, so the errors are copied into a list that is empty in that
			// case.
			Errors = (_document.ParseErrors ?? Enumerable.Empty<HtmlParseError>()).ToList();
		}

		public string Html { get; }

		public HtmlParseOptions Options { get; }

		public IReadOnlyList<HtmlParseError> Errors { get; }

		public HtmlNode GetRootNode() => _document.DocumentNode;

		public static HtmlDocumentManager BuildFor(string html, HtmlParseOptions options)
		{
			Guard.NotNull(nameof(html), html);
			Guard.NotNull(nameof(options), options);
			return new HtmlDocumentManager(html, options);
		}
	}
}
