namespace RenviRio.FileOperations
{
    /// <summary>
    /// The CRC-32 that files exchanged with the controller carry (polynomial 0x04C11DB7, bits
    /// reflected, result inverted): seeded with 0xFFFFFFFF it is the usual CRC-32 ("123456789"
    /// gives 0xCBF43926).
    /// </summary>
    public static class Crc32
    {
        private static readonly uint[] Table = Enumerable.Range(0, 256).Select(n =>
        {
            var c = (uint)n;
            for (var bit = 0; bit < 8; bit++)
            {
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }

            return c;
        }).ToArray();

        /// <summary>
        /// The CRC of data[start] up to (not including) data[end].
        /// </summary>
        public static uint calculate_crc32(uint initialValue, ref byte[] data, int start, int end)
        {
            var crc = initialValue;
            for (var i = start; i < end; i++)
            {
                crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }

            return ~crc;
        }
    }
}
