namespace TormeVan.Core.FileIO;

/// <summary>
/// Service interface for managing CRC (Cyclic Redundancy Check) operations on memory streams.
/// </summary>
public interface ICrcFileService
{
    /// <summary>
    /// Checks the CRC (Cyclic Redundancy Check) value in a memory stream.
    /// </summary>
    /// <param name="mem">The memory stream to check.</param>
    /// <param name="crcPosition">The position of the CRC in the memory stream.</param>
    /// <returns>True if the CRC is valid, false otherwise.</returns>
    bool CheckCrc(MemoryStream mem, CrcPosition crcPosition);

    /// <summary>
    /// Extracts the CRC value from a memory stream.
    /// </summary>
    /// <param name="mem">The memory stream containing the CRC.</param>
    /// <param name="crcPosition">The position of the CRC in the memory stream.</param>
    /// <returns>The extracted CRC value.</returns>
    uint ExtractCrc(MemoryStream mem, CrcPosition crcPosition);

    /// <summary>
    /// Appends a CRC value to the end of a given stream and returns the modified memory stream.
    /// </summary>
    /// <param name="stream">The input stream to which the CRC will be appended.</param>
    /// <returns>A memory stream with the appended CRC.</returns>
    MemoryStream AppendCrc(Stream stream);

    /// <summary>
    /// Prepends a CRC value to the beginning of a given stream and returns the modified memory stream.
    /// </summary>
    /// <param name="stream">The input stream to which the CRC will be prepended.</param>
    /// <returns>A memory stream with the prepended CRC.</returns>
    MemoryStream PrependCrc(Stream stream);

    /// <summary>
    /// Removes the CRC from a given stream and returns the modified memory stream based on the specified CRC position.
    /// </summary>
    /// <param name="stream">The input stream from which the CRC will be removed.</param>
    /// <param name="crcPosition">The position of the CRC in the stream.</param>
    /// <returns>A memory stream with the CRC removed.</returns>
    MemoryStream RemoveCrc(Stream stream, CrcPosition crcPosition);

    /// <summary>
    /// Serializes the data and writes it with its CRC appended.
    /// </summary>
    void AppendCrc<T>(T data, Stream destination);

    /// <summary>
    /// Serializes the data and writes it with its CRC prepended.
    /// </summary>
    void WriteSerializedData<T>(T data, Stream destination);

    /// <summary>
    /// Reads serialized data back, without its prepended CRC when it has one.
    /// </summary>
    T ReadSerializedData<T>(Stream source) where T : class;
}
