/*
 * Looks up an attribute by name and returns its value, or null when the collection or the
 * attribute is absent.
 */
namespace HtmlAgilityPack;

internal static class HtmlAttributeCollectionExtensions
{
	internal static string? GetValue(this HtmlAttributeCollection? attributes, string name)
	{
		string? value = null;
		if (attributes != null)
		{
			HtmlAttribute? attribute = attributes[name];
			if (attribute != null)
			{
				value = attribute.Value;
			}
		}
		return value;
	}
}
