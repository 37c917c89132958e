/*
 * Holds one piece of text that IFragment.Emit appends as it is to the owning parser's output, with
 * no encoding, and with nothing written until a parse pass has created the buffer.
 */
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	internal class SimpleFragment : IFragment
	{
		// fields...
		private readonly TemplateParser _parser;
		private readonly string _fragment;

		// constructors...
		internal SimpleFragment (TemplateParser parser, string fragment)
		{
			Guard.NotNull("parser", parser);

			_parser = parser;
			_fragment = fragment;
		}

		// IFragment properties and methods...
		void IFragment.Emit (ParserOperation parentOperation)
		{
			_parser.Emit(_fragment, encode: false);
		}
	}
}
