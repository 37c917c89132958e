/*
 * Exception for a failed TCP server exchange; it records the endpoint and the
 * NetworkStreamHandlerRunResult describing how the exchange ended.
 */
namespace Evtalor.RuntimeSupport.Exceptions
{
    using System;
    using System.Net;
    using Evtalor.RuntimeSupport.Enumerations;

    public class TcpServerCommunicationException : Exception
    {
        internal TcpServerCommunicationException(string msg, FlexibleEndPoint endPoint, NetworkStreamHandlerRunResult result, Exception innerException) : base(msg, innerException)
        {
            EndPoint = endPoint;
            Result = result;
        }

        /// <summary>
        /// This overload wraps the address in a new FlexibleEndPoint, so callers read EndPoint the
        /// same way whichever constructor ran.
        /// </summary>
        internal TcpServerCommunicationException(string msg, IPAddress address, NetworkStreamHandlerRunResult result, Exception innerException) : base(msg, innerException)
        {
            EndPoint = new FlexibleEndPoint(address);
            Result = result;
        }

        public FlexibleEndPoint EndPoint { get; }
        public NetworkStreamHandlerRunResult Result { get; }
    }
}
