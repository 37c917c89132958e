/*
 * Windows Installer custom action entry points for an Exchange transport agent, each handing the
 * installer session to a shared helper and returning that helper's result to the installer. The
 * DLL-release and registration actions also pass an agent definition built from the constants
 * below.
 */
using Microsoft.Deployment.WindowsInstaller;

using Evtalor.Exchange.TransportAgent.CustomActions;
using Evtalor.RuntimeSupport.CustomActions;

namespace Evtalor.EmailSignatureManager.TransportAgent.Installer
{
    public class CustomActions
    {
        private const string TRANSPORT_AGENT_FACTORY = "Evtalor.EmailSignatureManager.TransportAgent.ESMRoutingAgentFactory";
        private const string TRANSPORT_AGENT_ASSEMBLY = "signta.dll";
        /// <summary>
        /// The identity and the event source name hold the same text but are separate constants, so
        /// editing one leaves the other unchanged.
        /// </summary>
        private const string TRANSPORT_AGENT_IDENTITY = "Evtalor Email Signature Manager Agent";
        private const string EVENT_SOURCE_NAME = "Evtalor Email Signature Manager Agent";
        [CustomAction]
        public static ActionResult StopMSExchangeTransportService(Session session)
        {
            return WindowsInstallerExtensions.StopMSExchangeTransportService(session);
        }

        [CustomAction]
        public static ActionResult StartMSExchangeTransportService(Session session)
        {
            return WindowsInstallerExtensions.StartMSExchangeTransportService(session);
        }

        [CustomAction]
        public static ActionResult CheckAndReleaseTransportAgentDLL(Session session)
        {
            // Built through the shared factory method so that release and registration describe
            // the same agent.
            TransportAgentDefinition agent = GetTransportAgentDefinition();
            return WindowsInstallerExtensions.CheckAndReleaseTransportAgentDLL(session, agent);

        }
        
        [CustomAction]
        public static ActionResult UpdateTransportAgentRegistration(Session session)
        {
            TransportAgentDefinition agent = GetTransportAgentDefinition();
            return WindowsInstallerExtensions.UpdateTransportAgentRegistration(session, agent);
        }

        [CustomAction]
        public static ActionResult CreateEventSource(Session session)
        {
            return SessionExtensions.CreateEventSource(session, EVENT_SOURCE_NAME);
        }

        private static TransportAgentDefinition GetTransportAgentDefinition()
        {
            // Arguments go in identity, assembly, factory order; swapping the strings would still
            // compile.
            return new TransportAgentDefinition(TRANSPORT_AGENT_IDENTITY, TRANSPORT_AGENT_ASSEMBLY, TRANSPORT_AGENT_FACTORY);
        }
    }
}
