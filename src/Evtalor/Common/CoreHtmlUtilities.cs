using System;
using System.Net;


namespace Evtalor.Common
{
	/// <summary>
	/// Provides general support for encoding and decoding HTML text and URLs. In most cases encapsulates calls to <see cref="WebUtility"/>.
	/// </summary>

	public static class CoreHtmlUtilities
	{

		private static readonly String SpaceFromChar160 = new String((Char)160, 1);

		/// <summary>
		/// WARNING: This method is not fully resolved and may produce inaccurate results.
		/// Calculates the total count of DOM elements described in the specified <paramref name="html"/> fragment.
		/// </summary>
		public static UInt64 CalculateElementCount(String html)
		{
			UInt64 startElementTally = 0;
			UInt64 fullElementTally = 0;

			for (int index = 0; index < html.Length; index++) {
				var current = html[index];
				if (current == '<') {
					var isFullElement = false;
					for (int offsetIndex = index + 1; offsetIndex < html.Length; offsetIndex++) {
						var nextChar = html[offsetIndex];
						if (nextChar == '/') {
							if (isFullElement) {
								fullElementTally++;
							}
							break;
						}
						else if (nextChar == '>') {
							startElementTally++;
							break;
						}
						isFullElement = true;
					}
				}
			}

			return startElementTally + fullElementTally;
		}

		public static String EncodeHtmlFragment(String fragment, Boolean encodeNewLines = false, Boolean preserveNonBreakingSpaces = false)
		{
			/*
			 * Encode a HTML fragment, converting any non-breaking space characters to "&#160;". ...
			 */
			var result = fragment;

			if (!result.IsNullOrEmpty()) {
				result = WebUtility.HtmlEncode(fragment);

				if (preserveNonBreakingSpaces) {
					result = result.Replace("&#160;", "&nbsp;");
				}

				if (encodeNewLines) {
					result = result.Replace(Environment.NewLine, "<br>");
				}
			}

			return result;
		}

		public static String DecodeHtmlFragment(String fragment, Boolean decodeNewLines = false, Boolean preserveNonBreakingSpaces = false)
		{
			var result = fragment;

			if (!result.IsNullOrEmpty()) {
				result = WebUtility.HtmlDecode(fragment);

				if (!preserveNonBreakingSpaces) {
					result = result.Replace(SpaceFromChar160, @" ");
				}

				if (decodeNewLines) {
					result = result.Replace("<br>", Environment.NewLine).Replace("<br />", Environment.NewLine);
				}
			}

			return result;
		}

		public static String DecodeUrl(String url, Boolean decodeHtml)
		{
			var result = url;
			if (!result.IsNullOrEmpty()) {
				result = Uri.UnescapeDataString(result);

				if (decodeHtml) {
					result = DecodeHtmlFragment(result);
				}
			}
			return result;
		}

	}

}
