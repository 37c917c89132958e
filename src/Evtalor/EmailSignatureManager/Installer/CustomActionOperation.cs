/*
 * Passes class and method names to a shared operation base and supplies a fixed namespace string.
 */
using System;

namespace Evtalor.EmailSignatureManager.Installer
{
    class CustomActionOperation : Evtalor.Common.OperationBase
    {
        internal CustomActionOperation(String className, String methodName) : base(className, methodName) { }

        protected override string NamespaceName
        {
            // Constant, so every instance reports the same namespace whatever names it was built
            // with.
            get { return "Evtalor.EmailSignatureManager.Installer"; }
        }
    }
}
