/*
 * Replaces brace-delimited tags in a signature template with resolved field values and handles
 * conditional command tags. The public Parse method runs the private one twice: the first pass
 * resolves field tags such as {FIRSTNAME} through the resolver, and the second re-scans that
 * result for command tags beginning with $ and hands them to a ConditionalStatementStack. Each
 * pass replaces _output, and Emit is the only method that writes to it; fragments also call Emit.
 * Set the resolver and post-processor through the chained With methods before calling Parse. Parse
 * exceptions are collected only when requested at construction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	/// <summary>
	///	Represents an instance of a signature field parser.
	/// </summary>
	/// <remarks>
	///	The template parser is responsible for finding field tags within the HTML text for a signature and 
	///	replacing them with the content resolved by fields that have been registered against the tags.
	///	<para>
	///	The behaviour of the parser is modified by the <see cref="ParseEngine"/> it has been told to work with
	///	and by the <see cref="IFieldValueResolver"/> and <see cref="IParserPostProcessor"/> instances it has
	///	access to during parsing.
	///	</para>
	/// </remarks>
	public class TemplateParser
	{
		// fields...
		private readonly ParseEngine _engine;
		private readonly string _definition;
		private readonly bool _definitionIsHtml;
		/// <summary>
		/// This is null unless recording was requested, and NotifyException and
		/// RecordParseExceptions treat null as "do not record".
		/// </summary>
		private readonly List<ParseException> _parseExceptions;
		private IFieldValueResolver _resolver;
		private IParserPostProcessor _postProcessor;
		/// <summary>
		/// A new builder is created at the start of each pass; before the first pass it is null,
		/// and Emit then discards output.
		/// </summary>
		private StringBuilder _output;

		// constructors...
		public TemplateParser (ParseEngine engine, string definition, bool definitionIsHtml, bool recordParseExceptions = false)
		{
			Guard.NotNullEmptyOrWhitespace("definition", definition);

			_engine = engine;
			_definition = definition;
			_definitionIsHtml = definitionIsHtml;

			if (recordParseExceptions)
			{
				_parseExceptions = new List<ParseException>();
			}
			else
			{
				_parseExceptions = null;
			}

			// when converting to Scriban, the classic fields are resolved by the converter...
			if (engine == ParseEngine.ConvertToScriban)
			{
				// A later WithResolver call replaces this converter.
				_resolver = new ClassicFieldConverter();
			}
		}

		static TemplateParser ()
		{
			// This static flag is shared by every parser, and ParserOperation checks it before
			// writing detail lines.
			DetailedLogging = false;
		}

		// methods...
		public TemplateParser WithResolver (IFieldValueResolver resolver)
		{
			// Returns this so calls chain, as in new
			// TemplateParser(...).WithResolver(r).WithPostProcessor(p).Parse(op).
			_resolver = resolver;
			return this;
		}

		public TemplateParser WithPostProcessor (IParserPostProcessor processor)
		{
			_postProcessor = processor;
			return this;
		}

		public ParsedTemplate Parse (OperationBase parentOperation)
		{
			using (ParserOperation operation = new ParserOperation("TemplateParser", "Parse", parentOperation))
			{
				if ((_engine == ParseEngine.Classic) || (_engine == ParseEngine.ConvertToScriban))
				{
					if (_parseExceptions != null)
					{
						// Clearing the list means a reused parser reports only this run's
						// exceptions; the same list instance is handed to ParsedTemplate.
						_parseExceptions.Clear();
					}

					// the first pass resolves the fields, the second pass handles the commands...
					Parse(_definition, false, operation);
					// The first pass's result must be read before the next call, which replaces
					// _output.
					string fieldsParsed = _output.ToString();
					Parse(fieldsParsed, true, operation);

					if (_postProcessor != null)
					{
						// The post-processor receives the builder itself, not a string copy.
						return new ParsedTemplate(_postProcessor.PostProcess(_output, operation), _definitionIsHtml, _resolver, _postProcessor, _parseExceptions);
					}

					return new ParsedTemplate(_output.ToString(), _definitionIsHtml, _resolver, null, _parseExceptions);
				}

				if (_engine == ParseEngine.Scriban)
				{
					// Any engine other than Classic, ConvertToScriban or Scriban reaches the
					// "Unknown" exception below.
					throw new ParseException("Parsing a Scriban template is not yet supported.", null, null);
				}

				throw new ParseException("Unknown parsing engine.", null, null);
			}
		}

		private void Parse (string template, bool parseCommands, ParserOperation parentOperation)
		{
			using (ParserOperation operation = new ParserOperation("TemplateParser", "Parse", parentOperation))
			{
				try
				{
					operation.ReportParseStarting(_engine, template, parseCommands);

					_output = new StringBuilder(template.Length);
					// A new stack is created for each pass, so conditional state never carries
					// over from the field pass.
					ConditionalStatementStack statementStack = new ConditionalStatementStack(this);

					// tags within the head of an HTML template are not parsed...
					int headEnd = -1;
					if (_definitionIsHtml)
					{
						// Tags that start before the first "</head>" are copied unchanged; for
						// plain-text templates headEnd stays -1.
						headEnd = template.IndexOf("</head>", StringComparison.InvariantCultureIgnoreCase);
					}

					int lastTagEnd = -1;
					int tagStart = template.IndexOf("{", StringComparison.OrdinalIgnoreCase);
					while (tagStart != -1)
					{
						// The tag ends at the first "}" after its "{". In "Hi {FIRSTNAME}!",
						// tagStart is 3 and tagEnd is 13, the tag is "{FIRSTNAME}", the fragment
						// is "Hi ", and the remainder is "!".
						int tagEnd = template.IndexOf("}", tagStart + 1);
						if (tagEnd == -1)
						{
							// After this break, the text following the last complete tag,
							// including this unmatched "{", is emitted below as the remainder; if
							// no tag was completed, the whole template is emitted.
							operation.Warning("Unbalance delimiters found in the template; unable to continue parsing");
							break;
						}

						// handle the text between the previous tag and this one...
						string fragment;
						if (lastTagEnd == -1)
						{
							fragment = template.Substring(0, tagStart);
						}
						else
						{
							fragment = template.Substring(lastTagEnd, tagStart - lastTagEnd);
						}

						operation.ReportParsedValue(fragment, "~");
						// Text between tags goes to the statement stack rather than straight to
						// Emit.
						statementStack.HandleFragment(fragment);

						string tag = template.Substring(tagStart, tagEnd - tagStart + 1);
						// A tag always has at least two characters, so tag[1] exists; for "{}" it
						// is "}", which is neither a command nor a double brace.
						char firstCharacter = tag[1];
						bool isCommand = (firstCharacter == '$');
						bool isDoubleBraced = (firstCharacter == '{');
						bool handled = false;

						if (isDoubleBraced && (_engine == ParseEngine.ConvertToScriban))
						{
							// the tag is already in Scriban syntax, so include its second closing brace and pass it through...
							if ((tagEnd + 1 < template.Length) && (template[tagEnd + 1] == '}'))
							{
								// For "{{ x }}" the first "}" gives "{{ x }", so one more
								// character is taken, and lastTagEnd below then skips past it.
								tag = template.Substring(tagStart, tag.Length + 1);
							}
							statementStack.HandleFragment(tag);
							handled = true;
							operation.ReportParsedValue(tag, "F:");
						}
						else if ((headEnd != -1) && (tagStart < headEnd))
						{
							Emit(tag, false);
							handled = true;
							operation.ReportParsedValue(tag, "~:");
						}
						else
						{
							operation.ReportParsedValue(tag, "#");

							// The braces are stripped, so "{$IF X}" gives "$IF X"; for commands
							// this is then HTML-decoded with line breaks removed.
							string tagContent = tag.Substring(1, tag.Length - 2);
							if (isCommand && parseCommands)
							{
								string command = DecodeText(tagContent, _definitionIsHtml, true);
								handled = statementStack.HandleCommand(command, operation);
								operation.ReportParsedValue(handled ? "Handled" : "NOT Handled", "C:");
							}
							else if (!isCommand && !parseCommands)
							{
								IResolvedFieldValue resolvedValue = GetResolvedFieldValue(tagContent, false, operation);
								if (_engine == ParseEngine.ConvertToScriban)
								{
									// In conversion, the converter's value is emitted unencoded
									// whether or not it was matched.
									Emit(resolvedValue.Value, false);
									handled = true;
									operation.ReportParsedValue(resolvedValue.Name + " => " + resolvedValue.Value, "F:");
								}
								else if (resolvedValue.WasMatched)
								{
									string value = resolvedValue.Value;
									// HTML-encoded in HTML templates unless the resolver disables
									// encoding; unmatched fields fall through and are left as
									// written.
									Emit(value, !resolvedValue.DisableEncoding);
									handled = true;

									string displayValue = (value != null) ? "'" + value + "'" : "<null>";
									operation.ReportParsedValue(resolvedValue.Name + " => " + displayValue, "F:");
								}
								else
								{
									operation.ReportParsedValue(resolvedValue.Name + " => NOT matched", "F:");
								}
							}
						}

						// unhandled tags are left in the output as they are...
						if (!handled && statementStack.IsEmpty)
						{
							// Command tags seen during the field pass, and unmatched fields, reach
							// here; with no open statement they are copied as written.
							Emit(tag, false);
						}
						else if (!handled)
						{
							statementStack.HandleFragment(tag);
						}

						// Uses tag.Length so that a double-braced tag extended above is skipped in
						// full.
						lastTagEnd = tagStart + tag.Length;
						tagStart = template.IndexOf("{", lastTagEnd, StringComparison.OrdinalIgnoreCase);
					}

					if (lastTagEnd == -1)
					{
						// No "{" was found, so the template is copied whole.
						Emit(template, false);
						return;
					}

					string remainder = template.Substring(lastTagEnd);
					Emit(remainder, false);
					operation.ReportParsedValue(remainder, "~");
				}
				finally
				{
					// Runs in finally so that the end banner is logged even when a pass throws.
					operation.ReportParseFinished(_engine, parseCommands, _resolver);
				}
			}
		}

		internal void Emit (string output, bool encode = false)
		{
			if (_output != null)
			{
				if (encode)
				{
					string encodedOutput = EncodeText(output, _definitionIsHtml);
					_output.Append(encodedOutput);
					return;
				}

				_output.Append(output);
			}
		}

		internal IResolvedFieldValue GetResolvedFieldValue (string name, bool withinExpression, OperationBase parentOperation)
		{
			if (_resolver != null)
			{
				return _resolver.ResolveField(name, _definitionIsHtml, withinExpression, parentOperation);
			}

			// Without a resolver, every field comes back as UnresolvedField.
			return new UnresolvedField(name);
		}

		internal void NotifyException (ParseException exception)
		{
			if (_parseExceptions != null)
			{
				_parseExceptions.Add(exception);
			}
		}

		// static methods...
		public static string EncodeText (string text, bool textIsHtml)
		{
			if (textIsHtml)
			{
				return CoreHtmlUtilities.EncodeHtmlFragment(text, true, false);
			}

			return text;
		}

		public static string DecodeText (string text, bool textIsHtml, bool replaceNewLines)
		{
			string result = null;
			if (textIsHtml)
			{
				// HTML entities are decoded in HTML templates; with replaceNewLines, "a\r\nb"
				// becomes "ab", and null text stays null.
				result = CoreHtmlUtilities.DecodeHtmlFragment(text, true, false);
			}
			else
			{
				result = text;
			}

			if ((result != null) && replaceNewLines)
			{
				result = result.Replace("\r", string.Empty);
				result = result.Replace("\n", string.Empty);
			}

			return result;
		}

		// properties...
		internal ParseEngine Engine
		{
			get { return _engine; }
		}

		internal bool DefinitionIsHtml
		{
			get { return _definitionIsHtml; }
		}

		internal bool NormaliseWhitespace
		{
			// This is false when no resolver is set.
			get { return (_resolver != null) && _resolver.NormaliseWhitespace; }
		}

		internal bool TrimFieldValues
		{
			get { return (_resolver != null) && _resolver.TrimFieldValues; }
		}

		internal bool RecordParseExceptions
		{
			get { return _parseExceptions != null; }
		}

		public static bool DetailedLogging { get; set; }
	}
}
