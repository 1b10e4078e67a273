/*
 * Byte-sized spout direction; Null (0) means no direction.
 */
namespace TormeVan.Common.Enums
{
    public enum SpoutDirection : byte
    {
        Null = 0,
        Min,
        Max
    }
}
