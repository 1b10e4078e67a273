namespace RenviRio.Parameters
{
    /// <summary>
    /// Little-endian integers of 1 to 8 bytes as numeric parameters carry them on the wire.
    /// </summary>
    public static class RawValue
    {
        /// <summary>
        /// The lowest width bytes of the two's complement of value; a value out of range for the
        /// width wraps.
        /// </summary>
        public static byte[] Encode(decimal value, int width)
        {
            var bits = value < 0 ? unchecked((ulong)(long)value) : (ulong)value;
            var bytes = new byte[width];
            for (var i = 0; i < width && i < 8; i++)
            {
                bytes[i] = (byte)(bits >> (8 * i));
            }

            return bytes;
        }

        /// <summary>
        /// Reads up to 8 bytes; a signed value takes its sign from the last byte it reads.
        /// </summary>
        public static decimal Decode(byte[] bytes, bool isSigned)
        {
            var count = Math.Min(bytes.Length, 8);
            if (count == 0)
                return 0;
            ulong bits = 0;
            for (var i = 0; i < count; i++)
            {
                bits |= (ulong)bytes[i] << (8 * i);
            }

            if (!isSigned)
                return bits;
            var shift = 64 - 8 * count;
            return ((long)(bits << shift)) >> shift;
        }
    }
}
