/*
 * Attribute checks that tolerate null: whether the owner is an element of a given name, and
 * whether the value equals or starts with a string, ignoring case. A null attribute, owner or
 * value always gives false.
 */
using System;

namespace HtmlAgilityPack;

public static class HtmlAttributeExtensions
{
	public static bool IsOwnedBy(this HtmlAttribute? attribute, string? nodeName)
	{
		if (attribute is { OwnerNode: { } ownerNode })
		{
			return ownerNode.IsElementNamed(nodeName);
		}
		return false;
	}

	public static bool ValueIs(this HtmlAttribute? attribute, string value)
	{
		if (attribute is { Value: { } attributeValue })
		{
			return attributeValue.Equals(value, StringComparison.OrdinalIgnoreCase);
		}
		return false;
	}

	public static bool ValueStartsWith(this HtmlAttribute? attribute, string startsWith)
	{
		if (attribute is { Value: { } attributeValue })
		{
			return attributeValue.StartsWith(startsWith, StringComparison.OrdinalIgnoreCase);
		}
		return false;
	}
}
