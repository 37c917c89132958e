namespace ExCSS
{
    using Evtalor.EmailSignatureManager.Shared.Parsing;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    internal static class StylesheetExtensions
    {
        /// <summary>
        /// This function normalizes the css output text to whitespace that Microsoft Word expects to process.
        /// </summary>
        /// <param name="stylesheet">The stylesheet to convert into Word compatible whitespace and text.</param>
        /// <returns>Returns the Word compatible text/white space.</returns>
        internal static string ToWordHtmlCss(this Stylesheet stylesheet)
        {
            // A formatter with no argument gives the default Word whitespace layout.
            var formatter = new WordHtmlCssFormatter(null);

            return stylesheet.ToWordHtmlCss(formatter);
        }

        /// <summary>
        /// This function normalizes the css output text to whitespace that Microsoft Word expects to process.
        /// </summary>
        /// <param name="stylesheet">The stylesheet to convert into Word compatible whitespace and text.</param>
        /// <param name="formatter">The formatter used to produce the output.</param>
        /// <returns>Returns the Word compatible text/white space.</returns>
        internal static string ToWordHtmlCss(this Stylesheet stylesheet, WordHtmlCssFormatter formatter)
        {
            return formatter.Sheet(stylesheet.Children);
        }
    }

    internal static class IStyleFormatterExtensions
    {
        /// <summary>
        /// The first flag tells whether the first element is written without a leading separator.
        /// Pass false when continuing a list already in sb.
        /// </summary>
        internal static void WriteJoined(this IStyleFormatter formatter, StringBuilder sb, IEnumerable<IStyleFormattable> elements, string separator, bool first)
        {
            // The writer wraps the caller's StringBuilder, so output goes straight into sb;
            // disposing it leaves sb intact.
            using (var sc = new StringWriter(sb))
            {
                foreach (var element in elements)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sc.Write(separator);
                    }

                    element.ToCss(sc, formatter);
                }
            }
        }
    }
}
