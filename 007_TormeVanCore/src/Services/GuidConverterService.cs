/*
 * Migrates farm master data, unload records, bin transfers and archives from numeric deprecated
 * ids to Guid ids, and can back up or restore the data files involved. ConvertAsync runs the
 * migration. ConvertFarmInfo gives Guids to clients, farms, fields, trucks, bins and crops, then
 * builds the deprecated-id-to-Guid dictionaries. ConvertUnloads, ConvertTransfers and
 * ConvertArchive read those dictionaries to rewrite every cross-reference. The dictionaries are
 * shared instance state, so ConvertFarmInfo must run before the other Convert methods. BackupFiles
 * and RestoreBackup walk the same files: the master files first, then each archive loaded by its
 * header.
 */
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.Services;
using TormeVan.Core.Archives.DataModels;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.Master;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmObjects;
using Newtonsoft.Json;
using Common.Logging;
using Common.Tools;

namespace TormeVan.Core.Services
{
    public class GuidConverterService : IGuidConverterService
    {
        private readonly IMasterDataManager _masterDataManager;
        private readonly IArchiveDataManager _archiveDataManager;
        private readonly IMasterDataFileIO _masterDataFileIo;
        private readonly IGetArchiveService _getArchiveService;
        private readonly IActiveFarmObjects _activeFarmObjects;
        private readonly IVelmezoSerializer _velmezoSerializer;
        private readonly IPendingOperationManager _pendingOperationManager;
        private readonly ILog _logger;

        /// <summary>
        /// Deprecated-id-to-Guid maps filled by CreateDictionaries. They stay null until
        /// ConvertFarmInfo runs, so calling ConvertUnloads, ConvertTransfers or ConvertArchive
        /// first throws a NullReferenceException at the first TryGetValue.
        /// </summary>
        private Dictionary<ulong, Guid> _clientIdsDictionary;
        private Dictionary<ulong, Guid> _farmIdsDictionary;
        private Dictionary<ulong, Guid> _fieldIdsDictionary;
        private Dictionary<ulong, Guid> _truckIdsDictionary;
        private Dictionary<ulong, Guid> _binIdsDictionary;
        private Dictionary<ulong, Guid> _cropIdsDictionary;

        public GuidConverterService(ILogProvider logProvider, IMasterDataManager masterDataManager,
            IArchiveDataManager archiveDataManager, IMasterDataFileIO masterDataFileIo,
            IGetArchiveService getArchiveService, IActiveFarmObjects activeFarmObjects,
            IVelmezoSerializer velmezoSerializer,
            IPendingOperationManager pendingOperationManager)
        {
            _logger = logProvider.GetLogger<GuidConverterService>();
            _masterDataManager = masterDataManager;
            _archiveDataManager = archiveDataManager;
            _masterDataFileIo = masterDataFileIo;
            _getArchiveService = getArchiveService;
            _activeFarmObjects = activeFarmObjects;
            _velmezoSerializer = velmezoSerializer;
            _pendingOperationManager = pendingOperationManager;
        }

        /// <summary>
        /// Returns true when every step finishes and false when any step throws. Master data is
        /// converted, saved and reloaded before unloads, transfers and archives, because those
        /// reuse the dictionaries that ConvertFarmInfo builds.
        /// </summary>
        public async Task<bool> ConvertAsync()
        {
            try
            {
                _logger.Info("Guid migration started");
                var farmInfo = ConvertFarmInfo();
                // The converted FarmInfo is written before the reloads below, so they read the
                // Guid-based file and not the old one.
                await _masterDataFileIo.SaveDataFile(MasterDataFile.FarmInfo, farmInfo);
#pragma warning disable CS0618 // Type or member is obsolete
                await _masterDataManager.InitializeFarmInfoFromFile();
#pragma warning restore CS0618 // Type or member is obsolete
                await _activeFarmObjects.InitializeActiveObjectsFromFile(farmInfo);
                _activeFarmObjects.Refresh();
                // ToList forces the deferred PLINQ query, so every load is changed before the
                // count is logged and the list is saved.
                var unloads = ConvertUnloads().ToList();
                // Unloads are converted in memory even when no unload file exists, but they are
                // written only when it does.
                if (await _masterDataFileIo.CheckDataFileExists(MasterDataFile.UnloadRecord))
                {
                    _logger.Debug($"Unloads converted count {unloads.Count}");
                    await _masterDataFileIo.SaveDataFile(MasterDataFile.UnloadRecord, unloads);
                }
                // Transfers are reloaded from file right before conversion, so ConvertTransfers
                // works on the stored list.
                await _masterDataManager.InitializeTransfersFromFile();
                // The result is a deferred PLINQ query that is passed on without being
                // materialized. Transfers get their new ids only as the sequence is enumerated.
                var transfers = ConvertTransfers();
                await _masterDataFileIo.SaveDataFile(MasterDataFile.BinTransfers, transfers);

                var archives = await ConvertArchive();
                foreach (var archive in archives)
                {
                    // The archive is set as current before its save, because the save call gets
                    // only the file kind and the archive object.
                    _archiveDataManager.SetArchive(archive);
                    await _archiveDataManager.SaveDataFile(MasterDataFile.FarmInfo, archive);
                }
                _logger.Info("Guid migration done");
            }
            catch (Exception e)
            {
                // Files saved by earlier steps stay written when a later step fails; only the
                // return value reports the failure.
                _logger.Error(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each map drops entities whose DeprecatedId is 0. Distinct removes repeated
        /// (DeprecatedId, Id) pairs. ToDictionary then throws an ArgumentException if one
        /// deprecated id still maps to two different Guids.
        /// </summary>
        private void CreateDictionaries()
        {
            // AsParallel runs after the Where, so only the filtered entities are projected in
            // parallel. For example, clients (5, A), (5, A) and (0, B) yield the single entry 5 →
            // A.
            _clientIdsDictionary = _masterDataManager.FarmInfo.Clients
                .Where(x => x.DeprecatedId != 0)
                .AsParallel()
                .Select(x => new {x.DeprecatedId, x.Id})
                .Distinct()
                .ToDictionary(x => x.DeprecatedId, x => x.Id);

            _farmIdsDictionary = _masterDataManager.FarmInfo.Farms
                .Where(x => x.DeprecatedId != 0)
                .AsParallel()
                .Select(x => new {x.DeprecatedId, x.Id})
                .Distinct()
                .ToDictionary(x => x.DeprecatedId, x => x.Id);

            _fieldIdsDictionary = _masterDataManager.FarmInfo.Fields
                .Where(x => x.DeprecatedId != 0)
                .AsParallel()
                .Select(x => new {x.DeprecatedId, x.Id})
                .Distinct()
                .ToDictionary(x => x.DeprecatedId, x => x.Id);

            _truckIdsDictionary = _masterDataManager.FarmInfo.Trucks
                .Where(x => x.DeprecatedId != 0)
                .AsParallel()
                .Select(x => new {x.DeprecatedId, x.Id})
                .Distinct()
                .ToDictionary(x => x.DeprecatedId, x => x.Id);

            _binIdsDictionary = _masterDataManager.FarmInfo.Bins
                .Where(x => x.DeprecatedId != 0)
                .AsParallel()
                .Select(x => new {x.DeprecatedId, x.Id})
                .Distinct()
                .ToDictionary(x => x.DeprecatedId, x => x.Id);

            // Deprecated bin id 2 is mapped to EConstants.OutBinGuid by hand. Dictionary.Add
            // throws if a bin with deprecated id 2 already added that key.
            _binIdsDictionary.Add(2UL, EConstants.OutBinGuid);

            _cropIdsDictionary = _masterDataManager.FarmInfo.Crops
                .Where(x => x.DeprecatedId != 0)
                .AsParallel()
                .Select(x => new { x.DeprecatedId, x.Id })
                .Distinct()
                .ToDictionary(x => x.DeprecatedId, x => x.Id);
        }

        /// <summary>
        /// Restores the backup of each file and reloads the matching in-memory state right after
        /// it, in the same order that ConvertAsync writes them. FarmInfo comes first because active
        /// objects are initialized from it.
        /// </summary>
        public async Task RestoreBackup()
        {
            #pragma warning disable CS0618

                _masterDataFileIo.RestoreBackupDataFile(MasterDataFile.FarmInfo);
            
            #pragma warning restore CS0618
            
            await _masterDataManager.InitializeFarmInfoFromFile();
            
            
            _masterDataFileIo.RestoreBackupDataFile(MasterDataFile.ActiveFarmObjects);
            
            // Active objects are rebuilt from the FarmInfo that was just reloaded from the
            // restored file.
            await _activeFarmObjects.InitializeActiveObjectsFromFile(_masterDataManager.FarmInfo);
            
            // The unload backup is restored only when an unload file exists, but unloads are
            // reloaded either way.
            if (await _masterDataFileIo.CheckDataFileExists(MasterDataFile.UnloadRecord))
            {
                _masterDataFileIo.RestoreBackupDataFile(MasterDataFile.UnloadRecord);
            }
            await _masterDataManager.LoadUnloadsWithoutUefs();
            
            _masterDataFileIo.RestoreBackupDataFile(MasterDataFile.BinTransfers);
            
            await _masterDataManager.InitializeTransfersFromFile();
            // Each archive is loaded from its header and set as current because the restore call
            // names only the file kind, so the archive it acts on comes from SetArchive.
            var archiveheader = _getArchiveService.GetArchiveHeaders();
            foreach (var header in archiveheader)
            {
                var archive = new Archive
                {
                    Header = header,
                    Data = await _getArchiveService.LoadArchiveDataForHeader(header)
                };
        
                
                _archiveDataManager.SetArchive(archive);
                #pragma warning disable CS0618
                    _archiveDataManager.RestoreBackupDataFile(MasterDataFile.Archive);
                #pragma warning restore CS0618
            }
            
        }
        
        /// <summary>
        /// Copies the master files and then each archive to their backups, so RestoreBackup can
        /// undo a failed migration. When there is no unload file, the master-level Archive file is
        /// backed up in its place.
        /// </summary>
        public async Task BackupFiles()
        {
            #pragma warning disable CS0618

                _masterDataFileIo.BackupDataFile(MasterDataFile.FarmInfo);
            
            #pragma warning restore CS0618
            if (await _masterDataFileIo.CheckDataFileExists(MasterDataFile.UnloadRecord))
            {
                _masterDataFileIo.BackupDataFile(MasterDataFile.UnloadRecord);
            }
            else
            {
                _masterDataFileIo.BackupDataFile(MasterDataFile.Archive);
            }
            
            _masterDataFileIo.BackupDataFile(MasterDataFile.BinTransfers);
            
            _masterDataFileIo.BackupDataFile(MasterDataFile.ActiveFarmObjects);
            
            // Archives are loaded one at a time and set as current before each backup, like
            // RestoreBackup does.
            var archiveheader = _getArchiveService.GetArchiveHeaders();
            foreach (var header in archiveheader)
            {
                var archive = new Archive
                {
                    Header = header,
                    Data = await _getArchiveService.LoadArchiveDataForHeader(header)
                };

                _archiveDataManager.SetArchive(archive);
                _logger.Info($"Backing up archive {header.CloseDateTimeUtc}");
                #pragma warning disable CS0618
                    _archiveDataManager.BackupDataFile(MasterDataFile.Archive);
                #pragma warning restore CS0618
            }
        }
        /// <summary>
        /// Changes the loaded FarmInfo in place and returns that same object. Ids are kept when
        /// already valid and generated otherwise. Entities named as defaults get
        /// EConstants.DefaultGuid. The method ends by building the id dictionaries from the result.
        /// </summary>
        public FarmInfo ConvertFarmInfo()
        {
            var farmInfo = _masterDataManager.FarmInfo;
            
            // Clients, farms and fields run in nested parallel loops. Each iteration writes only
            // its own entity, but logging runs concurrently.
            Parallel.ForEach(farmInfo.Clients, (client) =>
            {
                // A fresh Guid is always generated and then replaced by the existing Id when that
                // Id is not InvalidGuid. A "Default Client" with a valid Id therefore keeps its
                // Id.
                var id = client.Name.Equals("Default Client") ? EConstants.DefaultGuid : Guid.NewGuid();
                if (!client.Id.Equals(EConstants.InvalidGuid))
                {
                    id = client.Id;
                }
                client.Id = id;
                client.LastModifiedDate = DateTime.UtcNow;
                _logger.Info($"Client: {client.Name} migrated from {client.DeprecatedId} to {client.Id}");
                // Farms are matched to a client through DeprecatedParentId. A farm whose parent id
                // matches no client is never visited and keeps its Id and parent link.
                Parallel.ForEach(farmInfo.Farms.Where(f => f.DeprecatedParentId == client.DeprecatedId),
                    (farm) =>
                    {
                        var farmId = farm.Name.Equals("Default Farm") ? EConstants.DefaultGuid : Guid.NewGuid();
                        if (!farm.Id.Equals(EConstants.InvalidGuid))
                        {
                            farmId = farm.Id;
                        }
                        farm.Id = farmId;
                        farm.LastModifiedDate = DateTime.UtcNow;
                        // The parent link is set after the client's new Id is assigned, so the
                        // farm points at the migrated client.
                        farm.SetParentClient(client);
                        _logger.Info($"Farm: {farm.Name} migrated from {farm.DeprecatedId} to {farm.Id}");

                        // Fields are matched to their farm by deprecated parent id and follow the
                        // same keep-or-generate rule as clients and farms.
                        Parallel.ForEach(farmInfo.Fields.Where(f => f.DeprecatedParentId == farm.DeprecatedId).ToList(), (field) =>
                        {
                            var fieldId = field.Name.Equals("Default Field") ? EConstants.DefaultGuid : Guid.NewGuid();
                            if (!field.Id.Equals(EConstants.InvalidGuid))
                            {
                                fieldId = field.Id;
                            }
                            field.Id = fieldId;
                            field.SetParentFarm(farm);
                            field.LastModifiedDate = DateTime.UtcNow;
                            _logger.Info($"Field: {field.Name} migrated from {field.DeprecatedId} to {field.Id}");
                        });
                    });
            });

            // Trucks use a different rule. "Default Truck" always gets DefaultGuid, even over a
            // valid Id. Any other truck with a valid Id returns early, so its LastModifiedDate and
            // TruckloadId stay untouched.
            Parallel.ForEach(farmInfo.Trucks, (truck) =>
            {
                if (truck.Name.Equals("Default Truck"))
                {
                    truck.Id = EConstants.DefaultGuid;
                }
                else
                {
                    if (!truck.Id.Equals(EConstants.InvalidGuid))
                    {
                        return;
                    }

                    truck.Id = Guid.NewGuid();
                }

                truck.LastModifiedDate = DateTime.UtcNow;
                // A new TruckloadId is set only for trucks that reach this line, which are
                // default-named trucks and trucks that had InvalidGuid.
                truck.TruckloadId = Guid.NewGuid();
                _logger.Info($"Truck: {truck.Name} migrated from {truck.DeprecatedId} to {truck.Id}");
            });
            
            // Bins follow the same rule as trucks, with "Default Bin" taking DefaultGuid, but no
            // truckload id is set.
            Parallel.ForEach(farmInfo.Bins, (bin) =>
            {
                if (bin.Name.Equals("Default Bin"))
                {
                    bin.Id = EConstants.DefaultGuid;
                }
                else
                {
                    if (!bin.Id.Equals(EConstants.InvalidGuid))
                    {
                        return;
                    }

                    bin.Id = Guid.NewGuid();
                }

                bin.LastModifiedDate = DateTime.UtcNow;
                _logger.Info($"Bin: {bin.Name} migrated from {bin.DeprecatedId} to {bin.Id}");
            });
            Parallel.ForEach(farmInfo.Crops, (crop) =>
            {
                // Crops with deprecated ids 1 to 99 get a fixed Guid, so the same crop maps to the
                // same Guid in every install. For example, 42 becomes the string "000…0042" padded
                // to 32 digits, which parses as 00000000-0000-0000-0000-000000000042. This
                // replaces any existing Id.
                if (crop.DeprecatedId > 0 && crop.DeprecatedId < 100)
                {
                    crop.Id = new Guid(crop.DeprecatedId.ToString().PadLeft(32, '0'));
                }
                else
                {
                    // Crops outside that range keep a valid Id and skip the timestamp and log.
                    // Otherwise they get a random Guid.
                    if (!crop.Id.Equals(EConstants.InvalidGuid))
                    {
                        return;
                    }

                    crop.Id = Guid.NewGuid();
                }
                
                crop.LastModifiedDate = DateTime.UtcNow;
                
                _logger.Info($"Crop: {crop.Name} migrated from {crop.DeprecatedId} to {crop.Id}");
            });
            
            // The dictionaries are built only after every entity has its Guid, so they hold the
            // final ids.
            CreateDictionaries();

            return farmInfo;
        }

        /// <summary>
        /// Returns a deferred PLINQ query over unloads that still have InvalidGuid. Each load gets
        /// a new Id, its references are mapped through the dictionaries, and unknown deprecated ids
        /// fall back to DefaultGuid.
        /// </summary>
        public IEnumerable<Load> ConvertUnloads()
        {
            // Gives each distinct truck and truckload pair one shared Guid, keyed as truck * 1000
            // + truckload. For example, truck 3 with truckload 42 gives key 3042, so every unload
            // from that truckload gets the same TruckloadId.
            var truckloadDictionary = _masterDataManager.Loads.GetAllUnloads().Cast<Load>()
                .AsParallel()
                .Select(x => x.DeprecatedTruckId * 1000 + x.DeprecatedTruckloadId)
                .Distinct()
                .ToDictionary(x => x, x => Guid.NewGuid());

            // The list is taken before filtering, so the query works on a copy of the listing
            // returned by GetAllUnloads. It still changes the Load objects themselves.
            return _masterDataManager.Loads.GetAllUnloads().Cast<Load>().ToList()
                .Where(load => load.Id.Equals(EConstants.InvalidGuid))
                .AsParallel()
                .Select(load =>
                {
                    load.Id = Guid.NewGuid();
                    // A deprecated field id with no entry, including 0, which the dictionaries
                    // never hold, maps to DefaultGuid. The truck, bin and crop lookups below do
                    // the same.
                    load.FieldId = _fieldIdsDictionary.TryGetValue(load.DeprecatedFieldId, out var fieldId)
                        ? fieldId
                        : EConstants.DefaultGuid;
                    load.TruckId = _truckIdsDictionary.TryGetValue(load.DeprecatedTruckId, out var truckId)
                        ? truckId
                        : EConstants.DefaultGuid;
                    load.BinId = _binIdsDictionary.TryGetValue(load.DeprecatedBinId, out var binId)
                        ? binId
                        : EConstants.DefaultGuid;
                    load.CropId = _cropIdsDictionary.TryGetValue(load.DeprecatedCropId, out var cropId)
                        ? cropId
                        : EConstants.DefaultGuid;
                    // Indexed directly, so the key must be in truckloadDictionary, which was built
                    // from the same GetAllUnloads listing. A missing key throws a
                    // KeyNotFoundException.
                    load.TruckloadId = truckloadDictionary[load.DeprecatedTruckId * 1000 + load.DeprecatedTruckloadId];
                    load.LastModifiedDate = DateTime.UtcNow;
                    
                    _logger.Info($"Unload: Id {load.DeprecatedId} => {load.Id}, Weight: {load.WeightString}, FieldId {load.DeprecatedFieldId} => {load.FieldId}, " +
                                      $"TruckId {load.DeprecatedTruckId} => {load.TruckId}, BinId {load.DeprecatedBinId} => {load.BinId}," +
                                      $"CropId {load.DeprecatedCropId} => {load.CropId}, TruckloadId {load.DeprecatedTruckloadId} => {load.TruckloadId}");

                    return load;
                });
        }

        /// <summary>
        /// Converts only transfers whose Id is InvalidGuid. The crop and both bin references are
        /// mapped through the dictionaries, and any miss falls back to DefaultGuid. The query is
        /// deferred, so nothing changes until it is enumerated.
        /// </summary>
        public IEnumerable<BinTransfer> ConvertTransfers()
        {
            return _masterDataManager.Transfers
                .Where(t => t.Id.Equals(EConstants.InvalidGuid))
                .AsParallel()
                .Select(transfer =>
                {
                    transfer.Id = Guid.NewGuid();
                    transfer.CropId = _cropIdsDictionary.TryGetValue(transfer.DeprecatedCropId, out var cropId)
                        ? cropId
                        : EConstants.DefaultGuid;
                    // Both source and destination use the bin map, so deprecated bin id 2 resolves
                    // to OutBinGuid from CreateDictionaries.
                    transfer.SourceBinId = _binIdsDictionary.TryGetValue(transfer.DeprecatedSourceBinId, out var sourceId)
                        ? sourceId
                        : EConstants.DefaultGuid;
                    transfer.DestinationBinId = _binIdsDictionary.TryGetValue(transfer.DeprecatedDestinationBinId, out var destinationId)
                        ? destinationId
                        : EConstants.DefaultGuid;
                    transfer.LastModifiedDate = DateTime.UtcNow;
                    
                    _logger.Info($"Transfer: Id {transfer.DeprecatedId} => {transfer.Id}, CropId {transfer.DeprecatedCropId} => {transfer.CropId}, " +
                                      $"SourceBinId {transfer.DeprecatedSourceBinId} => {transfer.SourceBinId}, DestinationBinId {transfer.DeprecatedDestinationBinId} => {transfer.DestinationBinId}");
                    return transfer;

                });
        }

        /// <summary>
        /// Loads every archive in turn and migrates its own FarmInfo, unloads and transfers in
        /// place. It reuses the master dictionaries so that archived entities get the same Guids as
        /// their live counterparts. It returns the changed archives without saving them.
        /// </summary>
        public async Task<IEnumerable<Archive>> ConvertArchive()
        {
            var archives = new List<Archive>();
            var archiveHeaders = _getArchiveService.GetArchiveHeaders();
            foreach (var archiveHeader in archiveHeaders)
            {
                var archiveData = await _getArchiveService.LoadArchiveDataForHeader(archiveHeader);
                Parallel.ForEach(archiveData.FarmInfo.Clients, (client) =>
                {
                    // An archived client is remapped only when its Id is InvalidGuid. Its
                    // deprecated id is looked up first, and a new Guid is used when the client is
                    // not in the live data.
                    if (client.Id.Equals(EConstants.InvalidGuid))
                    {
                        client.Id = _clientIdsDictionary.TryGetValue(client.DeprecatedId, out var clientId) ? clientId : Guid.NewGuid();
                    }

                    // LastModifiedDate is set for every archived client, including those whose Id
                    // was kept.
                    client.LastModifiedDate = DateTime.UtcNow;
                    Parallel.ForEach(archiveData.FarmInfo.Farms.Where(f => f.DeprecatedParentId == client.DeprecatedId), (farm) =>
                    {
                        // Only farms with InvalidGuid are remapped and re-parented to the client.
                        // Farms with a valid Id keep their existing parent data.
                        if (farm.Id.Equals(EConstants.InvalidGuid))
                        {
                            farm.Id = _farmIdsDictionary.TryGetValue(farm.DeprecatedId, out var farmId) ? farmId : Guid.NewGuid();
                            farm.LastModifiedDate = DateTime.UtcNow;
                            farm.ParentId = client.Id;
                            farm.SetParentClient(client);
                        }
                        // Fields are matched by deprecated parent id even when their farm kept its
                        // Id, so the nesting still reaches every field under a matched farm.
                        Parallel.ForEach(archiveData.FarmInfo.Fields.Where(f => f.DeprecatedParentId == farm.DeprecatedId), (field) =>
                        {
                            if (!field.Id.Equals(EConstants.InvalidGuid))
                            {
                                return;
                            }
                            field.Id = _fieldIdsDictionary.TryGetValue(field.DeprecatedId, out var fieldId)
                                ? fieldId
                                : Guid.NewGuid();
                            field.LastModifiedDate = DateTime.UtcNow;
                            field.ParentId = farm.ParentId;
                            field.SetParentFarm(farm);
                        });
                    });
                });
                // Trucks, bins and crops are looked up in the master maps and get a random Guid
                // when absent. Unlike ConvertFarmInfo, there is no special case for default names
                // or crop ids below 100.
                Parallel.ForEach(archiveData.FarmInfo.Trucks, (truck) =>
                {
                    if (!truck.Id.Equals(EConstants.InvalidGuid))
                    {
                        return;
                    }
                    truck.Id = _truckIdsDictionary.TryGetValue(truck.DeprecatedId, out var truckId)
                            ? truckId
                            : Guid.NewGuid();
                    truck.LastModifiedDate = DateTime.UtcNow;
                });
                Parallel.ForEach(archiveData.FarmInfo.Bins, (bin) =>
                {
                    if (!bin.Id.Equals(EConstants.InvalidGuid))
                    {
                        return;
                    }
                    bin.Id = _binIdsDictionary.TryGetValue(bin.DeprecatedId, out var binId)
                        ? binId
                        : Guid.NewGuid();
                    bin.LastModifiedDate = DateTime.UtcNow;
                });
                Parallel.ForEach(archiveData.FarmInfo.Crops, (crop) =>
                {
                    if (!crop.Id.Equals(EConstants.InvalidGuid))
                    {
                        return;
                    }
                    crop.Id = _cropIdsDictionary.TryGetValue(crop.DeprecatedId, out var cropId)
                        ? cropId
                        : Guid.NewGuid();
                    crop.LastModifiedDate = DateTime.UtcNow;
                });
                
                // The unloads are copied into a list so that the log below, the key building and
                // the loop all see the same loads. The JSON dump records the pre-conversion state.
                var unloads = archiveData.Unloads.ToList();
                _logger.Debug($"Archived Unload list ({archiveHeader.CloseDateTimeUtc}) before guid convert: {JsonConvert.SerializeObject(unloads)}");

                // Uses the same truck * 1000 + truckload key as ConvertUnloads, but scoped to this
                // archive. Truckload Guids are therefore not shared across archives or with live
                // unloads.
                var truckloadDictionary = unloads
                    .AsParallel()
                    .Select(x => x.DeprecatedTruckId * 1000 + x.DeprecatedTruckloadId)
                    .Distinct()
                    .ToDictionary(x => x, x => Guid.NewGuid());

                // References that are not in the maps fall back to DefaultGuid, while archived
                // entities fall back to new Guids.
                Parallel.ForEach(unloads.Where(load => load.Id.Equals(EConstants.InvalidGuid)), (load) =>
                {
                    if (!load.Id.Equals(EConstants.InvalidGuid))
                    {
                        return;
                    }
                    load.Id = Guid.NewGuid();
                    load.FieldId = _fieldIdsDictionary.TryGetValue(load.DeprecatedFieldId, out var fieldId)
                        ? fieldId
                        : EConstants.DefaultGuid;
                    load.TruckId = _truckIdsDictionary.TryGetValue(load.DeprecatedTruckId, out var truckId)
                        ? truckId
                        : EConstants.DefaultGuid;
                    load.BinId = _binIdsDictionary.TryGetValue(load.DeprecatedBinId, out var binId)
                        ? binId
                        : EConstants.DefaultGuid;
                    load.CropId = _cropIdsDictionary.TryGetValue(load.DeprecatedCropId, out var cropId)
                        ? cropId
                        : EConstants.DefaultGuid;
                    // The key is checked before indexing. A miss gets a fresh Guid instead of
                    // throwing.
                    load.TruckloadId = truckloadDictionary.ContainsKey(load.DeprecatedTruckId * 1000 + load.DeprecatedTruckloadId)
                        ? truckloadDictionary[load.DeprecatedTruckId * 1000 + load.DeprecatedTruckloadId]
                        : Guid.NewGuid();
                    load.LastModifiedDate = DateTime.UtcNow;
                });

                // Archived transfers are remapped exactly as in ConvertTransfers, but eagerly
                // inside Parallel.ForEach.
                Parallel.ForEach(archiveData.BinTransfers.Where(t => t.Id.Equals(EConstants.InvalidGuid)), transfer =>
                {
                    if (!transfer.Id.Equals(EConstants.InvalidGuid))
                    {
                        return;
                    }
                    transfer.Id = Guid.NewGuid();
                    transfer.CropId = _cropIdsDictionary.TryGetValue(transfer.DeprecatedCropId, out var cropId)
                        ? cropId
                        : EConstants.DefaultGuid;
                    transfer.SourceBinId = _binIdsDictionary.TryGetValue(transfer.DeprecatedSourceBinId, out var sourceId)
                        ? sourceId
                        : EConstants.DefaultGuid;
                    transfer.DestinationBinId = _binIdsDictionary.TryGetValue(transfer.DeprecatedDestinationBinId, out var destinationId)
                        ? destinationId
                        : EConstants.DefaultGuid;
                    transfer.LastModifiedDate = DateTime.UtcNow;
                });

                // The archive is rebuilt around the same header and the changed data. Saving is
                // left to the caller.
                archives.Add(new Archive {Header = archiveHeader, Data =  archiveData});
            }

            return archives;
        }
    }
}
