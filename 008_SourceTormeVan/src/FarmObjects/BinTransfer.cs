using ProtoBuf;
using TormeVan.Farm.Common;
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// Grain moved from one bin to another (or in from, or out to, the farm's OUT bin). The bins
    /// and crop are stored by id and name; the object links are set again from the farm records
    /// by UpdateFarmObjectReferences.
    /// </summary>
    [ProtoContract]
    public class BinTransfer : FarmObjectBase
    {
        private Guid _id;
        private Guid _sourceBinId;
        private string _sourceName;
        private Guid _destinationBinId;
        private string _destinationName;
        private Guid _cropId;
        private string _cropName;
        private double _density;
        private double _weight;
        private DateTime _dateTime;
        private DateTime _lastModifiedDate;
        private bool _deleted;
        private Bin _source;
        private Bin _destination;
        private Crop _crop;
        private BinTransferType _transferType;
        private ulong _deprecatedId;
        private ulong _deprecatedCropId;
        private ulong _deprecatedSourceBinId;
        private ulong _deprecatedDestinationBinId;

        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        [ProtoMember(2)]
        public Guid SourceBinId { get => _sourceBinId; set => Set(ref _sourceBinId, value); }

        [ProtoMember(3)]
        public string SourceName { get => _sourceName; set => Set(ref _sourceName, value); }

        [ProtoMember(4)]
        public Guid DestinationBinId { get => _destinationBinId; set => Set(ref _destinationBinId, value); }

        [ProtoMember(5)]
        public string DestinationName { get => _destinationName; set => Set(ref _destinationName, value); }

        [ProtoMember(6)]
        public Guid CropId { get => _cropId; set => Set(ref _cropId, value); }

        [ProtoMember(7)]
        public string CropName { get => _cropName; set => Set(ref _cropName, value); }

        /// <summary>
        /// Test weight of the grain moved, pounds per bushel.
        /// </summary>
        [ProtoMember(8)]
        public double Density { get => _density; set => Set(ref _density, value); }

        /// <summary>
        /// Weight moved, kg.
        /// </summary>
        [ProtoMember(9)]
        public double Weight { get => _weight; set => Set(ref _weight, value); }

        /// <summary>The weight as the pending operation list shows it, as a load's.</summary>
        public string WeightString => Weight.ToString(System.Globalization.CultureInfo.InvariantCulture);

        [ProtoMember(10)]
        public DateTime DateTime { get => _dateTime; set => Set(ref _dateTime, value); }

        // The transfer's date and time as the bin transfer rows show them.
        public string LocalDateString => DateTime.ToLocalTime().ToString("d MMM yy");

        public string LocalTimeString => DateTime.ToLocalTime().ToString("h:mm tt");

        [ProtoMember(11)]
        public DateTime LastModifiedDate { get => _lastModifiedDate; set => Set(ref _lastModifiedDate, value); }

        [ProtoMember(12)]
        public bool Deleted { get => _deleted; set => Set(ref _deleted, value); }

        public Bin Source
        {
            get => _source;
            set
            {
                if (!Set(ref _source, value) || value == null) return;
                SourceBinId = value.Id;
                SourceName = value.Name;
            }
        }

        public Bin Destination
        {
            get => _destination;
            set
            {
                if (!Set(ref _destination, value) || value == null) return;
                DestinationBinId = value.Id;
                DestinationName = value.Name;
            }
        }

        public Crop Crop
        {
            get => _crop;
            set
            {
                if (!Set(ref _crop, value) || value == null) return;
                CropId = value.Id;
                CropName = value.Name;
            }
        }

        /// <summary>
        /// In or Out as seen from the bin last passed to DetermineTransferTypeFromSelectedBin.
        /// </summary>
        public BinTransferType TransferType { get => _transferType; set => Set(ref _transferType, value); }

        [ProtoMember(13)]
        public ulong DeprecatedId { get => _deprecatedId; set => Set(ref _deprecatedId, value); }

        [ProtoMember(14)]
        public ulong DeprecatedCropId { get => _deprecatedCropId; set => Set(ref _deprecatedCropId, value); }

        [ProtoMember(15)]
        public ulong DeprecatedSourceBinId { get => _deprecatedSourceBinId; set => Set(ref _deprecatedSourceBinId, value); }

        [ProtoMember(16)]
        public ulong DeprecatedDestinationBinId { get => _deprecatedDestinationBinId; set => Set(ref _deprecatedDestinationBinId, value); }

        public double WeightInSelectedUnits => UnitManager.ConvertToSelectedWeight(Weight);

        public double VolumeInSelectedUnits => UnitManager.ConvertToSelectedVolume(Weight, Density);

        public void DetermineTransferTypeFromSelectedBin(Bin selectedBin)
        {
            TransferType = selectedBin == null ? BinTransferType.Unknown
                : DestinationBinId == selectedBin.Id ? BinTransferType.In
                : SourceBinId == selectedBin.Id ? BinTransferType.Out
                : BinTransferType.Unknown;
        }

        /// <summary>
        /// Links Source, Destination and Crop to the farm's records with the stored ids; the OUT
        /// bin id links to the farm's OUT bin. Ids not found leave the links as they were.
        /// </summary>
        public void UpdateFarmObjectReferences(FarmInfo farmInfo)
        {
            Bin FindBin(Guid id) => id == EConstants.OutBinGuid ? farmInfo.OutBin : farmInfo.Bins.FirstOrDefault(b => b.Id == id);

            _source = FindBin(SourceBinId) ?? _source;
            _destination = FindBin(DestinationBinId) ?? _destination;
            _crop = farmInfo.Crops.FirstOrDefault(c => c.Id == CropId) ?? _crop;
            RaisePropertyChanged(nameof(Source));
            RaisePropertyChanged(nameof(Destination));
            RaisePropertyChanged(nameof(Crop));
        }

        public BinTransfer ShallowCopy() => Copy<BinTransfer>();
    }
}
