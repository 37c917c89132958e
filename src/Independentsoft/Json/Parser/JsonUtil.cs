/*
 * Escapes text for placement inside a JSON string literal. EncodeJson walks the input, asks
 * Replace for each character's escape sequence, and copies unescaped runs in bulk between escapes.
 * A null input throws on Length.
 */
using System.Linq;
using System.Text;

namespace Independentsoft.Json.Parser
{
    public static  class JsonUtil
    {

		private static char[] Quote = new char[] { '\\', '"' };

		private static char[] Backslash = new char[] { '\\', '\\' };
		
		private static char[] LineFeed = new char[] { '\\', 'n' };
		
		private static char[] CarriageReturn = new char[] { '\\', 'r' };

		private static char[] Tab = new char[] { '\\','t' };

		private static char[] Unicode2028 = new char[] { '\\','u','2','0','2', '8' };

		private static char[] Unicode2029 = new char[] { '\\', 'u', '2', '0', '2', '9' };

		private static char[] HexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };
		
		private const int ControlEnd = 31;

		public static string EncodeJson(string input)
		{
			int length = input.Length;
			StringBuilder stringBuilder = new StringBuilder(length);
			// runStart marks the start of the pending unescaped run, so for a"b the a is copied at
			// i=1, then the quote escape, and runStart becomes 2.
			int runStart = 0;
			for (int i = 0; i < length; i++)
			{
				char[] escape = Replace(input[i]);
				if (escape != null)
				{
					stringBuilder.Append(input, runStart, i - runStart);
					stringBuilder.Append(escape);
					runStart = i + 1;
				}
			}

			stringBuilder.Append(input, runStart, length - runStart);
			return stringBuilder.ToString();
		}

		private static char[] Replace(char ch)
		{
			// Characters above the backslash skip to the separator check, since every other
			// escaped character lies at or below it.
			if (ch <= '\\')
			{
				switch (ch)
				{
				case '\\':
					return Backslash;
				case '"':
					return Quote;
				}

				if (ch > (char)ControlEnd)
				{
					return null;
				}

				switch (ch)
				{
				case '\n':
					return LineFeed;
				case '\r':
					return CarriageReturn;
				case '\t':
					return Tab;
				default:
					return new char[6]
					{
						'\\',
						'u',
						'0',
						'0',
						HexDigits[(uint)(ch >> 4) & 0xFu],
						HexDigits[ch & 0xFu]
					};
				}
			}

			// Above the backslash, only U+2028 and U+2029 are escaped.
			if (ch < 8232 || ch > 8233)
			{
				return null;
			}

			if (ch == '\u2028')
			{
				return Unicode2028;
			}

			return Unicode2029;
		}
	}
}
