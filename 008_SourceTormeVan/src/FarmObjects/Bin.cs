/*
 * Defines the bin record that is saved with protobuf and converted to and from the controller's
 * raw bin info. Every setter goes through Set, so only a real change raises a notification. The
 * explicit casts map the Guid id to and from the controller's id pair, and convert the amounts
 * between doubles and unsigned integers in thousandths.
 */
using ProtoBuf;
using TormeVan.Farm.Common;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects.Raw;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// A storage bin. The accumulated amounts are worked out from unloads and transfers
    /// (FarmInfo.UpdateAccumulatedWeights) and are not stored.
    /// </summary>
    [ProtoContract]
    public class Bin : FarmObjectBase
    {
        private Guid _id;
        private ulong _deprecatedId;
        private string _name;
        private double _volumeCapacityBushels;
        private double _accumulatedWeightKg;
        private double _accumulatedVolumeBushels;
        private DateTime _lastModifiedDate;

        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        [ProtoMember(2)]
        public ulong DeprecatedId { get => _deprecatedId; set => Set(ref _deprecatedId, value); }

        [ProtoMember(3)]
        public string Name { get => _name; set => Set(ref _name, value); }

        [ProtoMember(4)]
        public double VolumeCapacityBushels { get => _volumeCapacityBushels; set => Set(ref _volumeCapacityBushels, value); }

        [ProtoMember(5)]
        public DateTime LastModifiedDate { get => _lastModifiedDate; set => Set(ref _lastModifiedDate, value); }

        /// <summary>
        /// It has no ProtoMember attribute, so protobuf neither writes nor reads it. Its value
        /// comes from the controller cast or from FarmInfo.UpdateAccumulatedWeights.
        /// </summary>
        public double AccumulatedWeightKg { get => _accumulatedWeightKg; set => Set(ref _accumulatedWeightKg, value); }

        public double AccumulatedVolumeBushels { get => _accumulatedVolumeBushels; set => Set(ref _accumulatedVolumeBushels, value); }

        public Bin ShallowCopy() => Copy<Bin>();

        /// <summary>
        /// Only the id, the name and the three amounts are set here; DeprecatedId and
        /// LastModifiedDate keep their defaults.
        /// </summary>
        public static explicit operator Bin(RawActiveBinInfo raw) => new Bin
        {
            Id = IdConverter.GetGuidFromIdAndExtended(raw.Id, raw.IdExtended),
            Name = raw.Name,
            AccumulatedWeightKg = ControllerValueFormatter.UnscaleUlong1000ths(raw.AccumulatedWeight1000ths),
            AccumulatedVolumeBushels = ControllerValueFormatter.UnscaleUlong1000ths(raw.AccumulatedVolume1000ths),
            VolumeCapacityBushels = ControllerValueFormatter.UnscaleUlong1000ths(raw.VolumeCapacity1000ths),
        };

        /// <summary>
        /// The raw form has no DeprecatedId or LastModifiedDate, so a round trip through the
        /// controller drops them. Each amount is rounded to whole thousandths on the way out.
        /// </summary>
        public static explicit operator RawActiveBinInfo(Bin bin)
        {
            var raw = new RawActiveBinInfo
            {
                Name = bin.Name,
                AccumulatedWeight1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(bin.AccumulatedWeightKg),
                AccumulatedVolume1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(bin.AccumulatedVolumeBushels),
                VolumeCapacity1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(bin.VolumeCapacityBushels),
            };
            // Out arguments cannot be used inside an object initializer, so the id pair is written
            // after the initializer.
            IdConverter.SetIdAndExtendedFromGuid(bin.Id, out raw.Id, out raw.IdExtended);
            return raw;
        }
    }
}
