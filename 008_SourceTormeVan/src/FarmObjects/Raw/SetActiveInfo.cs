/*
 * Builds the request structs the app sends to change the controller's active record. Each one
 * pairs the id the app believes is active with the full raw record to activate. A constructor
 * splits the previous record's Guid into its two halves and then fills the raw record through the
 * model's explicit conversion. A null previous record is sent as Guid.Empty, which stands for no
 * current active record. Pack = 1 puts the previous id first and the record straight after it.
 */
using System.Runtime.InteropServices;
using TormeVan.Common;

namespace TormeVan.Farm.FarmObjects.Raw
{
    // What the app sends to make a record the controller's active one. Each message carries the
    // id the app believes is active now (Previous) and the record to make active, so the
    // controller can refuse a change based on a stale view.

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetRawActiveDataContainerInfo
    {
        /// <summary>
        /// The previous id comes first, so the controller can check it before reading the record
        /// that follows.
        /// </summary>
        public UInt64 PreviousId;
        public UInt64 PreviousIdExtended;
        public RawActiveDataContainerInfo ActiveDataContainer;

        public SetRawActiveDataContainerInfo(ControllerActiveDataContainer previous, ControllerActiveDataContainer active)
        {
            // Passing null for previous sends Guid.Empty as the believed-active id.
            IdConverter.SetIdAndExtendedFromGuid(previous?.Id ?? Guid.Empty, out PreviousId, out PreviousIdExtended);
            // The explicit conversion builds the whole raw record, so active must not be null.
            ActiveDataContainer = (RawActiveDataContainerInfo)active;
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetActiveCropInfo
    {
        public UInt64 PreviousId;
        public UInt64 PreviousIdExtended;
        public RawActiveCropInfo Crop;

        public SetActiveCropInfo(Crop previous, Crop active)
        {
            // The same pattern as above; every Set struct fills its previous id this way.
            IdConverter.SetIdAndExtendedFromGuid(previous?.Id ?? Guid.Empty, out PreviousId, out PreviousIdExtended);
            Crop = (RawActiveCropInfo)active;
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetActiveFieldInfo
    {
        public UInt64 PreviousId;
        public UInt64 PreviousIdExtended;
        public RawActiveFieldInfo Field;

        public SetActiveFieldInfo(Field previous, Field active)
        {
            IdConverter.SetIdAndExtendedFromGuid(previous?.Id ?? Guid.Empty, out PreviousId, out PreviousIdExtended);
            // Uses Field's explicit conversion, so ParentId and LastModifiedDate are not sent.
            Field = (RawActiveFieldInfo)active;
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetActiveTruckInfo
    {
        public UInt64 PreviousId;
        public UInt64 PreviousIdExtended;
        public RawActiveTruckInfo Truck;

        public SetActiveTruckInfo(Truck previous, Truck active)
        {
            IdConverter.SetIdAndExtendedFromGuid(previous?.Id ?? Guid.Empty, out PreviousId, out PreviousIdExtended);
            Truck = (RawActiveTruckInfo)active;
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetActiveParentTruckInfo
    {
        public UInt64 PreviousId;
        public UInt64 PreviousIdExtended;
        public RawActiveParentTruckInfo ParentTruck;

        /// <summary>
        /// Takes Truck models, but sends only ids, because RawActiveParentTruckInfo has no name or
        /// amount fields.
        /// </summary>
        public SetActiveParentTruckInfo(Truck previous, Truck active)
        {
            IdConverter.SetIdAndExtendedFromGuid(previous?.Id ?? Guid.Empty, out PreviousId, out PreviousIdExtended);
            // The raw record is filled by hand from the truck's Id and TruckloadId rather than
            // through a conversion operator. The active truck is dereferenced, so it must not be
            // null.
            IdConverter.SetIdAndExtendedFromGuid(active.Id, out ParentTruck.Id, out ParentTruck.IdExtended);
            IdConverter.SetIdAndExtendedFromGuid(active.TruckloadId, out ParentTruck.TruckloadId, out ParentTruck.TruckloadIdExtended);
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetActiveBinInfo
    {
        public UInt64 PreviousId;
        public UInt64 PreviousIdExtended;
        public RawActiveBinInfo Bin;

        public SetActiveBinInfo(Bin previous, Bin active)
        {
            IdConverter.SetIdAndExtendedFromGuid(previous?.Id ?? Guid.Empty, out PreviousId, out PreviousIdExtended);
            Bin = (RawActiveBinInfo)active;
        }
    }

    /// <summary>
    /// An offset has no id of its own: the crop it belongs to identifies it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetActiveOffsetInfo
    {
        public UInt64 PreviousId;
        public UInt64 PreviousIdExtended;
        public RawActiveOffsetInfo Offset;

        public SetActiveOffsetInfo(MoistureOffset previous, MoistureOffset active)
        {
            // The previous offset is identified by its CropId, since an offset has no id of its
            // own.
            IdConverter.SetIdAndExtendedFromGuid(previous?.CropId ?? Guid.Empty, out PreviousId, out PreviousIdExtended);
            // The cart id travels inside the raw offset record; only the crop id is sent as the
            // previous value.
            Offset = (RawActiveOffsetInfo)active;
        }
    }
}
