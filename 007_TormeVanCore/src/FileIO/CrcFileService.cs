using Common.Logging;
using Common.Tools;
using TormeVan.Common.Services;
using System;
using System.IO;
using System.Linq;
using RenviRio.FileOperations;
using RenviRio.Protocol;

namespace TormeVan.Core.FileIO
{
    /// <summary>
    /// Adds, checks, extracts and strips a 4-byte CRC32 at the start or end of a file's bytes. The
    /// CRC is always seeded with CRC_INITIAL_VALUE.
    /// </summary>
    public class CrcFileService : ICrcFileService
    {
        private const int CRC_BYTE_LENGTH = 4;
        private const uint CRC_INITIAL_VALUE = 0xFFFFFFFF;
        private ILog _logger;
        private readonly IVelmezoSerializer _serializer;

        public CrcFileService(ILogProvider logProvider, IVelmezoSerializer serializer)
        {
            _logger = logProvider.GetLogger<CrcFileService>();
            _serializer = serializer;
        }

        /// <summary>
        /// Serializes the data and writes it to the destination with its CRC after it.
        /// </summary>
        public void AppendCrc<T>(T data, Stream destination)
        {
            using var serialized = new MemoryStream();
            _serializer.Serialize(serialized, data);
            serialized.Position = 0;
            AppendCrc(serialized).CopyTo(destination);
        }

        /// <summary>
        /// Serializes the data and writes it to the destination with its CRC in front, as the
        /// master data files are read back (RemoveCrc with Prepend).
        /// </summary>
        public void WriteSerializedData<T>(T data, Stream destination)
        {
            using var serialized = new MemoryStream();
            _serializer.Serialize(serialized, data);
            serialized.Position = 0;
            PrependCrc(serialized).CopyTo(destination);
        }

        /// <summary>
        /// Reads data written by WriteSerializedData (or plain serialized data) back.
        /// </summary>
        public T ReadSerializedData<T>(Stream source) where T : class
        {
            return _serializer.Deserialize<T>(RemoveCrc(source, CrcPosition.Prepend));
        }

        /// <summary>
        /// The default position is Prepend, so append-style files must pass CrcPosition.Append
        /// explicitly.
        /// </summary>
        public bool CheckCrc(MemoryStream mem, CrcPosition crcPosition = CrcPosition.Prepend)
        {
            switch (crcPosition)
            {
                case CrcPosition.Prepend:
                    return CheckPrependedCrc(mem);
                case CrcPosition.Append:
                    return CheckAppendedCrc(mem);
                default:
                    throw new ArgumentOutOfRangeException(nameof(crcPosition), crcPosition, null);
            }
        }

        /// <summary>
        /// Calculates the CRC of the specified stream and returns as a uint
        /// </summary>
        /// <param name="mem"> Stream to calculate the CRC for</param>
        /// <param name="crcPosition"> Position of the prepended crc, either Prepend or Append</param>
        /// <returns></returns>
        public uint ExtractCrc(MemoryStream mem, CrcPosition crcPosition = CrcPosition.Prepend)
        {
            // Get the crc from the transmitted file
            switch (crcPosition)
            {
                case CrcPosition.Prepend:
                    return ExtractPrependedCrc(mem);
                case CrcPosition.Append:
                    return ExtractAppendedCrc(mem);
                default:
                    throw new ArgumentOutOfRangeException(nameof(crcPosition), crcPosition, null);
            }
        }

        private bool CheckPrependedCrc(MemoryStream mem)
        {
            var result = false;
            // ToArray copies the whole buffer whatever the current Position, so the check never
            // depends on where the caller left the stream.
            var fileBytes = mem.ToArray();

            // At least one payload byte is required. A 4-byte input holding only a CRC fails the
            // check and is logged.
            if (fileBytes.Length > CRC_BYTE_LENGTH)
            {
                var startIndex = 0;
                // BitConverter reads in platform byte order, matching how AppendCrc and PrependCrc
                // write the CRC with GetBytes.
                var crcFromFile = BitConverter.ToUInt32(fileBytes, startIndex);

                // The CRC covers everything after the first four bytes.
                result = Crc32.calculate_crc32(CRC_INITIAL_VALUE, ref fileBytes, CRC_BYTE_LENGTH, fileBytes.Length)
                    .Equals(crcFromFile);
            }
            else
            {
                _logger.Warn("bytes array too small for crc!");
            }

            // Rewinds so the caller can read the stream again from the start.
            mem.Position = 0;
            return result;
        }

        private bool CheckAppendedCrc(MemoryStream mem)
        {
            var result = false;
            var fileBytes = mem.ToArray();
            if (fileBytes.Length > CRC_BYTE_LENGTH)
            {
                // Example: a 14-byte file gives byteCount 10, so the CRC is read from bytes 10 to
                // 13 and computed over bytes 0 to 9.
                var byteCount = fileBytes.Length - CRC_BYTE_LENGTH;
                var crcFromFile = BitConverter.ToUInt32(fileBytes, byteCount);

                result = Crc32.calculate_crc32(CRC_INITIAL_VALUE, ref fileBytes, 0, byteCount)
                    .Equals(crcFromFile);
            }
            else
            {
                _logger.Warn("bytes array too small for crc!");
            }

            mem.Position = 0;
            return result;
        }

        // https://stackoverflow.com/questions/18015466/fastest-way-to-append-byte
        /// <summary>
        /// post fixes array with crc 32 calculated using special values, as mandated by JCA
        /// </summary>
        /// <param name="stream">source data stream</param>
        /// <returns>BytesAppended, and transmorgified into a memory stream because reasons</returns>
        public MemoryStream AppendCrc(Stream stream)
        {
            // Empty input gets no CRC and comes back as an empty stream rather than a 4-byte one.
            if (stream.Length == 0)
            {
                return new MemoryStream(); // just return a fresh one, I guess?
            }

            using var mem = new MemoryStream();
            // CopyTo starts at the source's current Position, so the caller must rewind the source
            // first.
            stream.CopyTo(mem);
            var rawBytes = mem.ToArray();
            var crc = Crc32.calculate_crc32(CRC_INITIAL_VALUE, ref rawBytes, 0, rawBytes.Length);
            var crcByteArray = BitConverter.GetBytes(crc);
            // Example: 10 input bytes become 14, with the CRC as the last four.
            var bytesAppended = rawBytes.Concat(crcByteArray).ToArray();
            _logger.Info($"CRC checksum calculated as {crc}");
            return new MemoryStream(bytesAppended);
        }

        public MemoryStream PrependCrc(Stream stream)
        {
            if (stream.Length == 0)
            {
                return new MemoryStream(); // just return a fresh one, I guess?
            }

            using var mem = new MemoryStream();
            stream.CopyTo(mem);
            var rawBytes = mem.ToArray();
            var crc = Crc32.calculate_crc32(CRC_INITIAL_VALUE, ref rawBytes, 0, rawBytes.Length);
            var crcByteArray = BitConverter.GetBytes(crc);
            // The CRC goes in front. Example: 10 input bytes become 14, with the CRC as bytes 0 to
            // 3.
            var bytesPrepended = crcByteArray.Concat(rawBytes).ToArray();
            _logger.Info($"CRC checksum calculated as {crc}");
            return new MemoryStream(bytesPrepended);
        }

        public MemoryStream RemoveCrc(Stream stream, CrcPosition crcPosition)
        {
            if (stream.Length == 0)
            {
                return new MemoryStream();
            }

            using var mem = new MemoryStream();
            stream.CopyTo(mem);

            // When the CRC does not match, the data comes back unchanged with its CRC bytes still
            // in place.
            if (!CheckCrc(mem, crcPosition))
            {
                return new MemoryStream(mem.ToArray());
            }

            // Both removal paths set stream.Position themselves, so the source stream must be
            // seekable.
            switch (crcPosition)
            {
                case CrcPosition.Prepend:
                    return RemovePrependedCrc(stream);
                case CrcPosition.Append:
                    return RemoveAppendedCrc(stream);
                default:
                    throw new ArgumentOutOfRangeException(nameof(crcPosition), crcPosition, null);
            }
        }

        private static MemoryStream RemoveAppendedCrc(Stream stream)
        {
            using var mem = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(mem);
            var bytes = mem.ToArray();
            // Drops the last four bytes. Callers reach this only after CheckCrc saw more than four
            // bytes.
            return new MemoryStream(bytes.Take(bytes.Length - CRC_BYTE_LENGTH).ToArray());
        }

        private static MemoryStream RemovePrependedCrc(Stream stream)
        {
            using var mem = new MemoryStream();
            // Skips the CRC by seeking past it rather than copying it and cutting it off.
            stream.Position = CRC_BYTE_LENGTH;
            stream.CopyTo(mem);
            return new MemoryStream(mem.ToArray());
        }

        private static uint ExtractAppendedCrc(Stream stream)
        {
            using var mem = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(mem);
            var fileBytes = mem.ToArray();

            var byteCount = fileBytes.Length - CRC_BYTE_LENGTH;

            // A stream shorter than a CRC yields 0.
            return fileBytes.Length < CRC_BYTE_LENGTH ? 0 : BitConverter.ToUInt32(fileBytes, byteCount);
        }

        private static uint ExtractPrependedCrc(Stream stream)
        {
            using var mem = new MemoryStream();

            // Make sure we start from the beginning
            stream.Position = 0;
            stream.CopyTo(mem);

            // Empty input returns 0 instead of throwing.
            if (mem.Length == 0)
            {
                return 0;
            }

            // Create a new array with just the first 4 bytes
            var crcFromFileByteArray = mem.ToArray().Take(CRC_BYTE_LENGTH).ToArray();

            // One to three bytes leave fewer than four in the array, and BitConverter throws.
            return BitConverter.ToUInt32(crcFromFileByteArray, 0);
        }
    }
}
