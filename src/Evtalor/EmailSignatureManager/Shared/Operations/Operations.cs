/*
 * Operation types that each build a qualified name from a method name and pass it to the base; for
 * example ParserOperation("Parse") gives
 * "Evtalor.EmailSignatureManager.Shared.TemplateParser.Parse()" through the SignSharedOperation
 * prefix and suffix.
 */
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.EmailSignatureManager.Shared.Operations
{
    public class SignSharedOperation : LegacyOperationBase
    {
        internal SignSharedOperation(string methodName)
            : base("Evtalor.EmailSignatureManager.Shared." + methodName + "()")
        {
        }
    }

    public class ParserOperation : SignSharedOperation
    {
        internal ParserOperation(string methodName)
            : base(string.Format("TemplateParser.{0}", methodName))
        {
        }
    }
    
    public class DeploymentOperation : LegacyOperationBase
    {
        internal DeploymentOperation(string methodName)
            : base("Evtalor.EmailSignatureManager.Shared.SignRuntime." + methodName + "()")
        {
        }
    }
}
