using System;
using System.Linq;
using HtmlAgilityPack;

namespace Evtalor.Common.Signatures.Injection
{
    public partial class EmailHtmlBodySource
    {
        /// <summary>
        /// Ids of the elements that Outlook on the web and Outlook for mobile put before a quoted earlier message.
        /// </summary>
        private static readonly string[] SeparatorElementIdentifiers = { "divRplyFwdMsg", "appendonsend" };

        /// <summary>
        /// Class names of the quoted-message containers of other clients (Gmail, Yahoo, Missive).
        /// </summary>
        private static readonly string[] SeparatorClassNames = { "gmail_quote", "yahoo_quoted", "missive_quote" };

        /// <summary>
        /// Decides whether the node opens a quoted earlier message and records it (the first one found becomes
        /// <see cref="FirstSeparator"/>): the reply/forward header elements of Outlook, quoted blocks (blockquote per
        /// <see cref="HtmlParseOptions.BlockQuoteHandling"/>), the bordered "From:" header of Outlook for Windows, and
        /// "-----Original Message-----" text.
        /// </summary>
        private bool DetermineIsSeparator(HtmlNode node)
        {
            var isSeparator = false;
            if (node.IsInBodyNode() != false)
            {
                if (node.NodeType == HtmlNodeType.Element)
                {
                    if (node.HasAttributeWithValue("id", SeparatorElementIdentifiers))
                    {
                        isSeparator = true;
                    }
                    else if (node.IsDivElement() && SeparatorClassNames.Any(node.HasClass))
                    {
                        isSeparator = true;
                    }
                    else if (node.IsBlockQuoteElement())
                    {
                        isSeparator = _options.BlockQuoteHandling == BlockQuoteSeparatorHandling.Normal;
                    }
                    else if (node.IsDivElement() && IsBorderedFromHeader(node))
                    {
                        isSeparator = true;
                    }
                }
                else if (node.NodeType == HtmlNodeType.Text)
                {
                    var text = GetNodeDecodedText(node);
                    isSeparator = text != null && PlainTextUtilities.GetIndexOfSeparator(text.Trim()) == 0 && text.Contains("-----");
                }
            }
            MarkAsSeparator(node, isSeparator);
            return isSeparator;
        }

        /// <summary>
        /// Outlook for Windows: &lt;div style="border:none;border-top:solid #E1E1E1 1.0pt;..."&gt; whose text begins "From:".
        /// </summary>
        private bool IsBorderedFromHeader(HtmlNode node)
        {
            var style = node.GetAttributeValue("style", string.Empty).Replace(" ", string.Empty);
            if (style.IndexOf("border-top:solid", StringComparison.OrdinalIgnoreCase) == -1)
            {
                return false;
            }
            var firstText = GetDescendants(node)
                .Select(GetNodeDecodedText)
                .FirstOrDefault(t => !string.IsNullOrWhiteSpace(t));
            return firstText != null && firstText.TrimStart().StartsWith("From:", StringComparison.OrdinalIgnoreCase);
        }
    }
}
