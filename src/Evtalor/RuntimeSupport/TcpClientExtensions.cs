/*
 * Connects a TcpClient with an optional time limit, and gives a printable form of its remote end
 * point; both log under the caller's operation.
 */
namespace Evtalor.RuntimeSupport
{
  using System;
  using System.Net;
  using System.Net.Sockets;
  using Evtalor.Common;
  using Evtalor.RuntimeSupport.Exceptions;

  internal static class TcpClientExtensions
  {
    public static void Connect(this TcpClient client, IPAddress address, int port, TimeSpan timeout, OperationBase parentOperation)
    {
      Guard.NotNull(nameof(address), address);
      Guard.GreaterThan(nameof(port), port, 0, "The specified port must be greater than zero");
      using (RuntimeSupportOperation runtimeSupportOperation = new RuntimeSupportOperation("TcpClientExtensions", "Connect", parentOperation))
      {
        // A positive timeout starts BeginConnect and waits on its handle; if the attempt has not
        // completed by then, TcpServerUnavailableException is thrown. A zero or negative timeout
        // falls back to the blocking Connect.
        if (timeout.TotalMilliseconds > 0.0)
        {
          runtimeSupportOperation.RawData($"Connecting to server at {address}:{port} with a timeout of {timeout}...");
          IAsyncResult asyncResult = client.BeginConnect(address, port, null, null);
          asyncResult.AsyncWaitHandle.WaitOne(timeout);
          if (asyncResult.IsCompleted)
          {
            // EndConnect rethrows any socket error from the completed attempt, such as a refused
            // connection.
            client.EndConnect(asyncResult);
            return;
          }
          throw new TcpServerUnavailableException($"Failed to connect to {address}:{port} within the specified timeout", address, port, null);
        }
        runtimeSupportOperation.RawData($"Connecting to server at {address}:{port}...");
        client.Connect(address, port);
      }
    }

    public static string GetEndPointDescription(this TcpClient client)
    {
      // Any missing link in the chain gives '<Unknown>' instead of throwing.
      if (client != null && client.Client != null && client.Client.RemoteEndPoint != null)
      {
        return $"<{client.Client.RemoteEndPoint}>";
      }
      return "<Unknown>";
    }
  }
}
