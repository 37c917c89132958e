/*
 * TCP connection helpers. `Connect` logs raw data under a child `RuntimeSupportOperation`. A
 * positive timeout makes it start an asynchronous connect and wait up to that long, throwing
 * `TcpServerUnavailableException` if the connect has not completed. A zero or negative timeout
 * makes it use the blocking `Connect`. `GetEndPointDescription` formats the remote endpoint for
 * logs.
 */
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Exceptions;
using System.Net;
using System.Net.Sockets;

namespace System.Net.Sockets;

internal static class TcpClientExtensions
{
    public static void Connect(this TcpClient client, IPAddress address, int port, TimeSpan timeout, OperationBase parentOperation)
    {
        Guard.NotNull(nameof(address), address);
        // Only the lower bound is checked here; the port's upper bound is left to the socket call.
        Guard.GreaterThan(nameof(port), port, 0, "The specified port must be greater than zero");

        using RuntimeSupportOperation operation = new RuntimeSupportOperation(
            nameof(TcpClientExtensions),
            "Connect",
            parentOperation);

        if (timeout.TotalMilliseconds > 0)
        {
            operation.RawData($"Connecting to server at {address}:{port} with a timeout of {timeout}...");

            IAsyncResult result = client.BeginConnect(address, port, null, null);
            // `WaitOne` returns on completion or timeout; its return value is ignored and
            // `IsCompleted` decides instead.
            result.AsyncWaitHandle.WaitOne(timeout);

            if (result.IsCompleted)
            {
                // `EndConnect` rethrows any connection failure, such as a refused connection, to
                // the caller.
                client.EndConnect(result);
            }
            else
            {
                throw new TcpServerUnavailableException($"Failed to connect to {address}:{port} within the specified timeout", address, port);
            }
        }
        else
        {
            operation.RawData($"Connecting to server at {address}:{port}...");

            client.Connect(address, port);
        }
    }

    public static string GetEndPointDescription(this TcpClient client)
    {
        // Every link is null-checked, so a null client or an unconnected socket yields "<Unknown>"
        // instead of throwing.
        if (client != null && client.Client != null && client.Client.RemoteEndPoint != null)
        {
            return $"<{client.Client.RemoteEndPoint}>";
        }

        return "<Unknown>";
    }
}
