/*
 * Accepts TCP connections on one listener and hands each client to a handler built by the derived
 * class, keeping live handlers in a shared list. StartListening arms one asynchronous accept. Each
 * completion in ClientConnectHandler re-arms the next accept before dealing with its own client,
 * so one accept is always pending while accepting is on. Handlers report their own end through
 * NotifyClientDisconnect, and DisconnectAllClients and StopListening raise flags that make
 * CanAcceptConnections false. All access to the client list happens under a lock on the list
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Evtalor.Common;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// A base class for managing TCP client connection.
    /// </summary>
    [DebuggerDisplay("ClientConnectionManagerBase: {DebuggerDisplay}")]
    public abstract class ClientConnectionManagerBase
    {
        /// <summary>
        /// Occurs when deciding whether to send data to a specific client as part of a broadcast.
        /// </summary>
        public event ShouldBroadcastToClientHandler? ShouldBroadcastToClient;

        /// <summary>
        /// Null until StartListening runs and again after StopListening; CanAcceptConnections
        /// treats null as not accepting.
        /// </summary>
        private TcpListener? _listener;
        /// <summary>
        /// True only while a graceful DisconnectAllClients disposes clients and polls for them to
        /// go, so accept callbacks arriving then are refused.
        /// </summary>
        private bool _waitingForClientDisconnections;
        /// <summary>
        /// True while a forced DisconnectAllClients empties the list. It also tells
        /// NotifyClientDisconnect to leave the list alone.
        /// </summary>
        private bool _forciblyClosingConnections;
        /// <summary>
        /// True only for the duration of TcpListener.Stop, so an accept callback completing during
        /// the stop returns early instead of re-arming.
        /// </summary>
        private bool _listenerIsStopping;
        /// <summary>
        /// Also the lock object for every list access. It may hold disposed handlers until
        /// CleanupConnectedClients removes them.
        /// </summary>
        private readonly List<ClientHandlerBase> _connectedClients = new List<ClientHandlerBase>();

        protected ClientConnectionManagerBase()
        {
            ListeningAddress = null;
            ListeningPort = 0;
            HaveStartedListening = false;
        }

        protected virtual void StartListening(IPAddress address, int port)
        {
            using (RuntimeSupportOperation operation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>(nameof(ClientConnectionManagerBase), nameof(StartListening)))
            {
                operation.WithOwnCache().SetSilentIfNot(ApplicationLog.TcpIpLogging);

                // TcpListener.Start throws a SocketException when the address and port cannot be
                // bound. Nothing below then runs, and HaveStartedListening stays false.
                _listener = new TcpListener(address, port);
                _listener.Start();

                ListeningAddress = address;
                ListeningPort = port;

                // HaveStartedListening reflects whether the first BeginAcceptTcpClient was issued,
                // not merely whether Start succeeded.
                HaveStartedListening = BeginAcceptConnection(operation);

                // These branches only choose the log wording. The comparison is by reference
                // against the static IPAddress.Any and IPv6Any instances.
                if (address == IPAddress.Any)
                {
                    operation.Information($"Listening for connections on all available IPv4 addresses on port {port}");
                }
                else if (address == IPAddress.IPv6Any)
                {
                    operation.Information($"Listening for connections on all available IPv6 addresses on port {port}");
                }
                else if (IPAddress.IsLoopback(address))
                {
                    operation.Information($"Listening for connections on the loop-back address ({address}) on port {port}");
                }
                else
                {
                    operation.Information($"Listening for connections on {address}:{port}");
                }
            }
        }

        /// <summary>
        /// Returns true only when an accept was actually queued. It returns false when the manager
        /// is not accepting or BeginAcceptTcpClient threw (that exception is logged), and then no
        /// further connections arrive until something calls this again.
        /// </summary>
        private bool BeginAcceptConnection(RuntimeSupportOperation parentOperation)
        {
            bool beginAcceptResult = false;

            using (RuntimeSupportOperation operation = new RuntimeSupportOperation(nameof(ClientConnectionManagerBase), nameof(BeginAcceptConnection), parentOperation))
            {
                try
                {
                    if (CanAcceptConnections)
                    {
                        // The callback runs on a thread-pool thread, so ClientConnectHandler can
                        // run at the same time as the caller and other manager methods.
                        _listener!.BeginAcceptTcpClient(ClientConnectHandler, null);
                        beginAcceptResult = true;
                    }
                }
                catch (Exception E)
                {
                    operation.HandleException(E, "An unexpected exception occurred calling the TcpListener.BeginAcceptTcpClient() method");
                }
            }

            return beginAcceptResult;
        }

        private void ClientConnectHandler(IAsyncResult result)
        {
            using (RuntimeSupportOperation operation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>(nameof(ClientConnectionManagerBase), nameof(ClientConnectHandler)))
            {
                operation.WithOwnCache().SetSilentIfNot(ApplicationLog.TcpIpLogging);

                // A pending accept still completes after StopListening. This early return
                // (listener null or stopping) ends the accept loop without calling
                // EndAcceptTcpClient.
                if (!CanAcceptConnections)
                {
                    operation.Warning("Unable to accept new connection (CanAcceptConnections returned false)");

                    TcpListener? listener = _listener;
                    if (listener != null && !_listenerIsStopping)
                    {
                        try
                        {
                            listener.EndAcceptTcpClient(result)?.Close();
                            listener.BeginAcceptTcpClient(ClientConnectHandler, null);
                        }
                        catch (Exception E)
                        {
                            operation.HandleException(E, "An unexpected exception occurred refusing the client connection", HandleExceptionBehaviour.Swallow);
                        }
                    }

                    return;
                }

                // These flags record how far the attempt got, so the catch and finally blocks can
                // tell what has already happened.
                bool beginAcceptResult = false;
                bool haveEnded = false;
                bool callToCanAcceptClientConnectWasMade = false;
                bool canAcceptClientConnectWasTrue = false;

                try
                {
                    // Note that EndAcceptTcpListener may return a null value...
                    TcpClient? incomingClient = _listener!.EndAcceptTcpClient(result);
                    // Re-arming straight after EndAcceptTcpClient lets the next client connect
                    // while this one is vetted and started. Setting haveEnded stops the finally
                    // block from re-arming a second time.
                    beginAcceptResult = BeginAcceptConnection(operation);
                    haveEnded = true;

                    if (incomingClient != null)
                    {
                        string incomingClientEndpoint = incomingClient.GetEndPointDescription();

                        // CanAcceptClientConnect is asked only when the re-arm succeeded. Example:
                        // if the re-arm returns false, canAcceptClientConnectWasTrue stays false,
                        // so the client is closed by the second branch below without being vetted.
                        if (beginAcceptResult)
                        {
                            canAcceptClientConnectWasTrue = CanAcceptClientConnect(incomingClient, operation);
                            callToCanAcceptClientConnectWasMade = true;
                        }

                        if (canAcceptClientConnectWasTrue)
                        {
                            ClientHandlerBase clientHandler = BuildClientHandler(incomingClient);

                            // Each add first drops handlers that have already disposed themselves,
                            // which keeps dead entries from building up.
                            lock (_connectedClients)
                            {
                                CleanupConnectedClients();
                                _connectedClients.Add(clientHandler);
                            }

                            // ClientConnected runs before Start, so the derived class sees the
                            // handler before its thread-pool work begins and before it can receive
                            // data.
                            ClientConnected(clientHandler);
                            clientHandler.Start();

                            operation.Debug("Accepted connection from " + incomingClientEndpoint);
                        }
                        else if (!beginAcceptResult)
                        {
                            operation.Warning("Unable to accept connection from " + incomingClientEndpoint + " because new connections are not being accepted (BeginAcceptConnection returned false)");
                            incomingClient.Close();
                        }
                        else
                        {
                            operation.Warning("Unable to accept connection from " + incomingClientEndpoint + " due to the current state of the application (CanAcceptClientConnect returned false)");
                            incomingClient.Close();
                        }
                    }
                }
                catch (Exception E)
                {
                    // While accepting is still on, the exception is logged through HandleException.
                    // Once accepting has stopped it is not logged, only passed
                    // to ClientConnectException with how far vetting got.
                    if (CanAcceptConnections)
                    {
                        operation.HandleException(E, "An unexpected exception occurred accepting the client connection", HandleExceptionBehaviour.Swallow);
                    }

                    ClientConnectException(E, callToCanAcceptClientConnectWasMade, canAcceptClientConnectWasTrue);
                }
                finally
                {
                    // Re-arms when EndAcceptTcpClient threw before the re-arm, so one failed
                    // accept does not end the loop. It runs even if the catch block throws.
                    if (!haveEnded)
                    {
                        beginAcceptResult = BeginAcceptConnection(operation);
                        haveEnded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Called once per approved client on the accept callback thread. The manager adds the
        /// returned handler to the list and calls its Start.
        /// </summary>
        protected abstract ClientHandlerBase BuildClientHandler(TcpClient client);

        /// <summary>
        /// The default approves every client while the manager is accepting at all. An override can
        /// refuse per client, and the refused TcpClient is then closed by ClientConnectHandler.
        /// </summary>
        protected virtual bool CanAcceptClientConnect(TcpClient client, OperationBase parentOperation)
        {
            return CanAcceptConnections;
        }

        protected virtual void ClientConnected(ClientHandlerBase handler)
        {
        }

        /// <summary>
        /// Called from the catch in ClientConnectHandler. The flags show whether the client was
        /// vetted and whether it passed; for example, both are false when EndAcceptTcpClient itself
        /// threw.
        /// </summary>
        protected virtual void ClientConnectException(Exception ex, bool wasCanAcceptClientConnectCalled, bool canAcceptClientConnectWasTrue)
        {
        }

        /// <summary>
        /// Returns how many clients the message was handed to. Clients vetoed through
        /// ShouldBroadcastToClient and clients whose send threw are not counted. The list lock is
        /// held for the whole broadcast, so accepts and disconnect notifications wait until every
        /// send has returned.
        /// </summary>
        public int SendMessageToAllClients(string data, OperationBase parentOperation)
        {
            int retVal = 0;

            using (RuntimeSupportOperation operation = new RuntimeSupportOperation(nameof(ClientConnectionManagerBase), nameof(SendMessageToAllClients), parentOperation))
            {
                if (_connectedClients != null)
                {
                    lock (_connectedClients)
                    {
                        operation.RawData("Sending message to the connected clients...");

                        foreach (ClientHandlerBase client in _connectedClients)
                        {
                            try
                            {
                                ShouldBroadcastToClientEventArgs e = new ShouldBroadcastToClientEventArgs(client);
                                OnShouldBroadcastToClient(e);

                                if (!e.Cancel)
                                {
                                    client.SendMessage(data, operation);
                                    retVal++;
                                }
                            }
                            catch (Exception E)
                            {
                                // Swallowed so one broken connection does not stop the message
                                // reaching the other clients.
                                operation.HandleException(E, "An unexpected exception occurred sending the message to the client", HandleExceptionBehaviour.Swallow);
                            }
                        }
                    }
                }
                else
                {
                    operation.Error("Unable to send message; the connected clients is null");
                    retVal = -1;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Called from a handler's own thread as its run ends, just before the handler disposes
        /// itself.
        /// </summary>
        internal void NotifyClientDisconnect(ClientHandlerBase handler, bool threadWasAborted, RuntimeSupportOperation parentOperation)
        {
            using (RuntimeSupportOperation operation = new RuntimeSupportOperation(nameof(ClientConnectionManagerBase), nameof(NotifyClientDisconnect), parentOperation))
            {
                // During a forced close, DisconnectAllClients holds the list lock while disposing
                // handlers and then clears the list itself. Removal is therefore skipped here
                // instead of waiting on that lock.
                if (!_forciblyClosingConnections)
                {
                    lock (_connectedClients)
                    {
                        if (_connectedClients.Contains(handler))
                            _connectedClients.Remove(handler);
                    }
                }

                // Raised for every disconnect, including those that happen during a forced close.
                ClientDisconnected(handler);

                operation.Debug("Client " + handler.EndPoint + " has disconnected");
            }
        }

        protected virtual void ClientDisconnected(ClientHandlerBase handler)
        {
        }

        /// <summary>
        /// With force, every handler is disposed at once. Without it, handlers not cancelled by the
        /// ShouldBroadcastToClient event are disposed, then the method blocks and polls every 500
        /// ms until the list is empty or 15 seconds have passed. After that it calls itself with
        /// force. Example: a handler whose event sets Cancel is left running, stays in the list,
        /// and is force-closed after the timeout unless it disconnects on its own first.
        /// </summary>
        protected void DisconnectAllClients(bool force)
        {
            using (RuntimeSupportOperation operation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>(nameof(ClientConnectionManagerBase), nameof(DisconnectAllClients)))
            {
                operation.WithOwnCache().SetSilentIfNot(ApplicationLog.TcpIpLogging);

                if (force)
                {
                    operation.Debug("Disconnecting all connecting clients...");

                    // Set before the lock is taken, so accept callbacks and NotifyClientDisconnect
                    // see it while the list is being emptied.
                    _forciblyClosingConnections = true;

                    lock (_connectedClients)
                    {
                        foreach (ClientHandlerBase client in _connectedClients)
                        {
                            client.DisposeWithoutException();
                        }

                        _connectedClients.Clear();
                    }

                    _forciblyClosingConnections = false;
                }
                else
                {
                    operation.Debug("Waiting for all connected clients to disconnect...");

                    _waitingForClientDisconnections = true;

#pragma warning disable SPX028 // Timeout type should be TimeSpan
                    const int TIMEOUT_SECONDS = 15;
#pragma warning restore SPX028 // Timeout type should be TimeSpan
                    DateTime startTime = DateTime.UtcNow;

                    bool forceDueToTimeout = false;

                    lock (_connectedClients)
                    {
                        foreach (ClientHandlerBase client in _connectedClients)
                        {
                            ShouldBroadcastToClientEventArgs e = new ShouldBroadcastToClientEventArgs(client);
                            OnShouldBroadcastToClient(e);

                            if (!e.Cancel)
                                client.DisposeWithoutException();                            
                        }
                    }

                    // GetConnectedClientsCount drops disposed handlers first, so a client disposed
                    // above stops counting as soon as its IsDisposed is set.
                    int remainingClients = GetConnectedClientsCount();

                    while (remainingClients > 0)
                    {
                        Thread.Sleep(500);

                        remainingClients = GetConnectedClientsCount();

                        if (remainingClients > 0)
                        {
                            // ReSharper disable once InvertIf
                            if ((DateTime.UtcNow - startTime).TotalSeconds > TIMEOUT_SECONDS)
                            {
                                forceDueToTimeout = true;
                                break;
                            }
                        }
                    }

                    _waitingForClientDisconnections = false;

                    if (forceDueToTimeout)
                    {
                        operation.Warning($"Failed to disconnect all clients in a timely fashion; all remaining connections will be forcibly closed...");
                        // By now _waitingForClientDisconnections is already false; the forced path
                        // raises _forciblyClosingConnections for itself.
                        DisconnectAllClients(true);
                    }
                }
            }
        }

        /// <summary>
        /// Errors from Stop are ignored, and the listener is nulled in every case, which makes
        /// CanAcceptConnections false from then on. ListeningAddress, ListeningPort and
        /// HaveStartedListening keep their values.
        /// </summary>
        protected virtual void StopListening()
        {
            if (_listener != null)
            {
                try
                {
                    _listenerIsStopping = true;
                    _listener.Stop();
                }
                catch (Exception)
                {                    
                }
                finally
                {
                    _listener = null;
                    _listenerIsStopping = false;
                }
            }
        }

        /// <summary>
        /// As a side effect, this prunes disposed handlers from the list.
        /// </summary>
        protected int GetConnectedClientsCount()
        {
            int retVal = 0;

            lock (_connectedClients)
            {
                CleanupConnectedClients();
                retVal = _connectedClients.Count;
            }

            return retVal;
        }

        /// <summary>
        /// The caller must hold the lock on _connectedClients. The index advances only when nothing
        /// was removed, so the element that slides into slot i after RemoveAt is still checked.
        /// </summary>
        private void CleanupConnectedClients()
        {
            int i = 0;

            while (i < _connectedClients.Count)
            {
                if (_connectedClients[i].IsDisposed)
                {
                    _connectedClients.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// True if this connection manager has started listening, otherwise false.
        /// </summary>
        protected bool HaveStartedListening { get; private set; }

        /// <summary>
        /// Checked on every accept callback and before every re-arm, so any of these four
        /// conditions stops the accept loop at its next step.
        /// </summary>
        protected virtual bool CanAcceptConnections
        {
            get
            {
                if (_listener == null)
                    return false;

                // ReSharper disable once ConvertIfStatementToReturnStatement
                if (_listenerIsStopping)
                    return false;

                // ReSharper disable once ConvertIfStatementToReturnStatement
                if (_forciblyClosingConnections)
                    return false;

                // ReSharper disable once ConvertIfStatementToReturnStatement
                if (_waitingForClientDisconnections)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets the address the connection manager is listening on.  This value
        /// is NULL if <see cref="HaveStartedListening"/> is false.
        /// </summary>
        public IPAddress? ListeningAddress { get; private set; }

        /// <summary>
        /// Gets the port the connection manager is listening on.  This value
        /// is zero if <see cref="HaveStartedListening"/> is false.
        /// </summary>
        public int ListeningPort { get; private set; }

        /// <summary>
        /// Backs the DebuggerDisplay attribute on the class.
        /// </summary>
        private string DebuggerDisplay
        {
            get
            {
                if (HaveStartedListening)
                {
                    return $"{ListeningAddress}:{ListeningPort}";
                }
                else
                {
                    return "<Not Listening>";
                }
            }
        }

        /// <summary>
        /// A handler for the <see cref="ClientConnectionManagerBase.ShouldBroadcastToClient"/> event.
        /// </summary>
        /// <param name="sender">A reference to the object raising the event.</param>
        /// <param name="e">The event parameters.</param>
        public delegate void ShouldBroadcastToClientHandler(object sender, ShouldBroadcastToClientEventArgs e);

        /// <summary>
        /// The event parameters for the <see cref="ClientConnectionManagerBase.ShouldBroadcastToClient"/> event.
        /// </summary>
        public class ShouldBroadcastToClientEventArgs : CancelEventArgs
        {
            /// <summary>
            /// Constructs a new instance of this event parameters class.
            /// </summary>
            /// <param name="handler">The client handler involved in the event.</param>
            internal ShouldBroadcastToClientEventArgs(ClientHandlerBase handler)
                : base(false)
            {
                // Cancel starts false through base(false), so with no subscribers every client is
                // included.
                Handler = handler;
            }

            /// <summary>
            /// The client handler involved in the event.
            /// </summary>
            public ClientHandlerBase Handler { get; }
        }

        /// <summary>
        /// Raises the <see cref="ClientConnectionManagerBase.ShouldBroadcastToClient"/> event.
        /// </summary>
        /// <param name="e">The event parameters.</param>
        protected void OnShouldBroadcastToClient(ShouldBroadcastToClientEventArgs e)
        {
            // Subscribers run synchronously on the caller's thread while the caller holds the
            // client-list lock.
            ShouldBroadcastToClient?.Invoke(this, e);
        }
    }
}
