/*
 * Keeps the master copy of farm info, unloads and bin transfers in memory, fills it from master
 * data files and controller UEF data logs, merges file contents by id and writes changes back.
 * FarmInfo has to be loaded first, because the unload and transfer merges fill names and
 * references from it. A merge that changes anything ends by recomputing accumulated weights into
 * FarmInfo. The active crop, field, truck, bin and offset are then compared with FarmInfo, and
 * only differing ones are sent to the controller. Temporary files must deserialize before they
 * replace main files, and pending operations run through the operation runner with this manager
 * passed in.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using RenviRio.FileOperations;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.DataModels;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Common.Services;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.DataModels;
using TormeVan.Core.ModeManager;
using TormeVan.Core.Operations.Runners;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmObjects.Raw;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.TransferOperations;
using TormeVan.Farm.UefOperations;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.CurrentControllerFarmInfo;

namespace TormeVan.Core.Master
{
    /// <summary>
    /// Primary constructor: each injected service is copied into a field below and nothing else is
    /// set up, so FarmInfo stays null and Loads and Transfers stay empty until the Initialize
    /// methods run.
    /// </summary>
    public class MasterDataManager(ILogProvider logProvider, IUserDialogs userDialogs,
        IMasterDataFileIO masterDataFileIO, IOperationModeManager operationModeManager, ISetControllerFarmInfo setControllerFarmInfo,
    IMasterDataFolder masterDataFolder, IPendingOperationManager pendingOperationManager, IUnitSettings weightSettings, IActiveFarmObjects activeFarmObjects,
    IUnloadNameUpdaterService unloadNameUpdaterService, IOperationRunner operationRunner, IVelmezoSerializer velmezoSerializer, IFailedDeserializeService failedDeserializeService, IUefPurgeService uefPurgeService, IVelmezoSavedProperties velmezoSavedProperties)
        : IMasterDataManager, INotifyPropertyChanged
    {
        private ILog _logger = logProvider.GetLogger<MasterDataManager>();
        private IMasterDataFileIO _masterDataFileIO = masterDataFileIO;
        private IOperationModeManager _operationModeManager = operationModeManager;
        private ISetControllerFarmInfo _setControllerFarmInfo = setControllerFarmInfo;
        private IMasterDataFolder _masterDataFolder = masterDataFolder;
        private IPendingOperationManager _pendingOperationManager = pendingOperationManager;
        /// <summary>
        /// The weightSettings argument lands here; its WeightConverter is what
        /// UpdateAccumulatedWeights hands to FarmInfo.
        /// </summary>
        private IUnitSettings _unitSettings = weightSettings;
        private IActiveFarmObjects _activeFarmObjects = activeFarmObjects;
        /// <summary>
        /// Called by AddUnloadsFromUefFiles when a non-empty UEF stream fails to deserialize; its
        /// answer decides whether the UEF files are read again.
        /// </summary>
        private IFailedDeserializeService _failedDeserializeService = failedDeserializeService;
        /// <summary>
        /// Receives the UEF file names flagged during an import, once all passes over the files are
        /// done.
        /// </summary>
        private readonly IUefPurgeService _uefPurgeService = uefPurgeService;
        private readonly IUnloadNameUpdaterService _unloadNameUpdaterService = unloadNameUpdaterService;
        private readonly IOperationRunner _operationRunner = operationRunner;
        private readonly IUserDialogs _userDialogs = userDialogs;
        private readonly IVelmezoSerializer _velmezoSerializer = velmezoSerializer;
        /// <summary>
        /// Supplies SelectedCartGuid, which UpdateActiveOffsetInfo combines with the crop id to
        /// pick the offset to compare.
        /// </summary>
        private readonly IVelmezoSavedProperties _velmezoSavedProperties = velmezoSavedProperties;
        #region IDataManager
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName fills in the calling property's name, so the Loads
        /// and Transfers setters raise their own names; methods refreshing computed lists such as
        /// ViewableUnloads pass the name explicitly.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised once for each pending operation the runner has applied, carrying the runner's
        /// result; it fires inside the Task.Run work of ExecutePendingOperations, so handlers may
        /// run on a thread-pool thread rather than the caller's.
        /// </summary>
        public event EventHandler<OperationExecutedEventArgs> OperationExecuted;

        /// <summary>
        /// Exposes the same master file IO object through the more general IDataFileIO interface.
        /// </summary>
        public IDataFileIO DataFileIO => _masterDataFileIO;

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Null until InitializeFarmInfoFromFile runs; GuidMigrationNotDone treats null as not
        /// migrated, while the merge and controller-update methods dereference it directly and need
        /// it set first.
        /// </summary>
        public FarmInfo FarmInfo { get; set; }

        /// <summary>
        /// Unloads grouped by file index; SaveUnloadList writes Loads[index] as the split unload
        /// file for each index in UpdatedIndexes, and GetUnloadsFromFiles stamps that index on
        /// every unload it reads.
        /// </summary>
        private SplitUnloadsDictionary _loads = new SplitUnloadsDictionary();
        public SplitUnloadsDictionary Loads
        {
            get => _loads;
            private set
            {
                // Reference comparison: assigning the same dictionary instance raises no
                // PropertyChanged, while any new instance does, even an empty one.
                if (_loads == value)
                    return;
                _loads = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Builds a new list on every read, leaving out unloads flagged Deleted; soft-deleted
        /// unloads stay in Loads and in the files but drop out of the weight totals.
        /// </summary>
        public List<ILoad> ViewableUnloads => Loads.GetAllUnloads().Where(u => !u.Deleted).ToList();

        private List<BinTransfer> _transfers = new List<BinTransfer>();
        public List<BinTransfer> Transfers
        {
            get => _transfers;
            set
            {
                // Same instance check as Loads, but this setter is public, so outside code can
                // swap the whole list.
                if (_transfers == value)
                    return;
                _transfers = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Like ViewableUnloads, a fresh filtered list per read; deleted transfers stay in
        /// Transfers and in the transfers file.
        /// </summary>
        public List<BinTransfer> ViewableTransfers => Transfers.Where(t => !t.Deleted).ToList();

        /// <summary>
        /// True when FarmInfo is missing or any client, farm, field, truck, bin, crop, unload or
        /// transfer still has EConstants.InvalidGuid as its id; AddUnloadsFromUefFiles refuses to
        /// import while this holds. The checks stop at the first hit, so a bad client id skips all
        /// later scans.
        /// </summary>
        public bool GuidMigrationNotDone
        {
            get
            {
                if (FarmInfo == null)
                    return true;

                if (FarmInfo.Clients.AsParallel().Any(c => c.Id.Equals(EConstants.InvalidGuid)))
                    return true;

                if (FarmInfo.Farms.AsParallel().Any(f => f.Id.Equals(EConstants.InvalidGuid)))
                    return true;

                if (FarmInfo.Fields.AsParallel().Any(f => f.Id.Equals(EConstants.InvalidGuid)))
                    return true;

                if (FarmInfo.Trucks.AsParallel().Any(t => t.Id.Equals(EConstants.InvalidGuid)))
                    return true;

                if (FarmInfo.Bins.AsParallel().Any(b => b.Id.Equals(EConstants.InvalidGuid)))
                    return true;

                if (FarmInfo.Crops.AsParallel().Any(c => c.Id.Equals(EConstants.InvalidGuid)))
                    return true;

                // GetAllUnloads covers every file index; truck compartments and offsets are not
                // scanned by any of these checks.
                if (Loads.GetAllUnloads().AsParallel().Any(l => l.Id.Equals(EConstants.InvalidGuid)))
                    return true;

                // Transfers is null-checked because its public setter accepts any value; the
                // FarmInfo collections are used without such a check.
                if (Transfers != null && Transfers.AsParallel().Any(l => l.Id.Equals(EConstants.InvalidGuid)))
                    return true;

                return false;
            }
        }

        #endregion

        #region PendingOperations

        /// <summary>
        /// Applies queued pending operations one at a time on a background task and reports whether
        /// the pending list ended in the expected state. The loop stops once the device is no
        /// longer connected as master or the manager hands out no further operation, so a
        /// disconnect mid-run leaves the rest queued.
        /// </summary>
        public async Task<bool> ExecutePendingOperations(bool readOnlyPendingActive = false)
        {
            var allExecuted = false;
            return await Task.Run(async () =>
            {
                // Connection is checked before TryGetNextOperation, so no operation is taken from
                // the manager while disconnected; readOnlyPendingActive is passed straight through
                // to it.
                while (_operationModeManager.IsConnectedAsMaster && _pendingOperationManager.TryGetNextOperation(out var operation, readOnlyPendingActive))
                {
                    _logger.Info($"{operation.OperationName} {operation.OperatedObjectType} {operation.Id}");
                    var result = await _operationRunner.ApplyPendingOperation(operation, this);
                    // Executed is set once the runner returns, whatever result it gave; the result
                    // only reaches OperationExecuted handlers.
                    operation.Executed = true;
                    OperationExecuted?.Invoke(this, new OperationExecutedEventArgs(operation, result));
                }

                // Normal mode: true only if every entry, including ones run earlier, is Executed;
                // an empty list gives true. Read-only mode judges only FarmOperation entries:
                // deactivate-unload and deactivate-transfer operations must be executed, every
                // other farm operation must still be pending, and non-farm entries are ignored.
                // Example: a DeactivateUnload marked executed plus another farm operation still
                // pending gives true; had that other operation run, the result would be false.
                if (!readOnlyPendingActive)
                    allExecuted = _pendingOperationManager.Pending.PendingList.All(c => c.Executed);
                else
                    allExecuted = _pendingOperationManager.Pending.PendingList.OfType<FarmOperation>()
                                    .All(a => a.OperationType == FarmOperationType.DeactivateTransfer
                                              || a.OperationType == FarmOperationType.DeactivateUnload
                        ? a.Executed
                        : !a.Executed);

                return allExecuted;
            });
        }
        #endregion PendingOperations

        #region FarmInfo

        /// <summary>
        /// Loads FarmInfo from its file, falling back to defaults plus predefined crops when the
        /// file is missing, empty or unreadable, and saves those defaults over it. Exceptions other
        /// than VelmezoDeserializationException propagate and leave FarmInfo as it was. Parent
        /// references are rebuilt at the end whichever path set FarmInfo.
        /// </summary>
        public async Task InitializeFarmInfoFromFile()
        {
            var loadDefaultFarmInfo = false;

            if (await _masterDataFileIO.CheckDataFileExists(MasterDataFile.FarmInfo))
            {
                try
                {
                    var farmInfoFromFile = await GetFarmInfoFromFile();
                    // GetFarmInfoFromFile returns null for a null or empty stream, which is
                    // handled the same way as a deserialization failure.
                    if (farmInfoFromFile != null)
                        FarmInfo = farmInfoFromFile;
                    else
                    {
                        _logger.Warn($"{MasterDataFile.FarmInfo} file is invalid!");
                        loadDefaultFarmInfo = true;
                    }
                }
                catch (VelmezoDeserializationException)
                {
                    _logger.Warn($"{MasterDataFile.FarmInfo} file Deserialization Exception!");
                    loadDefaultFarmInfo = true;
                }

                // The alert is shown only when the file existed but could not be used; a missing
                // file goes straight to the defaults with just a log entry.
                if (loadDefaultFarmInfo)
                    await _userDialogs.AlertAsync(ResourceStrings.FarmInfoLoadFailMessage, title: ResourceStrings.FarmInfoLoadFailTitle);
            }
            else
            {
                _logger.Warn($"{MasterDataFile.FarmInfo} file Missing!");
                loadDefaultFarmInfo = true;
            }

            // Defaults are saved before UpdateParentReferences runs; if building them throws, the
            // exception is printed and rethrown, so nothing is saved and FarmInfo keeps its
            // previous value.
            if (loadDefaultFarmInfo)
            {
                _logger.Info($"Loading Default {MasterDataFile.FarmInfo}");
                try
                {
                    //initialize default farminfo
                    FarmInfo = new FarmInfo().WithDefaults().WithPredefinedCrops();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    throw;
                }

                //save faminfo file
                await _masterDataFileIO.SaveDataFile(MasterDataFile.FarmInfo, FarmInfo);
            }

            // update parent references
            FarmInfo.UpdateParentReferences(_logger);
        }

        #endregion

        #region Unloads

        /// <summary>
        /// Rebuilds Loads from disk: starts from an empty dictionary with TrackUpdates off, writes
        /// an empty split unload file only when neither the split nor the legacy unload file
        /// exists, then merges unload files and UEF data logs. TrackUpdates is switched back on at
        /// the end; AddUnloadsFromUefFiles also switches it on before adding UEF unloads. FarmInfo
        /// must be loaded first, since the merge fills unload names from it.
        /// </summary>
        public async Task InitializeUnloadsFromFile()
        {
            Loads = new SplitUnloadsDictionary()
            {
                TrackUpdates = false
            };
            // The split file is checked first and the legacy file only when it is missing, so an
            // existing legacy file alone keeps this step from writing an empty split file.
            if (!await _masterDataFileIO.CheckDataFileExists(MasterDataFile.SplitUnloadList))
            {
                if (!await _masterDataFileIO.CheckDataFileExists(MasterDataFile.UnloadList))
                {
                    _logger.Info("Loading Empty Unloads");
                    await InitializeEmptyUnloadList();
                }
            }

            // Saves, recomputes weights and pushes controller info only if something was added or
            // replaced.
            await UpdateUnloadsFromFiles();

            Loads.TrackUpdates = true;
        }

        /// <summary>
        /// Starts from an empty list, writes an empty transfers file when none exists, then merges
        /// from the file; with Transfers empty, every transfer in the file takes the add path.
        /// </summary>
        public async Task InitializeTransfersFromFile()
        {
            Transfers = new List<BinTransfer>();
            if (!await _masterDataFileIO.CheckDataFileExists(MasterDataFile.Transfers))
            {
                //save a new list, because there isn't a file
                await SaveTransferList();
            }

            await UpdateTransfersFromFile();
        }

        /// <summary>
        /// Merges the transfers file into Transfers by id: unknown ids are added, known ids whose
        /// file copy is not Equal to the list entry replace it, identical ones are left alone.
        /// Example: memory {A, B}, file {A', B, C} with A' differing from A gives C added and A
        /// replaced by A', so one added and one replaced. Any change, or an unreadable file, leads
        /// to saving the list, recomputing weights and refreshing controller info; the return value
        /// says whether that happened.
        /// </summary>
        internal async Task<bool> UpdateTransfersFromFile()
        {
            var updated = false;
            var transfersAdded = 0;
            var transfersReplaced = 0;

            if (await _masterDataFileIO.CheckDataFileExists(MasterDataFile.Transfers))
            {
                // Stays empty when the stream is null or empty or deserialization fails, so those
                // cases merge nothing.
                var transfersFromFile = new List<BinTransfer>();
                try
                {
                    var transferListFromFile = await GetTransfersFromFile();
                    if (transferListFromFile != null)
                        transfersFromFile = transferListFromFile;
                }
                catch (VelmezoDeserializationException)
                {
                    _logger.Warn($"{MasterDataFile.Transfers} file Deserialization Exception!");
                    await _userDialogs.AlertAsync(ResourceStrings.TransfersLoadFailMessage, title: ResourceStrings.TransfersLoadFailTitle);
                    // Setting updated here means the in-memory list is written back over the
                    // unreadable file below, after the user has been alerted.
                    updated = true;
                }

                var transfersFromFileForAdd =
                    transfersFromFile.Where(existing => !Transfers.Any(t => t.Id.Equals(existing.Id))).ToList();
                if (transfersFromFileForAdd.Any())
                {
                    foreach (var transfer in transfersFromFileForAdd)
                    {
                        // Farm object references are resolved against the current FarmInfo before
                        // the transfer joins the list, so FarmInfo must be loaded before this
                        // merge.
                        transfer.UpdateFarmObjectReferences(FarmInfo); 
                        Transfers.Add(transfer);
                        transfersAdded++;
                    }
                    _logger.Debug($"[{transfersAdded}] transfers added from [transfers.bin] file");
                }

                // Runs after the adds, over the updated Transfers: a file transfer qualifies when
                // some list entry has its id and no list entry is Equal to it.
                var transfersFromFileForUpdate =
                    transfersFromFile.Where(fileTransfer => Transfers.Any(t => t.Id.Equals(fileTransfer.Id)))
                        .Where(existing => !Transfers.Any(t => t.Equals(existing))).ToList();
                if (transfersFromFileForUpdate.Any())
                {
                    foreach (var transfer in transfersFromFileForUpdate)
                    {
                        // The index is found in a copy of Transfers with the same order, so it
                        // addresses the same position in the original list.
                        var indexOfExisting = Transfers.ToList().FindIndex(t => t.Id.Equals(transfer.Id));
                        if (indexOfExisting > -1)
                        {
                            transfer.UpdateFarmObjectReferences(FarmInfo);
                            Transfers[indexOfExisting] = transfer;
                            transfersReplaced++;
                        }
                    }
                    _logger.Debug($"[{transfersReplaced}] transfers replaced from [transfers.bin] file");
                }
            }

            // True if the file could not be read or at least one transfer was added or replaced.
            updated |= (transfersAdded > 0 || transfersReplaced > 0);

            if (updated)
            {
                await SaveTransferList();
                await UpdateAccumulatedWeights();
                // No-argument overload: each active object is compared with its FarmInfo entry
                // under the active object's current id.
                UpdateActiveControllerInfo();
            }

            return updated;
        }

        /// <summary>
        /// Adds only unloads whose ids are not yet in Loads, filling their names from FarmInfo
        /// first; if none are new, nothing is saved. It saves the touched unload files but does not
        /// recompute accumulated weights or refresh controller info.
        /// </summary>
        public async Task AddUnloadsToUnloadList(List<ILoad> unloads)
        {
            //check if unload is already in list
            var unloadsForAdd = unloads.Where(d => !Loads.ContainsId(d.Id)).ToList();
            if (unloadsForAdd.Any())
            {
                _unloadNameUpdaterService.AddNamesToUnloads(unloadsForAdd, FarmInfo);
                foreach (var unload in unloadsForAdd)
                {
                    Loads.AddUnload(unload);
                    _logger.Debug($"Unload added to unload list! [{unload.Weight} kg]");
                }
                await SaveUnloadList();
            }
        }

        /// <summary>
        /// Counterpart of AddUnloadsToUnloadList: only unloads whose ids are already in Loads reach
        /// UpdateUnload, unknown ids are dropped without notice, and after saving the accumulated
        /// weights are recomputed and FarmInfo saved.
        /// </summary>
        public async Task UpdateUnloadsInUnloadList(List<ILoad> unloads)
        {
            //check if unload is already in list
            var unloadsForUpdate = unloads.Where(d => Loads.ContainsId(d.Id)).ToList();
            if (unloadsForUpdate.Any())
            {
                _unloadNameUpdaterService.AddNamesToUnloads(unloadsForUpdate, FarmInfo);
                foreach (var unload in unloadsForUpdate)
                {
                    Loads.UpdateUnload(unload);
                    _logger.Debug($"Unload updated! [{unload.Weight} kg] [index: {unload.FileIndex}]");
                }
                await SaveUnloadList();
                await UpdateAccumulatedWeights();
            }
        }

        /// <summary>
        /// Adds transfers whose ids are not in Transfers and saves the whole list when any were
        /// added; unlike the file merge it neither resolves farm object references nor recomputes
        /// weights.
        /// </summary>
        public async Task AddTransfersToTransferList(List<BinTransfer> transfers)
        {
            //check if transfer is already in list
            var transfersForAdd = transfers.Where(d => !Transfers.ToList().Exists(u => u.Id.Equals(d.Id))).ToList();
            if (transfersForAdd.Any())
            {
                foreach (var transfer in transfersForAdd)
                {
                    Transfers.Add(transfer);
                    _logger.Debug($"Transfer added [{transfer.Weight} kg]");
                }
                await SaveTransferList();
            }
        }

        /// <summary>
        /// Imports unloads from the controller's UEF data log files and asks for those files to be
        /// purged. It returns false at once when there are no UEF files or any id is still
        /// InvalidGuid. Each file is deserialized to data log entries, converted to loads, filtered
        /// against Loads, named and added. A file whose entries produced any unload is flagged for
        /// purge even if all of them were already known. The result is true when at least one
        /// unload was added.
        /// </summary>
        public async Task<bool> AddUnloadsFromUefFiles()
        {
            if (!await _masterDataFileIO.UefFilesExists())
            {
                return false;
            }

            if (GuidMigrationNotDone)
            {
                return false;
            }

            var unloadsAdded = 0;
            var retry = true;
            var flagForSafeDeleteList = new List<string>();
            // One pass over all UEF files; when the failed-deserialize handler asks for a retry,
            // the whole set is fetched and read again from the start.
            while (retry)
            {
                retry = false;
                var dataLogInformations = await _masterDataFileIO.GetUnloadDataFromFiles();
                // Each stream is disposed by the using block once its file has been handled.
                foreach ((FileInformation uefFile, MemoryStream dataLogStream) in dataLogInformations)
                {
                    var uefUnloads = new List<ILoad>();
                    using (dataLogStream)
                    {
                        var dataLogEntries = new List<DataLogEntry>();

                        // The serializer is used through IDataLogDeserializer, so it must
                        // implement that interface or the cast throws InvalidCastException. A
                        // failure goes to the handler only when the stream had bytes, and whatever
                        // the entry list holds after a failed call is still converted below.
                        if (!((IDataLogDeserializer)_velmezoSerializer).DeserializeDataLogsFromStream(dataLogStream,
                                ref dataLogEntries) && dataLogStream.Length != 0)
                        {
                            // The handler's return value decides whether another pass over the
                            // files follows.
                            retry = await _failedDeserializeService.HandleFailedDeserializedUEF(uefFile.Name);
                        }

                        foreach (var dataLogEntry in dataLogEntries)
                        {
                            uefUnloads.Add(DataLogParser.EntryToLoad(dataLogEntry));
                        }
                        if (uefUnloads.Any())
                        {
                            //filter loads down to ones that aren't in lists based on new or old id and date times
                            var loads = Loads.GetAllUnloads().Cast<Load>().ToList();
                            var uefUnloadsForAdd = uefUnloads.Where(u =>
                            {
                                // Converted unloads are matched by Guid only. Unconverted ones are
                                // skipped when Loads already holds a load whose DeprecatedId
                                // equals the id derived from their Guid, or one with the same
                                // start time, end time and weight string.
                                if (u.GuidConversionDone)
                                    return !Loads.ContainsId(u.Id);

                                IdConverter.SetIdAndExtendedFromGuid(u.Id, out var id, out _);
                                return !loads.Exists(l =>
                                    l.DeprecatedId == id ||
                                    (l.StartDateTime.Equals(u.StartDateTime) && l.EndDateTime.Equals(u.EndDateTime) &&
                                     l.WeightString.Equals(u.WeightString)));
                            }).ToList();
                            if (uefUnloadsForAdd.Any())
                            {
                                // Turned on before adding so these additions are tracked even
                                // during InitializeUnloadsFromFile, which starts with tracking
                                // off.
                                if (!Loads.TrackUpdates)
                                {
                                    Loads.TrackUpdates = true;
                                }

                                _unloadNameUpdaterService.AddNamesToUnloads(uefUnloadsForAdd, FarmInfo);
                                foreach (var unload in uefUnloadsForAdd)
                                {
                                    Loads.AddUnload(unload);
                                    unloadsAdded++;
                                    // The log names the target file from FileIndex, e.g. index 7
                                    // formats as unloads007.bin.
                                    _logger.Debug(
                                        $"unload added from [{uefFile.Name}] file [{unload.Weight} kg to [{string.Format("unloads{0:000}.bin", unload.FileIndex)}]]");
                                }
                            }

                            //mark uef for deletion when change is accepted.
                            flagForSafeDeleteList.Add(uefFile.Name);
                        }
                    }
                }
            }

            // Purge is requested once, after all passes, for every flagged name; files that
            // produced no unloads, including empty ones, are not purged.
            if (flagForSafeDeleteList.Any())
            {
                await _uefPurgeService.PurgeUefFilesOnController(flagForSafeDeleteList);
            }

            return unloadsAdded > 0;
        }

        /// <summary>
        /// Reads unloads from the legacy unload file if it exists, otherwise from all split unload
        /// files, and merges them by id: new ids are added, changed ones replaced. Any Guid.Empty
        /// id returns false at once without merging, even after a read failure; in the legacy
        /// branch this check runs only when checkGuidMigrationDone is true. Saving is left to the
        /// caller; the result is true when something was added or replaced or a file could not be
        /// read.
        /// </summary>
        private async Task<bool> AddUnloadsFromUnloadFiles(bool checkGuidMigrationDone = true)
        {
            var unloadsAdded = 0;
            var unloadsReplaced = 0;
            var unloadsEdited = false;
            var unloadsFromFile = new List<Load>();
            if (await _masterDataFileIO.CheckDataFileExists(MasterDataFile.UnloadList))
            {
                //add from legacy unload files
                try
                {
                    var unloadListFromFile = await GetLegacyUnloadsFromFile();
                    if (unloadListFromFile != null)
                    {
                        unloadsFromFile = unloadListFromFile;
                        _logger.Info($"Loaded {unloadsFromFile.Count} unloads from legacy file");
                    }
                }
                catch (VelmezoDeserializationException exception)
                {
                    _logger.Warn($"{MasterDataFile.SplitUnloadList} file Deserialization Exception! {exception}");
                    await _userDialogs.AlertAsync(ResourceStrings.UnloadLoadFailMessage, title: ResourceStrings.UnloadLoadFailTitle);
                    unloadsEdited = true;
                }

                if (checkGuidMigrationDone)
                {
                    if (unloadsFromFile.Any(u => u.Id.Equals(Guid.Empty)))
                    {
                        return false;
                    }
                }
            }
            else if (await _masterDataFileIO.CheckDataFileExists(MasterDataFile.SplitUnloadList))
            {
                try
                {
                    // Each file name's first digit run becomes the index, e.g. unloads012.bin
                    // gives 12; a name without digits fails TryParse and gives 0. Distinct keeps
                    // each index once, so each file is read a single time.
                    var filenames = _masterDataFileIO.GetFileNamesForMasterDataFileType(MasterDataFile.SplitUnloadList);
                    foreach (var index in filenames.Select(f =>
                             {
                                 _ = int.TryParse(Regex.Match(f, @"\d+").Value, out var i);
                                 return i;
                             }).Distinct())
                    {
                        // A deserialization failure on one index ends the loop; unloads already
                        // read from earlier indexes are kept and still merged.
                        var unloadListFromFile = await GetUnloadsFromFiles(index);
                        if (unloadListFromFile != null)
                            unloadsFromFile.AddRange(unloadListFromFile);
                    }
                }
                catch (VelmezoDeserializationException exception)
                {
                    _logger.Warn($"{MasterDataFile.SplitUnloadList} file Deserialization Exception! {exception}");
                    await _userDialogs.AlertAsync(ResourceStrings.UnloadLoadFailMessage,
                        title: ResourceStrings.UnloadLoadFailTitle);
                    unloadsEdited = true;
                }

                // Unlike the legacy branch, this check does not depend on checkGuidMigrationDone.
                if (unloadsFromFile.Any(u => u.Id.Equals(Guid.Empty)))
                {
                    return false;
                }
            }

            if (unloadsFromFile.Any())
            {
                var unloadsForAdd = unloadsFromFile.Where(d => !Loads.ContainsId(d.Id)).ToList();
                if (unloadsForAdd.Any())
                {
                    _unloadNameUpdaterService.AddNamesToUnloads(unloadsForAdd, FarmInfo);
                    // An empty Loads takes all new unloads in one AddUnloads call, otherwise they
                    // are added one at a time; both paths count them into unloadsAdded.
                    if (Loads.Empty())
                    {
                        _logger.Debug("Unloads list is still empty. Just adding all from files");
                        Loads.AddUnloads(new List<ILoad>(unloadsForAdd));
                        unloadsAdded += unloadsForAdd.Count;
                        _logger.Debug($"[{unloadsAdded}] unloads added");
                    }
                    else
                    {
                        foreach (var unload in unloadsForAdd)
                        {
                            Loads.AddUnload(unload);
                            unloadsAdded++;
                        }
                        _logger.Debug(
                            $"[{unloadsAdded}] unloads added from {string.Join(",", Loads.UpdatedIndexes.Select(i => string.Format("unloads{0:000}.bin", i)))}");
                    }
                }

                //then check for updates
                var unloadsForUpdate = unloadsFromFile.Where(d =>
                        Loads.GetAllUnloads().ToList().Exists(u => u.Id.Equals(d.Id) && !u.Equals(d)))
                    .ToList();
                // A file unload is a replacement candidate when Loads holds an unload with its id
                // that is not Equal to it; this query runs after the adds above.
                if (unloadsForUpdate.Any())
                {
                    _unloadNameUpdaterService.AddNamesToUnloads(unloadsForUpdate, FarmInfo);
                    // Count with UpdateUnload as predicate calls it for every candidate and counts
                    // only those for which it returns true.
                    unloadsReplaced += unloadsForUpdate.Count(Loads.UpdateUnload);
                    _logger.Debug(
                        $"[{unloadsReplaced}] unloads replaced from {string.Join(",", Loads.UpdatedIndexes.Select(i => string.Format("unloads{0:000}.bin", i)))}");
                }
            }

            unloadsEdited |= (unloadsAdded > 0 || unloadsReplaced > 0);

            return unloadsEdited;
        }

        /// <summary>
        /// Runs the unload-file merge, then the UEF import; the UEF call is the left operand and
        /// runs whatever the first result was. If either added or replaced anything, the touched
        /// unload files are saved, weights recomputed and controller info refreshed.
        /// </summary>
        public async Task<bool> UpdateUnloadsFromFiles()
        {
            var addedFromUnloadFile = await AddUnloadsFromUnloadFiles();
            var unloadsAdded = await AddUnloadsFromUefFiles() | addedFromUnloadFile;

            if (unloadsAdded)
            {
                await SaveUnloadList();
                await UpdateAccumulatedWeights();
                UpdateActiveControllerInfo();
                _logger.Info("Unloads updated from files!");
            }
            else
            {
                _logger.Info("No unloads to update from files.");
            }

            return unloadsAdded;
        }

        /// <summary>
        /// Reads legacy or split unload files without the legacy Guid.Empty check and without
        /// touching UEF files, then saves and recomputes weights even when nothing changed. It does
        /// not refresh controller info, and any exception is logged and swallowed, so the caller
        /// gets no failure signal.
        /// </summary>
        public async Task LoadUnloadsWithoutUefs()
        {
            try
            {
                await AddUnloadsFromUnloadFiles(false);
                await SaveUnloadList();
                await UpdateAccumulatedWeights();
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }
        #endregion Unloads

        #region Transfers

        /// <summary>
        /// Uses the current FarmInfo to fill unload names for both the original and the new entry
        /// of each UEF operation and to resolve farm object references for each transfer operation;
        /// other operation types are left alone.
        /// </summary>
        public void PopulatePendingOperationInfo()
        {
            foreach (var pendingOperation in _pendingOperationManager.Pending.PendingList)
            {
                if (pendingOperation is UefOperation uefOp)
                {
                    _unloadNameUpdaterService.AddNamesToUnloads(
                        new List<ILoad>()
                        {
                            uefOp.OriginalEntry, uefOp.NewEntry
                        }, FarmInfo);
                }

                if (pendingOperation is TransferOperation tOp)
                {
                    tOp.Transfer.UpdateFarmObjectReferences(FarmInfo);
                }
            }
        }

        #endregion Transfers

        /// <summary>
        /// Recalculates totals from non-deleted unloads and transfers through the unit settings'
        /// weight converter and saves FarmInfo; deleting an unload changes the totals only after
        /// this runs.
        /// </summary>
        public async Task UpdateAccumulatedWeights()
        {
            _logger.Info("Updating Accumulated Weights");
            //Viewable Unloads now it based on deleted status
            FarmInfo.UpdateAccumulatedWeights(ViewableUnloads, ViewableTransfers,_unitSettings.WeightConverter);
            await _masterDataFileIO.SaveDataFile(MasterDataFile.FarmInfo, FarmInfo);
        }

        /// <summary>
        /// PropertyChanged is raised before the files are written, so listeners may read the new
        /// state before it is on disk. Only indexes in UpdatedIndexes are written, one split unload
        /// file per index, and this method does not clear that set.
        /// </summary>
        private async Task SaveUnloadList()
        {
            RaisePropertyChanged(nameof(ViewableUnloads));
            RaisePropertyChanged(nameof(Loads));
            foreach (var index in Loads.UpdatedIndexes)
            {
                await _masterDataFileIO.SaveDataFile(MasterDataFile.SplitUnloadList, Loads[index], index);
            }
        }

        /// <summary>
        /// Writes the whole Loads dictionary, without an index, as the split unload list; its one
        /// caller runs it right after Loads was replaced by an empty dictionary.
        /// </summary>
        private async Task InitializeEmptyUnloadList()
        {
            //save a new list, because there isn't a file
            await _masterDataFileIO.SaveDataFile(MasterDataFile.SplitUnloadList, Loads);
        }

        /// <summary>
        /// Soft delete: the unload stays in Loads with Deleted set and a UTC timestamp, and is
        /// written back through UpdateUnload and SaveUnloadList; accumulated weights are not
        /// recomputed here.
        /// </summary>
        public async Task MarkUnloadAsDeleted(ILoad loadToDelete)
        {
            loadToDelete.Deleted = true;
            loadToDelete.LastModifiedDate = DateTime.UtcNow;
            Loads.UpdateUnload(loadToDelete);
            await SaveUnloadList();
        }

        /// <summary>
        /// Changes the passed object in place and saves the whole list, so the flag reaches the
        /// file only if that object is the one held in Transfers; weights are not recomputed here.
        /// </summary>
        public async Task MarkTransferAsDeleted(BinTransfer transferToDelete)
        {
            transferToDelete.Deleted = true;
            transferToDelete.LastModifiedDate = DateTime.UtcNow;
            await SaveTransferList();
        }

        private async Task<FarmInfo> GetFarmInfoFromFile()
        {
            return await DeserializeFromFile<FarmInfo>(MasterDataFile.FarmInfo);
        }

        /// <summary>
        /// Stamps the file index on every unload read, so each one records which split file it came
        /// from; a null result for a missing or empty file passes through.
        /// </summary>
        private async Task<List<Load>> GetUnloadsFromFiles(int index = 0)
        {
            var unloads = await DeserializeFromFile<List<Load>>(MasterDataFile.SplitUnloadList, index);
            unloads?.ForEach(u => u.FileIndex = index);
            return unloads;
        }

        private async Task<List<Load>> GetLegacyUnloadsFromFile()
        {
            return await DeserializeFromFile<List<Load>>(MasterDataFile.UnloadList);
        }

        private async Task<List<BinTransfer>> GetTransfersFromFile()
        {
            return await DeserializeFromFile<List<BinTransfer>>(MasterDataFile.Transfers);
        }

        /// <summary>
        /// Returns null for a null or empty stream instead of throwing. Serializer exceptions reach
        /// the callers, which catch VelmezoDeserializationException.
        /// </summary>
        private async Task<T> DeserializeFromFile<T>(MasterDataFile dataFileType, int index = 0) where T : class
        {
            T deserializedObject = null;
            // A using block accepts a null resource without throwing, so the null-stream case
            // reaches the check below.
            using (var dataStream = await _masterDataFileIO.OpenDataFile(dataFileType, index))
            {
                if (dataStream == null)
                {
                    _logger.Warn($"{dataFileType} dataStream is null!!");
                }
                else if (dataStream.Length == 0)
                {
                    _logger.Warn($"{dataFileType} dataStream is empty!");
                }
                else
                {
                    deserializedObject = _velmezoSerializer.Deserialize<T>(dataStream);
                }
            }

            return deserializedObject;
        }

        //Reset Controller Info
        public void UpdateActiveControllerInfo()
        {
            // Passing InvalidGuid for every id makes each Update*Info method keep the currently
            // active object's id.
            UpdateActiveControllerInfo(EConstants.InvalidGuid, EConstants.InvalidGuid, EConstants.InvalidGuid, EConstants.InvalidGuid);
        }

        /// <summary>
        /// Runs only when connected as master or when no master is connected; when a master is
        /// connected and this device is not it, nothing is sent. Steps go crop, field, truck, bin,
        /// then offset, which reuses the crop id to find its offset, and each step pushes to the
        /// controller only if a compared value differs.
        /// </summary>
        public void UpdateActiveControllerInfo(Guid newActiveCropId, Guid newActiveFieldId, Guid newActiveTruckId, Guid newActiveBinId)
        {
            if (_operationModeManager.IsConnectedAsMaster || !_operationModeManager.IsMasterConnected)
            {
                _logger.Info("Updating Controller Active Object Info");
                UpdateActiveCropInfo(newActiveCropId);
                UpdateActiveFieldInfo(newActiveFieldId);
                UpdateActiveTruckInfo(newActiveTruckId);
                UpdateActiveBinInfo(newActiveBinId);
                UpdateActiveOffsetInfo(newActiveCropId);
            }
        }

        /// <summary>
        /// Picks the crop by the new id, or by the active crop's id when InvalidGuid is given, and
        /// compares name, temperature, moisture, density and moisture id; density is rounded to
        /// thousandths on both sides first, so smaller differences don't count. Any difference
        /// sends one SetActiveCropInfo built from the active and the FarmInfo crop; an id missing
        /// from FarmInfo sends nothing. ActiveCrop must not be null.
        /// </summary>
        private void UpdateActiveCropInfo(Guid newActiveCropId)
        {
            var readyToUpdate = false;
            var activeCrop = _activeFarmObjects.ActiveCrop;
            var activeId = newActiveCropId != EConstants.InvalidGuid ? newActiveCropId : activeCrop.Id;
            var cropToCheck = FarmInfo.Crops.FirstOrDefault(f => f.Id.Equals(activeId));
            if (cropToCheck != null)
            {
                // The rounded density is also what the log message reports as the new value.
                var roundedCropDensity = ControllerValueFormatter.RoundDoubleTo1000ths(cropToCheck.Density);
                if (activeCrop.Name != cropToCheck.Name)
                {
                    readyToUpdate = true;
                    _logger.Info(
                        $"Update {nameof(_activeFarmObjects.ActiveCrop)} {nameof(activeCrop.Name)} from [{activeCrop.Name}] to [{cropToCheck.Name}]");
                }

                if (activeCrop.Temperature != cropToCheck.Temperature)
                {
                    readyToUpdate = true;
                    _logger.Info(
                        $"Update {nameof(_activeFarmObjects.ActiveCrop)} {nameof(activeCrop.Temperature)} from [{activeCrop.Temperature}] to [{cropToCheck.Temperature}]");
                }

                if (activeCrop.Moisture != cropToCheck.Moisture)
                {
                    readyToUpdate = true;
                    _logger.Info(
                        $"Update {nameof(_activeFarmObjects.ActiveCrop)} {nameof(activeCrop.Moisture)} from [{activeCrop.Moisture}] to [{cropToCheck.Moisture}]");
                }

                if (ControllerValueFormatter.RoundDoubleTo1000ths(activeCrop.Density) !=
                    roundedCropDensity)
                {
                    readyToUpdate = true;
                    _logger.Info(
                        $"Update {nameof(_activeFarmObjects.ActiveCrop)} {nameof(activeCrop.Density)} from [{activeCrop.Density}] to [{roundedCropDensity}]");
                }

                if (activeCrop.MoistureId != cropToCheck.MoistureId)
                {
                    readyToUpdate = true;
                    _logger.Info(
                        $"Update {nameof(_activeFarmObjects.ActiveCrop)} {nameof(activeCrop.MoistureId)} from [{activeCrop.MoistureId}] to [{cropToCheck.MoistureId}]");
                }

                if (readyToUpdate)
                {
                    _setControllerFarmInfo.SetControllerCropInfo(new SetActiveCropInfo(activeCrop, cropToCheck));
                }
            }
        }

        /// <summary>
        /// Same pattern for the field: name plus accumulated weight, accumulated bushels and acres,
        /// the numbers rounded on both sides. The totals come from FarmInfo, so after
        /// UpdateAccumulatedWeights a changed total on the active field is enough to trigger a
        /// push.
        /// </summary>
        private void UpdateActiveFieldInfo(Guid newActiveFieldId)
        {
            var readyToUpdate = false;
            var activeField = _activeFarmObjects.ActiveField;
            var activeId = newActiveFieldId != EConstants.InvalidGuid ? newActiveFieldId : activeField.Id;
            var fieldToCheck = FarmInfo.Fields.FirstOrDefault(f => f.Id.Equals(activeId));
            if (fieldToCheck != null)
            {
                var roundedFieldAccumulatedWeightKg =
                    ControllerValueFormatter.RoundDoubleTo1000ths(fieldToCheck.AccumulatedWeightKg);
                var roundedFieldAccumulatedVolumeBushels =
                    ControllerValueFormatter.RoundDoubleTo1000ths(fieldToCheck.AccumulatedVolumeBushels);
                var roundedFieldAcres = ControllerValueFormatter.RoundDoubleTo1000ths(fieldToCheck.Area.Acres);
                if (activeField.Name != fieldToCheck.Name)
                {
                    readyToUpdate = true;
                    _logger.Info(
                        $"Update {nameof(_activeFarmObjects.ActiveField)} {nameof(activeField.Name)} from [{activeField.Name}] to [{fieldToCheck.Name}]");
                }

                if (ControllerValueFormatter.RoundDoubleTo1000ths(activeField.AccumulatedWeightKg) !=
                    roundedFieldAccumulatedWeightKg)
                {
                    readyToUpdate = true;
                    _logger.Info(
                        $"Update {nameof(_activeFarmObjects.ActiveField)} {nameof(activeField.AccumulatedWeightKg)} from [{activeField.AccumulatedWeightKg}] to [{roundedFieldAccumulatedWeightKg}]");
                }

                if (ControllerValueFormatter.RoundDoubleTo1000ths(activeField.AccumulatedVolumeBushels) !=
                    roundedFieldAccumulatedVolumeBushels)
                {
                    readyToUpdate = true;
                    _logger.Info(
                        $"Update {nameof(_activeFarmObjects.ActiveField)} {nameof(activeField.AccumulatedVolumeBushels)} from [{activeField.AccumulatedVolumeBushels}] to [{roundedFieldAccumulatedVolumeBushels}]");
                }

                if (ControllerValueFormatter.RoundDoubleTo1000ths(activeField.Area.Acres) != roundedFieldAcres)
                {
                    readyToUpdate = true;
                    _logger.Info(
                        $"Update {nameof(_activeFarmObjects.ActiveField)} {nameof(activeField.Area.Acres)} from [{activeField.Area.Acres}] to [{roundedFieldAcres}]");
                }

                if (readyToUpdate)
                {
                    _setControllerFarmInfo.SetControllerFieldInfo(new SetActiveFieldInfo(activeField, fieldToCheck));
                }
            }
        }

        /// <summary>
        /// Same pattern for trucks, but the lookup covers top-level trucks and their direct
        /// compartments, with a null compartment collection taken as empty. After a push, parent
        /// references are refreshed for whichever of the two trucks has a ParentId, and the parent
        /// of each, or the truck itself when it has none, is sent as parent truck info.
        /// </summary>
        private void UpdateActiveTruckInfo(Guid newActiveTruckId)
        {
            var activeTruck = _activeFarmObjects.ActiveTruck;
            // ActiveTruck is dereferenced here, before any check, so it must be set.
            _logger.Info($"Updating Active Truck Info, Updating for ActiveTruck {activeTruck.Name}");
            var readyToUpdate = false;
            var activeId = newActiveTruckId != EConstants.InvalidGuid? newActiveTruckId : activeTruck.Id;
            // Union also drops repeats under the trucks' equality, so a truck found at both levels
            // is checked once.
            var truckToCheck = FarmInfo.Trucks.Union(FarmInfo.Trucks.SelectMany(t => t.Compartments ??new ObservableCollection<Truck>())).FirstOrDefault(t => t.Id.Equals(activeId));
            
            if (truckToCheck == null)
            {
                return;
            }

            var roundedTruckAccumulatedWeightKg = ControllerValueFormatter.RoundDoubleTo1000ths(truckToCheck.AccumulatedWeightKg);
            var roundedTruckAccumulatedVolumeBushels = ControllerValueFormatter.RoundDoubleTo1000ths(truckToCheck.AccumulatedVolumeBushels);
            var roundedTruckWeightCapacityKg = ControllerValueFormatter.RoundDoubleTo1000ths(truckToCheck.WeightCapacityKg);
            var roundedWeightAlarm1Kg = ControllerValueFormatter.RoundDoubleTo1000ths(truckToCheck.WeightAlarm1Kg);
            var roundedWeightAlarm2Kg = ControllerValueFormatter.RoundDoubleTo1000ths(truckToCheck.WeightAlarm2Kg);
            var roundedWeightAlarm3Kg = ControllerValueFormatter.RoundDoubleTo1000ths(truckToCheck.WeightAlarm3Kg);
            var roundedWeightAlarm4Kg = ControllerValueFormatter.RoundDoubleTo1000ths(truckToCheck.WeightAlarm4Kg);
            
            
            if (activeTruck.Name != truckToCheck.Name)
            {
                readyToUpdate = true;
                _logger.Info($"Update {nameof(_activeFarmObjects.ActiveTruck)} {nameof(activeTruck.Name)} from [{activeTruck.Name}] to [{truckToCheck.Name}]");
            }
            
            if (activeTruck.TruckloadId != truckToCheck.TruckloadId)
            {
                readyToUpdate = true;
                _logger.Info($"Update {nameof(_activeFarmObjects.ActiveTruck)} {nameof(activeTruck.TruckloadId)} from [{activeTruck.TruckloadId}] to [{truckToCheck.TruckloadId}]");
            }
            
            if (ControllerValueFormatter.RoundDoubleTo1000ths(activeTruck.AccumulatedWeightKg) != roundedTruckAccumulatedWeightKg)
            {
                readyToUpdate = true;
                _logger.Info($"Update {nameof(_activeFarmObjects.ActiveTruck)} {nameof(activeTruck.AccumulatedWeightKg)} from [{activeTruck.AccumulatedWeightKg}] to [{roundedTruckAccumulatedWeightKg}]");
            }
            
            if (ControllerValueFormatter.RoundDoubleTo1000ths(activeTruck.AccumulatedVolumeBushels) != roundedTruckAccumulatedVolumeBushels)
            {
                readyToUpdate = true;
                _logger.Info($"Update {nameof(_activeFarmObjects.ActiveTruck)} {nameof(activeTruck.AccumulatedVolumeBushels)} from [{activeTruck.AccumulatedVolumeBushels}] to [{roundedTruckAccumulatedVolumeBushels}]");
            }
            
            if (ControllerValueFormatter.RoundDoubleTo1000ths(activeTruck.WeightCapacityKg) != roundedTruckWeightCapacityKg)
            {
                readyToUpdate = true;
                _logger.Info($"Update {nameof(_activeFarmObjects.ActiveTruck)} {nameof(activeTruck.WeightCapacityKg)} from [{activeTruck.WeightCapacityKg}] to [{roundedTruckWeightCapacityKg}]");
            }
            
            if (ControllerValueFormatter.RoundDoubleTo1000ths(activeTruck.WeightAlarm1Kg) != roundedWeightAlarm1Kg)
            {
                readyToUpdate = true;
                _logger.Info($"Update {nameof(_activeFarmObjects.ActiveTruck)} {nameof(activeTruck.WeightAlarm1Kg)} from [{activeTruck.WeightAlarm1Kg}] to [{roundedWeightAlarm1Kg}]");
            }
            
            if (ControllerValueFormatter.RoundDoubleTo1000ths(activeTruck.WeightAlarm2Kg) != roundedWeightAlarm2Kg)
            {
                readyToUpdate = true;
                _logger.Info($"Update {nameof(_activeFarmObjects.ActiveTruck)} {nameof(activeTruck.WeightAlarm2Kg)} from [{activeTruck.WeightAlarm2Kg}] to [{roundedWeightAlarm2Kg}]");
            }
            
            if (ControllerValueFormatter.RoundDoubleTo1000ths(activeTruck.WeightAlarm3Kg) != roundedWeightAlarm3Kg)
            {
                readyToUpdate = true;
                _logger.Info($"Update {nameof(_activeFarmObjects.ActiveTruck)} {nameof(activeTruck.WeightAlarm3Kg)} from [{activeTruck.WeightAlarm3Kg}] to [{roundedWeightAlarm3Kg}]");
            }
            
            if (ControllerValueFormatter.RoundDoubleTo1000ths(activeTruck.WeightAlarm4Kg) != roundedWeightAlarm4Kg)
            {
                readyToUpdate = true;
                _logger.Info($"Update {nameof(_activeFarmObjects.ActiveTruck)} {nameof(activeTruck.WeightAlarm4Kg)} from [{activeTruck.WeightAlarm4Kg}] to [{roundedWeightAlarm4Kg}]");
            }

            if (readyToUpdate)
            {
                 _logger.Info($"[setControllerFarmInfo.SetControllerTruckInfo]  activeTruck: {activeTruck.Name}  TruckloadId:{activeTruck.TruckloadId}  AccWeight:{activeTruck.AccumulatedWeightKg} AccVolume:{activeTruck.AccumulatedVolumeBushels}");
                 _logger.Info($"[setControllerFarmInfo.SetControllerTruckInfo]  TruckToCheck: {truckToCheck.Name}  TruckloadId:{truckToCheck.TruckloadId}  AccWeight:{truckToCheck.AccumulatedWeightKg} AccVolume:{truckToCheck.AccumulatedVolumeBushels}");
                
                _setControllerFarmInfo.SetControllerTruckInfo(new SetActiveTruckInfo(activeTruck, truckToCheck));
                
                // ParentTruck is refreshed from FarmInfo here because the lines below read it.
                if(activeTruck.ParentId.HasValue) activeTruck.UpdateParentReference(FarmInfo,_logger);
                if(truckToCheck.ParentId.HasValue) truckToCheck.UpdateParentReference(FarmInfo,_logger);

                // A top-level truck stands in as its own parent, so parent truck info is sent on
                // every truck push.
                var activeParentTruck = activeTruck.ParentTruck ?? activeTruck;
                var parentTruckToCheck = truckToCheck.ParentTruck ?? truckToCheck;
                
                _logger.Info($"[setControllerFarmInfo.SetControllerParentTruckInfo]  activeParentTruck: {activeParentTruck.Name}  TruckloadId:{activeParentTruck.TruckloadId}");
                _logger.Info($"[setControllerFarmInfo.SetControllerParentTruckInfo]  parentTruckToCheck: {parentTruckToCheck.Name}  TruckloadId:{parentTruckToCheck.TruckloadId}");
                _setControllerFarmInfo.SetControllerParentTruckInfo(new SetActiveParentTruckInfo(activeParentTruck, parentTruckToCheck));
            }
        }

        /// <summary>
        /// Bin: name, accumulated weight, accumulated bushels and bushel capacity, the numbers
        /// rounded on both sides; only a bin found in FarmInfo by the chosen id can be pushed.
        /// </summary>
        private void UpdateActiveBinInfo(Guid newActiveBinId)
        {
            var activeBin = _activeFarmObjects.ActiveBin;
            var readyToUpdate = false;
            var activeId = newActiveBinId != EConstants.InvalidGuid ? newActiveBinId : activeBin.Id;
            var binToCheck = FarmInfo.Bins.FirstOrDefault(b => b.Id.Equals(activeId));
            if (binToCheck != null)
            {
                var roundedBinAccumulatedWeightKg = ControllerValueFormatter.RoundDoubleTo1000ths(binToCheck.AccumulatedWeightKg);
                var roundedBinAccumulatedVolumeBushels = ControllerValueFormatter.RoundDoubleTo1000ths(binToCheck.AccumulatedVolumeBushels);
                var roundedBinVolumeCapacityBushels = ControllerValueFormatter.RoundDoubleTo1000ths(binToCheck.VolumeCapacityBushels);
                if (activeBin.Name != binToCheck.Name)
                {
                    readyToUpdate = true;
                    _logger.Info($"Update {nameof(_activeFarmObjects.ActiveBin)} {nameof(activeBin.Name)} from [{activeBin.Name}] to [{binToCheck.Name}]");
                }

                if (ControllerValueFormatter.RoundDoubleTo1000ths(activeBin.AccumulatedWeightKg) != roundedBinAccumulatedWeightKg)
                {
                    readyToUpdate = true;
                    _logger.Info($"Update {nameof(_activeFarmObjects.ActiveBin)} {nameof(activeBin.AccumulatedWeightKg)} from [{activeBin.AccumulatedWeightKg}] to [{roundedBinAccumulatedWeightKg}]");
                }

                if (ControllerValueFormatter.RoundDoubleTo1000ths(activeBin.AccumulatedVolumeBushels) != roundedBinAccumulatedVolumeBushels)
                {
                    readyToUpdate = true;
                    _logger.Info($"Update {nameof(_activeFarmObjects.ActiveBin)} {nameof(activeBin.AccumulatedVolumeBushels)} from [{activeBin.AccumulatedVolumeBushels}] to [{roundedBinAccumulatedVolumeBushels}]");
                }

                if (ControllerValueFormatter.RoundDoubleTo1000ths(activeBin.VolumeCapacityBushels) != roundedBinVolumeCapacityBushels)
                {
                    readyToUpdate = true;
                    _logger.Info($"Update {nameof(_activeFarmObjects.ActiveBin)} {nameof(activeBin.VolumeCapacityBushels)} from [{activeBin.VolumeCapacityBushels}] to [{roundedBinVolumeCapacityBushels}]");
                }

                if (readyToUpdate)
                {
                    _setControllerFarmInfo.SetControllerBinInfo(new SetActiveBinInfo(activeBin, binToCheck));
                }
            }
        }
        
        /// <summary>
        /// Finds the FarmInfo offset for the chosen crop id, falling back to the active offset's
        /// crop id, together with the saved selected cart; with no such pair nothing is sent,
        /// otherwise a differing offset value sends one SetActiveOffsetInfo.
        /// </summary>
        private void UpdateActiveOffsetInfo(Guid newActiveCropId)
        {
            var readyToUpdate = false;
            var activeOffset = _activeFarmObjects.ActiveOffset;
            var activeCropId = newActiveCropId != EConstants.InvalidGuid ? newActiveCropId : activeOffset.CropId;
            var activeCartGuid = _velmezoSavedProperties.SelectedCartGuid;
            var offsetToCheck = FarmInfo.Offsets.FirstOrDefault(o => o.CropId.Equals(activeCropId) && o.CartGuid.Equals(activeCartGuid));
            if (offsetToCheck !=  null)
            {
                var roundedOffset = ControllerValueFormatter.RoundDoubleTo1000ths(offsetToCheck.Offset);
                if(ControllerValueFormatter.RoundDoubleToInt10000ths(activeOffset.Offset) != roundedOffset)
                {
                    readyToUpdate = true;
                    _logger.Info($"Update {nameof(_activeFarmObjects.ActiveOffset)} {nameof(activeOffset.Offset)} from [{activeOffset.Offset}] to [{roundedOffset}]");
                    
                }
                
                if (readyToUpdate)
                {
                    _setControllerFarmInfo.SetControllerOffsetInfo(new SetActiveOffsetInfo(activeOffset, offsetToCheck));
                }
            }
        }

        /// <summary>
        /// Saves a list made by ToList from Transfers; it holds the same transfer objects, not
        /// copies of them.
        /// </summary>
        private async Task SaveTransferList()
        {
            await _masterDataFileIO.SaveDataFile(MasterDataFile.Transfers, Transfers.ToList());
        }

        /// <summary>
        /// Replaces a main data file with its temporary copy once that copy deserializes, then
        /// reloads: farm info is reinitialized from the new file, transfers are merged from it.
        /// Split unload files need the indexed overload and give false here, as does any other
        /// type. A missing temporary file only logs and returns false.
        /// </summary>
        public async Task<bool> TryUpdateFromTemporaryFile(MasterDataFile fileType)
        {
            var success = false;
            if (await _masterDataFileIO.CheckTemporaryDataFileExists(fileType))
            {
                switch ((fileType))
                {
                    case MasterDataFile.FarmInfo:
                        //Replace file with tmp file (after checking integrity)
                        success = await LoadAndReplaceDataFromTemporaryFile<FarmInfo>(fileType);
                        if (!success) break;

                        // InitializeFarmInfoFromFile replaces FarmInfo with a new object and
                        // rebuilds its parent references; unloads and transfers are not
                        // re-resolved against it here.
                        await InitializeFarmInfoFromFile();
                        break;
                    case MasterDataFile.Transfers:
                        //Replace file with tmp file (after checking integrity)
                        success = await LoadAndReplaceDataFromTemporaryFile<List<BinTransfer>>(fileType);
                        if (!success) break;

                        // The merge result is ignored; success reflects only the file replacement.
                        await UpdateTransfersFromFile();
                        break;
                    case MasterDataFile.SplitUnloadList:
                        _logger.Warn($"Use {nameof(TryUpdateFromTemporaryFile)}(MasterDataFile fileType, int index)");
                        break;
                }
            }
            else
            {
                _logger.Warn($"Update Failed! tmp_{fileType} is missing!");
            }

            return success;
        }
        /// <summary>
        /// For a split unload file only the file on disk is replaced; Loads in memory is not
        /// reloaded here. Farm info and transfers are passed to the other overload, which checks
        /// for the temporary file again without an index.
        /// </summary>
        public async Task<bool> TryUpdateFromTemporaryFile(MasterDataFile fileType, int index)
        {
            var success = false;
            if (await _masterDataFileIO.CheckTemporaryDataFileExists(fileType, index))
            {
                switch (fileType)
                {
                    case MasterDataFile.SplitUnloadList:
                    {
                        success = await LoadAndReplaceDataFromTemporaryFile<List<Load>>(fileType, index);
                        break;
                    }
                    case MasterDataFile.FarmInfo:
                    case MasterDataFile.Transfers:
                        _logger.Warn($"Use {nameof(TryUpdateFromTemporaryFile)}(MasterDataFile fileType)");
                        success = await TryUpdateFromTemporaryFile(fileType);
                        break;
                }
            }
            else
            {
                _logger.Warn($"Update Failed! tmp_{fileType} is missing!");
            }
            return success;
        }

        /// <summary>
        /// Raises change notifications for FarmInfo, Loads, ViewableUnloads and Transfers, so
        /// listeners re-read them after changes made without going through the setters.
        /// </summary>
        public void RaisePropertyChangedEvents()
        {
            RaisePropertyChanged(nameof(FarmInfo));
            RaisePropertyChanged(nameof(Loads));
            RaisePropertyChanged(nameof(ViewableUnloads));
            RaisePropertyChanged(nameof(Transfers));
        }

        /// <summary>
        /// Creates the CRC check file holding an empty Load list when it is missing; an existing
        /// file is left as is.
        /// </summary>
        public async Task InitializeCrcCheckFile()
        {
            if (!await _masterDataFileIO.CheckDataFileExists(MasterDataFile.CrcCheck))
            {
                await _masterDataFileIO.SaveDataFile(MasterDataFile.CrcCheck, new List<Load>());
            }
        }

        /// <summary>
        /// As an async void method the caller can't await it, gets control back at the first await
        /// and never sees its exceptions; controller info is compared only after the active objects
        /// have been read back from the controller.
        /// </summary>
        public async void InitializeActiveFarmObjects()
        {
            _logger.Info("Initializing active farm objects");
            await _activeFarmObjects.UpdateActivesFromController();
            UpdateActiveControllerInfo();
        }

        /// <summary>
        /// Checks clients, farms, fields, trucks, bins and crops, in that order, for two or more
        /// entries sharing an id; truck compartments and offsets are not checked.
        /// </summary>
        public bool HasDuplicateFarmObjects()
        {
            if (FarmInfo.Clients.GroupBy(client => client.Id).Any(group => group.Count() > 1))
                return true;

            if (FarmInfo.Farms.GroupBy(farm => farm.Id).Any(group => group.Count() > 1))
                return true;

            if (FarmInfo.Fields.GroupBy(field => field.Id).Any(group => group.Count() > 1))
                return true;

            if (FarmInfo.Trucks.GroupBy(truck => truck.Id).Any(group => group.Count() > 1))
                return true;

            if (FarmInfo.Bins.GroupBy(bin => bin.Id).Any(group => group.Count() > 1))
                return true;

            return FarmInfo.Crops.GroupBy(crop => crop.Id).Any(group => group.Count() > 1);
        }

        /// <summary>
        /// Keeps the first entry of each id group in list order and removes later ones, then saves
        /// FarmInfo; when no duplicates exist nothing is saved. Example: clients [A1, B, A2] with
        /// A1 and A2 sharing an id form group [A1, A2], and A2 is removed. The groups are
        /// materialized by ToList before any removal, so the collection is not changed while it is
        /// still being enumerated.
        /// </summary>
        public async Task RemoveDuplicateFarmInfoObjects()
        {
            if (!HasDuplicateFarmObjects())
            {
                return;
            }
            
            //remove duplicates
            //client
            foreach (var duplicateSource in FarmInfo.Clients
                         .GroupBy(client => client.Id)
                         .Where(group => group.Count() > 1)
                         .ToList()
                         .SelectMany(duplicateId => duplicateId.Skip(1)))
            {
                _logger.Warn($"Client: {duplicateSource.Name} ({duplicateSource.Id}) was duplicated. Removing the duplicate from list");
                FarmInfo.Clients.Remove(duplicateSource);
            }

            //farm
            foreach (var duplicateSource in FarmInfo.Farms
                         .GroupBy(farm => farm.Id)
                         .Where(group => group.Count() > 1)
                         .ToList()
                         .SelectMany(duplicateId => duplicateId.Skip(1)))
            {
                _logger.Warn($"Farm: {duplicateSource.Name} ({duplicateSource.Id}) was duplicated. Removing the duplicate from list");
                FarmInfo.Farms.Remove(duplicateSource);
            }

            //field
            foreach (var duplicateSource in FarmInfo.Fields
                         .GroupBy(field => field.Id)
                         .Where(group => group.Count() > 1)
                         .ToList()
                         .SelectMany(duplicateId => duplicateId.Skip(1)))
            {
                _logger.Warn($"Field: {duplicateSource.Name} ({duplicateSource.Id}) was duplicated. Removing the duplicate from list");
                FarmInfo.Fields.Remove(duplicateSource);
            }

            //truck
            foreach (var duplicateSource in FarmInfo.Trucks
                         .GroupBy(truck => truck.Id)
                         .Where(group => group.Count() > 1)
                         .ToList()
                         .SelectMany(duplicateId => duplicateId.Skip(1)))
            {
                _logger.Warn($"Truck: {duplicateSource.Name} ({duplicateSource.Id}) was duplicated. Removing the duplicate from list");
                FarmInfo.Trucks.Remove(duplicateSource);
            }

            //bin
            foreach (var duplicateSource in FarmInfo.Bins
                         .GroupBy(bin => bin.Id)
                         .Where(group => group.Count() > 1)
                         .ToList()
                         .SelectMany(duplicateId => duplicateId.Skip(1)))
            {
                _logger.Warn($"Bin: {duplicateSource.Name} ({duplicateSource.Id}) was duplicated. Removing the duplicate from list");
                FarmInfo.Bins.Remove(duplicateSource);
            }

            //crop
            foreach (var duplicateSource in FarmInfo.Crops
                         .GroupBy(crop => crop.Id)
                         .Where(group => group.Count() > 1)
                         .ToList()
                         .SelectMany(duplicateId => duplicateId.Skip(1)))
            {
                _logger.Warn($"Crop: {duplicateSource.Name} ({duplicateSource.Id}) was duplicated. Removing the duplicate from list");
                FarmInfo.Crops.Remove(duplicateSource);
            }

            await _masterDataFileIO.SaveDataFile(MasterDataFile.FarmInfo, FarmInfo);
        }

        /// <summary>
        /// Index 0 overload used for the single-file types.
        /// </summary>
        private async Task<bool> LoadAndReplaceDataFromTemporaryFile<T>(MasterDataFile fileType) where T:class
        {
            return await LoadAndReplaceDataFromTemporaryFile<T>(fileType,0);
        }

        /// <summary>
        /// Deserializes the temporary file as a check and, if that works, saves the result as the
        /// main file at the same index and returns true. A deserialization failure alerts the user
        /// and returns false with the main file untouched; other exceptions propagate. An empty
        /// farm info file returns false without an alert.
        /// </summary>
        private async Task<bool> LoadAndReplaceDataFromTemporaryFile<T>(MasterDataFile fileType, int index) where T:class
        {
            var success = false;
            try
            {
                _logger.Info($"Checking integrity of data from tmp_{fileType}({index})");
                // Deserializing is the integrity check. An VelmezoDeserializationException skips
                // the save, so the main file is left untouched.
                var deserializedMasterData = await DeserializeFromTemporaryFile<T>(fileType, index);
                // An empty list file is an empty list and replaces the local one; only an empty
                // farm info is refused, so the local farm info is not replaced by defaults.
                if (deserializedMasterData == null && fileType == MasterDataFile.FarmInfo)
                {
                    _logger.Warn($"tmp_{fileType}({index}) has no data, local data kept");
                    return false;
                }
                _logger.Info($"Replacing local data from tmp_{fileType}({index})");
                await _masterDataFileIO.SaveDataFile<T>(fileType, deserializedMasterData, index);
                success = true;
            }
            catch (VelmezoDeserializationException)
            {
                _logger.Warn($"tmp_{fileType} file Deserialization Exception");
                // The message names the file type that failed.
                await _userDialogs.AlertAsync(string.Format(ResourceStrings.InvalidControllerFileMessage,fileType), title: ResourceStrings.InvalidControllerFile);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Index 0 overload.
        /// </summary>
        private async Task<T> DeserializeFromTemporaryFile<T>(MasterDataFile dataFileType) where T:class
        {
            return await DeserializeFromTemporaryFile<T>(dataFileType, 0);
        }
        
        /// <summary>
        /// Mirrors DeserializeFromFile for the temporary copy: null for a missing or empty stream,
        /// serializer exceptions go to the caller, and the empty case is logged at info level
        /// rather than as a warning.
        /// </summary>
        private async Task<T> DeserializeFromTemporaryFile<T>(MasterDataFile dataFileType, int index) where T:class
        {
            T deserializedObject = null;
            using (var dataStream = await _masterDataFileIO.OpenTemporaryDataFile(dataFileType, index))
            {
                if (dataStream == null)
                {
                    _logger.Warn($"tmp_{dataFileType}{index} dataStream is null!!");
                }
                else if (dataStream.Length == 0)
                {
                    _logger.Info($"tmp_{dataFileType}{index} dataStream is empty.");
                }
                else
                {
                    deserializedObject = _velmezoSerializer.Deserialize<T>(dataStream);
                }
            }

            return deserializedObject;
        }
    }
}
