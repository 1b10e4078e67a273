/*
 * Where a CRC sits relative to the data: before it, after it, or not at all.
 */
namespace TormeVan.Core.FileIO
{
    public enum CrcPosition
    {
        Prepend,
        Append,
        None
    }
}
