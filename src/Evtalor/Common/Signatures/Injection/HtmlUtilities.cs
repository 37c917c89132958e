using HtmlAgilityPack;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using static System.Net.Mime.MediaTypeNames;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Extensions on <see cref="HtmlNode"/> that assist the injection engine.
	/// </summary>
	public static partial class HtmlUtilities
	{
		/// <summary>
		/// Spells out literal Html tag names, to avoid typos
		/// </summary>
		public const string BODY_OPEN_TAG = "<body>";
		/// <summary>
		/// Spells out literal Html tag names, to avoid typos
		/// </summary>
		public const string BODY_CLOSE_TAG = "</body>";
		/// <summary>
		/// Spells out literal Html tag names, to avoid typos
		/// </summary>
		public const string HTML_OPEN_TAG = "<html>";
		/// <summary>
		/// Spells out literal Html tag names, to avoid typos
		/// </summary>
		public const string HTML_CLOSE_TAG = "</html>";
		internal static bool NodeNameMatches(string name, string candidate)
		{
			// The name must be at least as long as the candidate. Matching runs backwards, so the
			// candidate must be a suffix of the name, ignoring case.
			if (!(candidate is null) && !(name.Length < candidate.Length))
			{
				int i = name.Length - 1;
				int j = candidate.Length - 1;
				while (i >= 0 && j >= 0)
				{
					var ni = char.ToLowerInvariant(name[i]);
					var nj = char.ToLowerInvariant(candidate[j]);
					if (ni == nj)
					{
						--i;
						--j;
					}
					else
					{
						break;
					}
				}
				if (j == -1)
				{
					// The match is exact or namespaced. For example, "o:p" matches "p" and "p"
					// matches "p", but "ap" does not match "p".
					return i == -1 || name[i] == ':';
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the input with all style property names lowercased
		/// </summary>
		public static string ConvertStyleAttributeToLowerCase(string style)
		{
			string result = null;
			var properties = SplitStyle(style);
			if (!properties.IsNullOrEmpty())
			{
				var buffer = new StringBuilder();
				foreach (var prop in properties)
				{
					// The separator goes before every property except the first, so the output has
					// no trailing "; ".
					buffer.AppendIfNotEmpty("; ");
					var colonIndex = prop.IndexOf(":");
					if (colonIndex != -1)
					{
						// Only the property name is lowercased; the value keeps its original
						// casing, with the whitespace around the colon normalized to ": ".
						var name = prop.Substring(0, colonIndex).ToLowerInvariant().TrimEnd();
						var remainder = prop.Substring(colonIndex + 1).TrimStart();
						buffer.Append(name);
						buffer.Append(": ");
						buffer.Append(remainder);
					}
					else
					{
						var containsName = prop.ToLowerInvariant();
						buffer.Append(containsName);
					}
				}
				if (buffer.Length > 0)
				{
					result = buffer.ToString();
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the input with MSO specific content removed
		/// </summary>
		/// <param name="style">The style attribute value</param>
		/// <returns>A new style value with all mso-* properties removed</returns>
		public static string RemoveWordHtmlProperties(string style)
		{
			string result = null;
			var properties = SplitStyle(style);
			if (!properties.IsNullOrEmpty())
			{
				var buffer = new StringBuilder();
				foreach (var prop in properties)
				{
					var propertyName = prop;
					var colonIndex = propertyName.IndexOf(":");
					if (colonIndex != -1)
					{
						propertyName = propertyName.Substring(0, colonIndex).TrimEnd();
					}
					// The property name alone, without its value, decides whether the whole
					// property is kept.
					var preserve = ShouldPreserveStyle(propertyName, null);
					if (preserve)
					{
						buffer.AppendIfNotEmpty("; ");
						buffer.Append(prop);
					}
				}
				if (buffer.Length > 0)
				{
					// If every property is removed, the result is null rather than an empty
					// string.
					result = buffer.ToString();
				}
			}
			return result;
		}
		/// <summary>
		/// Determines if the input parameter is a well-known Ms Word style
		/// </summary>
		public static bool IsMsoStyleName(string name)
		{
			return name != null && name.StartsWith("mso-", StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// Determines if the input parameter is a well-known Ms Word class name
		/// </summary>
		public static bool IsMsoClassName(string name)
		{
			// This matches any name starting with "mso" without a hyphen, which is looser than
			// IsMsoStyleName.
			return name != null && name.StartsWith("mso", StringComparison.OrdinalIgnoreCase);
		}

		static HtmlUtilities()
		{
			// The first use of HtmlUtilities switches the global HtmlAgilityPack setting, and the
			// returned restore object is discarded.
			_ = HtmlAgilityPackConfiguration.ConfigureForSignatureInjection();
		}
	}
}
