/*
 * Wraps the Exchange transport-agent cmdlets as extension methods on a PowerShell instance. Each
 * operation builds a fresh PSCommand with BuildCommand, adds its parameters and runs it through
 * Execute. Execute replaces the instance's command list before Invoke, so one PowerShell object
 * can run commands one after another. Result objects come back as PSObjects, which
 * TransportAgent.FromPSObject reads through GetPropertyValue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

namespace Evtalor.Exchange.TransportAgent.CustomActions
{
    public static class AutomationExtensions
    {
        #region Transport Agent members

        internal static TransportAgentCollection GetAgents(this PowerShell ps)
        {
            var cmd = BuildCommand("Get-TransportAgent");

            return new TransportAgentCollection(ps.Execute(cmd));
        }

        /// <summary>
        /// Installs the agent under definition.Identity and definition.Factory, but with the given
        /// full assembly path instead of definition.Assembly. It returns null when the cmdlet
        /// yields anything other than exactly one object.
        /// </summary>
        internal static TransportAgent RegisterTransportAgent(this PowerShell ps, TransportAgentDefinition definition, string assemblyFullPath, bool registerWithHub)
        {
            var cmd = BuildCommand("Install-TransportAgent");
            cmd.AddParameter("Name", definition.Identity);
            cmd.AddParameter("AssemblyPath", assemblyFullPath);
            cmd.AddParameter("TransportAgentFactory", definition.Factory);

            if (registerWithHub)
            {
                // UpdateTransportAgentRegistration asks for hub registration only when it detects
                // ExchangeServer2013OrHigher.
                cmd.AddParameter("TransportService", "Hub");
            }

            var newAgentObject = ps.ExecuteWithSingleResult(cmd);
            if (newAgentObject != null)
            {
                return TransportAgent.FromPSObject(newAgentObject);
            }

            return null;
        }

        internal static void EnableTransportAgent(this PowerShell ps, string identity)
        {
            var cmd = BuildCommand("Enable-TransportAgent");
            cmd.AddParameter("Identity", identity);

            ps.Execute(cmd);
        }

        internal static void DisableTransportAgent(this PowerShell ps, string identity)
        {
            var cmd = BuildCommand("Disable-TransportAgent");
            cmd.AddParameter("Identity", identity);

            // Disable and Uninstall pass suppressConfirm, so the cmdlet gets -Confirm:$false and
            // does not stop to prompt. Enable and Install run without it.
            ps.Execute(cmd, suppressConfirm: true);
        }

        internal static void UnregisterTransportAgent(this PowerShell ps, string identity)
        {
            var cmd = BuildCommand("Uninstall-TransportAgent");
            cmd.AddParameter("Identity", identity);

            ps.Execute(cmd, suppressConfirm: true);
        }

        #endregion

        #region Extension methods

        internal static ICollection<PSObject> Execute(this PowerShell ps, PSCommand cmd, bool suppressConfirm = false)
        {
            cmd.SuppressConfirm(suppressConfirm);

            // Assigning Commands replaces whatever the previous call left, so repeated calls on
            // one instance never accumulate commands.
            ps.Commands = cmd;

            return ps.Invoke();
        }

        internal static PSObject ExecuteWithSingleResult(this PowerShell ps, PSCommand cmd, bool suppressConfirm = false)
        {
            var results = ps.Execute(cmd, suppressConfirm);

            // Zero results and two or more results both give null, so callers cannot tell an empty
            // result from an ambiguous one.
            if ((results != null) && (results.Count == 1))
            {
                return results.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Returns default(TDataType) (null, false or 0) when the property is absent. Otherwise it
        /// converts the property's value to the requested type with Convert.ChangeType.
        /// </summary>
        internal static TDataType GetPropertyValue<TDataType>(this PSObject obj, string name)
        {
            var value = default(TDataType);

            var p = obj.Properties[name];
            if (p != null)
            {
                value = (TDataType)System.Convert.ChangeType(p.Value, typeof(TDataType));
            }

            return value;
        }

        #endregion

        #region Helper members

        static PSCommand BuildCommand(string name)
        {
            var cmd = new PSCommand();
            cmd.AddCommand(name);

            return cmd;
        }

        static void SuppressConfirm(this PSCommand cmd, bool when = true)
        {
            if (when)
            {
                // A SwitchParameter of false is the same as writing -Confirm:$false on the command
                // line.
                var value = new SwitchParameter(false);
                cmd.AddParameter("Confirm", value);
            }
        }

        #endregion
    }
}
