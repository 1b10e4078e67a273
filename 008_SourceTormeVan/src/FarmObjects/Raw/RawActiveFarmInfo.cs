/*
 * Declares the byte layouts exchanged with the controller for its active records, one struct per
 * record kind plus the outer RawActiveFarmInfo that holds them in order. Model classes convert to
 * and from these structs through explicit operators, and SetActiveInfo wraps them into change
 * requests. Because the layouts are sequential with Pack = 1, adding, removing, reordering or
 * retyping any field changes every offset after it.
 */
using System.Runtime.InteropServices;
using TormeVan.Common;

namespace TormeVan.Farm.FarmObjects.Raw
{
    /// <summary>
    /// The controller's active farm records as it reports them. Pack = 1 leaves no padding, so the
    /// field order and types are the byte layout; each id is a Guid split into Id and IdExtended
    /// (IdConverter), and scaled values carry their scale in the name. Names are zero-terminated
    /// single-byte text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawActiveFarmInfo
    {
        /// <summary>
        /// Four bytes; MoistureOffset narrows its long cart value to this width when sending.
        /// </summary>
        public UInt32 CartId;
        /// <summary>
        /// Nested structs are laid out inline, one after another, so the outer record's size is the
        /// sum of theirs.
        /// </summary>
        public RawActiveDataContainerInfo ActiveDataContainer;
        public RawActiveCropInfo Crop;
        public RawActiveFieldInfo Field;
        public RawActiveTruckInfo Truck;
        public RawActiveParentTruckInfo ParentTruck;
        public RawActiveBinInfo Bin;
        public RawActiveOffsetInfo Offset;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct RawActiveDataContainerInfo
    {
        public UInt64 Id;
        public UInt64 IdExtended;
        /// <summary>
        /// ByValTStr reserves exactly RawName.Size bytes in place. A longer string is cut to fit,
        /// and the last byte holds the terminating zero.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RawName.Size)]
        public string Name;
        public UInt32 OpenDate;
        public UInt32 OpenTime;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct RawActiveCropInfo
    {
        public UInt64 Id;
        public UInt64 IdExtended;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RawName.Size)]
        public string Name;
        /// <summary>
        /// Pounds per bushel in thousandths: 56 lb/bu is sent as 56000.
        /// </summary>
        public UInt64 Density1000ths;
        /// <summary>
        /// Signed, since crop temperatures can be below zero: -5.5 °C is sent as -55.
        /// </summary>
        public Int32 Temperature10ths;
        public UInt32 Moisture10ths;
        public UInt32 MoistureId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct RawActiveFieldInfo
    {
        public UInt64 Id;
        public UInt64 IdExtended;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RawName.Size)]
        public string Name;
        public UInt64 Acres1000ths;
        public UInt64 AccumulatedWeight1000ths;
        public UInt64 AccumulatedVolume1000ths;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct RawActiveTruckInfo
    {
        public UInt64 Id;
        public UInt64 IdExtended;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RawName.Size)]
        public string Name;
        public UInt64 TruckloadId;
        public UInt64 TruckloadIdExtended;
        public UInt64 AccumulatedWeight1000ths;
        public UInt64 AccumulatedVolume1000ths;
        public UInt64 WeightCapacity1000ths;
        public UInt64 WeightAlarm1_1000ths;
        public UInt64 WeightAlarm2_1000ths;
        public UInt64 WeightAlarm3_1000ths;
        public UInt64 WeightAlarm4_1000ths;
    }

    /// <summary>
    /// No string fields here, so no CharSet is needed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawActiveParentTruckInfo
    {
        /// <summary>
        /// The parent truck is sent as ids only, with no name or amounts.
        /// </summary>
        public UInt64 Id;
        public UInt64 IdExtended;
        public UInt64 TruckloadId;
        public UInt64 TruckloadIdExtended;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct RawActiveBinInfo
    {
        public UInt64 Id;
        public UInt64 IdExtended;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RawName.Size)]
        public string Name;
        public UInt64 AccumulatedWeight1000ths;
        public UInt64 AccumulatedVolume1000ths;
        public UInt64 VolumeCapacity1000ths;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawActiveOffsetInfo
    {
        public UInt64 CropId;
        public UInt64 CropIdExtended;
        /// <summary>
        /// No ids of its own: the crop id and cart id together identify the offset.
        /// </summary>
        public UInt32 CartId;
        /// <summary>
        /// Signed ten-thousandths: an offset of 1.25 is sent as 12500, and -0.5 as -5000.
        /// </summary>
        public Int32 Offset10000ths;
    }

    internal static class RawName
    {
        /// <summary>
        /// Room for the longest name and its terminating zero.
        /// </summary>
        public const int Size = EConstants.MAX_NAME_STRING_LENGTH + 1;
    }
}
