/*
 * Exposes Windows Installer custom actions, each taking the installer Session and returning the
 * ActionResult of a matching Session extension method. The two actions that act on the transport
 * agent share one definition built from the constants below. This class imposes no order among the
 * actions; the package that calls them by name decides it.
 */
using Microsoft.Deployment.WindowsInstaller;
using Evtalor.Exchange.TransportAgent.CustomActions;
using Evtalor.RuntimeSupport.CustomActions;

namespace ExchangeAgent.Installer
{
    public class CustomActions
    {
        private const string TRANSPORT_AGENT_FACTORY = "Evtalor.Signature365.ExchangeAgent.Signature365RoutingAgentFactory";
        private const string TRANSPORT_AGENT_ASSEMBLY = "s365ea.dll";
        private const string TRANSPORT_AGENT_IDENTITY = "Examplesoft Signature 365 Exchange Agent";
        private const string EVENT_SOURCE_NAME = "Examplesoft Signature 365 Exchange Agent";

        [CustomAction]
        public static ActionResult StopMSExchangeTransportService(Session session)
        {
            return session.StopMSExchangeTransportService();
        }

        [CustomAction]
        public static ActionResult StartMSExchangeTransportService(Session session)
        {
            return session.StartMSExchangeTransportService();
        }

        [CustomAction]
        public static ActionResult CheckAndReleaseTransportAgentDLL(Session session)
        {
            TransportAgentDefinition transportAgent = GetTransportAgentDefinition();
            return session.CheckAndReleaseTransportAgentDLL(transportAgent);
       }

        [CustomAction]
        public static ActionResult UpdateTransportAgentRegistration(Session session)
        {
            TransportAgentDefinition transportAgent = GetTransportAgentDefinition();
            return session.UpdateTransportAgentRegistration(transportAgent);
        }

        [CustomAction]
        public static ActionResult CreateEventSource(Session session)
        {
            return session.CreateEventSource(EVENT_SOURCE_NAME);
        }

        /// <summary>
        /// Creates a new definition on each call from the event source name, the agent assembly
        /// file name and the factory's full type name, so both agent actions get the same values.
        /// </summary>
        private static TransportAgentDefinition GetTransportAgentDefinition()
        {
            return new TransportAgentDefinition(EVENT_SOURCE_NAME, TRANSPORT_AGENT_ASSEMBLY, TRANSPORT_AGENT_FACTORY);
        }
    }
}
