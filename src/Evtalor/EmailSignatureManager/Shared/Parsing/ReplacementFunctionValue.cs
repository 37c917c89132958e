using System;
using System.Collections.Generic;
using System.Text;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	/// <summary>
	/// One quoted value from a replace modifier: the value matched against the field, or the text
	/// put in its place.
	/// </summary>
	public class ReplacementFunctionValue
	{
		// fields...
		private readonly string _originalValue;
		/// <summary>
		/// Whether the value must be HTML-decoded before it is used for matching.
		/// </summary>
		private readonly bool _originalValueIsHtml;
		/// <summary>
		/// Set when the unescaped text held '*', '?' or '#', which makes the whole value a wildcard
		/// pattern.
		/// </summary>
		private readonly bool _containsWildcard;

		// constructors
		private ReplacementFunctionValue (StringBuilder value, bool valueIsHtml, bool containsWildcard)
		{
			// ignore any newlines or carriage returns in the value...
			this._originalValue = value.ToString().Replace("\r", string.Empty).Replace("\n", string.Empty);
			this._originalValueIsHtml = valueIsHtml;
			this._containsWildcard = containsWildcard;
		}

		// methods...
		public string Update (string value, ReplacementFunctionValue replaceWith, bool isCaseSensitive)
		{
			// Matching uses decoded text, while the replacement keeps the source text as it was
			// written.
			string originalValue = this.GetValueForMatch(true);
			string newValue = replaceWith.GetValueForReplacement();

			if ((originalValue == null) || (originalValue.Length == 0))
			{
				// An empty pattern would match at every index, so the value comes back unchanged.
				return value;	// nothing matches nothing!
			}

			string result = value;
			StringComparison comparisonType = (isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);

			if (_containsWildcard)
			{
				// A wildcard match replaces the whole value, never just the matched part.
				Wildcard wildcard = new Wildcard(originalValue, false, isCaseSensitive, false);
				if (wildcard.IsMatch(result))
				{
					// we can't provide a wildcard match on the new value, so it's going to be literal tokens only...
					result = newValue;
				}
			}
			else if (originalValue.StartsWith("^"))
			{
				// original value wants to look for a partial match at the END of the value being tested...
				string valueToFind = originalValue.Substring(1);
				// A leading '^' anchors the match at the end: with "^Ltd" and "Acme Ltd" the last
				// three characters change to the new value.
				if (result.EndsWith(valueToFind, comparisonType))
				{
					result = result.Substring(0, result.Length - valueToFind.Length) + newValue;
				}
			}
			else if (originalValue.EndsWith("^") && !originalValue.EndsWith(@"\^"))
			{
				// original value wants to look for a partial match at the START of the value being tested...
				string valueToFind = originalValue.Substring(0, originalValue.Length - 1);
				// A trailing '^' anchors the match at the start; an escaped "\^" is kept for the
				// literal branch below.
				if (result.StartsWith(valueToFind, comparisonType))
				{
					result = newValue + result.Substring(valueToFind.Length);
				}
			}
			else
			{
				// with newer Outlooks in signature resolution, we can no longer presume that the initial value is escaped for regex testing...
				if (originalValue.EndsWith(@"\^"))
				{
					// "\^" is unescaped to a plain '^', so "A\^" matches the literal text "A^".
					originalValue = originalValue.Substring(0, originalValue.Length - 2) + "^";
				}

				// if value may have multiple matches, repeat process until we can no longer find the original value...
				int index = result.IndexOf(originalValue, comparisonType);
				while (index != -1)
				{
					result = result.Substring(0, index) + newValue + result.Substring(index + originalValue.Length);
					// The search resumes after the inserted text, so a new value holding the old
					// one cannot loop forever.
					index = result.IndexOf(originalValue, index + newValue.Length, comparisonType);
				}
			}

			return result;
		}

		/// <summary>
		/// With the default of true, escaped wildcards come back as plain characters for literal
		/// matching.
		/// </summary>
		internal string GetValueForMatch (bool unescapeWildcardCharacters = true)
		{
			// the text returned here is used when looking for values within the signature to be replaced...
			string result = TemplateParser.DecodeText(_originalValue, _originalValueIsHtml, false);

			// if value contains wildcards, return as just text...
			if (_containsWildcard)
			{
				return result;
			}

			// if value doesn't contain wildcards, convert escaped wildcard characters to straight text...
			if (unescapeWildcardCharacters)
			{
				// "\*" becomes "*", so a value with no wildcard can still match a literal
				// asterisk.
				return result.Replace(@"\*", "*").Replace(@"\?", "?").Replace(@"\#", "#");
			}

			// ...otherwise, the caller is asking for raw escaped text...
			return result;
		}

		/// <summary>
		/// Kept undecoded so the replacement fits the HTML or text of the signature.
		/// </summary>
		internal string GetValueForReplacement ()
		{
			// the text returned here is used as replacement text in the signature, so has to be as close as possible
			// to the actual text in the source...
			return _originalValue;
		}

		// static methods...
		public static IList<ReplacementFunctionValue> BuildList (string source, bool sourceIsHtml)
		{
			// Text outside quotes is skipped, so "a","b" gives two values and the comma is
			// dropped.
			Guard.NotNull("source", source);

			List<ReplacementFunctionValue> result = new List<ReplacementFunctionValue>();
			StringBuilder currentValue = null;
			bool escapeNextCharacter = false;
			bool includesWildcards = false;

			for (int i = 0; i < source.Length; i++)
			{
				char ch = source[i];
				if (ch == '"')
				{
					if (currentValue == null)
					{
						// we're starting a new value...
						currentValue = new StringBuilder();
					}
					else if (escapeNextCharacter)
					{
						// this is just an escaped quote character, so append it to the current value...
						currentValue.Append('"');
						// A backslash-escaped quote is kept inside the value and does not close
						// it.
						escapeNextCharacter = false;
					}
					else
					{
						// we're finishing this value, so record it in the result...
						ReplacementFunctionValue newValue = new ReplacementFunctionValue(currentValue, sourceIsHtml, includesWildcards);
						result.Add(newValue);
						currentValue = null;
						// The wildcard flag is per value, so it is cleared before the next value
						// starts.
						includesWildcards = false;
					}
				}
				else if ((ch == @"\"[0]) && (!escapeNextCharacter))
				{
					// A backslash outside any quotes still marks the next character as escaped.
					escapeNextCharacter = true;
				}
				else if (currentValue != null)
				{
					if (escapeNextCharacter)
					{
						// we've previously seen this 'line continue' character, so we just need to append the next character to the output value...
						if (ch == 'r')
						{
							currentValue.Append('\r');
						}
						else if (ch == 'n')
						{
							currentValue.Append('\n');
						}
						else if (ch == 't')
						{
							currentValue.Append('\t');
						}
						else if (ch == '[')
						{
							// "\[" and "\]" stand for angle brackets, so tags can be written
							// inside an HTML-encoded modifier.
							currentValue.Append('<');
						}
						else if (ch == ']')
						{
							currentValue.Append('>');
						}
						else if (ch == '\\')
						{
							currentValue.Append('\\');
						}
						else
						{
							// Unknown escapes keep their backslash, so "\*" reaches
							// GetValueForMatch still escaped.
							currentValue.Append('\\');
							currentValue.Append(ch);
						}

						escapeNextCharacter = false;
					}
					else
					{
						// we're in the middle of a value, so just record the text...
						currentValue.Append(ch);
						// Escaped characters never reach this branch, so "\*" does not set the
						// wildcard flag.
						includesWildcards |= ((ch == '*') || (ch == '?') || (ch == '#'));
					}
				}
			}

			return result;
		}
	}
}
