/*
 * Converts farm data between the controller's local farm objects and the cloud sync models, in
 * both directions, and moves stored parameters between files and the cloud.
 * InitializeTransformationService snapshots clients, farms, fields, trucks with their
 * compartments, bins, crops, offsets, and open and archived unloads and transfers as cloud models,
 * then builds a per-type Id-to-checksum map from them. InitializeTransformationParametersService
 * snapshots the restore parameters. The outgoing sync compares that snapshot with checksums from
 * the cloud. The incoming methods turn cloud containers into pending farm, unload and transfer
 * operations, skipping unchanged items and items that already have an equivalent pending
 * operation. Both initializers must run before the transforms that read their snapshots.
 */
using System.Diagnostics;
using System.Globalization;
using System.Collections.ObjectModel;
using Common.Logging;
using Common.Tools;
using TormeVan.Cloud.Models;
using TormeVan.Cloud.ExtensionMethods;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Cloud.Responses;
using TormeVan.Common;
using TormeVan.Common.DataModels;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.Services;
using TormeVan.Extensions;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.TransferOperations;
using TormeVan.Farm.UefOperations;
using TormeVan.Parameters;
using TormeVan.Parameters.StoredParameters;
using Newtonsoft.Json;

namespace TormeVan.Cloud.Services
{
    using Bin = TormeVan.Farm.FarmObjects.Bin;
    using Client = TormeVan.Farm.FarmObjects.Client;
    using Crop = TormeVan.Farm.FarmObjects.Crop;
    using DeletedFarmObject = TormeVan.Cloud.Models.DeletedFarmObject;
    using Farm = TormeVan.Farm.FarmObjects.Farm;
    using Field = TormeVan.Farm.FarmObjects.Field;
    using MoistureOffset = TormeVan.Farm.FarmObjects.MoistureOffset;
    using StoredParameter = TormeVan.Cloud.Models.StoredParameter;
    using Truck = TormeVan.Farm.FarmObjects.Truck;

    /// <summary>
    /// Holds snapshot state between calls. InitializeTransformationService replaces the _local*
    /// lists and _localChecksums as a whole, so the transforms read the data as it was at the last
    /// initialization. Where they call the GetAll* helpers instead, they see the live data manager
    /// and the pending operation list.
    /// </summary>
    public class SyvofenCloudTransformationService : ITransformerService
    {
        /// <summary>
        /// Per-type lookup from object Id to the checksum string of the local cloud model, built by
        /// BuildLocalChecksumContainer. The incoming transforms use it to choose an action. An
        /// absent Id means Added. A present Id with an equal checksum means nothing to do. A
        /// present Id with another checksum means Edit, or Removed for unloads flagged Deleted.
        /// Transfers only test whether the Id is present.
        /// </summary>
        public class ChecksumContainer
        {
            public Dictionary<Guid, string> Clients { get; set; } = new Dictionary<Guid, string>();
            public Dictionary<Guid, string> Farms { get; set; } = new Dictionary<Guid, string>();
            public Dictionary<Guid, string> Fields { get; set; } = new Dictionary<Guid, string>();
            public Dictionary<Guid, string> Trucks { get; set; } = new Dictionary<Guid, string>();
            public Dictionary<Guid, string> Bins { get; set; } = new Dictionary<Guid, string>();
            public Dictionary<Guid, string> Crops { get; set; } = new Dictionary<Guid, string>();
            public Dictionary<Guid, string> Offsets { get; set; } = new Dictionary<Guid, string>();
            public Dictionary<Guid, string> Unloads { get; set; } = new Dictionary<Guid, string>();
            public Dictionary<Guid, string> Transfers { get; set; } = new Dictionary<Guid, string>();
        }

        /// <summary>
        /// Data manager resolved for PageDataType.ConnectedHmii; the farm info, open unloads and
        /// open transfers that every snapshot and lookup in this class reads all come from it.
        /// </summary>
        private readonly IDataManager _dataManager;
        private readonly IGetArchiveService _getArchiveService;
        private readonly IPendingOperationManager _pendingOperationManager;
        private readonly IActiveFarmObjects _activeFarmObjects;
        private readonly ILog _logger;
        private readonly IStoredParameterControl _storedParameterControl;
        private IMasterDataFolder _masterDataFolder;
        private readonly IVelmezoSavedProperties _velmezoSavedProperties;
        private ILocalFileIO _localFileIO;


        /// <summary>
        /// Starts as an empty container. Until InitializeTransformationService replaces it, every
        /// lookup misses, so each incoming unload, transfer or farm object is treated as new and
        /// turned into an Added operation.
        /// </summary>
        private ChecksumContainer _localChecksums = new ChecksumContainer();

        /// <summary>
        /// Cloud-model snapshots of the local data, null until InitializeTransformationService
        /// assigns them. TransformControllerDataToCloudDataSyncContainer reads them directly, so it
        /// needs that initialization to have run first.
        /// </summary>
        private List<Models.Client> _localClients;
        private List<Models.Farm> _localFarms;
        private List<Models.Field> _localFields;
        private List<Models.Truck> _localTrucks;
        private List<Models.Bin> _localBins;
        private List<Models.Crop> _localCrops;
        private List<Models.MoistureOffset> _localMoistureOffsets;
        private List<Transfer> _localTransfers;
        private List<Unload> _localUnloads;
        /// <summary>
        /// Filled by InitializeTransformationParametersService from the restore file, or set to an
        /// empty list when that file is missing;
        /// TransformControllerDataToCloudParameterSyncContainer returns it as is.
        /// </summary>
        private List<StoredParameter> _localStoredParameters;
        /// <summary>
        /// Cart entry picked by SelectedCartGuid at initialization. Its CartGuid is stamped on
        /// every incoming moisture offset, so the offset part of the incoming transform depends on
        /// InitializeTransformationService having run.
        /// </summary>
        private CartInformation _selectedCart;

        /// <summary>
        /// SyvofenCloudTransformationService constructor
        /// </summary>
        /// <param name="logProvider"></param>
        /// <param name="serviceResolver"></param>
        public SyvofenCloudTransformationService(ILogProvider logProvider, IServiceResolver serviceResolver, IGetArchiveService getArchiveService, IPendingOperationManager pendingOperationManager, IActiveFarmObjects activeFarmObjects, IStoredParameterControl storedParameterControl, IMasterDataFolder masterDataFolder, ILocalFileIO localFileIO, IVelmezoSavedProperties velmezoSavedProperties)
        {
            // Only stores dependencies and resolves the data manager and logger; no farm data,
            // archive or file is read until one of the Initialize methods is called.
            _getArchiveService = getArchiveService;
            _pendingOperationManager = pendingOperationManager;
            _activeFarmObjects = activeFarmObjects;

            _dataManager = serviceResolver.GetDataManager(PageDataType.ConnectedHmii);
            _logger = logProvider.GetLogger<SyvofenCloudTransformationService>();
            _storedParameterControl = storedParameterControl;
            _masterDataFolder = masterDataFolder;
            _localFileIO = localFileIO;
            _velmezoSavedProperties = velmezoSavedProperties;

            serviceResolver.GetDataManager(PageDataType.Hmii);
        }

        #region GetLocalData TO Cloud Models

        /// <summary>
        /// Merging Loads and Unloads when sending the Load information
        /// If Unload.Id == Guid.Empty is the current active load
        /// </summary>
        /// <param name="unloads"></param>
        /// <param name="archivedUnloads"></param>
        /// <returns></returns>
        private IEnumerable<Unload> ToCloudUnloads(IEnumerable<ILoad>? unloads, IEnumerable<KeyValuePair<DateTime, ILoad>> archivedUnloads)
        {
            {

                // Builds one Unload per open load, skipping entries whose Id is Guid.Empty, and
                // leaves Archived null. It then appends one Unload per archived load, with
                // Archived set to that archive's close date from the pair key. Both kinds are
                // mapped field by field the same way, so only Archived tells them apart. Later,
                // that value routes incoming data to TransformFarmDataFromCloudToPendingOperations
                // (null) or to the archive transform (set). AsParallel without AsOrdered leaves
                // the output order undefined.
                return unloads.AsParallel().Where(unload => unload.Id != Guid.Empty).Select(unload =>
                    new Unload(true)
                    {
                        Id = unload.Id,
                        CropId = unload.CropId,
                        CropName = unload.CropName,
                        CropDensity = unload.CropDensity,
                        CropTemperature = unload.CropTemperature,
                        CropMoisture = unload.CropMoisture,
                        CropMoistureOffset = unload.Offset,
                        FieldId = unload.FieldId,
                        FieldName = unload.FieldName,
                        TruckloadId = unload.TruckloadId,
                        TruckId = unload.TruckId,
                        TruckName = unload.TruckName,
                        BinId = unload.BinId,
                        BinName = unload.BinName,
                        Weight = unload.Weight,
                        StartDate = unload.StartDateTime,
                        EndDate = unload.EndDateTime,
                        Latitude = unload.Latitude,
                        Longitude = unload.Longitude,
                        CalibrationFactor = unload.CalibrationFactor,
                        LastModifiedDate = unload.LastModifiedDate,
                        Deleted = unload.Deleted,
                        Archived = null,
                        ParentTruckId = unload.ParentTruckId,
                        ParentTruckloadId = unload.ParentTruckloadId
                    })
                    .Union(archivedUnloads.AsParallel().Where(unload => unload.Value.Id != Guid.Empty).Select(unload =>
                        new Unload(true)
                        {
                            Id = unload.Value.Id,
                            CropId = unload.Value.CropId,
                            CropName = unload.Value.CropName,
                            CropDensity = unload.Value.CropDensity,
                            CropTemperature = unload.Value.CropTemperature,
                            CropMoisture = unload.Value.CropMoisture,
                            CropMoistureOffset = unload.Value.Offset,
                            FieldId = unload.Value.FieldId,
                            FieldName = unload.Value.FieldName,
                            TruckloadId = unload.Value.TruckloadId,
                            TruckId = unload.Value.TruckId,
                            TruckName = unload.Value.TruckName,
                            BinId = unload.Value.BinId,
                            BinName = unload.Value.BinName,
                            Weight = unload.Value.Weight,
                            StartDate = unload.Value.StartDateTime,
                            EndDate = unload.Value.EndDateTime,
                            Latitude = unload.Value.Latitude,
                            Longitude = unload.Value.Longitude,
                            CalibrationFactor = unload.Value.CalibrationFactor,
                            LastModifiedDate = unload.Value.LastModifiedDate,
                            Deleted = unload.Value.Deleted,
                            Archived = unload.Key,
                            ParentTruckId = unload.Value.ParentTruckId,
                            ParentTruckloadId = unload.Value.ParentTruckloadId
                        }));
            }
        }

        /// <summary>
        /// Same shape as ToCloudUnloads, for transfers: SourceBinId becomes FromId,
        /// DestinationBinId becomes ToId and Weight becomes TransferWeight. Archived transfers
        /// arrive from GetAllArchivedTransfers with LastModifiedDate already set to
        /// DateTime.MaxValue. That value is copied unchanged and later keeps them past the date
        /// filter of the outgoing sync.
        /// </summary>
        private IEnumerable<Models.Transfer> ToCloudTransfers(IEnumerable<BinTransfer> transfers, IEnumerable<KeyValuePair<DateTime, BinTransfer>> archivedTransfers)
        {
            {

                return transfers.AsParallel().Where(transfer => transfer.Id != Guid.Empty).Select(transfer =>
                    new Transfer(true)
                    {
                        Id = transfer.Id,
                        CropId = transfer.CropId,
                        CropName = transfer.CropName,
                        FromId = transfer.SourceBinId,
                        ToId = transfer.DestinationBinId,
                        Density = transfer.Density,
                        TransferWeight = transfer.Weight,
                        LastModifiedDate = transfer.LastModifiedDate,
                        Deleted = transfer.Deleted,
                        TransferDate = transfer.DateTime,
                        Archived = null
                    })
                    .Union(archivedTransfers.AsParallel().Where(transfer => transfer.Value.Id != Guid.Empty).Select(transfer =>
                        new Transfer(true)
                        {
                            Id = transfer.Value.Id,
                            CropId = transfer.Value.CropId,
                            CropName = transfer.Value.CropName,
                            FromId = transfer.Value.SourceBinId,
                            ToId = transfer.Value.DestinationBinId,
                            Density = transfer.Value.Density,
                            TransferWeight = transfer.Value.Weight,
                            LastModifiedDate = transfer.Value.LastModifiedDate,
                            Deleted = transfer.Value.Deleted,
                            TransferDate = transfer.Value.DateTime,
                            Archived = transfer.Key
                        }));
            }
        }

        /// <summary>
        /// Converts Deleted Farm Objects into Cloud Models
        /// </summary>
        /// <param name="deletedFarmObjects"></param>
        /// <returns></returns>
        private IEnumerable<DeletedFarmObject> ToCloudDeletedFarmObjects(IList<TormeVan.Farm.FarmObjects.DeletedFarmObject> deletedFarmObjects)
        {
            // A null list yields null rather than an empty sequence, so a caller must check the
            // result before enumerating it.
            if (deletedFarmObjects == null) { return null; }
            // Maps each supported type to the lowercase tag that
            // TransformFarmDataFromCloudToPendingOperations filters DeletedFarmObjects on. Any
            // other type, such as an offset, becomes a null element rather than being dropped, so
            // the result can contain nulls.
            return deletedFarmObjects.Select(d => d.Type switch
            {
                FarmObjectType.Crop => new DeletedFarmObject()
                {
                    Id = d.Id,
                    Type = "crop"
                },
                FarmObjectType.Field => new DeletedFarmObject()
                {
                    Id = d.Id,
                    Type = "field"
                },
                FarmObjectType.Truck => new DeletedFarmObject()
                {
                    Id = d.Id,
                    Type = "truck"
                },
                FarmObjectType.Bin => new DeletedFarmObject()
                {
                    Id = d.Id,
                    Type = "bin"
                },
                FarmObjectType.Farm => new DeletedFarmObject()
                {
                    Id = d.Id,
                    Type = "farm"
                },
                FarmObjectType.Client => new DeletedFarmObject()
                {
                    Id = d.Id,
                    Type = "client"
                },
                _ => null
            });
        }

        #endregion

        #region Cloud Models To GetLocalData

        /// <summary>
        /// Merging Loads and Unloads when recieving the load information
        /// It converts the Cloud models to the old load and unloads models for FWM to read
        /// </summary>
        /// <param name="unloads"></param>
        private IEnumerable<UefOperation> ToUefOperation(IEnumerable<Unload> unloads, ChecksumContainer checksums)
        {
            {
                // Archived loads are read and materialized once, before the parallel loop.
                // GetAllArchivedUnloads reopens every archive each time it is enumerated, and the
                // OriginalEntry lookup below would otherwise repeat that for every incoming
                // unload.
                var archivedUnloads = GetAllArchivedUnloads().Select(pair => pair.Value).ToList();
                return unloads.AsParallel().Select(unload =>
                     {
                         // The incoming Unload is copied into the legacy Load model field by
                         // field. Archived is not carried over, so the caller decides which
                         // archive, if any, the resulting operation belongs to.
                         Load unloadToAdd = new Load()
                         {
                             Id = unload.Id,
                             Weight = unload.Weight,
                             CropId = unload.CropId,
                             CropName = unload.CropName,
                             CropDensity = unload.CropDensity,
                             CropMoisture = unload.CropMoisture,
                             Offset = unload.CropMoistureOffset,
                             CropTemperature = unload.CropTemperature,
                             FieldId = unload.FieldId,
                             FieldName = unload.FieldName,
                             TruckId = unload.TruckId,
                             TruckName = unload.TruckName,
                             BinId = unload.BinId,
                             BinName = unload.BinName,
                             Latitude = unload.Latitude,
                             Longitude = unload.Longitude,
                             StartDateTime = unload.StartDate,
                             EndDateTime = unload.EndDate,
                             CalibrationFactor = unload.CalibrationFactor,
                             TruckloadId = unload.TruckloadId,
                             LastModifiedDate = unload.LastModifiedDate,
                             Deleted = unload.Deleted,
                             ParentTruckId = unload.ParentTruckId,
                             ParentTruckloadId = unload.ParentTruckloadId
                         };
                         // Decision per unload. If the Id is found with the same checksum, the
                         // unload is skipped. If it is found with a different checksum, the result
                         // is Removed when the cloud copy is flagged Deleted, else Edited. If it
                         // is not found, the result is Added. Example: local "a1" and cloud "a1"
                         // returns null; cloud "b2" with Deleted false returns an Edited
                         // operation.
                         if (checksums.Unloads.TryGetValue(unloadToAdd.Id, out var checksum))
                         {
                             if (checksum.Equals(unload.Checksum)) { return null; }

                             // OriginalEntry is searched first among open unloads, then among the
                             // archived list read above. If the Id is in neither, it stays null
                             // while NewEntry holds the incoming data. The operation Id reuses the
                             // unload Id.
                             UefOperation unloadOperation = new UefOperation()
                             {
                                 Id = unload.Id,
                                 Action = (unload.Deleted ? SimpleAction.Removed : SimpleAction.Edited),
                                 ApplyToFarmObjectFlags = 0,
                                 OriginalEntry = ((Load)_dataManager.Loads.GetAllUnloads().FirstOrDefault(u => u.Id.Equals(unload.Id)) ??
                                                  (Load)archivedUnloads.FirstOrDefault(u => u.Id.Equals(unload.Id))),
                                 NewEntry = unloadToAdd
                             };
                             // Suppresses the operation when a pending UefOperation already edits
                             // a Load with the same Id. Only pending Edited entries match, so a
                             // pending Removed for that Id does not stop a new operation being
                             // returned.
                             if (!_pendingOperationManager.Pending.PendingList.OfType<UefOperation>().Any(p =>
                             {
                                 if (p.OriginalEntry is Load o)
                                 {
                                     if (o.Id.Equals(unloadToAdd.Id))
                                     {
                                         return p.Action.Equals(SimpleAction.Edited);
                                     }
                                 }
                                 return false;
                             })) { return unloadOperation; }
                         }
                         else
                         {
                             UefOperation unloadOperation = new UefOperation()
                             {
                                 Id = unload.Id,
                                 Action = SimpleAction.Added,
                                 ApplyToFarmObjectFlags = 0,
                                 NewEntry = unloadToAdd
                             };
                             // For additions the pending check matches on NewEntry's Id and the
                             // Added action. A second sync before the first Added is applied
                             // therefore doesn't queue the same unload twice.
                             if (!_pendingOperationManager.Pending.PendingList.OfType<UefOperation>().Any(p => p.NewEntry.Id.Equals(unloadToAdd.Id) && p.Action.Equals(SimpleAction.Added)))
                             {
                                 return unloadOperation;
                             }
                         }
                         // Skipped and suppressed items return null here; the OfType filter after
                         // the Select drops those nulls from the result.
                         return null;
                     }).OfType<UefOperation>();
            }
        }

        /// <summary>
        /// Turns incoming cloud transfers into pending TransferOperations. Unlike unloads, the
        /// checksum is not compared: any Id already in the local checksums yields Edited, or
        /// Removed when Deleted is set. Only a pending operation with the same transfer Id and
        /// action suppresses it.
        /// </summary>
        private IEnumerable<TransferOperation> ToTransferOperation(IEnumerable<Transfer> transfers, ChecksumContainer localChecksums)
        {
            {
                return transfers.AsParallel().Select(transfer =>
                {
                    // The out-bin constant maps to FarmInfo.OutBin rather than to a listed bin.
                    // Any other Id is looked up through GetAllBins, which is re-evaluated for each
                    // transfer and so also finds bins held in pending operations.
                    Bin source = transfer.FromId.Equals(EConstants.OutBinGuid) ? _dataManager.FarmInfo.OutBin : GetAllBins().FirstOrDefault(b => b.Id.Equals(transfer.FromId));
                    Bin destination = transfer.ToId.Equals(EConstants.OutBinGuid) ? _dataManager.FarmInfo.OutBin : GetAllBins().FirstOrDefault(b => b.Id.Equals(transfer.ToId));
                    Crop crop = GetAllCrops().FirstOrDefault(c => c.Id.Equals(transfer.CropId));
                    // A transfer whose source, destination or crop cannot be resolved locally
                    // produces no operation and no log entry.
                    if (source == null || destination == null || crop == null)
                    {
                        return null;
                    }

                    // BinTransfer receives the resolved Bin and Crop objects for Source,
                    // Destination and Crop, which is why they have to be found before it can be
                    // built.
                    BinTransfer transferToAdd = new BinTransfer()
                    {
                        Id = transfer.Id,
                        Source = source,
                        Destination = destination,
                        Crop = crop,
                        Density = transfer.Density,
                        DateTime = transfer.TransferDate,
                        LastModifiedDate = transfer.LastModifiedDate,
                        Weight = transfer.TransferWeight,
                        Deleted = transfer.Deleted
                    };

                    if (localChecksums.Transfers.ContainsKey(transferToAdd.Id))
                    {
                        // Each TransferOperation gets a fresh Guid as its own Id, so pending
                        // duplicates are recognized through Transfer.Id rather than the operation
                        // Id.
                        TransferOperation operation = new TransferOperation()
                        {
                            Id = Guid.NewGuid(),
                            Action = (transferToAdd.Deleted ? SimpleAction.Removed : SimpleAction.Edited),
                            Transfer = transferToAdd
                        };

                        if (!_pendingOperationManager.Pending.PendingList.OfType<TransferOperation>().Any(p => p.Transfer.Id.Equals(transferToAdd.Id) && p.Action.Equals(SimpleAction.Edited)))
                        {
                            return operation;
                        }
                    }
                    else
                    {
                        TransferOperation
                            operation = new TransferOperation()
                            {
                                Id = Guid.NewGuid(),
                                Action = SimpleAction.Added,
                                Transfer = transferToAdd
                            };

                        if (!_pendingOperationManager.Pending.PendingList.OfType<TransferOperation>().Any(p =>
                                p.Transfer.Id.Equals(transferToAdd.Id) && p.Action.Equals(SimpleAction.Added)))
                        {
                            return operation;
                        }
                    }

                    // Reached when a matching pending operation already exists; the null is
                    // removed by OfType below.
                    return null;
                }).OfType<TransferOperation>();

            }
        }

        #endregion

        #region Transform Cloud to Local and Local to cloud

        /// <summary>
        /// Rebuilds the whole snapshot from the data manager and the archives. Every _local* list
        /// must be assigned before BuildLocalChecksumContainer reads them. The archive reads block
        /// on each archive load in turn, so the duration grows with the number of archives.
        /// </summary>
        public void InitializeTransformationService()
        {
            {
                _localClients = _dataManager.FarmInfo.Clients.ToCloudClients().ToList();
                _localFarms = _dataManager.FarmInfo.Farms.ToCloudFarms().ToList();
                _localFields = _dataManager.FarmInfo.Fields.ToCloudFields().ToList();
                try
                {
                    // Compartments are flattened into the same list as their parent trucks, so
                    // each compartment gets its own cloud model, checksum entry and outgoing item.
                    // Example: a truck with two compartments, not listed separately in Trucks,
                    // contributes three entries.
                    _localTrucks = _dataManager.FarmInfo.Trucks.Union(
                    _dataManager.FarmInfo.Trucks.Where(t => t.Compartments?.Count > 0)
                        .SelectMany(t => t.Compartments)).ToCloudTrucks().ToList();
                }
                catch (Exception e)
                {
                    // On failure the error is only written to the console, and _localTrucks keeps
                    // whatever it held before this call.
                    Console.WriteLine("[PusherService] Error ToCloudTrucks:" + e.Message);
                }
                Console.WriteLine("[PusherService]^^^^^^ Initializing _localTrucks: " + string.Join(", ", _localTrucks.Select(t => $"Name: {t.Name}, ActiveLoadId: {t.ActiveTruckloadId}")));
                _localBins = _dataManager.FarmInfo.Bins.ToCloudBins().ToList();
                _localCrops = _dataManager.FarmInfo.Crops.ToCloudCrops().ToList();
                _localMoistureOffsets = _dataManager.FarmInfo.Offsets.ToCloudOffsets().ToList();
                // Archived transfers and unloads are included with their archive close date, so
                // the outgoing sync and the checksum map cover both open and archived items.
                _localTransfers = ToCloudTransfers(GetAllOpenTransfers(), GetAllArchivedTransfers()).ToList();
                _localUnloads = ToCloudUnloads(GetAllOpenUnloads(), GetAllArchivedUnloads()).ToList();
                // Must come after all the list assignments above, since it reads every _local*
                // list.
                _localChecksums = BuildLocalChecksumContainer();
                // The cart selected in saved properties is looked up by its Guid; its CartGuid is
                // later stamped on incoming moisture offsets.
                _selectedCart = _velmezoSavedProperties.CartIds[_velmezoSavedProperties.SelectedCartGuid];
            }
        }

        /// <summary>
        /// Snapshots the stored parameters to send to the cloud, taken from restore.parameters in
        /// the selected master data folder under the root storage directory.
        /// </summary>
        public void InitializeTransformationParametersService()
        {
            var path = Path.Combine(_localFileIO.GetStorageDirectory(Common.Enums.DirectoryType.Root), _masterDataFolder.SelectedMasterDataFolder,
                "restore.parameters");
            // Without the file the snapshot is an empty list rather than null, so the parameter
            // container sent to the cloud then carries no parameters.
            if (_localFileIO.FileExists(path))
            {
                var restorePar = File.OpenRead(path);
                // The stream is parsed by the stored-parameter control, and the result is
                // converted to cloud models whose values use the invariant culture.
                var parameters = _storedParameterControl.DeserilizeStoredParametersFile(restorePar);
                this._localStoredParameters = ToCloudStoredParameters(parameters).ToList();
            }
            else
            {
                this._localStoredParameters = new List<StoredParameter>();
            }
        }

        /// <summary>
        /// Builds the outgoing container from the last snapshot. For each type it runs two filters
        /// side by side. The local filter finds items the cloud lacks or holds with another
        /// checksum, unless they were last modified before lastSyncDate. The cloud filter finds Ids
        /// the cloud lists that no longer exist locally and are not already marked deleted. The
        /// first list goes into the *Checksums properties, the second into the Deleted* properties.
        /// </summary>
        public async Task<DataSyncContainer> TransformControllerDataToCloudDataSyncContainer(ChecksumResponse cloudChecksums, DateTime lastSyncDate) //Will Be Used For First Syncs
        {
            {
                // One stopwatch serves every query, so each logged time is the time elapsed since
                // this method started, not the duration of that query alone.
                var sw = Stopwatch.StartNew();

                // Runs the local and the cloud filter of one type on the thread pool and returns
                // both lists as a tuple. The filters capture the _local* list of their type and
                // receive the cloud checksum list and deleted Ids as arguments.
                async Task<(List<T> Local, List<Guid> Cloud)> RunQueryAsync<T>(
                    Func<List<ChecksumDetail>, DateTime, IEnumerable<T>> findLocal,
                    Func<List<ChecksumDetail>, List<Guid>, IEnumerable<Guid>> findCloud,
                    List<ChecksumDetail> checksums,
                    List<Guid> deletedIds,
                    string operationName
                ) where T : class
                {
                    var semaphore = new SemaphoreSlim(Environment.ProcessorCount, Environment.ProcessorCount);
                    try
                    {
                        await semaphore.WaitAsync().ConfigureAwait(false);
                        try
                        {
                            // Both filters run concurrently. A null result from either becomes an
                            // empty list, so the container's properties are not null.
                            var localTask = Task.Run(() =>
                                findLocal(checksums, lastSyncDate)?.ToList() ?? []);
                            var cloudTask = Task.Run(() =>
                                findCloud(checksums, deletedIds)?.ToList() ?? []);

                            // Once WhenAll completes, both tasks are finished, so reading Result
                            // below does not block. An exception thrown in either filter surfaces
                            // from this await.
                            await Task.WhenAll(localTask, cloudTask).ConfigureAwait(false);
                            _logger.Debug($"{operationName} completed in {sw.ElapsedMilliseconds}ms");
                            return (localTask.Result, cloudTask.Result);
                        }
                        finally
                        {
                            semaphore.Release();
                        }
                    }
                    finally
                    {
                        semaphore?.Dispose();
                    }
                }

                // Execute all queries with controlled parallelism and await them
                var clientTask =  RunQueryAsync<Models.Client>(
                    (checksums, lastSync) => _localClients
                        .Where(x => !(checksums.Exists(y => y.Id.Equals(x.Id) && y.Checksum.Equals(x.Checksum)) ||
                                      lastSync.CompareTo(x.LastModifiedDate) > 0)),
                    (checksums, deleted) => checksums
                        .Where(remote => remote.Type.Equals(FarmConstants.ClientString) &&
                                         !(_localClients.Exists(local =>
                                               local.Id.Equals(remote.Id)) ||
                                           deleted.Exists(del => del.Equals(remote.Id))))
                        .Select(delId => delId.Id),
                    cloudChecksums.Clients,
                    cloudChecksums.DeletedItems,
                    "ClientQuery");

                // Local filter: a farm is sent unless the cloud has the same Id with the same
                // checksum, or lastSync is later than its LastModifiedDate. Example with lastSync
                // 10:00: a changed farm modified at 11:00 is sent; one modified at 09:00 is not,
                // even if changed; one modified at 11:00 with a matching checksum is not. Cloud
                // filter: an entry tagged as a farm is reported deleted when no local farm has its
                // Id and it is not already in DeletedItems. The client query above follows the
                // same rules.
                var farmTask = RunQueryAsync<Models.Farm>(
                    (checksums, lastSync) => _localFarms
                        .Where(x => !(checksums.Exists(y => y.Id.Equals(x.Id) && y.Checksum.Equals(x.Checksum)) ||
                                      lastSync.CompareTo(x.LastModifiedDate) > 0)),
                    (checksums, deleted) => checksums
                        .Where(remote => remote.Type.Equals(FarmConstants.FarmString) &&
                                         !(_localFarms.Exists(local =>
                                               local.Id.Equals(remote.Id)) ||
                                           deleted.Exists(del => del.Equals(remote.Id))))
                        .Select(delId => delId.Id),
                    cloudChecksums.Farms,
                    cloudChecksums.DeletedItems,
                    "FarmQuery");
 
                // From fields on, the cloud filter also reports any cloud entry whose Id is
                // Guid.Empty, whether or not it exists locally or is already deleted; the client
                // and farm queries have no such clause. Both filters here run through PLINQ.
                var fieldTask = RunQueryAsync<Models.Field>(
                    (checksums, lastSync) => _localFields.AsParallel()
                        .Where(x => !(checksums.Exists(y => y.Id.Equals(x.Id) && y.Checksum.Equals(x.Checksum)) ||
                                      lastSync.CompareTo(x.LastModifiedDate) > 0)),
                    (checksums, deleted) => checksums.AsParallel()
                        .Where(remote => remote.Type.Equals(FarmConstants.FieldString) &&
                                         (Guid.Empty.Equals(remote.Id) ||
                                          !(_localFields.Exists(local =>
                                                local.Id.Equals(remote.Id)) ||
                                            deleted.Exists(del => del.Equals(remote.Id)))))
                        .Select(del => del.Id),
                    cloudChecksums.Fields,
                    cloudChecksums.DeletedItems,
                    "FieldQuery");

                // The local truck list includes compartments. A compartment whose checksum differs
                // is therefore sent on its own, and a cloud truck Id that matches a local
                // compartment is not reported deleted.
                var truckTask = RunQueryAsync<Models.Truck>(
                    (checksums, lastSync) => _localTrucks.AsParallel()
                        .Where(x => !(checksums.Exists(y => y.Id.Equals(x.Id) && y.Checksum.Equals(x.Checksum)) ||
                                      lastSync.CompareTo(x.LastModifiedDate) > 0)),
                    (checksums, deleted) => checksums.AsParallel()
                        .Where(remote => remote.Type.Equals(FarmConstants.TruckString) &&
                                         (Guid.Empty.Equals(remote.Id) ||
                                          !(_localTrucks.Exists(local =>
                                                local.Id.Equals(remote.Id)) ||
                                            deleted.Exists(del => del.Equals(remote.Id)))))
                        .Select(del => del.Id),
                    cloudChecksums.Trucks,
                    cloudChecksums.DeletedItems,
                    "TruckQuery");

                // Bins follow the field rules, matched against cloud entries tagged as bins.
                var binTask = RunQueryAsync<Models.Bin>(
                    (checksums, lastSync) => _localBins.AsParallel()
                        .Where(x => !(checksums.Exists(y => y.Id.Equals(x.Id) && y.Checksum.Equals(x.Checksum)) ||
                                      lastSync.CompareTo(x.LastModifiedDate) > 0)),
                    (checksums, deleted) => checksums.AsParallel()
                        .Where(remote => remote.Type.Equals(FarmConstants.BinString) &&
                                         (Guid.Empty.Equals(remote.Id) ||
                                          !(_localBins.Exists(local =>
                                                local.Id.Equals(remote.Id)) ||
                                            deleted.Exists(del => del.Equals(remote.Id)))))
                        .Select(del => del.Id),
                    cloudChecksums.Bins,
                    cloudChecksums.DeletedItems,
                    "BinQuery");

                // Crops follow the field rules, matched against cloud entries tagged as crops.
                var cropTask =  RunQueryAsync<Models.Crop>(
                    (checksums, lastSync) => _localCrops.AsParallel()
                        .Where(x => !(checksums.Exists(y => y.Id.Equals(x.Id) && y.Checksum.Equals(x.Checksum)) ||
                                      lastSync.CompareTo(x.LastModifiedDate) > 0)),
                    (checksums, deleted) => checksums.AsParallel()
                        .Where(remote => remote.Type.Equals(FarmConstants.CropString) &&
                                         (Guid.Empty.Equals(remote.Id) ||
                                          !(_localCrops.Exists(local =>
                                                local.Id.Equals(remote.Id)) ||
                                            deleted.Exists(del => del.Equals(remote.Id)))))
                        .Select(del => del.Id),
                    cloudChecksums.Crops,
                    cloudChecksums.DeletedItems,
                    "CropQuery");

                // Offsets are compared on the Id of the cloud offset model, which the incoming
                // transform copies into the crop id of the local offset.
                var moistureTask =  RunQueryAsync<Models.MoistureOffset>(
                    (checksums, lastSync) => _localMoistureOffsets.AsParallel()
                        .Where(x => !(checksums.Exists(y => y.Id.Equals(x.Id) && y.Checksum.Equals(x.Checksum)) ||
                                      lastSync.CompareTo(x.LastModifiedDate) > 0)),
                    (checksums, deleted) => checksums.AsParallel()
                        .Where(remote => remote.Type.Equals(FarmConstants.OffsetString) &&
                                         (Guid.Empty.Equals(remote.Id) ||
                                          !(_localMoistureOffsets.Exists(local =>
                                                local.Id.Equals(remote.Id)) ||
                                            deleted.Exists(del => del.Equals(remote.Id)))))
                        .Select(del => del.Id),
                    cloudChecksums.Offsets,
                    cloudChecksums.DeletedItems,
                    "MoistureOffsetQuery");

                // The local unload list includes archived ones with their Archived date, and cloud
                // entries are filtered by the load tag.
                var unloadTask =  RunQueryAsync<Unload>(
                    (checksums, lastSync) => _localUnloads.AsParallel()
                        .Where(x => !(checksums.Exists(y => y.Id.Equals(x.Id) && y.Checksum.Equals(x.Checksum)) ||
                                      lastSync.CompareTo(x.LastModifiedDate) > 0)),
                    (checksums, deleted) => checksums.AsParallel()
                        .Where(remote => remote.Type.Equals(FarmConstants.LoadString) &&
                                         (Guid.Empty.Equals(remote.Id) ||
                                          !(_localUnloads.Exists(local =>
                                                local.Id.Equals(remote.Id)) ||
                                            deleted.Exists(del => del.Equals(remote.Id)))))
                        .Select(del => del.Id),
                    cloudChecksums.Unloads,
                    cloudChecksums.DeletedItems,
                    "UnloadQuery");

                // Archived transfers carry LastModifiedDate = DateTime.MaxValue. No date is later
                // than that, so lastSync.CompareTo gives zero or less and the date check cannot
                // exclude them. Only a matching cloud checksum keeps an archived transfer out of
                // the container.
                var transferTask =  RunQueryAsync<Transfer>(
                    (checksums, lastSync) => _localTransfers.AsParallel()
                        .Where(x => !(checksums.Exists(y => y.Id.Equals(x.Id) && y.Checksum.Equals(x.Checksum)) ||
                                      lastSync.CompareTo(x.LastModifiedDate) > 0)),
                    (checksums, deleted) => checksums.AsParallel()
                        .Where(remote => remote.Type.Equals(FarmConstants.TransferString) &&
                                         (Guid.Empty.Equals(remote.Id) ||
                                          !(_localTransfers.Exists(local =>
                                                local.Id.Equals(remote.Id)) ||
                                            deleted.Exists(del => del.Equals(remote.Id)))))
                        .Select(del => del.Id),
                    cloudChecksums.Transfers,
                    cloudChecksums.DeletedItems,
                    "TransferQuery");


                // Each RunQueryAsync call began running when it was created above, so all nine
                // queries are already in flight; these awaits only collect the results in a fixed
                // order.
                var clientResult = await clientTask.ConfigureAwait(false);
                var farmResult = await farmTask.ConfigureAwait(false);
                var fieldResult = await fieldTask.ConfigureAwait(false);
                var truckResult = await truckTask.ConfigureAwait(false);
                var binResult = await binTask.ConfigureAwait(false);
                var cropResult = await cropTask.ConfigureAwait(false);
                var moistureResult = await moistureTask.ConfigureAwait(false);
                var transferResult = await transferTask.ConfigureAwait(false);
                var unloadResult = await unloadTask.ConfigureAwait(false);

                // The *Checksums properties carry the full local models to upload, and the
                // Deleted* properties carry the cloud Ids that have no local counterpart.
                DataSyncContainer dataSyncContainer = new DataSyncContainer()
                {
                    ClientChecksums = clientResult.Local,
                    DeletedClients = clientResult.Cloud,
                    FarmChecksums = farmResult.Local,
                    DeletedFarms = farmResult.Cloud,
                    FieldChecksums = fieldResult.Local,
                    DeletedFields = fieldResult.Cloud,
                    TruckChecksums = truckResult.Local,
                    DeletedTrucks = truckResult.Cloud,
                    BinChecksums = binResult.Local,
                    DeletedBins = binResult.Cloud,
                    CropChecksums = cropResult.Local,
                    DeletedCrops = cropResult.Cloud,
                    CropMoistureOffsetChecksums = moistureResult.Local,
                    DeletedCropMoistureOffsets = moistureResult.Cloud,
                    UnloadChecksums = unloadResult.Local,
                    DeletedUnloads = unloadResult.Cloud,
                    TransferChecksums = transferResult.Local,
                    DeletedTransfers = transferResult.Cloud
                };

                return dataSyncContainer;
            }
        }

        /// <summary>
        /// Returns the snapshot from InitializeTransformationParametersService without rereading
        /// the file; before that method has run, the list is null.
        /// </summary>
        public ParameterSyncContainer TransformControllerDataToCloudParameterSyncContainer()
        {
            _logger.Debug("done with StoredParameters");

            return new ParameterSyncContainer { StoredParameters = _localStoredParameters};
        }



        /// <summary>
        /// Groups incoming archived unloads and transfers by archive date and yields one container
        /// per distinct date. Each container holds the operations that ToUefOperation and
        /// ToTransferOperation build for that date only. As an iterator, the work happens while the
        /// caller enumerates, against _localChecksums at that moment. A date whose items are all
        /// skipped still yields a container with an empty operation list.
        /// </summary>
        public IEnumerable<ArchivePendingOperationsContainer> TransformArchivedCloudTransactionsToArchivePendingOperationsContainer(FarmDataSyncContainer farmDataSyncContainer)
        {
            // Dates are gathered from both lists, a missing list counting as empty, and Union plus
            // Distinct keep each date once. Example: unloads archived on D1 and D2 and a transfer
            // archived on D2 give two containers, D1 and D2.
            var dates = (farmDataSyncContainer.Unloads?.Where(u => u.Archived != null).Select(u => u.Archived!.Value) ?? Enumerable.Empty<DateTime>()).Union(farmDataSyncContainer.Transfers?.Where(t => t.Archived != null).Select(t => t.Archived!.Value) ?? Enumerable.Empty<DateTime>()).Distinct();
            foreach (DateTime archiveDate in dates)
            {
                ArchivePendingOperationsContainer archivePendingOperationsContainer = new ArchivePendingOperationsContainer()
                {
                    ArchiveDateTime = archiveDate,
                    PendingOperations = new List<IPendingOperation>()
                };
                if (farmDataSyncContainer.Unloads != null)
                {
                    // Only the unloads archived on this date are passed, so each container's
                    // operations stay within their own archive.
                    foreach (UefOperation o in ToUefOperation(farmDataSyncContainer.Unloads.Where(u => u.Archived != null && u.Archived.Value.Equals(archiveDate)), _localChecksums))
                    {
                        archivePendingOperationsContainer.PendingOperations.Add(o);
                    }
                }
                if (farmDataSyncContainer.Transfers != null)
                {
                    foreach (TransferOperation o in ToTransferOperation(farmDataSyncContainer.Transfers.Where(u => u.Archived != null && u.Archived.Value.Equals(archiveDate)), _localChecksums))
                    {
                        archivePendingOperationsContainer.PendingOperations.Add(o);
                    }
                }
                yield return archivePendingOperationsContainer;
            }
        }

        /// <summary>
        /// Merges cloud objects into local ones matched by name rather than Id. A name match with a
        /// different Id yields a Replace operation that gives the local object the cloud Id. The
        /// old-to-new Id pairs are recorded so open unloads and transfers that still point at old
        /// Ids are rewritten at the end. A name with no local match yields an Add. Sections run
        /// parents before children within one lazy iteration, so the maps are complete before the
        /// remap loops read them.
        /// </summary>
        public IEnumerable<IPendingOperation> TransformMergeCloudFarmObjectsToPendingOperations(FarmDataSyncContainer farmDataSyncContainer)
        {
                // Each map goes from the existing local Id to the cloud Id. Dictionary.Add throws
                // ArgumentException if two cloud objects of one type match the same local name,
                // since the same local Id would be added twice.
                Dictionary<Guid, Guid> clientIdChange = new Dictionary<Guid, Guid>();
                Dictionary<Guid, Guid> fieldIdChange = new Dictionary<Guid, Guid>();
                Dictionary<Guid, Guid> truckIdChange = new Dictionary<Guid, Guid>();
                Dictionary<Guid, Guid> binIdChange = new Dictionary<Guid, Guid>();
                Dictionary<Guid, Guid> cropIdChange = new Dictionary<Guid, Guid>();
                // Objects queued for addition in this run, so children processed later can find a
                // parent that is in neither the data manager nor the pending list yet.
                List<Client> clientsToBeAdded = new List<Client>();
                List<Farm> farmsToBeAdded = new List<Farm>();


                // Step 1: Update ClientIds in FarmInfo - 0
                if (farmDataSyncContainer.Clients != null)
                {
                    //Client operations
                    foreach (Models.Client client in farmDataSyncContainer.Clients.WithoutDefault())
                    {
                        // Only Id, Name and LastModifiedDate are copied into the local client
                        // model.
                        Client clientToAdd = new Client()
                        {
                            Id = client.Id,
                            Name = client.Name,
                            LastModifiedDate = client.LastModifiedDate
                        };
                        // Names are compared after trimming and upper-casing, so " North " and
                        // "north" match. GetAllClients also covers clients held in pending
                        // operations, and only the first match is used.
                        Client existingClient = GetAllClients().FirstOrDefault(c => c.Name.Trim().ToUpper().Equals(clientToAdd.Name.Trim().ToUpper()));
                        if (existingClient != null)
                        {
                            // Same name and same Id means both sides already agree, so nothing is
                            // yielded for this client.
                            if (!(existingClient.Id.Equals(clientToAdd.Id)))
                            {
                                clientIdChange.Add(existingClient.Id, client.Id);
                                // The Replace operation carries the cloud client and targets the
                                // existing local object through its operation Id.
                                yield return new FarmOperation(FarmOperationType.Replace, clientToAdd)
                                {
                                    Id = existingClient.Id
                                };
                            }

                        }
                        else
                        {
                            clientsToBeAdded.Add(clientToAdd);
                            yield return new FarmOperation(FarmOperationType.Add, clientToAdd);
                        }
                    }
                }


                //Farm operations
                if (farmDataSyncContainer.Farms != null)
                {
                    foreach (Models.Farm farm in farmDataSyncContainer.Farms.WithoutDefault())
                    {
                        Farm farmToAdd = new Farm()
                        {
                            Id = farm.Id,
                            Name = farm.Name,
                            LastModifiedDate = farm.LastModifiedDate,
                            ParentId = farm.ClientId
                        };
                        //Update client
                        Client parent = GetAllClients().Union(clientsToBeAdded).FirstOrDefault(c =>
                            c.Id.Equals(farm.ClientId));
                        // The parent is searched among local, pending and just-queued clients; if
                        // none has farm.ClientId, null is passed.
                        farmToAdd.SetParentClient(parent);


                        Farm existingFarm = GetAllFarms().FirstOrDefault(c => c.Name.Trim().ToUpper().Equals(farmToAdd.Name.Trim().ToUpper()));
                        if (existingFarm != null)
                        {
                            if (!existingFarm.Id.Equals(farmToAdd.Id))
                            {
                                // When the existing farm's client was itself replaced above, the
                                // farm's ParentId is moved to the new client Id. Example: local
                                // farm under client L1, with L1 replaced by cloud C1, yields a
                                // Replace whose farm has ParentId C1 instead of the incoming
                                // ClientId.
                                if (clientIdChange.TryGetValue(existingFarm.ParentId, out Guid newClientId))
                                {
                                    farmToAdd.ParentId = newClientId;
                                }

                                yield return new FarmOperation(FarmOperationType.Replace, farmToAdd)
                                {
                                    Id = existingFarm.Id
                                };
                            }

                        }
                        else
                        {
                            // Remembered so fields later in this run can resolve this farm as
                            // their parent.
                            farmsToBeAdded.Add(farmToAdd);
                            yield return new FarmOperation(FarmOperationType.Add, farmToAdd);
                        }
                    }
                }

                //Fields
                if (farmDataSyncContainer.Fields != null)
                {
                    foreach (Models.Field field in farmDataSyncContainer.Fields.WithoutDefault())
                    {
                        Field fieldToAdd = new Field()
                        {
                            Id = field.Id,
                            Name = field.Name,
                            LastModifiedDate = field.LastModifiedDate,
                            Area = new AreaData() { Acres = field.Area },
                            ParentId = field.FarmId
                        };
                        //Update farm
                        Farm parent = GetAllFarms().Union(farmsToBeAdded).FirstOrDefault(f =>
                            f.Id.Equals(field.FarmId));
                        fieldToAdd.SetParentFarm(parent);

                        Field existingField = GetAllFields().FirstOrDefault(c => c.Name.Trim().ToUpper().Equals(fieldToAdd.Name.Trim().ToUpper()));
                        if (existingField != null)
                        {
                            if (!existingField.Id.Equals(fieldToAdd.Id))
                            {
                                if (clientIdChange.TryGetValue(existingField.ParentId, out Guid newClientId))
                                {
                                    fieldToAdd.ParentId = newClientId;
                                }
                                // Fields, trucks, bins and crops record Id changes for the remap
                                // at the end; farm replacements are not recorded in any map.
                                fieldIdChange.Add(existingField.Id, field.Id);
                                yield return new FarmOperation(FarmOperationType.Replace, fieldToAdd)
                                {
                                    Id = existingField.Id
                                };
                            }

                        }
                        else
                        {
                            yield return new FarmOperation(FarmOperationType.Add, fieldToAdd);
                        }
                    }
                }

                //Truck
                if (farmDataSyncContainer.Trucks != null)
                {
                    foreach (Models.Truck truck in farmDataSyncContainer.Trucks.WithoutDefault())
                    {
                        Truck truckToAdd = new Truck()
                        {
                            Id = truck.Id,
                            Name = truck.Name,
                            WeightCapacityKg = truck.WeightCapacity,
                            LastModifiedDate = truck.LastModifiedDate,
                            WeightAlarm1Kg = truck.WeightAlarm1,
                            WeightAlarm2Kg = truck.WeightAlarm2,
                            WeightAlarm3Kg = truck.WeightAlarm3,
                            WeightAlarm4Kg = truck.WeightAlarm4
                        };
                        // Matched by name across GetAllTrucks, which includes compartments. The
                        // truck built here copies capacity and alarms but no compartments, parent
                        // or truckload.
                        Truck existingTruck = GetAllTrucks().FirstOrDefault(c => c.Name.Trim().ToUpper().Equals(truckToAdd.Name.Trim().ToUpper()));
                        if (existingTruck != null)
                        {
                            if (!existingTruck.Id.Equals(truckToAdd.Id))
                            {
                                truckIdChange.Add(existingTruck.Id, truck.Id);
                                yield return new FarmOperation(FarmOperationType.Replace, truckToAdd)
                                {
                                    Id = existingTruck.Id
                                };
                            }

                        }
                        else
                        {
                            yield return new FarmOperation(FarmOperationType.Add, truckToAdd);
                        }
                    }
                }

                //Bins
                if (farmDataSyncContainer.Bins != null)
                {
                    foreach (Models.Bin bin in farmDataSyncContainer.Bins.WithoutDefault())
                    {
                        Bin binToAdd = new Bin()
                        {
                            Id = bin.Id,
                            Name = bin.Name,
                            VolumeCapacityBushels = bin.VolumeCapacity,
                            LastModifiedDate = bin.LastModifiedDate
                        };
                        // Bin matches feed binIdChange, which both the unload remap and the
                        // transfer remap below use.
                        Bin existingBin = GetAllBins().FirstOrDefault(c => c.Name.Trim().ToUpper().Equals(binToAdd.Name.Trim().ToUpper()));
                        if (existingBin != null)
                        {
                            if (!existingBin.Id.Equals(binToAdd.Id))
                            {
                                binIdChange.Add(existingBin.Id, bin.Id);
                                yield return new FarmOperation(FarmOperationType.Replace, binToAdd)
                                {
                                    Id = existingBin.Id
                                };
                            }

                        }
                        else
                        {
                            yield return new FarmOperation(FarmOperationType.Add, binToAdd);
                        }
                    }
                }

                //Crop
                if (farmDataSyncContainer.Crops != null)
                {
                    foreach (Models.Crop crop in farmDataSyncContainer.Crops.WithoutDefault())
                    {
                        Crop cropToAdd = new Crop()
                        {
                            Id = crop.Id,
                            Name = crop.Name,
                            Moisture = crop.Moisture,
                            Density = crop.Density,
                            Temperature = crop.Temperature,
                            LastModifiedDate = crop.LastModifiedDate
                        };
                        // Crop matches feed cropIdChange, which only the unload remap uses.
                        Crop existingCrop = GetAllCrops().FirstOrDefault(c => c.Name.Trim().ToUpper().Equals(cropToAdd.Name.Trim().ToUpper()));
                        if (existingCrop != null)
                        {
                            if (!existingCrop.Id.Equals(cropToAdd.Id))
                            {
                                cropIdChange.Add(existingCrop.Id, crop.Id);
                                yield return new FarmOperation(FarmOperationType.Replace, cropToAdd)
                                {
                                    Id = existingCrop.Id
                                };
                            }

                        }
                        else
                        {
                            yield return new FarmOperation(FarmOperationType.Add, cropToAdd);
                        }
                    }
                }

                //Loads and Unloads update IDs first, just in case the old objects are still being used
                //We don't have to make sure the loads have the same id because, unlike with unloads, it doesn't matter
                //That's because the yet to be reached load operation with its id will be able to overwrite the current load no matter its id
                //We don't know before hand how many loads came from Connected HMII, so there would be overwritten loads
                foreach (ILoad hmiiUnload in _dataManager.Loads.GetAllUnloads()) //Loads are the same thing as unloads
                {
                    // Each open unload is shallow-copied, and its field, truck, bin and crop Ids
                    // are run through the change maps. One Edited operation holding the original
                    // and the copy is yielded only when at least one Id changed. Example: an
                    // unload on local bin B1, with B1 mapped to cloud B9, yields an Edited
                    // operation whose NewEntry has BinId B9 and every other field unchanged.
                    Load newUnload = ((Load)hmiiUnload).ShallowCopy();
                    bool changeFound = false;
                    if (fieldIdChange.TryGetValue(hmiiUnload.FieldId, out Guid newFieldId))
                    {
                        newUnload.FieldId = newFieldId;
                        changeFound = true;
                    }
                    if (truckIdChange.TryGetValue(hmiiUnload.TruckId, out Guid newTruckId))
                    {
                        newUnload.TruckId = newTruckId;
                        changeFound = true;
                    }
                    if (binIdChange.TryGetValue(hmiiUnload.BinId, out Guid newBinId))
                    {
                        newUnload.BinId = newBinId;
                        changeFound = true;
                    }
                    if (cropIdChange.TryGetValue(hmiiUnload.CropId, out Guid newCropId))
                    {
                        newUnload.CropId = newCropId;
                        changeFound = true;
                    }

                    if (changeFound)
                    {
                        UefOperation unloadOperation = new UefOperation()
                        {
                            Id = (hmiiUnload.Id),
                            Action = SimpleAction.Edited,
                            ApplyToFarmObjectFlags = 0,
                            OriginalEntry = (Load)hmiiUnload,
                            NewEntry = newUnload
                        };

                        yield return unloadOperation;
                    }
                }

                //Transfers
                foreach (BinTransfer hmiiTransfer in _dataManager.Transfers)
                {
                    // Transfers in the data manager get the same treatment, limited to bin Ids.
                    // Source and destination are checked independently, so a transfer between two
                    // replaced bins has both Ids rewritten in one operation.
                    bool transferChanged = false;
                    BinTransfer transferCopy = hmiiTransfer.ShallowCopy();
                    if (binIdChange.TryGetValue(hmiiTransfer.SourceBinId, out Guid newSourceBinId))
                    {
                        transferCopy.SourceBinId = newSourceBinId;
                        transferChanged = true;
                    }
                    if (binIdChange.TryGetValue(hmiiTransfer.DestinationBinId, out Guid newDestinationBinId))
                    {
                        transferCopy.DestinationBinId = newDestinationBinId;
                        transferChanged = true;
                    }

                    if (transferChanged)
                    {
                        // The operation gets a fresh Guid as its Id, while the rewritten copy
                        // keeps the transfer's own Id.
                        TransferOperation transferOperation = new TransferOperation()
                        {
                            Id = Guid.NewGuid(),
                            Action = SimpleAction.Edited,
                            Transfer = transferCopy
                        };
                        yield return transferOperation;
                    }
                }
        }

        /// <summary>
        /// Turns a full incoming container into pending operations matched by Id and checksum
        /// against _localChecksums. The order is clients, farms, fields, trucks, bins, crops,
        /// offsets, open unloads, open transfers, then deletions. An object is skipped when its
        /// checksum equals the local one; otherwise it becomes an Edit if its Id is known and an
        /// Add if not. It is dropped when a pending operation of the same kind already targets that
        /// Id. As an iterator, nothing is built until the caller enumerates, and the pending list
        /// is read at that time.
        /// </summary>
        public IEnumerable<IPendingOperation> TransformFarmDataFromCloudToPendingOperations(FarmDataSyncContainer farmDataSyncContainer)
        {
            {
                // Clients and farms emitted in this run, edited ones included, so later farms and
                // fields can resolve parents that are only queued.
                List<Client> clientsToBeAdded = new List<Client>();
                List<Farm> farmsToBeAdded = new List<Farm>();

                if (farmDataSyncContainer.Clients != null)
                {
                    //Client operations
                    foreach (Models.Client client in farmDataSyncContainer.Clients)
                    {
                        Client clientToAdd = new Client()
                        {
                            Id = client.Id,
                            Name = client.Name,
                            LastModifiedDate = client.LastModifiedDate
                        };
                        // Example: local checksum "c1" against cloud "c1" is skipped; cloud "c2"
                        // gives an Edit unless an Edit for this client Id is already pending.
                        if (_localChecksums.Clients.TryGetValue(client.Id, out string? checksum))
                        {
                            if (checksum.Equals(client.Checksum)) { continue; }
                            FarmOperation editClientOperation = new FarmOperation(FarmOperationType.Edit, clientToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Client != null && p.Client.Id.Equals(clientToAdd.Id) && p.OperationType.Equals(FarmOperationType.Edit)))
                            {
                                continue;
                            }
                            clientsToBeAdded.Add(clientToAdd); //We need to check against clients that already exist because the db client entry and this one still are brand new
                            yield return editClientOperation;
                            // Skips the braced block below, which acts as the else branch and
                            // handles clients whose Id is not known locally.
                            continue;
                        }

                        {
                            FarmOperation addClientOperation = new FarmOperation(FarmOperationType.Add, clientToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p => 
                                    p.Client != null && p.Client.Id.Equals(clientToAdd.Id) && p.OperationType.Equals(FarmOperationType.Add)))
                            {
                                continue;
                            }
                            clientsToBeAdded.Add(clientToAdd); //We need to check against clients that already exist because the db client entry and this one still are brand new
                            yield return addClientOperation;
                        }
                    }
                }


                //Farm operations
                if  (farmDataSyncContainer.Farms != null)
                {
                    foreach (Models.Farm farm in farmDataSyncContainer.Farms)
                    {
                        Farm farmToAdd = new Farm()
                        {
                            Id = farm.Id,
                            Name = farm.Name,
                            LastModifiedDate = farm.LastModifiedDate,
                            ParentId = farm.ClientId
                        };
                        //Update client
                        Client parent = GetAllClients().Union(clientsToBeAdded).FirstOrDefault(c =>
                            c.Id.Equals(farm.ClientId));
                        // The parent is null when no local, pending or queued client has
                        // farm.ClientId.
                        farmToAdd.SetParentClient(parent);

                        if (_localChecksums.Farms.TryGetValue(farm.Id, out string? checksum))
                        {
                            if (checksum.Equals(farm.Checksum)) continue;
                            FarmOperation editFarmOperation = new FarmOperation(FarmOperationType.Edit, farmToAdd);
                            
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Farm != null && p.Farm.Id.Equals(farmToAdd.Id) && p.OperationType.Equals(FarmOperationType.Edit)))
                            {
                                continue;
                            }
                            farmsToBeAdded.Add(farmToAdd); //We need to check against farms that already exist because the db farm entry and this one still are brand new
                            yield return editFarmOperation;
                        }
                        else
                        {
                            FarmOperation addFarmOperation = new FarmOperation(FarmOperationType.Add, farmToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Farm != null && p.Farm.Id.Equals(farmToAdd.Id) && p.OperationType.Equals(FarmOperationType.Add)))
                            {
                                continue;
                            }
                            farmsToBeAdded.Add(farmToAdd); //We need to check against farms that already exist because the db farm entry and this one still are brand new
                            yield return addFarmOperation;
                        }
                    }
                }
                

                //Fields
                if (farmDataSyncContainer.Fields != null)
                {
                    foreach (Models.Field field in farmDataSyncContainer.Fields)
                    {
                        Field fieldToAdd = new Field()
                        {
                            Id = field.Id,
                            Name = field.Name,
                            LastModifiedDate = field.LastModifiedDate,
                            Area = new AreaData() { Acres = field.Area },
                            ParentId = field.FarmId
                        };
                        //Update farm
                        Farm parent = GetAllFarms().Union(farmsToBeAdded).FirstOrDefault(f =>
                            f.Id.Equals(field.FarmId));
                        // Fields are not remembered in a list, since nothing processed after them
                        // in this method needs a field as parent.
                        fieldToAdd.SetParentFarm(parent);

                        if (_localChecksums.Fields.TryGetValue(field.Id, out string? checksum))
                        {
                            if (checksum.Equals(field.Checksum)) continue;
                            FarmOperation editFieldOperation = new FarmOperation(FarmOperationType.Edit, fieldToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Field != null && p.Field.Id.Equals(fieldToAdd.Id) && p.OperationType.Equals(FarmOperationType.Edit)))
                            {
                                continue;
                            }
                            yield return editFieldOperation;
                        }
                        else
                        {
                            FarmOperation addFieldOperation = new FarmOperation(FarmOperationType.Add, fieldToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Field != null && p.Field.Id.Equals(fieldToAdd.Id) && p.OperationType.Equals(FarmOperationType.Add)))
                            {
                                continue;
                            }
                            yield return addFieldOperation;
                        }
                    }
                }

                //Truck
                if(farmDataSyncContainer.Trucks != null)
                {
                    Console.WriteLine("[PusherService] AFTER_SYNC Dealing with trucks from " +
                                    farmDataSyncContainer.Trucks.ToString());
                    // Only top-level trucks are processed. Compartments, which have a ParentId,
                    // travel inside their parent's Compartments collection rather than becoming
                    // operations of their own.
                    foreach (Models.Truck truck in farmDataSyncContainer.Trucks.Where(t => !t.ParentId.HasValue))
                    {
                        Console.WriteLine($"[PusherService] AFTER_SYNC Active Truckload ID {truck.ActiveTruckloadId} for {truck.Name}");

                        // TruckloadId carries the cloud's active truckload Id into the local truck
                        // model.
                        Truck truckToAdd = new Truck()
                        {
                            Id = truck.Id,
                            Name = truck.Name,
                            WeightCapacityKg = truck.WeightCapacity,
                            WeightAlarm1Kg = truck.WeightAlarm1,
                            WeightAlarm2Kg = truck.WeightAlarm2,
                            WeightAlarm3Kg = truck.WeightAlarm3,
                            WeightAlarm4Kg = truck.WeightAlarm4,
                            LastModifiedDate = truck.LastModifiedDate,
                            ParentId = truck.ParentId,
                            TruckloadId = truck.ActiveTruckloadId
                        };

                        // Compartments are rebuilt as new Truck objects sorted by name; a missing
                        // or empty list gives an empty collection.
                        truckToAdd.Compartments = truck.Compartments?.Count > 0
                            ? new ObservableCollection<Truck>(truck.Compartments.OrderBy(t => t.Name).Select(c => new Truck()
                            {
                                Id = c.Id,
                                Name = c.Name,
                                WeightCapacityKg = c.WeightCapacity,
                                WeightAlarm1Kg = c.WeightAlarm1,
                                WeightAlarm2Kg = c.WeightAlarm2,
                                WeightAlarm3Kg = c.WeightAlarm3,
                                WeightAlarm4Kg = c.WeightAlarm4,
                                LastModifiedDate = c.LastModifiedDate,
                                ParentId = c.ParentId,
                                TruckloadId = c.ActiveTruckloadId
                            }))
                            : new ObservableCollection<Truck>();

                        Console.WriteLine($"[PusherService] AFTER_SYNC checking if _localChecksums {_localChecksums} \\n contains truckToAdd.Id {truckToAdd.Id}");
                        // Only the parent truck's Id and checksum decide between Edit, Add or
                        // skip; the compartments' own checksum entries are not consulted here.
                        if (_localChecksums.Trucks.ContainsKey(truckToAdd.Id))
                        {
                            Console.WriteLine($"[PusherService] AFTER_SYNC checking if 1 was found");
                            if (_localChecksums.Trucks[truck.Id].Equals(truck.Checksum)) { continue; }

                            FarmOperation editTruckOperation = new FarmOperation(FarmOperationType.Edit, truckToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Truck != null && p.Truck.Id.Equals(truckToAdd.Id) && p.OperationType.Equals(FarmOperationType.Edit)))
                            {
                                continue;
                            }
                            yield return editTruckOperation;
                        }
                        else
                        {
                            FarmOperation addTruckOperation = new FarmOperation(FarmOperationType.Add, truckToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Truck != null && p.Truck.Id.Equals(truckToAdd.Id) && p.OperationType.Equals(FarmOperationType.Add)))
                            {
                                continue;
                            }
                            yield return addTruckOperation;
                        }
                    }

                
                }

                //Bins
                if (farmDataSyncContainer.Bins != null)
                {
                    foreach (Models.Bin bin in farmDataSyncContainer.Bins)
                    {
                        Bin binToAdd = new Bin()
                        {
                            Id = bin.Id,
                            Name = bin.Name,
                            VolumeCapacityBushels = bin.VolumeCapacity,
                            LastModifiedDate = bin.LastModifiedDate
                        };
                        // ContainsKey and the indexer give the same outcome as TryGetValue above:
                        // a matching checksum skips the bin.
                        if (_localChecksums.Bins.ContainsKey(binToAdd.Id))
                        {
                            if (_localChecksums.Bins[bin.Id].Equals(bin.Checksum)) continue;
                            FarmOperation editBinOperation = new FarmOperation(FarmOperationType.Edit, binToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Bin != null && p.Bin.Id.Equals(binToAdd.Id) && p.OperationType.Equals(FarmOperationType.Edit)))
                            {
                                continue;
                            }
                            yield return editBinOperation;
                        }
                        else
                        {
                            FarmOperation addBinOperation = new FarmOperation(FarmOperationType.Add, binToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Bin != null && p.Bin.Id.Equals(binToAdd.Id) && p.OperationType.Equals(FarmOperationType.Add)))
                            {
                                continue;
                            }
                            yield return addBinOperation;
                        }
                    }
                }

                //Crop
                if (farmDataSyncContainer.Crops != null)
                {
                    foreach (Models.Crop crop in farmDataSyncContainer.Crops)
                    {
                        Crop cropToAdd = new Crop()
                        {
                            Id = crop.Id,
                            Name = crop.Name,
                            Moisture = crop.Moisture,
                            Density = crop.Density,
                            Temperature = crop.Temperature,
                            LastModifiedDate = crop.LastModifiedDate
                        };
                        if (_localChecksums.Crops.ContainsKey(cropToAdd.Id))
                        {
                            if (_localChecksums.Crops[crop.Id].Equals(crop.Checksum)) continue;
                            FarmOperation editCropOperation = new FarmOperation(FarmOperationType.Edit, cropToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Crop != null && p.Crop.Id.Equals(cropToAdd.Id) && p.OperationType.Equals(FarmOperationType.Edit)))
                            {
                                continue;
                            }
                            yield return editCropOperation;
                        }
                        else
                        {
                            FarmOperation addCropOperation = new FarmOperation(FarmOperationType.Add, cropToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Crop != null && p.Crop.Id.Equals(cropToAdd.Id) && p.OperationType.Equals(FarmOperationType.Add)))
                            {
                                continue;
                            }
                            yield return addCropOperation;
                        }
                    }
                }

                //We can't add null, that deletes the offset, and after the first time if we don't delete it again it will continuously try adding

                if (farmDataSyncContainer.CropMoistureOffsets != null)
                {
                    foreach (Models.MoistureOffset moistureOffset in farmDataSyncContainer.CropMoistureOffsets)
                    {
                        // Offsets are created for the selected cart, with the cloud offset Id used
                        // as the crop id; _selectedCart must already have been set by
                        // InitializeTransformationService.
                        MoistureOffset moistureOffsetToAdd = new MoistureOffset()
                        {
                            CartGuid = _selectedCart.CartGuid,
                            CropId = moistureOffset.Id,
                            Offset = moistureOffset.Offset,
                            LastModifiedDate = moistureOffset.LastModifiedDate
                        };
                        // Offsets are keyed by crop id.
                        if (_localChecksums.Offsets.ContainsKey(moistureOffsetToAdd.CropId))
                        {
                            if (_localChecksums.Offsets[moistureOffset.Id].Equals(moistureOffset.Checksum)) continue;
                            FarmOperation editMoistureOffsetOperation = new FarmOperation(FarmOperationType.Edit, moistureOffsetToAdd);
                            // Pending offset operations are matched on crop id, since the local
                            // offset carries no Id of its own here.
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Offset != null && p.Offset.CropId.Equals(moistureOffsetToAdd.CropId) && p.OperationType.Equals(FarmOperationType.Edit)))
                            {
                                continue;
                            }
                            yield return editMoistureOffsetOperation;
                        }
                        else
                        {
                            FarmOperation addMoistureOffsetOperation = new FarmOperation(FarmOperationType.Add, moistureOffsetToAdd);
                            if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p =>
                                    p.Offset != null && p.Offset.CropId.Equals(moistureOffsetToAdd.CropId) && p.OperationType.Equals(FarmOperationType.Add)))
                            {
                                continue;
                            }
                            yield return addMoistureOffsetOperation;
                        }
                    }
                }

                if (farmDataSyncContainer.Unloads != null)
                {
                    // Only unloads with no archive date are handled here; archived ones go through
                    // TransformArchivedCloudTransactionsToArchivePendingOperationsContainer.
                    foreach (IPendingOperation unloadOperation in ToUefOperation(farmDataSyncContainer.Unloads.Where(u => u.Archived == null), _localChecksums))
                    {
                        yield return unloadOperation;
                    }
                }

                if (farmDataSyncContainer.Transfers != null)
                {
                    // Transfers are split the same way, so archived ones stay with their archive
                    // container.
                    foreach (TransferOperation transferOperation in ToTransferOperation(farmDataSyncContainer.Transfers.Where(u => u.Archived == null), _localChecksums))
                    {
                        yield return transferOperation;
                    }
                }

                // Deletions come last and run children before parents: fields, farms, clients,
                // then crops, trucks and bins. A deletion is ignored when the object is found
                // neither locally nor in a pending operation, or when a Remove for it is already
                // pending.
                if (farmDataSyncContainer.DeletedFarmObjects != null)
                {
                    foreach (DeletedFarmObject fieldToDelete in farmDataSyncContainer.DeletedFarmObjects.Where(d => d.Type.Equals("field")))
                    {
                        if (GetAllFields().FirstOrDefault(f => f.Id.Equals(fieldToDelete.Id)) is not { } field) { continue; }
                        if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p => p.Field != null && p.Field.Id.Equals(field.Id) && p.OperationType.Equals(FarmOperationType.Remove))) continue;    //Multiple deletes, the pending operation wasn't deleted
                        // Deleting the active field first yields a Select of the default field, so
                        // the selection moves off the object before its Remove. First throws
                        // InvalidOperationException if no field has the default Guid.
                        if (field.Id.Equals(_activeFarmObjects.ActiveField.Id))
                        {
                            _logger.Info("Active field is being deleted. Selecting default field");
                            yield return new FarmOperation(FarmOperationType.Select, _dataManager.FarmInfo.Fields.First(f => f.Id.Equals(EConstants.DefaultGuid)));
                        }
                        yield return new FarmOperation(FarmOperationType.Remove, field);
                    }
                    foreach (DeletedFarmObject farmToDelete in farmDataSyncContainer.DeletedFarmObjects.Where(d => d.Type.Equals("farm")))
                    {
                        if (GetAllFarms().FirstOrDefault(f => f.Id.Equals(farmToDelete.Id)) is not { } farm) { continue; }
                        if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p => p.Farm != null && p.Farm.Id.Equals(farm.Id) && p.OperationType.Equals(FarmOperationType.Remove))) continue;    //Multiple deletes, the pending operation wasn't deleted
                        yield return new FarmOperation(FarmOperationType.Remove, farm);
                    }
                    foreach (DeletedFarmObject clientToDelete in farmDataSyncContainer.DeletedFarmObjects.Where(d => d.Type.Equals("client")))
                    {
                        if (GetAllClients().FirstOrDefault(f => f.Id.Equals(clientToDelete.Id)) is not { } client) { continue; }
                        if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p => p.Client != null && p.Client.Id.Equals(client.Id) && p.OperationType.Equals(FarmOperationType.Remove))) continue;    //Multiple deletes, the pending operation wasn't deleted
                        yield return new FarmOperation(FarmOperationType.Remove, client);
                    }
                    foreach (DeletedFarmObject cropToDelete in farmDataSyncContainer.DeletedFarmObjects.Where(d => d.Type.Equals("crop")))
                    {
                        if (GetAllCrops().FirstOrDefault(f => f.Id.Equals(cropToDelete.Id)) is not { } crop) { continue; }
                        if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p => p.Crop != null && p.Crop.Id.Equals(crop.Id) && p.OperationType.Equals(FarmOperationType.Remove))) continue;    //Multiple deletes, the pending operation wasn't deleted
                        // Same handling as for the active field, switching to the default crop
                        // before the Remove.
                        if (crop.Id.Equals(_activeFarmObjects.ActiveCrop.Id))
                        {
                            _logger.Info("Active crop is being deleted. Selecting default crop");
                            yield return new FarmOperation(FarmOperationType.Select, _dataManager.FarmInfo.Crops.First(f => f.Id.Equals(EConstants.DefaultGuid)));
                        }
                        yield return new FarmOperation(FarmOperationType.Remove, crop);
                    }
                    foreach (DeletedFarmObject truckToDelete in farmDataSyncContainer.DeletedFarmObjects.Where(d => d.Type.Equals("truck")))
                    {
                        if (GetAllTrucks().FirstOrDefault(f => f.Id.Equals(truckToDelete.Id)) is not { } truck) { continue; }
                        if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p => p.Truck != null && p.Truck.Id.Equals(truck.Id) && p.OperationType.Equals(FarmOperationType.Remove))) continue;    //Multiple deletes, the pending operation wasn't deleted
                        // Same handling for the active truck, switching to the default truck
                        // first.
                        if (truck.Id.Equals(_activeFarmObjects.ActiveTruck.Id))
                        {
                            _logger.Info("Active truck is being deleted. Selecting default truck");
                            yield return new FarmOperation(FarmOperationType.Select, _dataManager.FarmInfo.Trucks.First(f => f.Id.Equals(EConstants.DefaultGuid)));
                        }
                        yield return new FarmOperation(FarmOperationType.Remove, truck);
                    }
                    foreach (DeletedFarmObject binToDelete in farmDataSyncContainer.DeletedFarmObjects.Where(d => d.Type.Equals("bin")))
                    {
                        if (GetAllBins().FirstOrDefault(f => f.Id.Equals(binToDelete.Id)) is not { } bin) { continue; }
                        if (_pendingOperationManager.Pending.PendingList.OfType<FarmOperation>().Any(p => p.Bin != null && p.Bin.Id.Equals(bin.Id) && p.OperationType.Equals(FarmOperationType.Remove))) continue;    //Multiple deletes, the pending operation wasn't deleted
                        // Same handling for the active bin, switching to the default bin first.
                        if (bin.Id.Equals(_activeFarmObjects.ActiveBin.Id))
                        {
                            _logger.Info("Active bin is being deleted. Selecting default bin");
                            yield return new FarmOperation(FarmOperationType.Select, _dataManager.FarmInfo.Bins.First(f => f.Id.Equals(EConstants.DefaultGuid)));
                        }
                        yield return new FarmOperation(FarmOperationType.Remove, bin);
                    }
                }
            }
        }

        /// <summary>
        /// Converts each parameter to its cloud form: the Id as a string and the value formatted
        /// with the invariant culture, so 0.5 is written as "0.5" even where the current culture
        /// uses a comma. PLINQ without AsOrdered leaves the output order undefined.
        /// </summary>
        public IEnumerable<StoredParameter> ToCloudStoredParameters(IList<TormeVan.Parameters.StoredParameters.StoredParameter> storedParameters)
        {
                return storedParameters.AsParallel().Select(storedParameter =>
                     new StoredParameter(false)
                     {
                         ParameterId = storedParameter.Id.ToString(),
                         Value = storedParameter.Value.ToString(CultureInfo.InvariantCulture),
                     });
            
        }

        /// <summary>
        /// Reverse of ToCloudStoredParameters: the Id is parsed as an unsigned 32-bit integer and
        /// the value with the invariant culture. A non-numeric or negative Id makes Convert throw,
        /// while a null Id or value string converts to 0.
        /// </summary>
        public IList<TormeVan.Parameters.StoredParameters.StoredParameter> ToStoredParametersFromJson(IEnumerable<StoredParameter> cloudStoredParameters)
        {
            return cloudStoredParameters.Select(cloudStoredParameter =>
            new TormeVan.Parameters.StoredParameters.StoredParameter
            {
                Id = Convert.ToUInt32(cloudStoredParameter.ParameterId),
                Value = Convert.ToDouble(cloudStoredParameter.Value, CultureInfo.InvariantCulture)
            }).ToList();
        }

        /// <summary>
        /// Writes the incoming parameters as JSON to parameters.json in the selected master data
        /// folder, overwriting any existing file. A container with null StoredParameters writes
        /// nothing and leaves the old file in place; an empty list writes an empty JSON array.
        /// </summary>
        public void TransformStoredParametersFromCloudToJsonFile(ParameterSyncContainer parameterSyncContainer)
        {
            var fileName = "parameters.json";
            string filePath = Path.Combine(_localFileIO.GetStorageDirectory(Common.Enums.DirectoryType.Root), _masterDataFolder.SelectedMasterDataFolder, fileName);
            if(parameterSyncContainer.StoredParameters != null)
            {
                IList<StoredParameter> storedCloudParameter = new List<StoredParameter>();
                foreach (var p in parameterSyncContainer.StoredParameters)
                {
                    storedCloudParameter.Add(p);
                };
                string json = JsonConvert.SerializeObject(storedCloudParameter);
                File.WriteAllText(filePath, json);
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Helper method that builds a ChecksumContainer from the local cloud models,
        /// with a dictionary per model type holding the Id and Checksum as Key and Value
        /// </summary>
        /// <returns></returns>
        private ChecksumContainer BuildLocalChecksumContainer()
        {
            {
                // Each list is reduced to distinct (Id, Checksum) pairs. Anonymous types compare
                // by value, so exact duplicates collapse to one pair. Fields use ToDictionary,
                // which throws ArgumentException if one Id remains with two different checksums.
                return new ChecksumContainer()
                {
                    Clients = _localClients.AsParallel().Select(x => new { x.Id, x.Checksum }).Distinct().ToSafeDictionary(x => x.Id, x => x.Checksum),
                    Farms = _localFarms.AsParallel().Select(x => new { x.Id, x.Checksum }).Distinct().ToSafeDictionary(x => x.Id, x => x.Checksum),
                    Fields = _localFields.AsParallel().Select(x => new { x.Id, x.Checksum }).Distinct().ToDictionary(x => x.Id, x => x.Checksum),
                    Trucks = _localTrucks.AsParallel().Select(x => new { x.Id, x.Checksum }).Distinct().ToSafeDictionary(x => x.Id, x => x.Checksum),
                    Bins = _localBins.AsParallel().Select(x => new { x.Id, x.Checksum }).Distinct().ToSafeDictionary(x => x.Id, x => x.Checksum),
                    Crops = _localCrops.AsParallel().Select(x => new { x.Id, x.Checksum }).Distinct().ToSafeDictionary(x => x.Id, x => x.Checksum),
                    Offsets = _localMoistureOffsets.AsParallel().Select(x => new { x.Id, x.Checksum }).Distinct().ToSafeDictionary(x => x.Id, x => x.Checksum),
                    Unloads = _localUnloads.AsParallel().Select(x => new { x.Id, x.Checksum }).Distinct().ToSafeDictionary(x => x.Id, x => x.Checksum),
                    Transfers = _localTransfers.AsParallel().Select(x => new { x.Id, x.Checksum }).Distinct().ToSafeDictionary(x => x.Id, x => x.Checksum)
                };
            }
        }

        #endregion

        #region UEF Previous Read Methods

        /// <summary>
        /// Returns all the clients that are on the HMII side, including the ones in the pending operations with editing, deleting, and farm tags
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Client> GetAllClients()
        {
            {
                // The union with clients held in pending FarmOperations lets name and Id lookups
                // see objects that are queued but not yet applied. The sequence is lazy, so it
                // reflects the pending list at the moment it is enumerated.
                return _dataManager.FarmInfo.Clients.Union(_pendingOperationManager.Pending.PendingList.Where(p =>
                    (p as FarmOperation) != null && ((FarmOperation)p).Client != null).Select(p => ((FarmOperation)p).Client));
            }
        }

        /// <summary>
        /// Returns all the farms that are on the HMII side, including the ones in the pending operations with editing, deleting, and farm tags
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Farm> GetAllFarms()
        {
            {
                // Same as GetAllClients, taking the Farm of each pending FarmOperation.
                return _dataManager.FarmInfo.Farms.Union(_pendingOperationManager.Pending.PendingList.Where(p =>
                    (p as FarmOperation) != null && ((FarmOperation)p).Farm != null).Select(p => ((FarmOperation)p).Farm));
            }
        }

        /// <summary>
        /// Returns all the fields that are on the HMII side, including the ones in the pending operations with editing, deleting, and field tags
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Field> GetAllFields()
        {
            {
                return _dataManager.FarmInfo.Fields.Union(_pendingOperationManager.Pending.PendingList.Where(p =>
                    (p as FarmOperation) != null && ((FarmOperation)p).Field != null).Select(p => ((FarmOperation)p).Field));
            }
        }

        /// <summary>
        /// Returns all the trucks and their compartments that are on the HMII side, including the ones in the pending operations with editing, deleting, and truck tags
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Truck> GetAllTrucks()
        {

            // Combines top-level trucks, their compartments and the trucks in pending
            // FarmOperations, so lookups by name or Id can also hit a compartment.
            return _dataManager.FarmInfo.Trucks.Union(_dataManager.FarmInfo.Trucks.Where(t => t.Compartments?.Count > 0)
                .SelectMany(t => t.Compartments)).Union(
                 _pendingOperationManager.Pending.PendingList.Where(p =>
                    (p as FarmOperation) != null && ((FarmOperation)p).Truck != null).Select(p => ((FarmOperation)p).Truck));
        }

        /// <summary>
        /// Returns all the bins that are on the HMII side, including the ones in the pending operations with editing, deleting, and bin tags
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Bin> GetAllBins()
        {

            return _dataManager.FarmInfo.Bins.Union(
                 _pendingOperationManager.Pending.PendingList.Where(p =>
                    (p as FarmOperation) != null && ((FarmOperation)p).Bin != null).Select(p => ((FarmOperation)p).Bin));
        }

        /// <summary>
        /// Returns all the crops that are on the HMII side, including the ones in the pending operations with editing, deleting, and crop tags
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Crop> GetAllCrops()
        {

            return _dataManager.FarmInfo.Crops.Union(_pendingOperationManager.Pending.PendingList.Where(p =>
                (p as FarmOperation) != null && ((FarmOperation)p).Crop != null).Select(p => ((FarmOperation)p).Crop));
        }

        /// <summary>
        /// Returns all the load information on the HMII side.
        /// This doesn't return information that belongs to archived loads
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ILoad> GetAllOpenUnloads()
        {

            // Open unloads only; archived ones are read separately through GetAllArchivedUnloads.
            return _dataManager.Loads.GetAllUnloads();
        }



        /// <summary>
        /// Returns the load information of all archives, paired with the archive close date
        /// </summary>
        /// <returns></returns>
        private IEnumerable<KeyValuePair<DateTime, ILoad>> GetAllArchivedUnloads()
        {

            // Iterator over every archive. Each header's data is loaded and its Result read
            // synchronously, blocking until that load finishes. Nothing is cached, so each
            // enumeration reopens all archives, which is why ToUefOperation materializes it once.
            foreach (ArchiveHeader archivedHeader in _getArchiveService.GetArchiveHeaders())
            {
                var archivedData = _getArchiveService.LoadArchiveDataForHeader(archivedHeader);
                // Each load is paired with its archive's UTC close date, which ToCloudUnloads
                // turns into Unload.Archived.
                foreach (Load archivedLoad in archivedData.Result.Unloads)
                {
                    yield return new KeyValuePair<DateTime, ILoad>(archivedHeader.CloseDateTimeUtc, archivedLoad);
                }
            }
        }

        /// <summary>
        /// Returns all the transfers information on the HMII side.
        /// This doesn't return information that belongs to archived transfers
        /// </summary>
        /// <returns></returns>
        private IEnumerable<BinTransfer> GetAllOpenTransfers()
        {

            return _dataManager.Transfers;

        }

        /// <summary>
        /// Returns the transfers of all archives, paired with the archive close date
        /// </summary>
        /// <returns></returns>
        private IEnumerable<KeyValuePair<DateTime, BinTransfer>> GetAllArchivedTransfers()
        {

            foreach (ArchiveHeader archivedHeader in _getArchiveService.GetArchiveHeaders())
            {
                var archivedData = _getArchiveService.LoadArchiveDataForHeader(archivedHeader);
                foreach (BinTransfer getArchivedTransfer in archivedData.Result.BinTransfers)
                {
                    // The archived transfer objects themselves get LastModifiedDate set to
                    // DateTime.MaxValue before being yielded. This is what keeps archived
                    // transfers from being excluded by the lastSync check in the outgoing sync.
                    getArchivedTransfer.LastModifiedDate = DateTime.MaxValue;
                    yield return new KeyValuePair<DateTime, BinTransfer>(archivedHeader.CloseDateTimeUtc, getArchivedTransfer);
                }
            }
        }

        #endregion
    }
}
