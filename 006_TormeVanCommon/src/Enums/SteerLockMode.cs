/*
 * Byte-sized steering lock modes: Locked 0, Manual 1, Automatic 2.
 */
namespace TormeVan.Common.Enums
{
    public enum SteerLockMode : byte
    {
        Locked = 0,
        Manual,
        Automatic
    }
}
