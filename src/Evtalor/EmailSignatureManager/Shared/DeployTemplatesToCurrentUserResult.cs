/*
 * Reports whether deploying templates to the current user ran, was skipped for a stated reason, or
 * threw, with one internal constructor per case.
 */
using System;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    #region DeployTemplatesToCurrentUserResult

    public class DeployTemplatesToCurrentUserResult
    {
        internal DeployTemplatesToCurrentUserResult(TemplatesWorkResult result)
        {
            Result = result;
        }

        internal DeployTemplatesToCurrentUserResult(PreventDeployTemplatesReason reason)
        {
            // Reason is set only on the skipped path and ThrownException only on the exception
            // path; the first constructor leaves both null.
            Result = TemplatesWorkResult.Skipped;
            Reason = reason;
        }

        internal DeployTemplatesToCurrentUserResult(Exception ex)
        {
            Result = TemplatesWorkResult.ExceptionThrown;
            ThrownException = ex;
        }

        public TemplatesWorkResult Result { get; }
        public PreventDeployTemplatesReason? Reason { get; }
        public Exception ThrownException { get; }
    }

    #endregion
}
