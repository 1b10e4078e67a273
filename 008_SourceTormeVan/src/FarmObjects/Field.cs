/*
 * Holds one field's stored values and converts them to and from the controller's fixed-layout
 * RawActiveFieldInfo record. The protobuf-tagged properties are what gets saved. ParentFarm and
 * the accumulated amounts carry no tag, so they are not saved: after loading, SetParentFarm has to
 * be called again, and the amounts have to be set again. Every setter goes through Set, the base
 * class's change helper.
 */
using ProtoBuf;
using TormeVan.Farm.Common;
using TormeVan.Common;
using TormeVan.Common.DataModels;
using TormeVan.Farm.FarmObjects.Raw;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// A field of one farm. Only the parent's id is stored; ParentFarm is linked again after
    /// loading (FarmInfo.UpdateParentReferences). The accumulated amounts come from the unloads.
    /// </summary>
    [ProtoContract]
    public class Field : FarmObjectBase
    {
        private Guid _id;
        private ulong _deprecatedId;
        private string _name;
        /// <summary>
        /// Starts as a fresh AreaData, so a new Field never has a null Area.
        /// </summary>
        private AreaData _area = new AreaData();
        private Guid _parentId;
        /// <summary>
        /// The object link carries no ProtoMember, so it is lost on save and load; only _parentId
        /// survives.
        /// </summary>
        private Farm _parentFarm;
        /// <summary>
        /// The accumulated amounts are untagged too, so they are not part of the saved field.
        /// </summary>
        private double _accumulatedWeightKg;
        private double _accumulatedVolumeBushels;
        private DateTime _lastModifiedDate;
        private ulong _deprecatedParentId;

        /// <summary>
        /// ProtoMember numbers identify each value in saved data. Renumbering one would read old
        /// data into the wrong property.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        [ProtoMember(2)]
        public ulong DeprecatedId { get => _deprecatedId; set => Set(ref _deprecatedId, value); }

        [ProtoMember(3)]
        public string Name { get => _name; set => Set(ref _name, value); }

        /// <summary>The name, as a picker that lists the records shows them.</summary>
        public override string ToString() => Name;

        [ProtoMember(4)]
        public AreaData Area { get => _area; set => Set(ref _area, value); }

        [ProtoMember(5)]
        public Guid ParentId { get => _parentId; set => Set(ref _parentId, value); }

        [ProtoMember(6)]
        public DateTime LastModifiedDate { get => _lastModifiedDate; set => Set(ref _lastModifiedDate, value); }

        public Farm ParentFarm { get => _parentFarm; private set => Set(ref _parentFarm, value); }

        public double AccumulatedWeightKg { get => _accumulatedWeightKg; set => Set(ref _accumulatedWeightKg, value); }

        public double AccumulatedVolumeBushels { get => _accumulatedVolumeBushels; set => Set(ref _accumulatedVolumeBushels, value); }

        [ProtoMember(7)]
        public ulong DeprecatedParentId { get => _deprecatedParentId; set => Set(ref _deprecatedParentId, value); }

        /// <summary>
        /// Keeps the object link and the saved id in step. Set both through this method rather than
        /// ParentId alone.
        /// </summary>
        public void SetParentFarm(Farm farm)
        {
            ParentFarm = farm;
            // A null farm clears both the link and the id; ParentId becomes Guid.Empty.
            ParentId = farm?.Id ?? Guid.Empty;
        }

        /// <summary>
        /// The copy gets its own AreaData, so editing the copy's area leaves this field's alone.
        /// </summary>
        public Field ShallowCopy()
        {
            var copy = Copy<Field>();
            // Replaces the area the copy got with a new object. A null Area here becomes 0 acres.
            copy._area = new AreaData { Acres = Area?.Acres ?? 0 };
            return copy;
        }

        /// <summary>
        /// ParentId, LastModifiedDate and DeprecatedId are not in the raw record, so they stay at
        /// their defaults here.
        /// </summary>
        public static explicit operator Field(RawActiveFieldInfo raw) => new Field
        {
            Id = IdConverter.GetGuidFromIdAndExtended(raw.Id, raw.IdExtended),
            Name = raw.Name,
            Area = new AreaData { Acres = ControllerValueFormatter.UnscaleUlong1000ths(raw.Acres1000ths) },
            AccumulatedWeightKg = ControllerValueFormatter.UnscaleUlong1000ths(raw.AccumulatedWeight1000ths),
            AccumulatedVolumeBushels = ControllerValueFormatter.UnscaleUlong1000ths(raw.AccumulatedVolume1000ths),
        };

        /// <summary>
        /// Values in thousandths are rounded from the doubles, so 12.5 acres travels as 12500. A
        /// null Area is sent as 0.
        /// </summary>
        public static explicit operator RawActiveFieldInfo(Field field)
        {
            var raw = new RawActiveFieldInfo
            {
                Name = field.Name,
                Acres1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(field.Area?.Acres ?? 0),
                AccumulatedWeight1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(field.AccumulatedWeightKg),
                AccumulatedVolume1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(field.AccumulatedVolumeBushels),
            };
            // raw is a local struct, so its Id and IdExtended fields can be filled as out
            // arguments.
            IdConverter.SetIdAndExtendedFromGuid(field.Id, out raw.Id, out raw.IdExtended);
            return raw;
        }
    }
}
