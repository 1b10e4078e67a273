/*
 * Defines a fixed-layout binary record of one unload's identifiers, weight, position, times and
 * crop readings.
 */
using System.Runtime.InteropServices;

namespace TormeVan.Farm.UefOperations
{
    /// <summary>
    /// Fields sit in declaration order with no padding, 96 bytes in total; reordering or resizing
    /// any field shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UefLogEntry
    {
        public ulong UnloadID;
        public ulong FieldID;
        public ulong TruckID;
        public ulong BinID;
        public ulong CropID;
        public long Weight;
        public long Latitude;
        public long Longitude;

        public uint StartDate;
        public uint StartTime;

        public uint EndDate;
        public uint EndTime;

        public ulong CropDensity;
        public short CropTemperature;
        public ushort CropMoisture;
        public uint CalibrationFactor;
    }

}
