/*
 * Adds, checks, reads and strips a CRC at the start or end of a stream; AppendCrc and PrependCrc
 * fix the position, while the other three take a CrcPosition.
 */
using System.IO;

namespace Velmezo.SD7.App.Maui
{
    public interface ICrcFileService
    {
        System.IO.MemoryStream AppendCrc(Stream stream);
        bool CheckCrc(System.IO.MemoryStream mem, CrcPosition crcPosition);
        uint ExtractCrc(System.IO.MemoryStream mem, CrcPosition crcPosition);
        System.IO.MemoryStream PrependCrc(Stream stream);
        System.IO.MemoryStream RemoveCrc(Stream stream, CrcPosition crcPosition);
    }
}
