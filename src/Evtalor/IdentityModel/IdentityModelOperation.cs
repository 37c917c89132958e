/*
 * Constructors hand names, and optionally a parent operation, straight to the shared base; the
 * only added behaviour is the fixed namespace it reports.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.IdentityModel
{
    [DoNotObfuscateType]
    [DoNotPruneType]
    public class IdentityModelOperation : OperationBase
    {
        internal IdentityModelOperation(string className, string methodName) : base(className, methodName)
        {
        }

        internal IdentityModelOperation(string className, string methodName, OperationBase parentOperation) : base(className,methodName, parentOperation)
        {
        }

        /// <summary>
        /// A literal string, so it won't follow a renamed namespace.
        /// </summary>
        protected override string NamespaceName => "Evtalor.IdentityModel";

    }
}
