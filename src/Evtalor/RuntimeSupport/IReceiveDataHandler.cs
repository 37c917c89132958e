using Evtalor.Common;

namespace Evtalor.RuntimeSupport
{
    /// <summary>Receives each complete framed block read by a <see cref="NetworkStreamHandler"/>.</summary>
    public interface IReceiveDataHandler
    {
        /// <returns>True to keep reading from the stream; false to stop.</returns>
        bool HandleReceivedData(NetworkStreamHandler handler, string data, OperationBase parentOperation);
    }

    /// <summary>A <see cref="IReceiveDataHandler"/> that also says how long to wait for data.</summary>
    public interface IReceiveDataHandlerWithTimeout : IReceiveDataHandler
    {
        System.TimeSpan Timeout { get; }
    }
}
