/*
 * Holds a snapshot of one registered transport agent, built from the PSObject returned by
 * Get-TransportAgent or Install-TransportAgent. GetRegistrationStatus compares the snapshot with
 * an expected definition, which lets the installer choose between re-registering and only
 * enabling. Enable, Disable and Unregister send the matching cmdlet for this agent's Identity
 * through the PowerShell helpers.
 */
using System;
using System.Management.Automation;
using Microsoft.Deployment.WindowsInstaller;
using Evtalor.Common;
using Evtalor.RuntimeSupport.CustomActions;

namespace Evtalor.Exchange.TransportAgent.CustomActions
{
    public class TransportAgent : TransportAgentDefinition
    {
        #region Public members

        public bool Enabled { get; private set; }

        public int Priority { get; private set; }

        /// <summary>
        /// Null means the cmdlet output had no IsValid property, which is different from a reported
        /// false.
        /// </summary>
        public bool? IsValid { get; private set; }

        public enum RegistrationStatus
        {
            CorrectlyRegistered = 0,
            NotEnabled = 1,
            IncorrectlyRegistered = 2,
            Unknown = 3
        }

        #endregion

        #region Internal members

        internal TransportAgent()
        {
        }

        /// <summary>
        /// Properties missing from the object keep their defaults: null strings, Enabled false and
        /// Priority 0.
        /// </summary>
        internal static TransportAgent FromPSObject(PSObject obj)
        {
            Guard.NotNull("obj", obj);

            var agent = new TransportAgent
                {
                    Identity = obj.GetPropertyValue<string>("Identity"),
                    Assembly = obj.GetPropertyValue<string>("AssemblyPath"),
                    Factory = obj.GetPropertyValue<string>("TransportAgentFactory"),
                    Enabled = obj.GetPropertyValue<bool>("Enabled"),
                    Priority = obj.GetPropertyValue<int>("Priority"),
                };

            // IsValid is read separately so that a missing property maps to null, not to the false
            // that GetPropertyValue<bool> would give.
            var p = obj.Properties["IsValid"];
            if (p != null)
            {
                agent.IsValid = Convert.ToBoolean(p.Value);
            }
            else
            {
                agent.IsValid = null;
            }

            return agent;
        }

        #endregion

        #region Public functions

        /// <summary>
        /// The checks run in order: a missing file or a different factory gives Unknown before any
        /// paths are compared. All comparisons ignore case, so a registered C:\App\Agent.dll
        /// matches an expected c:\app\agent.dll. A registered C:\Old\Agent.dll against an expected
        /// C:\App\Agent.dll gives IncorrectlyRegistered. definition.Assembly goes to File.Exists as
        /// it is, so it needs to be a full path here.
        /// </summary>
        public RegistrationStatus GetRegistrationStatus(TransportAgentDefinition definition)
        {
            if (!System.IO.File.Exists(definition.Assembly))
            {
                // Assembly not available
                return RegistrationStatus.Unknown;
            }

            if (!string.Equals(this.Factory, definition.Factory, StringComparison.OrdinalIgnoreCase))
            {
                // We have some other transport agent registered as this factory
                return RegistrationStatus.Unknown;
            }

            if (string.Equals(this.Assembly, definition.Assembly, StringComparison.OrdinalIgnoreCase))
            {
                // We have our transport agent registered

                if (!this.Enabled)
                {
                    // Our agent is registered but not enabled
                    return RegistrationStatus.NotEnabled;
                }

                // Our agent is registered and enabled
                return RegistrationStatus.CorrectlyRegistered;
            }

            // We have our transport agent registered, but using a different path
            return RegistrationStatus.IncorrectlyRegistered;
        }

        #endregion

        #region Internal functions

        internal void Enable(PowerShell ps)
        {
            ps.EnableTransportAgent(this.Identity);
        }

        internal void Disable(PowerShell ps)
        {
            ps.DisableTransportAgent(this.Identity);
        }

        internal void Unregister(PowerShell ps)
        {
            ps.UnregisterTransportAgent(this.Identity);
        }

        internal void ReportTo(Session session)
        {
            session.Log("  Identity: " + this.Identity);
            session.Log("  Assembly: " + this.Assembly);
            session.Log("  Factory Class: " + this.Factory);
            session.Log(string.Format("  Enabled: {0}", this.Enabled));
            session.Log(string.Format("  Priority: {0}", this.Priority));
            // IsValid is logged only when the cmdlet reported it.
            if(this.IsValid.HasValue)
            {
                session.Log(string.Format("  Is Valid: {0}", this.IsValid.Value));
            }
        }

        #endregion
    }
}
