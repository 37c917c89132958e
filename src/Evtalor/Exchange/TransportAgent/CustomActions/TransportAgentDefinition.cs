/*
 * Identity, assembly and factory class of a transport agent. Assembly holds a file name relative
 * to APPDIR in the installer's definition, and a full path when the definition is built for
 * GetRegistrationStatus. The protected setters let TransportAgent fill the values after
 * construction.
 */
using Evtalor.Common;

namespace Evtalor.Exchange.TransportAgent.CustomActions
{
    public class TransportAgentDefinition
    {
        #region Public members

        public string Identity { get; protected set; }
        public string Assembly { get; protected set; }
        public string Factory { get; protected set; }

        #endregion

        #region Protected members

        protected TransportAgentDefinition()
        {
        }

        public TransportAgentDefinition(string identity, string assembly, string factory)
            : this()
        {
            this.Identity = identity;
            this.Assembly = assembly;
            this.Factory = factory;
        }

        #endregion
    }
}
