/*
 * Holds the switches that HtmlTransformationEngine.Transform reads to decide which cleanup steps
 * run. Some settings act on the parser before the document is loaded (FixNestedTags,
 * LowerCaseTags), and the rest are applied afterwards.
 */
using Evtalor.EmailSignatureManager.Shared.Parsing;
namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>
    /// Every transformation is on by default, including exception handling. CustomCssFormatter
    /// defaults to null.
    /// </summary>
    public class HtmlTransformationEngineOptions
    {
        public HtmlTransformationEngineOptions()
        {
            RemoveDocType = true;
            RemoveMetaTags = true;
            RemoveLinkTags = true;
            RemoveXmlnsAttributes = true;
            RemoveLangAttributes = true;
            LowerCaseTags = true;
            LowerCaseStyles = true;
            ConvertStrong = true;
            ConvertEm = true;
            RemoveWordHtml = true;
            CustomCssFormatter = null;
            FixNestedTags = true;
            ConvertFontSizeToSpanStyle = true;
            HandleExceptions = true;
        }

        public bool RemoveDocType { get; set; }

        public bool RemoveMetaTags { get; set; }

        public bool RemoveLinkTags { get; set; }

        public bool RemoveXmlnsAttributes { get; set; }

        public bool RemoveLangAttributes { get; set; }

        /// <summary>
        /// Transform negates this into HtmlAgilityPack's OptionOutputOriginalCase, so false keeps
        /// tag names in their source case.
        /// </summary>
        public bool LowerCaseTags { get; set; }

        public bool LowerCaseStyles { get; set; }

        public bool ConvertStrong { get; set; }

        public bool ConvertEm { get; set; }

        public bool RemoveWordHtml { get; set; }

        /// <summary>
        /// Transform uses this only when RemoveWordHtml is true, passing it to the Word CSS
        /// rewrite.
        /// </summary>
        public IExtendedStyleFormatter CustomCssFormatter { get; set; }

        /// <summary>
        /// Applied to the HtmlDocument before LoadHtml, so changing it has no effect on a document
        /// that is already loaded.
        /// </summary>
        public bool FixNestedTags { get; set; }

        public bool ConvertFontSizeToSpanStyle { get; set; }

        /// <summary>
        /// When true, Transform catches any exception and returns null; when false, the exception
        /// reaches the caller.
        /// </summary>
        public bool HandleExceptions { get; set; }
    }
}
