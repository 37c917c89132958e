namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>Represents the results of processing a <c>System.Net.Sockets.NetworkStream</c> by a <c>SynchronousNetworkStreamHandler</c> instance.</summary>
    public enum NetworkStreamHandlerRunResult
    {
        /// <summary>The connection was closed by the client normally.</summary>
        ConnectionClosedNormally = 0,

        /// <summary>The callback routine requested the handler to exit.</summary>
        CallbackRequestedExit,

        /// <summary>The timeout was exceeded (period of silence from the client.)</summary>
        TimeoutExceeded,

        /// <summary>The total size of data was exceeded.</summary>
        MaximumDataSizeExceeded,

        /// <summary>A thread abort exception was raised (most likely something else running as part of this process.)</summary>
        ThreadAbortException,

        /// <summary>A socket exception was raised.</summary>
        SocketException,

        /// <summary>Another exception occurred during processing.</summary>
        UnexpectedException,

        /// <summary>The server status is unknown. If the background process is running on a thread, see: <c>SynchronousNetworkStreamHandler.Status</c>.</summary>
        Unknown
    }
}
