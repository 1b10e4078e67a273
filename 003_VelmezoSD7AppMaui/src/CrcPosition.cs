/*
 * Where a CRC sits in a stream; Prepend is 0, the default value.
 */
namespace Velmezo.SD7.App.Maui
{
    public enum CrcPosition
    {
        Prepend = 0,
        Append
    }
}
