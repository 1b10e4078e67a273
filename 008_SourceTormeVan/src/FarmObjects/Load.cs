/*
 * Defines the saved form of one unload, and how two saved loads are matched. Properties tagged
 * 1–33 are what protobuf-net writes. FileIndex and Index are untagged, so they stay at -1 until a
 * caller places the load in a file. Equals compares every tagged value except the six deprecated
 * ids, while GetHashCode uses only Id, so loads that are equal always hash alike. The implicit
 * conversion from UnloadDetectedRawReadings joins each split id into a Guid. It sets
 * GuidConversionDone and leaves the deprecated ids at 0. It stamps LastModifiedDate with the
 * current UTC time, so two conversions of the same reading are not Equal. A parent id whose two
 * halves are both zero becomes null.
 */
using ProtoBuf;
using TormeVan.Farm.Common;
using TormeVan.Common;
using TormeVan.Common.RawReadings;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// The stored form of an unload. Two loads are equal when every stored value but the
    /// deprecated ids is equal, which is how a queued edit finds the record it was made from.
    /// </summary>
    [ProtoContract]
    public class Load : FarmObjectBase, ILoad
    {
        /// <summary>
        /// Every field below is read by Equals except the six _deprecated* ids.
        /// </summary>
        private Guid _id;
        private double _weight;
        private DateTime _startDateTime;
        private DateTime _endDateTime;
        private DateTime _lastModifiedDate;
        private bool _deleted;
        private Guid _cropId;
        private string _cropName;
        private double _cropDensity;
        private double _cropMoisture;
        private double _cropTemperature;
        private double _offset;
        private Guid _fieldId;
        private string _fieldName;
        private Guid _binId;
        private string _binName;
        private Guid _truckId;
        private string _truckName;
        private Guid _truckloadId;
        /// <summary>
        /// Null means the unload had no parent truck. A raw reading whose id halves are both zero
        /// produces null.
        /// </summary>
        private Guid? _parentTruckId;
        private string _parentTruckName;
        private Guid? _parentTruckloadId;
        private string _compartmentName;
        private double _latitude;
        private double _longitude;
        private double _calibrationFactor;
        private bool _guidConversionDone;
        /// <summary>
        /// These old numeric ids are still saved (tags 28–33) but do not take part in Equals. Two
        /// loads that differ only here count as the same record.
        /// </summary>
        private ulong _deprecatedId;
        private ulong _deprecatedFieldId;
        private ulong _deprecatedTruckId;
        private ulong _deprecatedBinId;
        private ulong _deprecatedCropId;
        private ulong _deprecatedTruckloadId;


        /// <summary>
        /// The only value GetHashCode uses. Changing it on a load already held in a hash-based
        /// collection puts the load in the wrong bucket.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        /// <summary>
        /// Compared with == in Equals, so a weight that differs in the last bit makes two loads
        /// unequal.
        /// </summary>
        [ProtoMember(2)]
        public double Weight { get => _weight; set => Set(ref _weight, value); }

        /// <summary>
        /// The weight as text, for matching unloads and for logs.
        /// </summary>
        public string WeightString => Weight.ToString(System.Globalization.CultureInfo.InvariantCulture);

        [ProtoMember(3)]
        public DateTime StartDateTime { get => _startDateTime; set => Set(ref _startDateTime, value); }

        [ProtoMember(4)]
        public DateTime EndDateTime { get => _endDateTime; set => Set(ref _endDateTime, value); }

        /// <summary>
        /// Part of Equals, so touching this date makes a load no longer match its earlier copy.
        /// </summary>
        [ProtoMember(5)]
        public DateTime LastModifiedDate { get => _lastModifiedDate; set => Set(ref _lastModifiedDate, value); }

        /// <summary>
        /// A deleted load keeps all its values; only this flag changes, and Equals compares it like
        /// any other value.
        /// </summary>
        [ProtoMember(6)]
        public bool Deleted { get => _deleted; set => Set(ref _deleted, value); }

        [ProtoMember(7)]
        public Guid CropId { get => _cropId; set => Set(ref _cropId, value); }

        /// <summary>
        /// Names are saved beside their ids and compared in Equals. A renamed crop therefore makes
        /// an otherwise identical load unequal.
        /// </summary>
        [ProtoMember(8)]
        public string CropName { get => _cropName; set => Set(ref _cropName, value); }

        [ProtoMember(9)]
        public double CropDensity { get => _cropDensity; set => Set(ref _cropDensity, value); }

        [ProtoMember(10)]
        public double CropMoisture { get => _cropMoisture; set => Set(ref _cropMoisture, value); }

        [ProtoMember(11)]
        public double CropTemperature { get => _cropTemperature; set => Set(ref _cropTemperature, value); }

        [ProtoMember(12)]
        public double Offset { get => _offset; set => Set(ref _offset, value); }

        [ProtoMember(13)]
        public Guid FieldId { get => _fieldId; set => Set(ref _fieldId, value); }

        [ProtoMember(14)]
        public string FieldName { get => _fieldName; set => Set(ref _fieldName, value); }

        [ProtoMember(15)]
        public Guid BinId { get => _binId; set => Set(ref _binId, value); }

        [ProtoMember(16)]
        public string BinName { get => _binName; set => Set(ref _binName, value); }

        [ProtoMember(17)]
        public Guid TruckId { get => _truckId; set => Set(ref _truckId, value); }

        [ProtoMember(18)]
        public string TruckName { get => _truckName; set => Set(ref _truckName, value); }

        [ProtoMember(19)]
        public Guid TruckloadId { get => _truckloadId; set => Set(ref _truckloadId, value); }

        [ProtoMember(20)]
        public Guid? ParentTruckId { get => _parentTruckId; set => Set(ref _parentTruckId, value); }

        [ProtoMember(21)]
        public string ParentTruckName { get => _parentTruckName; set => Set(ref _parentTruckName, value); }

        [ProtoMember(22)]
        public Guid? ParentTruckloadId { get => _parentTruckloadId; set => Set(ref _parentTruckloadId, value); }

        [ProtoMember(23)]
        public string CompartmentName { get => _compartmentName; set => Set(ref _compartmentName, value); }

        [ProtoMember(24)]
        public double Latitude { get => _latitude; set => Set(ref _latitude, value); }

        [ProtoMember(25)]
        public double Longitude { get => _longitude; set => Set(ref _longitude, value); }

        [ProtoMember(26)]
        public double CalibrationFactor { get => _calibrationFactor; set => Set(ref _calibrationFactor, value); }

        /// <summary>
        /// Compared in Equals, so a converted load and its unconverted form are never equal.
        /// </summary>
        [ProtoMember(27)]
        public bool GuidConversionDone { get => _guidConversionDone; set => Set(ref _guidConversionDone, value); }

        [ProtoMember(28)]
        public ulong DeprecatedId { get => _deprecatedId; set => Set(ref _deprecatedId, value); }

        [ProtoMember(29)]
        public ulong DeprecatedFieldId { get => _deprecatedFieldId; set => Set(ref _deprecatedFieldId, value); }

        [ProtoMember(30)]
        public ulong DeprecatedTruckId { get => _deprecatedTruckId; set => Set(ref _deprecatedTruckId, value); }

        [ProtoMember(31)]
        public ulong DeprecatedBinId { get => _deprecatedBinId; set => Set(ref _deprecatedBinId, value); }

        [ProtoMember(32)]
        public ulong DeprecatedCropId { get => _deprecatedCropId; set => Set(ref _deprecatedCropId, value); }

        [ProtoMember(33)]
        public ulong DeprecatedTruckloadId { get => _deprecatedTruckloadId; set => Set(ref _deprecatedTruckloadId, value); }

        /// <summary>
        /// Untagged, so it is not saved; -1 marks "not placed in a file" until a caller sets it.
        /// </summary>
        public int FileIndex { get; set; } = -1;

        public int Index { get; set; } = -1;

        /// <summary>
        /// Weight is kept in kg; this value is recomputed on each read, so it follows the current
        /// unit setting.
        /// </summary>
        public double WeightInSelectedUnits => UnitManager.ConvertToSelectedWeight(Weight);

        /// <summary>
        /// Volume is derived from weight and crop density each time it is read; nothing stores a
        /// volume.
        /// </summary>
        public double VolumeInSelectedUnits => UnitManager.ConvertToSelectedVolume(Weight, CropDensity);

        /// <summary>
        /// Its result is typed as Load; the explicit ILoad version below returns the same copy as
        /// ILoad.
        /// </summary>
        public Load ShallowCopy() => Copy<Load>();

        ILoad ILoad.ShallowCopy() => ShallowCopy();

        /// <summary>
        /// Leaves out FileIndex, Index and the deprecated ids, so a load's position in a file does
        /// not affect matching.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is Load other &&
            Id == other.Id &&
            Weight == other.Weight &&
            StartDateTime == other.StartDateTime &&
            EndDateTime == other.EndDateTime &&
            LastModifiedDate == other.LastModifiedDate &&
            Deleted == other.Deleted &&
            CropId == other.CropId &&
            CropName == other.CropName &&
            CropDensity == other.CropDensity &&
            CropMoisture == other.CropMoisture &&
            CropTemperature == other.CropTemperature &&
            Offset == other.Offset &&
            FieldId == other.FieldId &&
            FieldName == other.FieldName &&
            BinId == other.BinId &&
            BinName == other.BinName &&
            TruckId == other.TruckId &&
            TruckName == other.TruckName &&
            TruckloadId == other.TruckloadId &&
            ParentTruckId == other.ParentTruckId &&
            ParentTruckName == other.ParentTruckName &&
            ParentTruckloadId == other.ParentTruckloadId &&
            CompartmentName == other.CompartmentName &&
            Latitude == other.Latitude &&
            Longitude == other.Longitude &&
            CalibrationFactor == other.CalibrationFactor &&
            GuidConversionDone == other.GuidConversionDone;

        /// <summary>
        /// Hashing only Id keeps the rule "equal objects, equal hash" true, because Equals requires
        /// equal Ids.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();

        /// <summary>
        /// Turns an unload the controller logged into a load: the split ids are joined into Guids
        /// and the scaled values unscaled. Names are filled in later from the farm records.
        /// </summary>
        public static implicit operator Load(UnloadDetectedRawReadings raw) => new Load
        {
            Id = IdConverter.GetGuidFromIdAndExtended(raw.UnloadId, raw.UnloadIdExtended),
            FieldId = IdConverter.GetGuidFromIdAndExtended(raw.FieldId, raw.FieldIdExtended),
            TruckId = IdConverter.GetGuidFromIdAndExtended(raw.TruckId, raw.TruckIdExtended),
            BinId = IdConverter.GetGuidFromIdAndExtended(raw.BinId, raw.BinIdExtended),
            CropId = IdConverter.GetGuidFromIdAndExtended(raw.CropId, raw.CropIdExtended),
            TruckloadId = IdConverter.GetGuidFromIdAndExtended(raw.TruckloadId, raw.TruckloadIdExtended),
            ParentTruckId = OptionalId(raw.ParentTruckId, raw.ParentTruckIdExtended),
            ParentTruckloadId = OptionalId(raw.ParentTruckloadId, raw.ParentTruckloadIdExtended),
            Weight = ControllerValueFormatter.UnscaleUlong1000ths(raw.UnloadWeight1000ths),
            CropDensity = ControllerValueFormatter.UnscaleUlong1000ths(raw.CropDensity1000ths),
            CropTemperature = ControllerValueFormatter.UnscaleInt10ths(raw.CropTemperature10ths),
            CropMoisture = ControllerValueFormatter.UnscaleUint10ths(raw.CropMoisture10ths),
            Offset = ControllerValueFormatter.UnscaleInt10000ths(raw.Offset10000ths),
            Latitude = ControllerValueFormatter.UnscaleLongCoordinateValue(raw.Latitude),
            Longitude = ControllerValueFormatter.UnscaleLongCoordinateValue(raw.Longitude),
            CalibrationFactor = ControllerValueFormatter.UnscaleLongCalibrationValue(raw.CalibrationFactor),
            StartDateTime = UIntDateTimeConverter.GetDateTime(raw.StartDate, raw.StartTime),
            EndDateTime = UIntDateTimeConverter.GetDateTime(raw.EndDate, raw.EndTime),
            LastModifiedDate = DateTime.UtcNow,
            GuidConversionDone = true,
        };

        /// <summary>
        /// A zero id means the load has no parent truck.
        /// </summary>
        private static Guid? OptionalId(ulong id, ulong extended) =>
            id == 0 && extended == 0 ? null : IdConverter.GetGuidFromIdAndExtended(id, extended);
    }
}
