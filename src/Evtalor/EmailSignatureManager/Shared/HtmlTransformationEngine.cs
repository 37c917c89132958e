/*
 * Loads an HTML string with HtmlAgilityPack, applies the cleanup steps selected in an
 * HtmlTransformationEngineOptions instance, and returns the rewritten markup. The input is checked
 * and stored at construction, so one engine can run Transform with different options and each run
 * parses the original text again. Parser settings are applied first, then the node
 * transformations, then the Word-specific cleanup, and the work runs inside a ParserOperation tied
 * to the caller's operation. Depending on HandleExceptions, a failure either reaches the caller or
 * is recorded and turns into a null result.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using ExCSS;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Parsing;


namespace Evtalor.EmailSignatureManager.Shared
{
    public class HtmlTransformationEngine
    {
        /// <summary>
        /// Raw input markup. It is never modified, so repeated Transform calls start from the same
        /// text.
        /// </summary>
        private readonly String _original;

        public HtmlTransformationEngine(string html)
        {
            // A null, empty or whitespace-only string is rejected here, so Transform never loads
            // an empty document.
            Guard.NotNullEmptyOrWhitespace("html", html);
            _original = html;
        }

        public string Transform(HtmlTransformationEngineOptions options, OperationBase parentOperation)
        {
            Guard.NotNull("options", options);

            // Stays null when an exception is caught and handled, so callers must treat null as a
            // failed transform.
            string rtn = null;
            using (ParserOperation operation = new ParserOperation(
                "HtmlTransformationEngine",
                "Transform",
                parentOperation))
            {
                try
                {
                    // Tag case and nested-tag fixing are configured before loading so they govern
                    // how the document is parsed and written out.
                    HtmlDocument document = new HtmlDocument();
                    document.OptionFixNestedTags = options.FixNestedTags;
                    // With original case and upper case both off, HtmlAgilityPack writes tag and
                    // attribute names in lower case.
                    document.OptionOutputOriginalCase = (options.LowerCaseTags == false);
                    document.OptionOutputUpperCase = false;
                    document.LoadHtml(_original);

                    document.DocumentNode.ChildNodes.ApplyTransformations(options);
                    // Word section divs are removed after the general transformations, then the
                    // Word CSS is rewritten.
                    if (options.RemoveWordHtml)
                    {
                        document.RemoveWordSectionDivs();
                        document.UpdateWordCss(options.CustomCssFormatter);
                    }

                    rtn = document.DocumentNode.OuterHtml;
                }
                catch (Exception ex) when (options.HandleExceptions)
                {
                    // This runs only when HandleExceptions is true; otherwise the filter does not
                    // match and the exception propagates out of Transform.
                    operation.HandleException(ex, "An unexpected exception occurred transforming the HTML");
                }
            }

            return rtn;
        }

        internal static StylesheetParser BuildStylesheetParser(bool preserveComments = false)
        {
            // Only the sixth argument varies, taken from preserveComments; every other flag is
            // fixed for all callers.
            StylesheetParser parser = new StylesheetParser(true, true, true, true, true, preserveComments, false);
            return parser;
        }
    }
}
