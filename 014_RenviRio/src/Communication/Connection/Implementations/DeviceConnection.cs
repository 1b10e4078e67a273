/*
 * Runs one controller link. Open opens the ISerialConnection, stamps LastReceived, starts a
 * background receive thread and sends a DeviceInfo request. The thread feeds each byte to a
 * PacketReader and hands finished packets to OnPacket. OnPacket routes CRC failures to
 * CrcPacketFail, stores a parsed DeviceInfoResult and sets ConnectionStatus true, then raises
 * PacketReceived. The loop ends when IsOpened goes false, or when the link yields no byte and is
 * no longer connected; it then calls Close, which sets ConnectionStatus false. _stateLock guards
 * opening, closing and the status flag, and _sendLock serialises writes.
 */
using Common.Logging;
using RenviRio.Protocol;
using RenviRio.Protocol.Messages;
using RenviRio.Protocol.Messages.DataPages;

namespace RenviRio.Communication.Connection.Implementations
{
    /// <summary>
    /// A device connection over a byte link: Open starts a receive thread that cuts the stream
    /// into packets and asks the device who it is; the link's end (or Close) ends it.
    /// </summary>
    public class DeviceConnection : IDeviceConnection
    {
        private readonly ISerialConnection _link;
        private readonly object _openArgs;
        private readonly ILog _logger;
        private readonly object _stateLock = new object();
        private readonly object _sendLock = new object();
        private Thread _receiveThread;
        /// <summary>
        /// The time is stored as ticks in a long so Interlocked can write it on the receive thread
        /// and read it on other threads without a lock.
        /// </summary>
        private long _lastReceivedTicks;

        public DeviceConnection(ISerialConnection link, object openArgs, DeviceConnectionType connectionType, ILog logger)
        {
            _link = link;
            _openArgs = openArgs;
            ConnectionType = connectionType;
            _logger = logger;
        }

        /// <summary>
        /// Each device has a link of its own, so packets carry address 0.
        /// </summary>
        public byte Address => 0;

        public DeviceConnectionType ConnectionType { get; }

        public bool IsOpened { get; private set; }

        public bool ConnectionStatus { get; private set; }

        public DeviceInformation DeviceInformation { get; private set; }

        /// <summary>
        /// When the last packet came in (or the link was opened), UTC.
        /// </summary>
        public DateTime LastReceived => new DateTime(Interlocked.Read(ref _lastReceivedTicks), DateTimeKind.Utc);

        public event EventHandler<bool> ConnectionStatusChanged;

        public event PacketReceivedEventHandler PacketReceived;

        public event EventHandler<Packet> CrcPacketFail;

        public bool Open()
        {
            lock (_stateLock)
            {
                // A second Open returns true without touching the link or starting another thread.
                if (IsOpened)
                    return true;
                // A failed link open leaves IsOpened false and starts no thread.
                if (!_link.Open(_openArgs))
                    return false;
                // IsOpened is set before the thread starts, because ReceiveLoop runs only while it
                // is true.
                IsOpened = true;
                // Stamping the time on open gives the device a full Timeout to answer before the
                // manager's poll treats it as silent.
                Interlocked.Exchange(ref _lastReceivedTicks, DateTime.UtcNow.Ticks);
                _receiveThread = new Thread(ReceiveLoop) { IsBackground = true, Name = nameof(DeviceConnection) };
                _receiveThread.Start();
            }

            // This is sent outside _stateLock. Its answer arrives later through OnPacket, which
            // sets ConnectionStatus.
            RequestDeviceInformation();
            return true;
        }

        public void Close()
        {
            Thread receiveThread;
            lock (_stateLock)
            {
                if (!IsOpened)
                    return;
                // Clearing IsOpened makes the receive loop stop at its next check.
                IsOpened = false;
                _link.Close();
                receiveThread = _receiveThread;
            }

            // The receive thread itself calls Close when its loop ends, so the join is skipped
            // there. Any other caller waits up to one second for that thread to finish.
            if (receiveThread != Thread.CurrentThread)
                receiveThread.Join(1000);
            // ConnectionStatusChanged fires here only if the status was true before.
            SetStatus(false);
        }

        public bool Send(Packet packet)
        {
            // The lock keeps the bytes of two packets from interleaving on the link. The IsOpened
            // check inside it throws instead of writing to a closed link.
            lock (_sendLock)
            {
                if (!IsOpened)
                    throw new InvalidOperationException("The device connection is not open.");
                // A short write, such as 10 of 12 bytes, returns false.
                return _link.Send(packet.Bytes, (uint)packet.Bytes.Length) == packet.Bytes.Length;
            }
        }

        /// <summary>
        /// Asks the device for its DeviceInformation; its answer sets ConnectionStatus.
        /// </summary>
        public void RequestDeviceInformation()
        {
            try
            {
                Send(new Packet(PacketType.DeviceInfo, Address, Array.Empty<byte>()));
            }
            catch (InvalidOperationException)
            {
                // Closed meanwhile: the next Open asks again.
            }
        }

        private void ReceiveLoop()
        {
            var reader = new PacketReader();
            while (IsOpened)
            {
                var value = _link.Receive();
                // A negative value means no byte. The loop leaves only if the link also reports it
                // is not connected; otherwise it sleeps 10 ms and tries again.
                if (value < 0)
                {
                    if (!_link.Connected)
                        break;
                    Thread.Sleep(10);
                    continue;
                }

                // Push returns null until a packet is complete, so a packet's bytes build up over
                // many iterations.
                var packet = reader.Push((byte)value);
                if (packet != null)
                    OnPacket(packet);
            }

            // When the link drops, this clears IsOpened and ConnectionStatus. If Close already
            // ran, the call returns at once.
            Close();
        }

        private void OnPacket(Packet packet)
        {
            // Every packet counts as traffic for LastReceived, including one with a bad CRC.
            Interlocked.Exchange(ref _lastReceivedTicks, DateTime.UtcNow.Ticks);
            try
            {
                if (!packet.CrcValid)
                {
                    CrcPacketFail?.Invoke(this, packet);
                    return;
                }

                if (packet.Type == PacketType.DeviceInfoResult)
                {
                    // A payload that FromBytes returns null for leaves the previous
                    // DeviceInformation and the status unchanged.
                    var information = DeviceInformation.FromBytes(packet.Payload);
                    if (information != null)
                    {
                        DeviceInformation = information;
                        SetStatus(true);
                    }
                }

                PacketReceived?.Invoke(this, new PacketReceivedEventArgs(new ReceivedPacket(packet)));
            }
            catch (Exception e)
            {
                // Any exception from parsing or from a subscriber is logged and swallowed, so the
                // receive loop keeps running.
                _logger.Error($"Handling {packet} failed", e);
            }
        }

        private void SetStatus(bool connected)
        {
            lock (_stateLock)
            {
                // Only a change is reported. The event is raised after the lock is released, so
                // handlers do not run while _stateLock is held.
                if (ConnectionStatus == connected)
                    return;
                ConnectionStatus = connected;
            }

            ConnectionStatusChanged?.Invoke(this, connected);
        }
    }
}
