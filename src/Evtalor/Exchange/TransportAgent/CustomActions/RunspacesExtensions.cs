/*
 * Creates a PowerShell instance attached to an already opened runspace and logs the step to the
 * installer session. The caller owns and disposes both the instance and the runspace.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.Deployment.WindowsInstaller;
using Evtalor.RuntimeSupport.CustomActions;
using System.Security;

namespace Evtalor.Exchange.TransportAgent.CustomActions
{
    public static class RunspacesExtensions
    {
        #region Internal members

        internal static PowerShell BuildPowerShell(this Runspace rs, Session session)
        {
            session.Log("Creating Powershell...");

            var ps = PowerShell.Create();
            ps.Runspace = rs;

            return ps;
        }

        #endregion

    }
}
