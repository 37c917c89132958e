using System.Collections.Generic;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	/// <summary>
	/// Fragments for one parser, filled by converting expressions.
	/// </summary>
	internal class SimpleFragmentCollection : List<SimpleFragment>
	{
		// fields...
		private readonly TemplateParser _parser;

		// constructors...
		internal SimpleFragmentCollection (TemplateParser parser)
		{
			Guard.NotNull("parser", parser);

			_parser = parser;
		}

		// methods...
		/// <summary>
		/// Adds output text; as a value it becomes a Scriban string literal (a quoted token stays as written, other
		/// text is quoted and escaped).
		/// </summary>
		public void Add (string text, bool asValue)
		{
			if (asValue)
			{
				string value = text ?? string.Empty;
				if (!(value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"")))
				{
					value = "\"" + ScribanHelpers.Escape(value) + "\"";
				}
				text = value;
			}

			Add(new SimpleFragment(_parser, text));
		}

		public void Add (Expression expression, ConditionalStatement.IfOperatorType operatorType, ParserOperation parentOperation)
		{
			// The conversion produces its own fragments, and they are appended in order.
			SimpleFragmentCollection fragments = expression.Convert(operatorType, parentOperation);
			AddRange(fragments);
		}
	}
}
