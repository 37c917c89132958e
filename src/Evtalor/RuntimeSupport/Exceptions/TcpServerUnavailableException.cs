/*
 * Exception for a TCP server that could not be reached; it keeps the endpoint and the port, and
 * the inner exception is optional.
 */
namespace Evtalor.RuntimeSupport.Exceptions
{
    using System;
    using System.Net;

    public class TcpServerUnavailableException : Exception
    {
        internal TcpServerUnavailableException(string msg, FlexibleEndPoint endPont, int port, Exception ex = null) : base(msg, ex)
        {
            EndPoint = endPont;
            Port = port;
        }

        /// <summary>
        /// The address is wrapped in a new FlexibleEndPoint, while Port is stored separately as
        /// given.
        /// </summary>
        internal TcpServerUnavailableException(string msg, IPAddress address, int port, Exception ex = null) : base(msg, ex)
        {
            EndPoint = new FlexibleEndPoint(address);
            Port = port;
        }

        public FlexibleEndPoint EndPoint { get; }
        public int Port { get; }
    }
}
