/*
 * Reports whether the first style element directly under head holds CSS. A style with no
 * attributes counts. One with attributes counts only if it has type text/css, and a missing head
 * style gives false.
 */
namespace HtmlAgilityPack;

internal static partial class HtmlDocumentExtensions
{
	internal static bool ContainsStylesInHead(this HtmlDocument? document)
	{
		bool hasStyles = false;
		if (document is { DocumentNode: { } documentNode })
		{
			HtmlNode? headStyleNode = documentNode.SelectSingleNode("//head/style");
			if (headStyleNode != null)
			{
				if (headStyleNode.HasAttributes)
				{
					hasStyles = headStyleNode.HasAttributeWithValue("type", "text/css");
				}
				else
				{
					hasStyles = true;
				}
			}
		}
		return hasStyles;
	}
}
