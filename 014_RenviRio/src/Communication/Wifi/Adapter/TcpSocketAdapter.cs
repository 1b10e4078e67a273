/*
 * Wraps a TCP socket for DeviceConnection. Open connects within the given Timeout, Send writes
 * directly, and Receive hands out bytes from a 2048-byte buffer, refilling it with one blocking
 * socket read when it runs out. Connected turns false on Close, or when a read returns no bytes or
 * fails. Failures come back as false, 0 or -1 rather than as exceptions.
 */
using System.Net.Sockets;

namespace RenviRio.Communication.Wifi.Adapter
{
    /// <summary>
    /// A TCP socket as a byte link. Open takes a TcpDeviceConnectionInfo and gives up after its
    /// Timeout; Receive reads the socket in blocks and hands them out a byte at a time.
    /// </summary>
    public class TcpSocketAdapter : ISerialConnection
    {
        /// <summary>
        /// _index is the next byte to hand out and _count is how many bytes the last read filled;
        /// when _index equals _count the buffer is used up.
        /// </summary>
        private readonly byte[] _buffer = new byte[2048];
        private int _count;
        private int _index;
        private Socket _socket;
        private bool _connected;

        public bool Connected => _connected;

        public bool Open(object args)
        {
            var info = (TcpDeviceConnectionInfo)args;
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            try
            {
                using var timeout = new CancellationTokenSource(info.Timeout);
                // The token cancels the connect after Timeout. Wait then throws an
                // AggregateException, which becomes a false return.
                socket.ConnectAsync(info.Address, info.Port, timeout.Token).AsTask().Wait();
            }
            catch (Exception e) when (e is AggregateException || e is SocketException)
            {
                socket.Dispose();
                return false;
            }

            _socket = socket;
            // Resetting the counters drops any bytes left over from a previous socket.
            _count = _index = 0;
            _connected = true;
            return true;
        }

        public void Close()
        {
            _connected = false;
            _socket?.Dispose();
        }

        public uint Send(byte[] buffer, uint size)
        {
            try
            {
                // The socket may take fewer bytes than asked. DeviceConnection.Send compares the
                // count it gets back.
                return (uint)_socket.Send(buffer, 0, (int)size, SocketFlags.None);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                return 0;
            }
        }

        public short Receive()
        {
            // Example: after a read of 5 bytes, the next five calls return them from the buffer,
            // and the sixth call reads the socket again.
            if (_index < _count)
                return _buffer[_index++];
            try
            {
                _count = _socket.Receive(_buffer);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // A socket error or a disposed socket is handled like a closed connection.
                _count = 0;
            }

            _index = 0;
            if (_count > 0)
                return _buffer[_index++];
            // 0 bytes: the device closed the connection.
            _connected = false;
            return -1;
        }
    }
}
