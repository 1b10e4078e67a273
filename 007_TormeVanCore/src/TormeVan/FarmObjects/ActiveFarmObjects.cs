/*
 * Holds the selected crop, field, truck, bin, moisture offset, data container and parent truck and
 * truckload ids, and persists them as a protobuf contract in a master data file.
 * InitializeActiveObjectsFromFile reads that file, rejects it if it belongs to another cart or
 * lacks core objects, and otherwise resolves each saved object against the FarmInfo lists, falling
 * back to default entries. UpdateActivesFromController copies the controller's objects over and
 * saves when the file is missing or any object differs. Every property setter ignores assignment
 * of an equal value and raises PropertyChanged; the truck setter also raises weight and volume
 * events.
 */
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using TormeVan.Common.Enums;

using TormeVan.Common.SavedProperties;
using TormeVan.Core.Master;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using ProtoBuf;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EConstants = TormeVan.Common.EConstants;
using TormeVan.Common.Services;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// SkipConstructor makes protobuf-net build instances without running the constructor, so a
    /// copy read from file has no logger or services; the copy returned by ReadDataFile is only
    /// read from.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class ActiveFarmObjects : IActiveFarmObjects, INotifyPropertyChanged
    {
        /// <summary>
        /// Cart the persisted values belong to; on load it is compared with SavedCartGuid and a
        /// mismatch discards the whole saved set.
        /// </summary>
        uint _cartId;
        Crop _activeCrop;
        Field _activeField;
        Truck _activeTruck;
        Bin _activeBin;
        MoistureOffset _activeOffset;
        ControllerActiveDataContainer _activeActiveDataContainer;
        Guid _activeParentTruckId;
        Guid _activeParentTruckloadId;

        /// <summary>
        /// Injected services have no ProtoMember tag, so they are never written to the file.
        /// </summary>
        readonly ILog _logger;
        readonly IUserDialogs _userDialogs;
        readonly IMasterDataFolder _masterDataFolder;
        readonly IMasterDataFileIO _masterDataFileIO;
        readonly ICurrentControllerFarmInfoParameter _currentControllerFarmInfoParameter;
        readonly IVelmezoSavedProperties _velmezoSavedProperties;
        readonly IVelmezoSerializer _velmezoSerializer;

        /// <summary>
        /// Both carry the new active truck's accumulated totals (kilograms and bushels) and are
        /// raised only from the ActiveTruck setter.
        /// </summary>
        public event EventHandler<double> TruckAccumulatedWeightUpdated;
        public event EventHandler<double> TruckAccumulatedVolumeUpdated;

        public ActiveFarmObjects(ILogProvider logProvider, IUserDialogs userDialogs, IMasterDataFileIO masterDataFileIO, IMasterDataFolder masterDataFolder, ICurrentControllerFarmInfoParameter currentControllerSetFarmInfo, IVelmezoSavedProperties velmezoSavedProperties, IVelmezoSerializer velmezoSerializer)
        {
            _logger = logProvider.GetLogger<ActiveFarmObjects>();
            _userDialogs = userDialogs;
            _masterDataFileIO = masterDataFileIO;
            _masterDataFolder = masterDataFolder;
            _currentControllerFarmInfoParameter = currentControllerSetFarmInfo;
            _velmezoSavedProperties = velmezoSavedProperties;
            _velmezoSerializer = velmezoSerializer;
        }
        /// <summary>
        /// Cast to uint so it compares directly with CartId.
        /// </summary>
        uint SavedCartGuid => (uint)_velmezoSavedProperties.SelectedCartGuid;
        bool CorrectSelectedCartId => SavedCartGuid == _currentControllerFarmInfoParameter.CartGuid;

        /// <summary>
        /// All-or-nothing sync: if the file is missing or any one of the six objects differs from
        /// the controller parameter, all six are copied and the file is rewritten; otherwise
        /// nothing is saved. CartId and ActiveParentTruckloadId are not touched here.
        /// </summary>
        public async Task UpdateActivesFromController()
        {
            //! If the Farm Info File Has been Erased.
            var noFarmObjectsFile = !await _masterDataFileIO.CheckDataFileExists(MasterDataFile.ActiveFarmObjectsV3);

            // A missing file forces the copy and save even when every object already matches,
            // which recreates the file.
            if (noFarmObjectsFile ||
               (ActiveDataContainer != _currentControllerFarmInfoParameter.ActiveDataContainer) || (ActiveCrop != _currentControllerFarmInfoParameter.ActiveCrop) || (ActiveField != _currentControllerFarmInfoParameter.ActiveField) ||
                (ActiveTruck != _currentControllerFarmInfoParameter.ActiveTruck) || (ActiveBin != _currentControllerFarmInfoParameter.ActiveBin) || (ActiveOffset != _currentControllerFarmInfoParameter.ActiveOffset))
            {
                _logger.Info($"Updating Active Objects from Controller");
                ActiveDataContainer = _currentControllerFarmInfoParameter.ActiveDataContainer;
                ActiveCrop = _currentControllerFarmInfoParameter.ActiveCrop;
                ActiveField = _currentControllerFarmInfoParameter.ActiveField;
                ActiveTruck = _currentControllerFarmInfoParameter.ActiveTruck;
                ActiveBin = _currentControllerFarmInfoParameter.ActiveBin;
                ActiveOffset = _currentControllerFarmInfoParameter.ActiveOffset;
                // The controller's ActiveTruck must be non-null here. A truck with a ParentTruck
                // gets that parent's Id, otherwise its own: child A under P gives P.Id, standalone
                // B gives B.Id.
                ActiveParentTruckId = ActiveTruck.ParentTruck?.Id ?? ActiveTruck.Id;

                // ParentId is written only for a child truck, and it changes the same Truck
                // instance held by the controller parameter, since the setter stores the reference
                // it is given.
                if (ActiveParentTruckId != ActiveTruck.Id)
                {
                    ActiveTruck.ParentId = ActiveParentTruckId;
                }
                // Saving comes after the setters, so listeners see PropertyChanged before the file
                // is written.
                await SaveActiveFarmObjectsToFile();
            }
        }

        /// <summary>
        /// A null or empty master data folder only logs a warning and returns, so callers cannot
        /// tell the save was skipped. The whole instance is serialized through its ProtoMember
        /// properties.
        /// </summary>
        internal async Task SaveActiveFarmObjectsToFile()
        {
            if (string.IsNullOrEmpty(_masterDataFolder.SelectedMasterDataFolder))
            {
                _logger.Warn($"Cannot save Active Ids. Folder invalid : {_masterDataFolder.SelectedMasterDataFolder}");
                return;
            }
            await _masterDataFileIO.SaveDataFile(MasterDataFile.ActiveFarmObjectsV3, this);

            _logger.Info($"Active Farm Ids Saved to file: " +
                                  $"(S:{ActiveDataContainer?.Id}, " +
                                  $"C: {ActiveCrop?.Id}, " +
                                  $"F: {ActiveField?.Id}, " +
                                  $"T: {ActiveTruck?.Id}, " +
                                  $"B: {ActiveBin?.Id}, " +
                                  $"PT: {ActiveParentTruckId})"
                                  );
        }

        /// <summary>
        /// Leaves state untouched when there are no farms; otherwise loads defaults for a missing,
        /// foreign-cart or incomplete file, or re-resolves each saved object to the matching
        /// FarmInfo instance rather than keeping the deserialized copies.
        /// </summary>
        public async Task InitializeActiveObjectsFromFile(FarmInfo farmInfo)
        {
            // With zero farms the properties keep whatever they held before, which is null on a
            // fresh instance.
            if (farmInfo.Farms.Count == 0)
            {
                _logger.Warn($"Farm Info does not contain any farms. Cannot initialize active farm objects.");
                return;
            }
            _logger.Info("Loading Saved Actives from File");

            var fileObjects = await _masterDataFileIO.ReadDataFile<ActiveFarmObjects>(MasterDataFile.ActiveFarmObjectsV3);
            // Values saved for a different cart are never partly reused; the defaults replace
            // everything.
            if (fileObjects is null ||
                !(fileObjects.CartId.Equals(SavedCartGuid))) //! The Knowledge File has different Cart
            {
                _logger.Warn($"Active Farm Objects from file is invalid or belongs to different cart. Loading Default Active Objects.");
                if (fileObjects is null)
                {
                    _logger.Info("No Active Objects From File");
                }
                if (fileObjects is not null && !fileObjects.CartId.Equals(SavedCartGuid))
                {
                    _logger.Info("Active Objects From File is for different cart");
                }
                LoadDefaultActiveObjects(farmInfo);
                return;
            }
            var activeObjects = fileObjects;
            // A missing crop, field, truck or bin discards the saved set; a missing data container
            // or offset is tolerated and filled in below.
            if (Equals(activeObjects, default(ActiveFarmObjects)) || activeObjects.ActiveCrop is null || activeObjects.ActiveField is null || activeObjects.ActiveTruck is null || activeObjects.ActiveBin is null)
            {
                LoadDefaultActiveObjects(farmInfo);

                // This path then also reaches the "Loaded from File" log below, so both messages
                // appear.
                _logger.Warn($"Loading Default Objects: " +
                                                  $"(C: {ActiveCrop?.Id}, " +
                                                  $"F: {ActiveField?.Id}, " +
                                                  $"T: {ActiveTruck?.Id}, " +
                                                  $"B: {ActiveBin?.Id}, " +
                                                  $"PT: {ActiveParentTruckId}");
            }
            else
            {

                CartId = SavedCartGuid;
                // The data container is kept from the file as is, not looked up in FarmInfo; if
                // absent, a new one is made with a fresh Guid and the current local time.
                ActiveDataContainer = activeObjects.ActiveDataContainer ?? GetDefaultActiveDataContainer(DateTime.Now);

                // Lookup order is current Id, then DeprecatedId, then the FarmInfo entry carrying
                // the default Guid, then the predefined default. A saved crop whose Id changed but
                // whose DeprecatedId still matches resolves to the same crop.
                ActiveCrop = farmInfo.Crops.FirstOrDefault(c => c.Id.Equals(activeObjects.ActiveCrop.Id))
                    ?? farmInfo.Crops.FirstOrDefault(c => c.DeprecatedId.Equals(activeObjects.ActiveCrop.DeprecatedId))
                    ?? farmInfo.Crops.FirstOrDefault(c => c.Id.Equals(EConstants.DefaultGuid))
                    ?? PredefinedFarmObjects.DefaultCrop;

                ActiveField = farmInfo.Fields.FirstOrDefault(f => f.Id.Equals(activeObjects.ActiveField.Id))
                    ?? farmInfo.Fields.FirstOrDefault(f => f.DeprecatedId.Equals(activeObjects.ActiveField.DeprecatedId))
                    ?? farmInfo.Fields.FirstOrDefault(f => f.Id.Equals(EConstants.DefaultGuid))
                    ?? PredefinedFarmObjects.DefaultField;

                // The resolved truck's ParentId is not recomputed here; the parent ids are
                // restored from the file further down.
                ActiveTruck = farmInfo.Trucks.FirstOrDefault(t => t.Id.Equals(activeObjects.ActiveTruck.Id))
                    ?? farmInfo.Trucks.FirstOrDefault(c => c.DeprecatedId.Equals(activeObjects.ActiveTruck.DeprecatedId))
                    ?? farmInfo.Trucks.FirstOrDefault(c => c.Id.Equals(EConstants.DefaultGuid))
                    ?? PredefinedFarmObjects.DefaultTruck;

                ActiveBin = farmInfo.Bins.FirstOrDefault(b => b.Id.Equals(activeObjects.ActiveBin.Id))
                    ?? farmInfo.Bins.FirstOrDefault(b => b.DeprecatedId.Equals(activeObjects.ActiveBin.DeprecatedId))
                    ?? farmInfo.Bins.FirstOrDefault(b => b.Id.Equals(EConstants.DefaultGuid))
                    ?? PredefinedFarmObjects.DefaultBin;

                // Matched on the saved crop's Id and the saved CartId, not the resolved crop, so a
                // crop found only through DeprecatedId falls through to the default-crop,
                // default-cart offset.
                ActiveOffset = farmInfo.Offsets.FirstOrDefault(o => o.CropId.Equals(activeObjects.ActiveCrop?.Id) && o.CartGuid.Equals(activeObjects.CartId))
                    ?? farmInfo.Offsets.FirstOrDefault(o => o.CropId.Equals(EConstants.DefaultGuid) && o.CartGuid.Equals(EConstants.DefaultGuid))
                    ?? PredefinedFarmObjects.DefaultOffset;

                // Restored verbatim and not checked against the resolved ActiveTruck.
                ActiveParentTruckId = activeObjects.ActiveParentTruckId;
                ActiveParentTruckloadId = activeObjects.ActiveParentTruckloadId;
            }
            _logger.Info($"Active Objects Loaded from File: " +
                             $"(C: {ActiveCrop?.Id}, " +
                             $"F: {ActiveField?.Id}, " +
                             $"T: {ActiveTruck?.Id}, " +
                             $"B: {ActiveBin?.Id}, " +
                             $"PT: {ActiveParentTruckId}");
        }

        /// <summary>
        /// Every object becomes the FarmInfo entry with the default Guid or the predefined default,
        /// and a new data container is created on each call, so each call yields a different
        /// container Id.
        /// </summary>
        void LoadDefaultActiveObjects(FarmInfo farmInfo)
        {
            _logger.Info("Setting Default Active Objects");

            CartId = SavedCartGuid;
            ActiveDataContainer = GetDefaultActiveDataContainer(DateTime.Now);

            ActiveCrop = farmInfo.Crops.FirstOrDefault(c => c.Id.Equals(EConstants.DefaultGuid)) ?? PredefinedFarmObjects.DefaultCrop;
            ActiveField = farmInfo.Fields.FirstOrDefault(f => f.Id.Equals(EConstants.DefaultGuid)) ?? PredefinedFarmObjects.DefaultField;
            ActiveTruck = farmInfo.Trucks.FirstOrDefault(t => t.Id.Equals(EConstants.DefaultGuid)) ?? PredefinedFarmObjects.DefaultTruck;
            ActiveBin = farmInfo.Bins.FirstOrDefault(b => b.Id.Equals(EConstants.DefaultGuid)) ?? PredefinedFarmObjects.DefaultBin;
            ActiveOffset = farmInfo.Offsets.FirstOrDefault(o => o.CropId.Equals(EConstants.DefaultGuid) && o.CartGuid.Equals(EConstants.DefaultGuid)) ?? PredefinedFarmObjects.DefaultOffset;
            // With a default truck the parent is the truck itself, and the truckload id comes from
            // that truck's TruckloadId.
            ActiveParentTruckId = ActiveTruck.Id;
            ActiveParentTruckloadId = ActiveTruck.TruckloadId;
        }

        /// <summary>
        /// Each call produces a new Guid, so two default containers never share an Id.
        /// </summary>
        ControllerActiveDataContainer GetDefaultActiveDataContainer(DateTime date) =>
            new()
            {
                Id = Guid.NewGuid(),
                Name = "Default Archive",
                OpenDateTime = date,
            };

        /// <summary>
        /// Re-raises PropertyChanged for seven properties whether or not their values changed;
        /// ActiveOffset and CartId are not included, and the truck weight and volume events are not
        /// raised.
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged(nameof(ActiveDataContainer));
            RaisePropertyChanged(nameof(ActiveCrop));
            RaisePropertyChanged(nameof(ActiveField));
            RaisePropertyChanged(nameof(ActiveTruck));
            RaisePropertyChanged(nameof(ActiveBin));
            RaisePropertyChanged(nameof(ActiveParentTruckId));
            RaisePropertyChanged(nameof(ActiveParentTruckloadId));
        }

        /// <summary>
        /// The file is saved even when the same container is passed in, although the setter then
        /// raises no notification.
        /// </summary>
        public async Task UpdateActiveDataContainer(ControllerActiveDataContainer newActiveDataContainer)
        {
            ActiveDataContainer = newActiveDataContainer;
            await SaveActiveFarmObjectsToFile();
        }

        #region IActiveFarmObjects
        /// <summary>
        /// ProtoMember numbers are the wire tags in the saved file; renumbering would make existing
        /// files fill the wrong properties.
        /// </summary>
        [ProtoMember(1)]
        public uint CartId
        {
            get => _cartId;
            internal set
            {
                // This guard and the ones below compare with ==, so reassigning an equal value
                // raises no event.
                if (_cartId == value) return;
                _cartId = value;
                RaisePropertyChanged(nameof(CartId));
            }
        }

        [ProtoMember(2)]
        public Crop ActiveCrop
        {
            get => _activeCrop;
            internal set
            {
                if (_activeCrop == value) return;
                _activeCrop = value;
                RaisePropertyChanged(nameof(ActiveCrop));
            }
        }

        [ProtoMember(3)]
        public Field ActiveField
        {
            get => _activeField;
            internal set
            {
                if (_activeField == value) return;
                _activeField = value;
                RaisePropertyChanged(nameof(ActiveField));
            }
        }

        [ProtoMember(4)]
        public Truck ActiveTruck
        {
            get => _activeTruck;
            internal set
            {
                if (_activeTruck == value) return;
                _activeTruck = value;
                // The value must be non-null: the field is stored first and AccumulatedWeightKg is
                // then read from it. Weight and volume events fire before PropertyChanged.
                TruckAccumulatedWeightUpdated?.Invoke(this, _activeTruck.AccumulatedWeightKg);
                TruckAccumulatedVolumeUpdated?.Invoke(this, _activeTruck.AccumulatedVolumeBushels);
                RaisePropertyChanged(nameof(ActiveTruck));
            }
        }

        [ProtoMember(5)]
        public Bin ActiveBin
        {
            get => _activeBin;
            internal set
            {
                if (_activeBin == value) return;
                _activeBin = value;
                RaisePropertyChanged(nameof(ActiveBin));
            }
        }

        [ProtoMember(6)]
        public ControllerActiveDataContainer ActiveDataContainer
        {
            get => _activeActiveDataContainer;
            internal set
            {
                if (_activeActiveDataContainer == value) return;
                _activeActiveDataContainer = value;
                RaisePropertyChanged(nameof(ActiveDataContainer));
            }
        }

        [ProtoMember(7)]
        public MoistureOffset ActiveOffset
        {
            get => _activeOffset;
            internal set
            {
                if (_activeOffset == value) return;
                _activeOffset = value;
                RaisePropertyChanged(nameof(ActiveOffset));
            }
        }

        [ProtoMember(8)]
        public Guid ActiveParentTruckId
        {
            get => _activeParentTruckId;
            internal set
            {
                if (_activeParentTruckId == value) return;
                _activeParentTruckId = value;
                RaisePropertyChanged(nameof(ActiveParentTruckId));
            }
        }

        [ProtoMember(9)]
        public Guid ActiveParentTruckloadId
        {
            get => _activeParentTruckloadId;
            internal set
            {
                if (_activeParentTruckloadId == value) return;
                _activeParentTruckloadId = value;
                RaisePropertyChanged(nameof(ActiveParentTruckloadId));
            }
        }

        #endregion

        #region INotifyPropertyChanged Implementation 

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed; the setters
        /// here pass nameof explicitly.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
