/*
 * Writes exceptions raised through the exception manager to the deployment log and marks each one
 * handled; events already handled are left alone.
 */
using Evtalor.ExceptionHandling;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared
{
    internal class DeploymentExceptionHandler : GenericExceptionHandler
    {
        public DeploymentExceptionHandler()
            : base()
        {
        }

        protected override void HandleException(object sender, ExceptionManagerEventArgs e)
        {
            if (!e.Handled)
            {
                SignRuntime.RecordInDeploymentLog(e.Manager);
                e.Handled = true;
            }
        }
    }
}
