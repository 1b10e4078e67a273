/*
 * Five 32-bit CRC values, marshalled as a fixed inline array with no padding, making 20 bytes in
 * all.
 */
using System.Runtime.InteropServices;

namespace TormeVan.Parameters.EepromCrcData;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct EepromCrcDataRawReadings
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public UInt32[] Crc;
}
