/*
 * Runs one accepted TCP client. Start queues RunThread on the thread pool, which wraps the
 * client's network stream in a NetworkStreamHandler and runs it with this object as the receiver,
 * so incoming messages reach the derived class's HandleReceivedMessage. When the run ends for any
 * reason, the handler notifies its manager and disposes itself, closing the stream and socket and
 * setting IsDisposed. SendMessage uses the same stream handler from whichever thread calls it, so
 * sending works only between the start of RunThread and disposal.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Diagnostics;
using System.Threading;
using Evtalor.Common;
using Evtalor.RuntimeSupport.Enumerations;

// ReSharper disable VirtualMemberCallInConstructor

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// A base class for handling a connected TCP client.
    /// </summary>
    [DebuggerDisplay("ClientHandlerBase: {EndPoint}")]
    public abstract class ClientHandlerBase : IReceiveDataHandlerWithTimeout, IDisposableWithState
    {
        private readonly ClientConnectionManagerBase _manager;
        private readonly TcpClient _client;
        private readonly string _endPoint;
        private NetworkStreamHandler? _streamHandler;

        protected ClientHandlerBase(ClientConnectionManagerBase manager, TcpClient client)
        {
            Guard.NotNull(nameof(manager), manager);
            Guard.NotNull(nameof(client), client);

            _manager = manager;
            _client = client;

            try
            {
                // The endpoint text is captured once here so it stays available for logging after
                // the socket closes. If reading it throws, the exception message goes into a
                // placeholder instead.
                _endPoint = _client.GetEndPointDescription();
            }
            catch (Exception E)
            {
                _endPoint = "<Unknown Endpoint: " + E.Message + ">";
            }
        }

        ~ClientHandlerBase()
        {
            Dispose(false);
        }

        public virtual void Start()
        {
            // QueueUserWorkItem returns false when the work item could not be queued. The
            // exception then reaches the caller of Start, so a handler that never ran is not
            // silently left in place.
            if (!ThreadPool.QueueUserWorkItem(RunThread))
            {
                throw new ApplicationException("Failed to queue the client handler on the Thread Pool");
            }
        }

        private void RunThread(object? state)
        {
            using (RuntimeSupportOperation operation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>(nameof(ClientHandlerBase), nameof(RunThread)))
            {
                operation.WithOwnCache().SetSilentIfNot(ApplicationLog.TcpIpLogging);

                bool threadAbort = false;

                try
                {
                    NetworkStream stream = _client.GetStream();
                    _streamHandler = new NetworkStreamHandler(stream, StreamEncoding, EndPoint);

                    operation.Debug("Running handler for client " + EndPoint + "...");
                    // Blocks this pool thread until the stream handler stops. Run receives this
                    // object, so it can read StreamHandlerRunTimeout through the explicit Timeout
                    // member below.
                    NetworkStreamHandlerRunResult result = _streamHandler.Run(this);
                    operation.Debug("Handler for client " + EndPoint + " has exited; result = " + result.ToEnglishName());
                    RunThreadFinished(result);
                }
                catch (ThreadAbortException)
                {
                    operation.Warning($"Thread was aborted; the connection to the client will be closed");
                    threadAbort = true;
                }
                catch (Exception E)
                {
                    operation.HandleException(E, "An unexpected exception occurred running the client connection thread");
                }
                finally
                {
                    // This will ensure that the client is removed from the connection manager's list of clients so it doesn't keep trying to send to it...
                    Manager.NotifyClientDisconnect(this, threadAbort, operation);
                    // The handler disposes only after notifying the manager. IsDisposed then lets
                    // CleanupConnectedClients drop it even when the notification skipped removal
                    // during a forced close.
                    this.DisposeWithoutException();
                }
            }
        }

        protected abstract bool HandleReceivedMessage(NetworkStreamHandler handler, string data, OperationBase parentOperation);

        protected virtual void RunThreadFinished(NetworkStreamHandlerRunResult result)
        {
        }

        public void SendMessage(string data, OperationBase parentOperation)
        {
            SendMessage(data, false, parentOperation);
        }

        public void SendMessage(string data, bool sendEmptyStringIfNull, OperationBase parentOperation)
        {
            // _streamHandler is set only once RunThread starts and cleared on disposal, so sending
            // earlier or afterwards throws.
            if (_streamHandler == null)
                throw new NullReferenceException("The stream handler object is not set");

            // With sendEmptyStringIfNull, a null message is sent as an empty string instead of
            // being rejected.
            if (data == null && !sendEmptyStringIfNull)
                throw new ArgumentNullException("data");

            using (RuntimeSupportOperation operation = new RuntimeSupportOperation(nameof(ClientHandlerBase), nameof(SendMessage), parentOperation))
            {
                if (data == null)
                {
                    if (sendEmptyStringIfNull)
                    {
                        _streamHandler.SendMessage(string.Empty, operation);
                    }
                }
                else
                {
                    _streamHandler.SendMessage(data, operation);
                }
            }
        }

        protected ClientConnectionManagerBase Manager
        {
            get { return _manager; }
        }

        public string EndPoint
        {
            get { return _endPoint; }
        }

        /// <summary>
        /// Both ends of the connection must use the same encoding; the default is UTF-16
        /// little-endian.
        /// </summary>
        protected virtual Encoding StreamEncoding => Encoding.Unicode;
        protected virtual TimeSpan StreamHandlerRunTimeout => TimeSpan.FromMinutes(1d);

        /// <summary>
        /// Explicit implementations keep the stream-handler callbacks out of the public members and
        /// route them to the protected virtual ones.
        /// </summary>
        bool IReceiveDataHandler.HandleReceivedData(NetworkStreamHandler handler, string data, OperationBase parentOperation)
        {
            return HandleReceivedMessage(handler, data, parentOperation);
        }

        TimeSpan IReceiveDataHandlerWithTimeout.Timeout => StreamHandlerRunTimeout;

        public bool IsDisposed { get; private set; }

        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// cleanDisposal is false only from the finalizer, which then just marks the object
        /// disposed and leaves the managed stream and TcpClient alone. A second call does nothing
        /// because IsDisposed is checked first.
        /// </summary>
        private void Dispose(bool cleanDisposal)
        {
            if (!IsDisposed)
            {
                if (cleanDisposal)
                {
                    if (_streamHandler != null)
                    {
                        _streamHandler.DisposeWithoutException();
                        _streamHandler = null;
                    }

                    if (_client != null)
                    {
                        try
                        {
                            // Close failures are ignored, so IsDisposed is still set.
                            _client.Close();
                        }
                        catch
                        {                            
                        }
                    }
                }

                IsDisposed = true;
            }
        }
    }
}
