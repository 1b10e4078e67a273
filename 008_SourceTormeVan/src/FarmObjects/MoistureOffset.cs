/*
 * Holds one crop's moisture correction for one cart. It converts to and from the controller's
 * RawActiveOffsetInfo, which scales the offset by 10000. The offset has no id of its own: it is
 * found by CropId and CartGuid.
 */
using ProtoBuf;
using TormeVan.Farm.Common;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects.Raw;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// A moisture reading correction (percentage points) for one crop on one cart (CartGuid is the
    /// cart's id as saved in the app's properties).
    /// </summary>
    [ProtoContract]
    public class MoistureOffset : FarmObjectBase
    {
        private Guid _cropId;
        /// <summary>
        /// Saved as a long, although the raw record holds only 32 bits for the cart.
        /// </summary>
        private long _cartGuid;
        private double _offset;
        private DateTime _lastModifiedDate;

        [ProtoMember(1)]
        public Guid CropId { get => _cropId; set => Set(ref _cropId, value); }

        [ProtoMember(2)]
        public long CartGuid { get => _cartGuid; set => Set(ref _cartGuid, value); }

        [ProtoMember(3)]
        public double Offset { get => _offset; set => Set(ref _offset, value); }

        [ProtoMember(4)]
        public DateTime LastModifiedDate { get => _lastModifiedDate; set => Set(ref _lastModifiedDate, value); }

        public MoistureOffset ShallowCopy() => Copy<MoistureOffset>();

        /// <summary>
        /// LastModifiedDate is not in the raw record, so an offset read from the controller has the
        /// default date.
        /// </summary>
        public static explicit operator MoistureOffset(RawActiveOffsetInfo raw) => new MoistureOffset
        {
            CropId = IdConverter.GetGuidFromIdAndExtended(raw.CropId, raw.CropIdExtended),
            CartGuid = raw.CartId,
            Offset = ControllerValueFormatter.UnscaleInt10000ths(raw.Offset10000ths),
        };

        public static explicit operator RawActiveOffsetInfo(MoistureOffset offset)
        {
            // The cast to uint keeps only the low 32 bits of CartGuid; a value that fits in uint
            // passes unchanged.
            var raw = new RawActiveOffsetInfo
            {
                CartId = (uint)offset.CartGuid,
                Offset10000ths = ControllerValueFormatter.RoundDoubleToInt10000ths(offset.Offset),
            };
            // CropId is split into the raw record's two halves, the same way other record ids are.
            IdConverter.SetIdAndExtendedFromGuid(offset.CropId, out raw.CropId, out raw.CropIdExtended);
            return raw;
        }
    }
}
