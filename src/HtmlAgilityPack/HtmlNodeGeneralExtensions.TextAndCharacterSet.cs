using Evtalor.Common.Signatures.Injection;
using System;
using System.Linq;

namespace HtmlAgilityPack;

public static partial class HtmlNodeGeneralExtensions
{
	/// <summary>
	/// Null for nodes that are not text (and for empty text when wasEmptyNodeNull is set); otherwise true when the decoded
	/// text holds only whitespace (non-breaking spaces included).
	/// </summary>
	public static bool? IsWhiteSpaceTextNode(this HtmlNode? node, EmailHtmlBodySource? source = null, bool wasEmptyNodeNull = true)
	{
		if (node == null || node.NodeType != HtmlNodeType.Text)
		{
			return null;
		}
		string? text = node.GetDecodedText(source);
		if (string.IsNullOrEmpty(text))
		{
			return wasEmptyNodeNull ? null : true;
		}
		return text.All(c => c.IsWhiteSpace() || c == '\u00A0');
	}

	/// <summary>
	/// True for a value equal (ignoring case) to any of the given values.
	/// </summary>
	public static bool HasAttributeWithValue(this HtmlNode? node, string name, params string[] values)
	{
		string? value = node?.Attributes.GetValue(name);
		return value != null && values.Any(v => value.Equals(v, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// A &lt;meta charset="..."&gt; or &lt;meta http-equiv="Content-Type" content="...; charset=..."&gt; element.
	/// </summary>
	public static bool IsCharacterSetNode(this HtmlNode? node)
	{
		return node.IsElementNamed("meta") && node.GetCharacerSetName() != null;
	}

	/// <summary>
	/// The charset named by a meta element, or null.
	/// </summary>
	public static string? GetCharacerSetName(this HtmlNode node)
	{
		string? charset = node.Attributes.GetValue("charset");
		if (charset == null && node.HasAttributeWithValue("http-equiv", "Content-Type"))
		{
			string? content = node.Attributes.GetValue("content");
			int index = content?.IndexOf("charset=", StringComparison.OrdinalIgnoreCase) ?? -1;
			if (index != -1)
			{
				charset = content!.Substring(index + "charset=".Length).Split(';')[0];
			}
		}
		charset = charset?.Trim().Trim('"', '\'');
		return string.IsNullOrEmpty(charset) ? null : charset;
	}

	/// <summary>
	/// Writes the charset into the meta element; false when the node declares none, or already declares this one.
	/// </summary>
	public static bool SetCharacerSet(this HtmlNode node, string charsetName)
	{
		string? current = node.GetCharacerSetName();
		if (current == null || current.Equals(charsetName, StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}
		if (node.Attributes["charset"] != null)
		{
			node.SetAttributeValue("charset", charsetName);
		}
		else
		{
			string content = node.Attributes.GetValue("content")!;
			int start = content.IndexOf("charset=", StringComparison.OrdinalIgnoreCase) + "charset=".Length;
			int end = content.IndexOf(';', start);
			end = end == -1 ? content.Length : end;
			node.SetAttributeValue("content", content.Substring(0, start) + charsetName + content.Substring(end));
		}
		return true;
	}
}
