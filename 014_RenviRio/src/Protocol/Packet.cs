namespace RenviRio.Protocol
{
    /// <summary>
    /// One frame on the link: sync byte 0xA5, type, address, payload length (2 bytes, little
    /// endian), payload, and the CRC-16 of everything from the type to the end of the payload
    /// (2 bytes, little endian).
    /// </summary>
    public class Packet
    {
        public const byte Sync = 0xA5;
        public const int HeaderSize = 5;
        public const int CrcSize = 2;

        public Packet(PacketType type, byte address, byte[] payload)
        {
            Type = type;
            Address = address;
            Payload = payload ?? Array.Empty<byte>();
            Bytes = new byte[HeaderSize + Payload.Length + CrcSize];
            Bytes[0] = Sync;
            Bytes[1] = (byte)type;
            Bytes[2] = address;
            Bytes[3] = (byte)Payload.Length;
            Bytes[4] = (byte)(Payload.Length >> 8);
            Payload.CopyTo(Bytes, HeaderSize);
            var crc = Crc16.Compute(Bytes, 1, HeaderSize - 1 + Payload.Length);
            Bytes[Bytes.Length - 2] = (byte)crc;
            Bytes[Bytes.Length - 1] = (byte)(crc >> 8);
        }

        public PacketType Type { get; }

        public byte Address { get; }

        public byte[] Payload { get; }

        /// <summary>
        /// The whole frame as it goes on the link.
        /// </summary>
        public byte[] Bytes { get; }

        /// <summary>
        /// False for a received frame whose CRC did not match its contents.
        /// </summary>
        public bool CrcValid { get; internal set; } = true;

        public override string ToString() => $"{Type} address {Address}, {Payload.Length} payload bytes";
    }
}
