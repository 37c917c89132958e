/*
 * A piece of parsed output that writes itself under a parser operation.
 */
namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    internal interface IFragment
    {
        void Emit(ParserOperation parentOperation);
    }
}
