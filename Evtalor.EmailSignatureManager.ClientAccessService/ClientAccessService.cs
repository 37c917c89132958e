/*
 * Serves the client access TCP endpoint. Start opens the store named by the settings file and
 * listens on the configured address and port, and each accepted connection gets a RequestHandler.
 * Every message a handler receives goes to HandleRequest. HandleRequest reads the root element's
 * Type attribute and passes the deserialised request to the matching store handler. It does this
 * under a lock on the store, so requests from different connections reach the store one at a time.
 * Stop follows Start: it stops listening, drops the clients and disposes the store.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.RuntimeSupport;
using Serilog;

namespace Evtalor.EmailSignatureManager.ClientAccessService
{
    /// <summary>
    /// The Client Access Service (EVTALORESMCAS): gives agents on the domain access to the store, answering
    /// GetSignatures, SubmitDeploymentLog and GetConfiguration requests through Store.Handle*Request.
    /// </summary>
    public class ClientAccessService : ClientConnectionManagerBase, IDisposable
    {
        /// <summary>
        /// Kept as given, null included, and read only when Start opens the store.
        /// </summary>
        private readonly string _settingsFile;
        /// <summary>
        /// Set by Start and cleared by Stop; it is also the lock object that serialises
        /// HandleRequest calls.
        /// </summary>
        private Store _store;

        /// <param name="settingsFile">The settings file (ConfigurationSettings XML); null for the default file.</param>
        public ClientAccessService(string settingsFile = null)
        {
            _settingsFile = settingsFile;
        }

        public int Port => ListeningPort;

        public bool Start()
        {
            ProgramHost.HandleFrameworkExceptions();
            // OpenStore has already logged the reason on failure, so Start only returns false; the
            // discarded out value is the configuration.
            if (!ProgramHost.OpenStore(_settingsFile, out _store, out _))
                return false;

            // A null configured address falls back to IPAddress.Any, so the service listens on
            // every local interface.
            IPAddress address = ApplicationSettings.GetClientAccessServiceIPAddress() ?? IPAddress.Any;
            StartListening(address, ApplicationSettings.GetClientAccessServiceIPPort());

            Log.Information("Email Signature Manager Client Access Service started on {Address:l}:{Port}", address.ToString(), Port);
            return true;
        }

        public void Stop()
        {
            StopListening();
            DisconnectAllClients(true);
            ((IDisposable)_store)?.Dispose();
            _store = null;
        }

        public void Dispose() => Stop();

        /// <summary>
        /// Answers one request: the reply the store gives for the request named by the Type attribute, empty for others.
        /// </summary>
        public string HandleRequest(string xml)
        {
            XmlDocument document = new XmlDocument();
            // LoadXml throws on malformed text; RequestHandler catches that and replies with an
            // empty string.
            document.LoadXml(xml);
            // When the Type attribute is missing, GetAttribute gives an empty string, which falls
            // to the default case and its warning.
            string type = document.DocumentElement?.GetAttribute("Type");

            lock (_store)
            {
                // Each Deserialise call gets the original XML text, not the parsed document, so
                // the request is parsed a second time by its own type.
                switch (type)
                {
                    case "GetSignatures":
                        return _store.HandleGetSignatureRequest(GetSignaturesRequest.Deserialise(xml));
                    case "SubmitDeploymentLog":
                        return _store.HandleSubmitDeploymentLogRequest(SubmitDeploymentLogRequest.Deserialise(xml));
                    case "GetConfiguration":
                        return _store.HandleGetConfigurationRequest(GetConfigurationRequest.Deserialise(xml));
                    default:
                        Log.Warning("Unknown request type '{Type}'", type);
                        return string.Empty;
                }
            }
        }

        protected override ClientHandlerBase BuildClientHandler(TcpClient client) => new RequestHandler(this, client);

        private sealed class RequestHandler : ClientHandlerBase
        {
            internal RequestHandler(ClientConnectionManagerBase manager, TcpClient client) : base(manager, client)
            {
            }

            protected override bool HandleReceivedMessage(NetworkStreamHandler handler, string data, OperationBase parentOperation)
            {
                string reply;
                try
                {
                    // Any exception from parsing or from the store is logged and answered with an
                    // empty reply, so the client gets a response in every case.
                    reply = ((ClientAccessService)Manager).HandleRequest(data);
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex);
                    reply = string.Empty;
                }

                SendMessage(reply ?? string.Empty, parentOperation);
                return true;
            }
        }
    }
}
