/*
 * Sends and receives text messages over a NetworkStream, framing each message between a start
 * marker and an end marker encoded with the chosen encoding. HandleReceivedBytes gathers received
 * bytes in a MemoryStream and is shared by the blocking Run loop and the BeginRead chain that
 * ReadAsync starts. It decodes the buffer, cuts out each complete block, passes its text to the
 * caller's handler and keeps any trailing bytes for the next block. A null result from it means
 * keep reading, and any other result ends the read. SendMessage writes the same framing, and
 * disposal makes IsAlive false so both read paths stop.
 */
using Evtalor.Common;
using Evtalor.RuntimeSupport.Enumerations;
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Evtalor.RuntimeSupport
{
    public class NetworkStreamHandler
        : IDisposableWithState
    {
        #region Constants

        /// <summary>
        /// The markers bound every message in both directions; 4096 is the size of each fresh read
        /// buffer.
        /// </summary>
        static class Constants
        {
            internal const string START_DATA_BLOCK_MARKER = "##!! DATA BLOCK START !!##";
            internal const string END_DATA_BLOCK_MARKER = "##!! DATA BLOCK END !!##";
            internal const int RECEIVE_DATA_BUFFER_SIZE = 4096;
        }

        #endregion Constants

        #region Private Fields

        private NetworkStream _stream;
        private readonly Encoding _encoding;
        private readonly string _remoteEndPoint;
        /// <summary>
        /// Marker lengths in encoded bytes, fixed by the encoding. For example, the start marker's
        /// 26 characters give 26 bytes in a single-byte encoding and 52 in UTF-16.
        /// </summary>
        private readonly int _startDataBlockLength;
        private readonly int _endDataBlockLength;
        /// <summary>
        /// A new buffer is allocated for each read, while _receiveStream holds bytes still waiting
        /// to form a complete block between reads.
        /// </summary>
        private byte[] _receiveBuffer;
        private MemoryStream _receiveStream;
        /// <summary>
        /// Set while a BeginRead chain is running; _lastAsyncResult stays null until that chain
        /// ends with a result.
        /// </summary>
        private IAsyncResult _currentAsyncRead;
        private NetworkStreamHandlerRunResult? _lastAsyncResult;

        #endregion Field Variables

        #region Constructors

        public NetworkStreamHandler(NetworkStream stream, Encoding encoding, string remoteEndPoint)
        {
            Guard.NotNull( "stream", stream );
            Guard.NotNull( "encoding", encoding );

            _stream = stream;
            _encoding = encoding;
            // The end point text is used only in log messages.
            _remoteEndPoint = remoteEndPoint ?? "<Unknown>";

            var markerBytes = _encoding.GetBytes( Constants.START_DATA_BLOCK_MARKER );
            _startDataBlockLength = markerBytes.Length;

            markerBytes = _encoding.GetBytes( Constants.END_DATA_BLOCK_MARKER );
            _endDataBlockLength = markerBytes.Length;

            this.RunException = null;

            this.IsDisposing = false;
            this.IsDisposed = false;
        }

        /// <summary>
        /// Runs only when Dispose was never called; it passes false, so only the state flags change
        /// and the managed streams are not touched.
        /// </summary>
        ~NetworkStreamHandler()
        {
            this.Dispose( false );
        }

        #endregion Constructors

        #region Public Properties

        public bool IsReadingAsync => _currentAsyncRead != null;

        #endregion Public Properties

        #region Public Functions

        public NetworkStreamHandlerRunResult Run(IReceiveDataHandlerWithTimeout handler)
        {
            Guard.NotNull( "handler", handler );

            var result = NetworkStreamHandlerRunResult.Unknown;

            using (var op = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>( "NetworkStreamHandler", "Run" ))
            {
                op.WithOwnCache().SetSilentIfNot( ApplicationLog.TcpIpLogging );

                // Drops any partial block buffered by an earlier run or async read, so framing
                // starts from fresh bytes.
                ReleaseReceiveStream();

                bool exit = false;
                while (!exit)
                {
                    // Defaults to leaving. Only a null result from HandleReceivedBytes, meaning
                    // the handler accepted a block or a block is still incomplete, sets it back to
                    // false.
                    exit = true;

                    try
                    {
                        if (this.IsAlive)
                        {
                            // Set the timeout; read and process any data ...

                            _stream.ReadTimeout = Convert.ToInt32( handler.Timeout.TotalMilliseconds );

                            // The timeout is converted to whole milliseconds, so 30 seconds gives
                            // 30000. A value too large for Int32 makes Convert throw
                            // OverflowException, which ends the run as UnexpectedException.
                            _receiveBuffer = new byte[Constants.RECEIVE_DATA_BUFFER_SIZE];
                            int bytesRead = _stream.Read( _receiveBuffer, 0, _receiveBuffer.Length );

                            var runResult = this.HandleReceivedBytes( bytesRead, handler, op );
                            if (runResult != null)
                            {
                                result = runResult.Value;
                            }
                            else
                            {
                                // The handler says the connection with the end point remains alive, bat there's no received
                                // data yet ... keep reading ...

                                exit = false;
                            }
                        }
                        else
                        {
                            // A disposed or disposing handler ends the run without touching the
                            // stream.
                            result = NetworkStreamHandlerRunResult.ConnectionClosedNormally;
                        }
                    }
                    catch (System.Threading.ThreadAbortException ex)
                    {
                        // Recorded without logging, unlike the two catches below; every caught
                        // exception is kept in RunException for the caller.
                        this.RunException = ex;
                        result = NetworkStreamHandlerRunResult.ThreadAbortException;
                    }
                    catch (SocketException ex)
                    {
                        op.HandleException( ex, "An unexpected exception occurred running the handler" );

                        this.RunException = ex;
                        result = NetworkStreamHandlerRunResult.SocketException;
                    }
                    catch (Exception ex)
                    {
                        op.HandleException( ex, "An unexpected exception occurred running the handler" );

                        this.RunException = ex;
                        result = NetworkStreamHandlerRunResult.UnexpectedException;
                    }
                }

                op.Debug( $"Run completed; result = {result.ToEnglishName()}" );
            }

            return result;
        }

        #region Async Read/Write Functions

        #region Async Read Functions

        /// <summary>
        /// Starts the BeginRead chain and returns its IAsyncResult. If a read is already in flight,
        /// no second one starts and the existing one is returned; a disposed handler returns null.
        /// </summary>
        public IAsyncResult ReadAsync(IReceiveDataHandler handler)
        {
            return ReadAsync( handler, false );
        }

        private IAsyncResult ReadAsync(IReceiveDataHandler handler, bool fromHandleAsyncRead)
        {
            if (this.IsAlive)
            {
                // A call from the completion callback must bypass the in-flight check, because
                // _currentAsyncRead still refers to the read that has just completed.
                if (fromHandleAsyncRead || !this.IsReadingAsync)
                {
                    _lastAsyncResult = null;

                    // Read and process any data.

                    _receiveBuffer = new byte[Constants.RECEIVE_DATA_BUFFER_SIZE];
                    _currentAsyncRead = _stream.BeginRead( _receiveBuffer,
                                                           0, _receiveBuffer.Length,    // Buffer to store the data
                                                           HandleAsyncRead,             // Callback
                                                           handler );
                }
            }
            else
            {
                _currentAsyncRead = null;
            }

            return _currentAsyncRead;
        }

        /// <summary>
        /// Runs when each BeginRead completes. It ends the read, feeds the bytes through
        /// HandleReceivedBytes, and then either starts the next read or ends the chain by clearing
        /// _currentAsyncRead, leaving the reason in _lastAsyncResult.
        /// </summary>
        private void HandleAsyncRead(IAsyncResult ar)
        {
            using (var op = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>( "NetworkStreamHandler", "HandleAsyncRead" ))
            {
                op.WithOwnCache().SetSilentIfNot( ApplicationLog.TcpIpLogging );

                try
                {
                    if (this.IsAlive)
                    {
                        int bytesRead = _stream.EndRead( ar );

                        // Process any data

                        var handler = ar.AsyncState as IReceiveDataHandler;

                        _lastAsyncResult = this.HandleReceivedBytes( bytesRead, handler, op );
                        if (_lastAsyncResult != null)
                        {
                            // The handler says the connection is being closed ...

                            _currentAsyncRead = null;
                        }
                        else
                        {
                            // Kick off the next async read operation ...
                            ReadAsync( handler, true );
                        }
                    }
                    else
                    {
                        _currentAsyncRead = null;
                    }
                }
                catch (Exception ex)
                {
                    op.HandleException( ex, "An unexpected exception occurred handling the async read" );

                    // The chain stops here, so any partial block is dropped along with it.
                    ReleaseReceiveStream();

                    this.RunException = ex;
                    _lastAsyncResult = NetworkStreamHandlerRunResult.UnexpectedException;
                    _currentAsyncRead = null;
                }
            }
        }

        #endregion Async Read Functions

        #region Shared Read Functions

        /// <summary>
        /// Appends the bytes just read and extracts as many complete blocks as the buffer holds. It
        /// returns null to mean keep reading, ConnectionClosedNormally for a zero-byte read (end of
        /// stream), or CallbackRequestedExit when the handler returns anything but true.
        /// </summary>
        private NetworkStreamHandlerRunResult? HandleReceivedBytes(int bytesRead,
                                                                   IReceiveDataHandler handler,
                                                                   RuntimeSupportOperation parentOperation = null)
        {
            NetworkStreamHandlerRunResult? result = null;

            using (var op = new RuntimeSupportOperation( "NetworkStreamHandler", "HandleReceivedBytes", parentOperation ))
            {
                if (bytesRead != 0)
                {
                    op.RawData( $"{bytesRead:#,##0} bytes received from {_remoteEndPoint}" );

                    if (_receiveStream == null)
                    {
                        // A full buffer, or a read exactly the size of the start marker, reserves
                        // 20480 bytes; any other size starts the stream at the size of this read,
                        // and it grows on later writes.
                        if (bytesRead == Constants.RECEIVE_DATA_BUFFER_SIZE || bytesRead == _startDataBlockLength)
                        {
                            _receiveStream = new MemoryStream( Constants.RECEIVE_DATA_BUFFER_SIZE * 5 );
                        }
                        else
                        {
                            _receiveStream = new MemoryStream( bytesRead );
                        }
                    }

                    _receiveStream.Write( _receiveBuffer, 0, bytesRead );

                    bool checkForDataBlock = true;
                    while (checkForDataBlock && result == null)
                    {
                        checkForDataBlock = false;

                        string dataBlock = null;
                        // Nothing is decoded until there are at least as many bytes as both
                        // markers together.
                        if (_receiveStream != null && _receiveStream.Length >= _startDataBlockLength + _endDataBlockLength)
                        {
                            // Because receive buffer is fixed at a multiple of 2, Unicode character sets
                            // will require a multiple of 2 bytes.

                            bool lengthTestDue = true;
                            if (!_encoding.IsSingleByte)
                                lengthTestDue = (_receiveStream.Length % 2) == 0;

                            if (lengthTestDue)
                            {
                                var allBytesReceived = _receiveStream.ToArray();
                                var allString = _encoding.GetString( allBytesReceived );
                                var endIndex = allString.IndexOf( Constants.END_DATA_BLOCK_MARKER, StringComparison.Ordinal );
                                // For example, in a single-byte encoding the start marker (26
                                // chars) + "abc" + the end marker (24 chars) gives endIndex 29,
                                // length 29 - 26 = 3, and the block "abc". Requiring endIndex to
                                // be at least 26 keeps the end marker from overlapping the start
                                // marker.
                                if (allString.StartsWith( Constants.START_DATA_BLOCK_MARKER ) && endIndex >= Constants.START_DATA_BLOCK_MARKER.Length)
                                {
                                    var length = endIndex - Constants.START_DATA_BLOCK_MARKER.Length;
                                    dataBlock = allString.Substring( Constants.START_DATA_BLOCK_MARKER.Length, length );

                                    ReleaseReceiveStream();

                                    // Keep any bytes that follow the end marker for the next data block ...
                                    var usedBytes = _encoding.GetByteCount( allString.Substring( 0, endIndex + Constants.END_DATA_BLOCK_MARKER.Length ) );
                                    // usedBytes re-encodes the text up to the end of the end
                                    // marker, which is 53 bytes in the example above. If 60 bytes
                                    // had arrived, the last 7 go into a new stream and the loop
                                    // checks them for another block at once.
                                    if (usedBytes < allBytesReceived.Length)
                                    {
                                        _receiveStream = new MemoryStream( Constants.RECEIVE_DATA_BUFFER_SIZE * 5 );
                                        _receiveStream.Write( allBytesReceived, usedBytes, allBytesReceived.Length - usedBytes );
                                        checkForDataBlock = true;
                                    }
                                }
                            }
                        }

                        if (dataBlock != null)
                        {
                            op.RawData( $"The following data block ({dataBlock.Length:#,##0} characters) has been fully received from {_remoteEndPoint}:{Environment.NewLine}{dataBlock}" );

                            // Have received the complete data block, let the handler process it ...
                            var handlerResult = handler.HandleReceivedData( this, dataBlock, op );
                            // When the handler returns true, the connection stays open and the
                            // loop checks any leftover bytes. Any other return stops the loop and
                            // leaves unchecked bytes buffered.
                            result = handlerResult == true ? (NetworkStreamHandlerRunResult?)null : NetworkStreamHandlerRunResult.CallbackRequestedExit;
                        }
                    }
                }
                else
                {
                    result = NetworkStreamHandlerRunResult.ConnectionClosedNormally;
                }

                if (result != null)
                    op.RawData( $"Result: {result.Value.ToEnglishName()}" );
            }

            return result;
        }

        #endregion Shared Read Functions

        #region Write Function

        /// <summary>
        /// The checks run in order: a null block, a disposed handler, a missing stream and a
        /// non-writable stream each throw before anything is written.
        /// </summary>
        public void SendMessage(string dataBlock, OperationBase parentOperation)
        {
            if (dataBlock == null)
                throw new ArgumentNullException( "dataBlock" );

            if (!this.IsAlive)
                throw new ApplicationException( "This handler has been closed" );

            if (_stream == null)
                throw new NullReferenceException( "The network stream object is not set" );

            if (!_stream.CanWrite)
                throw new ApplicationException( "The network stream object is not writable" );

            using (var op = new RuntimeSupportOperation( "NetworkStreamHandler", "SendMessage", parentOperation ))
            {
                op.WithOwnCache().SetSilentIfNot( ApplicationLog.TcpIpLogging );

                op.RawData( $"The following data block ({dataBlock.Length:#,##0} characters) is being sent to {_remoteEndPoint}:{Environment.NewLine}{dataBlock}" );

                byte[] byteBuffer = null;

                // Start marker, payload and end marker go out as three separate writes in this
                // handler's encoding, matching the framing HandleReceivedBytes looks for.
                byteBuffer = _encoding.GetBytes( Constants.START_DATA_BLOCK_MARKER );
                _stream.Write( byteBuffer, 0, byteBuffer.Length );

                byteBuffer = _encoding.GetBytes( dataBlock );
                _stream.Write( byteBuffer, 0, byteBuffer.Length );

                byteBuffer = _encoding.GetBytes( Constants.END_DATA_BLOCK_MARKER );
                _stream.Write( byteBuffer, 0, byteBuffer.Length );
            }
        }

        #endregion Write Function

        #endregion Async Read/Write Functions

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Disposes and clears the buffer so the next read starts a new stream; does nothing when
        /// nothing is buffered.
        /// </summary>
        private void ReleaseReceiveStream()
        {
            if (_receiveStream != null)
            {
                _receiveStream.DisposeWithoutException();
                _receiveStream = null;
            }
        }

        #endregion Private Functions

        #region IDisposableWithState Members

        public Exception RunException { get; private set; }

        /// <summary>
        /// Becomes false as soon as disposal starts, which is what stops the Run loop and the async
        /// read chain from using the stream.
        /// </summary>
        private bool IsAlive => !this.IsDisposing && !this.IsDisposed;

        private bool IsDisposing { get; set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Once IsDisposed is set, further calls do nothing. Only the call from Dispose
        /// (cleanDisposal true) releases the buffer and the network stream; the finalizer path only
        /// marks the handler disposed.
        /// </summary>
        private void Dispose(bool cleanDisposal)
        {
            if (!this.IsDisposed)
            {
                this.IsDisposing = true;

                if (cleanDisposal)
                {
                    ReleaseReceiveStream();

                    if (_stream != null)
                    {
                        _stream.DisposeWithoutException();
                        _stream = null;
                    }
                }

                this.IsDisposed = true;
            }
        }

        #endregion IDisposableWithState Members
    }
}
