namespace RenviRio.Protocol
{
    /// <summary>
    /// Builds one packet of a fixed type: CreatePacket starts it for an address, the derived
    /// formatter adds payload, CompletePacket frames it (length and CRC) into Packet.
    /// </summary>
    public abstract class PacketFormatter
    {
        private readonly List<byte> _payload = new List<byte>();
        private byte _address;

        protected PacketFormatter(PacketType packetType)
        {
            PacketType = packetType;
        }

        public PacketType PacketType { get; }

        /// <summary>
        /// Null until CompletePacket; CreatePacket clears it again.
        /// </summary>
        public Packet Packet { get; private set; }

        public void CreatePacket(byte address)
        {
            _address = address;
            _payload.Clear();
            Packet = null;
        }

        public void CompletePacket()
        {
            Packet = new Packet(PacketType, _address, _payload.ToArray());
        }

        protected void AddByte(byte value) => _payload.Add(value);

        protected void AddUInt16(ushort value)
        {
            _payload.Add((byte)value);
            _payload.Add((byte)(value >> 8));
        }

        protected void AddBytes(byte[] value) => _payload.AddRange(value);
    }
}
