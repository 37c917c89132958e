namespace HtmlAgilityPack
{
    using Evtalor.Common.Signatures.Injection;
    using Evtalor.EmailSignatureManager.Shared;
    using Evtalor.EmailSignatureManager.Shared.Parsing;
    using ExCSS;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static partial class HtmlDocumentExtensions
    {
        /// <summary>
        /// Rewrites each style block in the form Word expects: rules for Mso classes that no element uses are dropped
        /// and properties Word does not support are removed from the rest.
        /// </summary>
        internal static void UpdateWordCss(this HtmlDocument document, IExtendedStyleFormatter formatter)
        {
            ICollection<string> inUse = document.DetermineInUseMsoClasses();
            List<HtmlNode> styleNodes = document.DocumentNode.Descendants().Where(n => n.IsElementNamed("style")).ToList();

            foreach (HtmlNode styleNode in styleNodes)
            {
                string css = styleNode.InnerHtml;
                formatter?.NotifyOriginalCss(css, true);

                Stylesheet sheet = HtmlTransformationEngine.BuildStylesheetParser(true).Parse(css);

                foreach (IStyleRule rule in sheet.StyleRules.ToList())
                {
                    ClassSelector selector = rule.GetClassSelector();
                    if (selector.SelectsMsoClass() && !inUse.Any(c => string.Equals(c, selector.Class, StringComparison.OrdinalIgnoreCase)))
                    {
                        sheet.RemoveChild(rule);
                        continue;
                    }

                    foreach (StyleDeclaration declaration in rule.GetStyleDeclarations())
                    {
                        declaration.RemoveUnsupportedProperties();
                    }
                }

                styleNode.InnerHtml = formatter != null ? sheet.ToCss(formatter) : sheet.ToWordHtmlCss();
            }
        }
    }

    internal static partial class HtmlNodeExtensions
    {
        /// <summary>
        /// The document type declaration (kept by HtmlAgilityPack as a comment node).
        /// </summary>
        internal static bool IsDocTypeNode(this HtmlNode node)
        {
            return node.NodeType == HtmlNodeType.Comment &&
                ((HtmlCommentNode)node).Comment.TrimStart().StartsWith("<!DOCTYPE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A conditional comment as Word writes them: "&lt;!--[if …]&gt;…&lt;![endif]--&gt;" or a down-level
        /// "&lt;![if …]&gt;" / "&lt;![endif]&gt;" marker.
        /// </summary>
        internal static bool IsCommentWithIfStatement(this HtmlNode node)
        {
            if (node.NodeType != HtmlNodeType.Comment)
            {
                return false;
            }

            string comment = ((HtmlCommentNode)node).Comment.TrimStart();
            return comment.StartsWith("<!--[if", StringComparison.OrdinalIgnoreCase) ||
                comment.StartsWith("<![if", StringComparison.OrdinalIgnoreCase) ||
                comment.StartsWith("<![endif", StringComparison.OrdinalIgnoreCase);
        }
    }

    internal static class HtmlAttributeTransformationExtensions
    {
        /// <summary>
        /// Returns true when the attribute is to be removed (xmlns and lang, as asked); a style attribute is
        /// lower-cased and cleared of Word's own properties, as asked.
        /// </summary>
        internal static bool ApplyTransformations(this HtmlAttribute attribute, HtmlTransformationEngineOptions options)
        {
            string name = attribute.Name ?? string.Empty;

            if (options.RemoveXmlnsAttributes && (name.Equals("xmlns", StringComparison.OrdinalIgnoreCase) || name.StartsWith("xmlns:", StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            if (options.RemoveLangAttributes && name.Equals("lang", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (name.Equals("style", StringComparison.OrdinalIgnoreCase))
            {
                string style = attribute.Value;
                if (options.LowerCaseStyles)
                {
                    style = HtmlUtilities.ConvertStyleAttributeToLowerCase(style);
                }
                if (options.RemoveWordHtml)
                {
                    style = HtmlUtilities.RemoveWordHtmlProperties(style);
                }
                attribute.Value = style;
            }

            return false;
        }
    }
}
