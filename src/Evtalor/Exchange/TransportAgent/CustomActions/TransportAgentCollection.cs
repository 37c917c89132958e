/*
 * List of transport agents built from Get-TransportAgent output, with one TransportAgent per
 * PSObject, in result order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Microsoft.Deployment.WindowsInstaller;

namespace Evtalor.Exchange.TransportAgent.CustomActions
{
    public class TransportAgentCollection : List<TransportAgent>
    {
        #region Internal members

        internal TransportAgentCollection(ICollection<PSObject> results)
            : base(results.Count)
        {
            foreach (var result in results)
            {
                var agent = TransportAgent.FromPSObject(result);
                this.Add(agent);
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Returns the first agent whose factory class matches, ignoring case, or null when none
        /// does. If several agents share the factory, the later ones are ignored.
        /// </summary>
        public TransportAgent FindByFactory(string factoryClassName)
        {
            return this.FirstOrDefault(c => string.Equals(c.Factory, factoryClassName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Internal functions

        internal void ReportTo(Session session)
        {
            // Writes a count line, then one line per agent with its identity, assembly and enabled
            // flag.
            session.Log(string.Format("There are {0} Transport Agent(s) registered:", this.Count));
            foreach (var agent in this)
            {
                session.Log(string.Format("  - {0} ('{1}', Enabled = {2})", agent.Identity, agent.Assembly, agent.Enabled));
            }
        }

        #endregion
    }
}
