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
		public void Add (Expression expression, ConditionalStatement.IfOperatorType operatorType, ParserOperation parentOperation)
		{
			// The conversion produces its own fragments, and they are appended in order.
			SimpleFragmentCollection fragments = expression.Convert(operatorType, parentOperation);
			AddRange(fragments);
		}
	}
}
