/*
 * Logs the outcome of signature injection as a child of a parent operation. Report writes a debug
 * entry naming the signature and the matched rule, and uses HTML or plain-text wording depending
 * on ContentIsHtml.
 */

namespace Evtalor.Common.Signatures.Injection
{
    public class InjectionOperation : OperationBase
    {
        private InjectionOperation(string className, string methodName) : base(className, methodName)
        {
            return;
        }

        internal InjectionOperation(string className, string methodName, OperationBase parentOperation) : base(className, methodName, parentOperation)
        {
            return;
        }

        /// <summary>
        /// A result whose WasUpdated is false writes nothing, and in that case the Signature and
        /// MatchedRule names are never read.
        /// </summary>
        internal void Report(InjectionResultBase result)
        {
            if (result.WasUpdated)
            {
                if (result.ContentIsHtml)
                {
                    Debug("Injected signature {SignatureName} into the HTML content of the email using rule {RuleName}", result.Signature.Name, result.MatchedRule.Name);
                }
                else
                {
                    Debug("Injected signature {SignatureName} into the plain-text content of the email using rule {RuleName}", result.Signature.Name, result.MatchedRule.Name);
                }
            }
        }

        protected override string NamespaceName
            => "Evtalor.Common.Signatures.Injection";
    }
}
