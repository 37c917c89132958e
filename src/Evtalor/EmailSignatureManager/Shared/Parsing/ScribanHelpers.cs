/*
 * Escapes text for a double-quoted Scriban string: carriage return, line feed, tab, quote and
 * backslash become two-character escapes, so a"b\c becomes a\"b\\c. Null, empty and
 * whitespace-only input is returned as given.
 */
using System.Text;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	internal static class ScribanHelpers
	{
		internal static string Escape (string input)
		{
			if (string.IsNullOrWhiteSpace(input))
			{
				return input;
			}

			StringBuilder result = new StringBuilder(input.Length);
			for (int i = 0; i < input.Length; i++)
			{
				char ch = input[i];
				if (ch == '\r')
				{
					result.Append(@"\r");
				}
				else if (ch == '\n')
				{
					result.Append(@"\n");
				}
				else if (ch == '\t')
				{
					result.Append(@"\t");
				}
				else if (ch == '\"')
				{
					result.Append(@"\""");
				}
				else if (ch == '\\')
				{
					result.Append(@"\\");
				}
				else
				{
					result.Append(ch);
				}
			}

			return result.ToString();
		}
	}
}
