/*
 * Holds one truck or truck compartment for protobuf storage and for exchange with the controller.
 * Compartments are stored nested in their parent's Compartments list. ParentTruck and the
 * accumulated totals have no ProtoMember, so they are rebuilt after loading:
 * FarmInfo.UpdateParentReferences calls UpdateParentReference, and
 * FarmInfo.UpdateAccumulatedWeights fills each truck's totals before
 * RefreshParentTruckAccumulatedKg sums the compartments into their parent. The two explicit
 * operators convert between a truck and the controller's RawActiveTruckInfo, splitting each Guid
 * into an id and an extended id and carrying numbers as thousandths.
 */
using System.Collections.ObjectModel;
using Common.Logging;
using ProtoBuf;
using TormeVan.Farm.Common;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects.Raw;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// A truck, or a compartment of one: a compartment is a truck whose ParentId names the truck
    /// it belongs to, stored in that truck's Compartments (the truck operations add and replace
    /// them there). ParentTruck is a link rebuilt after loading (FarmInfo.UpdateParentReferences).
    /// </summary>
    [ProtoContract]
    public class Truck : FarmObjectBase
    {
        private Guid _id;
        private ulong _deprecatedId;
        private string _name;
        /// <summary>
        /// Null for a truck that is not a compartment; a parent is looked up only when this has a
        /// value.
        /// </summary>
        private Guid? _parentId;
        private Guid _truckloadId;
        private double _weightCapacityKg;
        private double _weightAlarm1Kg;
        private double _weightAlarm2Kg;
        private double _weightAlarm3Kg;
        private double _weightAlarm4Kg;
        private DateTime _lastModifiedDate;
        /// <summary>
        /// Not serialized, so a loaded compartment has no parent link until UpdateParentReference
        /// runs.
        /// </summary>
        private Truck _parentTruck;
        /// <summary>
        /// Starts empty, so the Count checks and the sums in RefreshParentTruckAccumulatedKg see
        /// zero compartments on a new truck rather than null.
        /// </summary>
        private ObservableCollection<Truck> _compartments = new();
        private bool _compartmentAlarmChanged;
        private bool _showCompartments;
        /// <summary>
        /// Not serialized; set by FarmInfo.UpdateAccumulatedWeights from loads of the current
        /// truckload, or taken from the controller by the explicit conversion.
        /// </summary>
        private double _accumulatedWeightKg;
        private double _accumulatedVolumeBushels;

        /// <summary>
        /// The ProtoMember numbers 1 to 12 fix the stored layout of each truck, so they must not be
        /// changed or reused.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        [ProtoMember(2)]
        public ulong DeprecatedId { get => _deprecatedId; set => Set(ref _deprecatedId, value); }

        [ProtoMember(3)]
        public string Name { get => _name; set => Set(ref _name, value); }

        [ProtoMember(4)]
        public Guid? ParentId { get => _parentId; set => Set(ref _parentId, value); }

        /// <summary>
        /// The truckload the truck is filling; a new id starts a new truckload.
        /// </summary>
        [ProtoMember(5)]
        public Guid TruckloadId { get => _truckloadId; set => Set(ref _truckloadId, value); }

        [ProtoMember(6)]
        public double WeightCapacityKg { get => _weightCapacityKg; set => Set(ref _weightCapacityKg, value); }

        [ProtoMember(7)]
        public double WeightAlarm1Kg { get => _weightAlarm1Kg; set => Set(ref _weightAlarm1Kg, value); }

        [ProtoMember(8)]
        public double WeightAlarm2Kg { get => _weightAlarm2Kg; set => Set(ref _weightAlarm2Kg, value); }

        [ProtoMember(9)]
        public double WeightAlarm3Kg { get => _weightAlarm3Kg; set => Set(ref _weightAlarm3Kg, value); }

        [ProtoMember(10)]
        public double WeightAlarm4Kg { get => _weightAlarm4Kg; set => Set(ref _weightAlarm4Kg, value); }

        [ProtoMember(11)]
        public DateTime LastModifiedDate { get => _lastModifiedDate; set => Set(ref _lastModifiedDate, value); }

        public Truck ParentTruck { get => _parentTruck; set => Set(ref _parentTruck, value); }

        /// <summary>
        /// Stored as field 12, so each compartment is written inside its parent truck's entry
        /// rather than as a separate truck.
        /// </summary>
        [ProtoMember(12)]
        public ObservableCollection<Truck> Compartments { get => _compartments; set => Set(ref _compartments, value); }

        /// <summary>
        /// Set by the compartment editor when an alarm level was changed and not yet saved.
        /// </summary>
        public bool CompartmentAlarmChanged { get => _compartmentAlarmChanged; set => Set(ref _compartmentAlarmChanged, value); }

        public bool ShowCompartments { get => _showCompartments; set => Set(ref _showCompartments, value); }

        public double AccumulatedWeightKg { get => _accumulatedWeightKg; set => Set(ref _accumulatedWeightKg, value); }

        public double AccumulatedVolumeBushels { get => _accumulatedVolumeBushels; set => Set(ref _accumulatedVolumeBushels, value); }

        /// <summary>
        /// The copy shares this truck's compartment list.
        /// </summary>
        public Truck ShallowCopy() => Copy<Truck>();

        /// <summary>
        /// The copy gets copies of the compartments, so they can be edited and thrown away.
        /// </summary>
        public Truck DeepCopy()
        {
            // Only the compartment list is replaced after the copy; all other values come from the
            // base class's Copy.
            var copy = Copy<Truck>();
            // Writes the backing field so the copy gets its own list and the original's list is
            // left alone. Each compartment is itself a ShallowCopy, so a compartment's own
            // Compartments list is still shared.
            copy._compartments = new ObservableCollection<Truck>(Compartments.Select(c => c.ShallowCopy()));
            return copy;
        }

        /// <summary>
        /// A truck with compartments carries what its compartments carry.
        /// </summary>
        public void RefreshParentTruckAccumulatedKg()
        {
            // A truck without compartments keeps the totals worked out from its own loads; without
            // this return the sums below would overwrite them with zero.
            if (Compartments.Count == 0)
                return;
            // Replaces the truck's totals rather than adding to them: compartments holding 1200 kg
            // and 800 kg give the parent 2000 kg.
            AccumulatedWeightKg = Compartments.Sum(c => c.AccumulatedWeightKg);
            AccumulatedVolumeBushels = Compartments.Sum(c => c.AccumulatedVolumeBushels);
        }

        /// <summary>
        /// Links ParentTruck to the truck that ParentId names; a missing parent is logged and
        /// leaves the link empty.
        /// </summary>
        public void UpdateParentReference(FarmInfo farmInfo, ILog logger)
        {
            // Searches only the top-level Trucks list, and clears the link when ParentId is null.
            ParentTruck = ParentId.HasValue ? farmInfo.Trucks.FirstOrDefault(t => t.Id == ParentId.Value) : null;
            if (ParentId.HasValue && ParentTruck == null)
            {
                // With a null logger nothing is written, and the link stays null either way.
                logger?.Warn($"Parent truck {ParentId} of {Name} ({Id}) not found");
            }
        }

        /// <summary>
        /// ParentId, LastModifiedDate and Compartments are not set here, so a truck built from
        /// controller data has no compartments or parent until they are linked.
        /// </summary>
        public static explicit operator Truck(RawActiveTruckInfo raw) => new Truck
        {
            Id = IdConverter.GetGuidFromIdAndExtended(raw.Id, raw.IdExtended),
            Name = raw.Name,
            TruckloadId = IdConverter.GetGuidFromIdAndExtended(raw.TruckloadId, raw.TruckloadIdExtended),
            AccumulatedWeightKg = ControllerValueFormatter.UnscaleUlong1000ths(raw.AccumulatedWeight1000ths),
            AccumulatedVolumeBushels = ControllerValueFormatter.UnscaleUlong1000ths(raw.AccumulatedVolume1000ths),
            WeightCapacityKg = ControllerValueFormatter.UnscaleUlong1000ths(raw.WeightCapacity1000ths),
            WeightAlarm1Kg = ControllerValueFormatter.UnscaleUlong1000ths(raw.WeightAlarm1_1000ths),
            WeightAlarm2Kg = ControllerValueFormatter.UnscaleUlong1000ths(raw.WeightAlarm2_1000ths),
            WeightAlarm3Kg = ControllerValueFormatter.UnscaleUlong1000ths(raw.WeightAlarm3_1000ths),
            WeightAlarm4Kg = ControllerValueFormatter.UnscaleUlong1000ths(raw.WeightAlarm4_1000ths),
        };

        /// <summary>
        /// ParentId and LastModifiedDate are not carried into the raw form.
        /// </summary>
        public static explicit operator RawActiveTruckInfo(Truck truck)
        {
            var raw = new RawActiveTruckInfo
            {
                Name = truck.Name,
                AccumulatedWeight1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(truck.AccumulatedWeightKg),
                AccumulatedVolume1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(truck.AccumulatedVolumeBushels),
                WeightCapacity1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(truck.WeightCapacityKg),
                WeightAlarm1_1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(truck.WeightAlarm1Kg),
                WeightAlarm2_1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(truck.WeightAlarm2Kg),
                WeightAlarm3_1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(truck.WeightAlarm3Kg),
                WeightAlarm4_1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(truck.WeightAlarm4Kg),
            };
            // Out arguments need assignable fields of a variable, so the ids are split after the
            // initializer rather than inside it.
            IdConverter.SetIdAndExtendedFromGuid(truck.Id, out raw.Id, out raw.IdExtended);
            IdConverter.SetIdAndExtendedFromGuid(truck.TruckloadId, out raw.TruckloadId, out raw.TruckloadIdExtended);
            return raw;
        }
    }
}
