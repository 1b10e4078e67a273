/*
 * Raw values for a finished unload, laid out in declaration order with Pack = 1, so no padding
 * sits between fields. Twenty 64-bit and eight 32-bit fields give a fixed size of 192 bytes.
 * Reordering, adding or resizing a field changes every later byte offset.
 */
using System;
using System.Runtime.InteropServices;

namespace TormeVan.Common.RawReadings
{
    /// <summary>
    /// Contains raw values when an unload has been finished.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UnloadDetectedRawReadings
    {
        /// <summary>
        /// Each identifier is stored as two 64-bit halves, a base field and its Extended field.
        /// </summary>
        public UInt64 UnloadId;
        public UInt64 UnloadIdExtended;

        public UInt64 FieldId;
        public UInt64 FieldIdExtended;

        public UInt64 TruckId;
        public UInt64 TruckIdExtended;

        public UInt64 BinId;
        public UInt64 BinIdExtended;

        public UInt64 CropId;
        public UInt64 CropIdExtended;

        /// <summary>
        /// Suffixes mark scaled integers: CropMoisture10ths 145 means 14.5, and UnloadWeight1000ths
        /// 2500 means 2.5.
        /// </summary>
        public UInt64 CropDensity1000ths;
        public Int32 CropTemperature10ths;
        public UInt32 CropMoisture10ths;

        public UInt64 UnloadWeight1000ths;

        public Int64 Latitude;
        public Int64 Longitude;

        public UInt32 StartDate;
        public UInt32 StartTime;
        public UInt32 EndDate;
        public UInt32 EndTime;

        public UInt32 CalibrationFactor;

        public UInt64 TruckloadId;
        public UInt64 TruckloadIdExtended;

        /// <summary>
        /// Signed, so the offset can be negative in ten-thousandths.
        /// </summary>
        public Int32 Offset10000ths;

        public UInt64 ParentTruckloadId;
        public UInt64 ParentTruckloadIdExtended;
        public UInt64 ParentTruckId;
        public UInt64 ParentTruckIdExtended;
    }
}
