/*
 * Sends one XML request to a TCP server and returns its single reply as a string, trying each
 * address that an end point resolves to until one answers. Every public overload funnels through
 * FlexibleEndPoint into the end-point version, which resolves the addresses, opens a log operation
 * and loops over them. For each address the private overload connects through
 * TcpClientExtensions.Connect, sets the socket timeouts, sends through NetworkStreamHandler and
 * lets a ReceiveDataManager capture the reply. Each catch decides whether a failure ends the whole
 * call or moves on to the next address.
 */
namespace Evtalor.RuntimeSupport
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net;
  using System.Net.Sockets;
  using System.Text;
  using Evtalor.Common;
  using Evtalor.RuntimeSupport.Enumerations;
  using Evtalor.RuntimeSupport.Exceptions;

  public static class CommsHelper
  {
    /// <summary>
    /// Callback for NetworkStreamHandler.Run: it supplies the receive timeout, keeps the latest
    /// data passed to it and always returns false; the caller treats only a CallbackRequestedExit
    /// result as a received reply.
    /// </summary>
    private class ReceiveDataManager : IReceiveDataHandlerWithTimeout
    {
      private readonly TimeSpan _timeout;

      private string _data;

      internal ReceiveDataManager(TimeSpan timeout)
      {
        _timeout = timeout;
      }

      public string Data => _data;

      TimeSpan IReceiveDataHandlerWithTimeout.Timeout => _timeout;

      bool IReceiveDataHandler.HandleReceivedData(NetworkStreamHandler handler, string data, OperationBase parentOperation)
      {
        _data = data;
        return false;
      }
    }

    public static string SendAndReceiveWithServer(string address, int port, TimeSpan timeout, string requestXml, bool throwOnCommunicationException = false, bool alwaysReport = false)
    {
      return SendAndReceiveWithServer(address, port, timeout, timeout, requestXml, throwOnCommunicationException, alwaysReport);
    }

    public static string SendAndReceiveWithServer(string address, int port, TimeSpan connectTimeout, TimeSpan sendReceiveTimeout, string requestXml, bool throwOnCommunicationException = false, bool alwaysReport = false)
    {
      return SendAndReceiveWithServer(new FlexibleEndPoint(address), port, connectTimeout, sendReceiveTimeout, requestXml, throwOnCommunicationException, alwaysReport);
    }

    public static string SendAndReceiveWithServer(IPAddress address, int port, TimeSpan timeout, string requestXml, bool throwOnCommunicationException = false, bool alwaysReport = false)
    {
      return SendAndReceiveWithServer(address, port, timeout, timeout, requestXml, throwOnCommunicationException, alwaysReport);
    }

    public static string SendAndReceiveWithServer(IPAddress address, int port, TimeSpan connectTimeout, TimeSpan sendReceiveTimeout, string requestXml, bool throwOnCommunicationException = false, bool alwaysReport = false)
    {
      return SendAndReceiveWithServer(new FlexibleEndPoint(address), port, connectTimeout, sendReceiveTimeout, requestXml, throwOnCommunicationException, alwaysReport);
    }

    /// <summary>
    /// Tries the resolved addresses in order and returns the first non-null reply; it never returns
    /// null, because a call that gets no reply throws TcpServerUnavailableException. The port must
    /// be greater than zero.
    /// </summary>
    public static string SendAndReceiveWithServer(FlexibleEndPoint endPoint, int port, TimeSpan connectTimeout, TimeSpan sendReceiveTimeout, string requestXml, bool throwOnCommunicationException = false, bool alwaysReport = false)
    {
      Guard.NotNull(nameof(endPoint), endPoint);
      Guard.NotNullEmptyOrWhitespace(nameof(requestXml), requestXml);
      Guard.GreaterThan(nameof(port), port, 0, "The specified port must be greater than zero");
      string result = null;
      List<Exception> list = new List<Exception>();
      using (RuntimeSupportOperation runtimeSupportOperation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>("CommsHelper", "SendAndReceiveWithServer"))
      {
        // Logs from this operation and its children are suppressed unless TCP/IP logging is on
        // globally or the caller passes alwaysReport.
        runtimeSupportOperation.SetSilentIf(!ApplicationLog.TcpIpLogging && !alwaysReport);
        IEnumerable<IPAddress> enumerable = null;
        try
        {
          enumerable = endPoint.GetResolvedAddresses(runtimeSupportOperation);
        }
        catch (Exception innerException)
        {
          throw new TcpServerUnavailableException("Failed to resolve end point '" + endPoint.Formatted + "'", endPoint, port, innerException);
        }
        // A zero send/receive timeout becomes 10 seconds, but a zero connect timeout is passed on
        // unchanged, so Connect uses the plain blocking connect.
        if (sendReceiveTimeout.TotalMilliseconds == 0.0)
        {
          sendReceiveTimeout = TimeSpan.FromSeconds(10.0);
        }
        // If resolution yields no addresses, the loop does nothing, result stays null and the
        // exception below is thrown with a null inner exception.
        foreach (IPAddress item in enumerable)
        {
          try
          {
            result = SendAndReceiveWithServer(item, port, connectTimeout, sendReceiveTimeout, requestXml, throwOnCommunicationException, runtimeSupportOperation);
            if (result != null)
            {
              break;
            }
            // The private overload returns null when the run ends some other way and
            // throwOnCommunicationException is false; throwing here records that as a failure so
            // the next address is tried.
            throw new NullReferenceException("The response XML was null");
          }
          catch (TcpServerCommunicationException)
          {
            // The private overload throws this when throwOnCommunicationException is true, and it
            // propagates without trying the remaining addresses.
            throw;
          }
          catch (Exception ex)
          {
            // Any other exception is kept and logged, and the loop moves on to the next address.
            list.Add(ex);
            runtimeSupportOperation.HandleException(ex, $"An unexpected exception occurred connecting to server {item}:{port}");
          }
        }
        if (result == null)
        {
          // Only the last failure becomes the inner exception; the earlier failures stay in the
          // list and are not passed on.
          Exception lastException = list.LastOrDefault();
          throw new TcpServerUnavailableException($"Failed to send/receive with end point {endPoint.Formatted}:{port}", endPoint, port, lastException);
        }
      }
      return result;
    }

    /// <summary>
    /// Handles a single address: it returns the reply, returns null when no reply arrives and
    /// throwOnCommunicationException is false, or throws.
    /// </summary>
    private static string SendAndReceiveWithServer(IPAddress address, int port, TimeSpan connectTimeout, TimeSpan sendReceiveTimeout, string requestXml, bool throwOnCommunicationException, OperationBase parentOperation)
    {
      string result = null;
      using (RuntimeSupportOperation runtimeSupportOperation = new RuntimeSupportOperation("CommsHelper", "SendAndReceiveWithServer", parentOperation))
      {
        try
        {
          using (TcpClient tcpClient = new TcpClient(address.AddressFamily))
          {
            tcpClient.Connect(address, port, connectTimeout, runtimeSupportOperation);
            runtimeSupportOperation.RawData($"Connection established; setting send/receive timeout to {sendReceiveTimeout}");
            // Both socket timeouts take whole milliseconds, so 10 seconds becomes 10000; a span
            // beyond Int32 range makes Convert.ToInt32 throw OverflowException, which the
            // SocketException catch below does not handle.
            tcpClient.ReceiveTimeout = Convert.ToInt32(sendReceiveTimeout.TotalMilliseconds);
            tcpClient.SendTimeout = Convert.ToInt32(sendReceiveTimeout.TotalMilliseconds);
            using (NetworkStream stream = tcpClient.GetStream())
            {
              runtimeSupportOperation.RawData(string.Format("Sending data to server ({0:#,##0} characters)...", requestXml.Length));
              NetworkStreamHandler networkStreamHandler = new NetworkStreamHandler(stream, Encoding.Unicode, $"{address}:{port}");
              networkStreamHandler.SendMessage(requestXml, runtimeSupportOperation);
              runtimeSupportOperation.RawData("Waiting for response from server...");
              ReceiveDataManager receiveDataManager = new ReceiveDataManager(sendReceiveTimeout);
              NetworkStreamHandlerRunResult networkStreamHandlerRunResult = networkStreamHandler.Run(receiveDataManager);
              // Only a run that the callback ended counts as success; any other result is either
              // thrown or logged, and result stays null.
              if (networkStreamHandlerRunResult == NetworkStreamHandlerRunResult.CallbackRequestedExit)
              {
                result = receiveDataManager.Data;
                runtimeSupportOperation.RawData($"Received data from server ({result.Length:#,##0} characters)");
              }
              else
              {
                if (throwOnCommunicationException)
                {
                  throw new TcpServerCommunicationException($"An unexpected exception communicating with server '{address}'", address, networkStreamHandlerRunResult, networkStreamHandler.RunException);
                }
                runtimeSupportOperation.Error("Failed to receive data from server: " + networkStreamHandlerRunResult.ToEnglishName());
              }
            }
          }
        }
        catch (System.Net.Sockets.SocketException ex)
        {
          // These three socket error codes are logged as plain errors, and any other socket error
          // goes through HandleException at warning level; either way the caller receives
          // TcpServerUnavailableException.
          if (ex.ErrorCode == (int)SocketError.TimedOut || ex.ErrorCode == (int)SocketError.ConnectionRefused || ex.ErrorCode == (int)SocketError.HostNotFound)
          {
            runtimeSupportOperation.Error($"Failed to connect to server '{address}:{port}': {ex.Message}");
          }
          else
          {
            runtimeSupportOperation.HandleException(ex, $"Failed to connect to server '{address}:{port}'", HandleExceptionBehaviour.Warning);
          }
          throw new TcpServerUnavailableException($"Server '{address}:{port}' is not available", address, port, ex);
        }
      }
      return result;
    }
  }
}
