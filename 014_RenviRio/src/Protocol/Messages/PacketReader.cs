namespace RenviRio.Protocol.Messages
{
    /// <summary>
    /// Cuts the byte stream of a link into packets: bytes before a sync byte are skipped, and a
    /// frame whose CRC does not match comes out with CrcValid false.
    /// </summary>
    public class PacketReader
    {
        private readonly List<byte> _frame = new List<byte>();

        /// <summary>
        /// Takes the next byte; returns the packet it completes, or null.
        /// </summary>
        public Packet Push(byte value)
        {
            if (_frame.Count == 0 && value != Packet.Sync)
                return null;
            _frame.Add(value);
            if (_frame.Count < Packet.HeaderSize)
                return null;
            var length = _frame[3] | _frame[4] << 8;
            if (_frame.Count < Packet.HeaderSize + length + Packet.CrcSize)
                return null;

            var frame = _frame.ToArray();
            _frame.Clear();
            var packet = new Packet((PacketType)frame[1], frame[2], frame.AsSpan(Packet.HeaderSize, length).ToArray());
            // The packet frames the same header and payload anew, so only a wrong CRC makes it differ.
            packet.CrcValid = frame.AsSpan().SequenceEqual(packet.Bytes);
            return packet;
        }
    }

    /// <summary>
    /// A packet as it came in from a device.
    /// </summary>
    public class ReceivedPacket
    {
        public ReceivedPacket(Packet packet)
        {
            Packet = packet;
        }

        public Packet Packet { get; }
    }
}
