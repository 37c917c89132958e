/*
 * Final pass over the parsed text, turning the builder into the finished string.
 */
using Evtalor.Common;
using System.Text;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    public interface IParserPostProcessor
    {
        string PostProcess(StringBuilder parsed, OperationBase parentOperation);
    }
}
