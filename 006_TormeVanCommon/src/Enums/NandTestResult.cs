/*
 * Byte-sized test outcome; Unknown (0) means no result, and Failed aliases Corrupt.
 */
namespace TormeVan.Common.Enums
{
    public enum NandTestResult : byte
    {
        Unknown = 0,
        Ok,
        Corrupt,
        Failed = Corrupt
    }
}
