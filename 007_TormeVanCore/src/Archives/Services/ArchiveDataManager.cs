/*
 * Keeps an opened archive's unloads and bin transfers in memory and writes them back to the
 * archive's season data and header files. SetArchive copies the archive's unload collection into a
 * SplitUnloadsDictionary. It then wires two CollectionChanged handlers so that additions and
 * removals on either side are mirrored to the other. Each handler detaches the opposite handler
 * while it copies, so a mirrored change does not bounce back. The add, update and delete methods
 * filter by Id and go through Loads or the archive's transfer list. Backup and restore copy the
 * two files to and from ".bck" siblings, and most members need SetArchive to have run first.
 */
using System.Collections.Specialized;
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.Archives.DataModels;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.DataModels;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Core.Archives.Services
{
    public class ArchiveDataManager : IArchiveDataManager, IDataManager, IDataFileIO
    {
        private ILog _logger;
        private readonly IArchiveFileIOService _archiveFileIoService;
        private readonly IUserDialogs _userDialogs;
        private readonly IUnloadNameUpdaterService _unloadNameUpdaterService;
        private readonly IUnitSettings _unitSettings;
        private readonly ILocalFileIO _localFileIO;

        #region IArchiveDataManager implementation

        public event EventHandler<OperationExecutedEventArgs> OperationExecuted;
        public void UpdateActiveControllerInfo() { }
        public void UpdateActiveControllerInfo(Guid newActiveCropId, Guid newActiveFieldId, Guid newActiveTruckId, Guid newActiveBinId) { }
        /// <summary>
        /// Rebuilt on every read and excludes soft-deleted unloads; for example, three unloads with
        /// one marked Deleted yield a two-item list.
        /// </summary>
        public List<ILoad> ViewableUnloads => Loads.GetAllUnloads().Where(u => u.Deleted == false).ToList();
        /// <summary>
        /// Reads the archive directly and returns a new list on every access, so it needs Archive
        /// to be set.
        /// </summary>
        public List<BinTransfer> Transfers => Archive.Data.BinTransfers.ToList();
        public List<BinTransfer> ViewableTransfers => Transfers.Where(t => t.Deleted == false).ToList();
        public Archive Archive { get; private set; }

        public FarmInfo FarmInfo => Archive.Data.FarmInfo;

        public bool CheckCrc { get; set; }

        /// <summary>
        /// This initial dictionary is replaced by SetArchive, which builds a new one from the
        /// archive's unloads.
        /// </summary>
        public SplitUnloadsDictionary Loads { get; private set; } = new SplitUnloadsDictionary()
        {
            TrackUpdates = true
        };

        #endregion

        public IDataFileIO DataFileIO => this;

        public ArchiveDataManager(ILogProvider logProvider, IArchiveFileIOService archiveFileIoService, IUserDialogs userDialogs, IUnloadNameUpdaterService unloadNameUpdaterService, 
            IUnitSettings unitSettings, ILocalFileIO localFileIo)
        {
            _logger = logProvider.GetLogger<ArchiveDataManager>();

            _archiveFileIoService = archiveFileIoService;
            _userDialogs = userDialogs;
            _unloadNameUpdaterService = unloadNameUpdaterService;
            _unitSettings = unitSettings;
            _localFileIO = localFileIo;
        }

        /// <summary>
        /// Detaches the handlers from the previous archive's collection and the previous Loads
        /// before swapping, so old collections stop feeding this manager.
        /// </summary>
        public void SetArchive(Archive archive)
        {
            if (Archive != null && Archive.Data != null && Archive.Data.Unloads != null)
            {
                Archive.Data.Unloads.CollectionChanged -= Unloads_CollectionChanged;
            }

            if (Loads != null)
            {
                Loads.CollectionChanged -= Loads_CollectionChanged;
            }

            Archive = archive;
            // The new dictionary is filled before TrackUpdates is set and before its handler is
            // attached, so the initial fill neither copies unloads back into the archive nor
            // triggers a disk write.
            Loads = new SplitUnloadsDictionary();
            Loads.AddUnloads(archive.Data.Unloads.ToList<ILoad>());
            Loads.TrackUpdates = true;
            // Recomputes the farm totals from the non-deleted unloads and transfers of the new
            // archive; the returned task is already complete.
            UpdateAccumulatedWeights();

            Loads.CollectionChanged += Loads_CollectionChanged;

            Archive.Data.Unloads.CollectionChanged += Unloads_CollectionChanged;
        }

        /// <summary>
        /// Mirrors archive-side additions and removals into Loads. Detaching
        /// Loads_CollectionChanged first stops each copied item from being added back into the
        /// archive and from causing a disk write.
        /// </summary>
        private void Unloads_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Loads.CollectionChanged -= Loads_CollectionChanged;

            if (e.NewItems != null)
            {
                foreach (var o in e.NewItems)
                {
                    Loads.AddUnload((ILoad)o);
                }
            }

            if (e.OldItems != null)
            {
                foreach (var o in e.OldItems)
                {
                    Loads.Remove((ILoad)o);
                }
            }

            Loads.CollectionChanged += Loads_CollectionChanged;
        }

        /// <summary>
        /// The reverse mirror, plus a disk write. Items are cast to Load, so anything added to
        /// Loads that is only an ILoad would fail here. The archive handler is reattached only
        /// after any failure alert has been awaited, so archive changes made during that time are
        /// not mirrored.
        /// </summary>
        private async void Loads_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Archive.Data.Unloads.CollectionChanged -= Unloads_CollectionChanged;

            if (e.NewItems != null)
            {
                foreach (var o in e.NewItems)
                {
                    Archive.Data.Unloads.Add((Load)o);
                }
            }

            if (e.OldItems != null)
            {
                foreach (var o in e.OldItems)
                {
                    Archive.Data.Unloads.Remove((Load)o);
                }
            }

            // Writes once per change notification, after both the adds and the removes are
            // applied; a failed write only produces an alert.
            if (!WriteArchiveToDisk())
            {
                await _userDialogs.AlertAsync(ResourceStrings.AddUnloadToArchiveWriteFailed, ResourceStrings.AddUnloadFailed);
            }

            Archive.Data.Unloads.CollectionChanged += Unloads_CollectionChanged;
        }

        #region New Styled IDataManager implementation

        /// <summary>
        /// Only unloads whose Id is not yet in Loads are named and added. For example, with three
        /// inputs and one known Id, two are named and added. All work runs synchronously.
        /// </summary>
        public Task AddUnloadsToUnloadList(List<ILoad> unloads)
        {
            var newUnloads = unloads.Where(d => !Loads.ContainsId(d.Id)).ToList();
            if (!newUnloads.Any())
            {
                return Task.CompletedTask;
            }

            _unloadNameUpdaterService.AddNamesToUnloads(newUnloads, FarmInfo);

            foreach (var unload in newUnloads)
            {
                Loads.AddUnload(unload);

                _logger.Debug($"Unload added to unload list! [{unload.Weight} kg]");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Updates only unloads whose Id already exists in Loads; unknown Ids are ignored rather
        /// than added.
        /// </summary>
        public Task UpdateUnloadsInUnloadList(List<ILoad> unloads)
        {
            var updatedUnloads = unloads.Where(d => Loads.ContainsId(d.Id)).ToList();
            if (!updatedUnloads.Any())
            {
                return Task.CompletedTask;
            }

            _unloadNameUpdaterService.AddNamesToUnloads(updatedUnloads, FarmInfo);

            foreach (var unload in updatedUnloads)
            {
                Loads.UpdateUnload(unload);

                _logger.Debug($"Unload updated to unload list! [{unload.Weight} kg]");
            }

            return Task.CompletedTask;
        }

        public async Task AddTransfersToTransferList(List<BinTransfer> transfers)
        {
            // The Where is deferred and is evaluated again during the foreach, against Transfers
            // rebuilt from the archive. A second input with the same Id as one added earlier in
            // the loop is therefore skipped.
            var newTransfers = transfers.Where(d => !Transfers.Any(u => u.Id.Equals(d.Id)));
            if (newTransfers.Any())
            {
                foreach (var transfer in newTransfers)
                {
                    Archive.Data.BinTransfers.Add(transfer);

                    _logger.Debug($"Transfer added! [{transfer.Weight} kg]");
                }

                // One write covers the whole batch and happens only when at least one transfer was
                // new.
                if (!WriteArchiveToDisk())
                {
                    await _userDialogs.AlertAsync(ResourceStrings.AddTransferToArchiveWriteFailed, ResourceStrings.AddUnloadFailed);
                }
            }
        }

        /// <summary>
        /// Soft delete: the unload stays in Loads and the archive, flagged Deleted and stamped with
        /// the UTC time, so the Viewable lists drop it. The write runs on the thread pool and its
        /// result is not checked.
        /// </summary>
        public async Task MarkUnloadAsDeleted(ILoad loadToDelete)
        {
            loadToDelete.Deleted = true;
            loadToDelete.LastModifiedDate = DateTime.UtcNow;

            Loads.UpdateUnload(loadToDelete);

            await Task.Run(() => WriteArchiveToDisk());
        }

        /// <summary>
        /// Transfers are not held in Loads, so the flag and timestamp are set on the object and the
        /// whole archive is rewritten.
        /// </summary>
        public async Task MarkTransferAsDeleted(BinTransfer transferToDelete)
        {
            transferToDelete.Deleted = true;
            transferToDelete.LastModifiedDate = DateTime.UtcNow;

            await Task.Run(() => WriteArchiveToDisk());
        }

        #endregion

        #region Persistent Archive Data

        /// <summary>
        /// Writes the whole archive to the folder derived from the cart Guid and close date;
        /// callers treat false as a failed write.
        /// </summary>
        private bool WriteArchiveToDisk()
        {
            return _archiveFileIoService.WriteArchiveToFile(Archive, _archiveFileIoService.GetArchivePathWithCloseDate(Archive.Header.CartGuid, Archive.Header.CloseDateTimeUtc),
                "season_data.bin", "season_header.bin");

        }

        public void BackupDataFile(MasterDataFile typeToBackup)
        {
            // Delegates with index 0.
            BackupDataFile(typeToBackup, 0);
        }

        /// <summary>
        /// Unload, Trailer and Header all back up the same pair of files, header then data.
        /// </summary>
        public void BackupDataFile(MasterDataFile typeToBackup, int index)
        {
            switch (typeToBackup)
            {
                case MasterDataFile.Unload:
                case MasterDataFile.Trailer:
                case MasterDataFile.Header:
                {
                    var headerFilePath = Path.Combine(_archiveFileIoService.GetArchivePathWithCloseDate(Archive.Header.CartGuid, Archive.Header.CloseDateTimeUtc), "season_header.bin");
                    var headerBackupFilePath = headerFilePath + ".bck";

                    var dataFilePath = Path.Combine(_archiveFileIoService.GetArchivePathWithCloseDate(Archive.Header.CartGuid, Archive.Header.CloseDateTimeUtc), "season_data.bin");
                    var dataBackupFilePath = dataFilePath + ".bck";

                    // If either backup already exists, nothing is copied, so an earlier backup is
                    // kept until a restore consumes it.
                    if (_localFileIO.FileExists(headerBackupFilePath) || _localFileIO.FileExists(dataBackupFilePath))
                    {
                        _logger.Warn($"Backup for {typeToBackup} already exists");
                        return;
                    }

                    _localFileIO.CopyFile(headerFilePath, headerBackupFilePath);
                    _localFileIO.CopyFile(dataFilePath, dataBackupFilePath);
                    break;
                }
                default:
                    _logger.Warn($"Backup Data File called with unexpected type {typeToBackup}");
                    break;
            }
        }

        public void RestoreBackupDataFile(MasterDataFile typeToRestore)
        {
            // Delegates with index 0.
            RestoreBackupDataFile(typeToRestore, 0);
        }

        /// <summary>
        /// Needs both backups to exist. Each live file is replaced by its backup and the backup is
        /// deleted, which lets a later BackupDataFile create a fresh pair. Only the files change;
        /// the in-memory Archive is not reloaded.
        /// </summary>
        public void RestoreBackupDataFile(MasterDataFile typeToRestore, int index)
        {
            switch (typeToRestore)
            {
                case MasterDataFile.Unload:
                case MasterDataFile.Trailer:
                case MasterDataFile.Header:
                {
                    var headerFilePath = Path.Combine(_archiveFileIoService.GetArchivePathWithCloseDate(Archive.Header.CartGuid, Archive.Header.CloseDateTimeUtc), "season_header.bin");
                    var headerBackupFilePath = headerFilePath + ".bck";

                    var dataFilePath = Path.Combine(_archiveFileIoService.GetArchivePathWithCloseDate(Archive.Header.CartGuid, Archive.Header.CloseDateTimeUtc), "season_data.bin");
                    var dataBackupFilePath = dataFilePath + ".bck";

                    if (!_localFileIO.FileExists(headerBackupFilePath) || !_localFileIO.FileExists(dataBackupFilePath))
                    {
                        _logger.Error($"The requested backup {typeToRestore} does not exist");
                        return;
                    }

                    if (_localFileIO.FileExists(headerFilePath))
                    {
                        _localFileIO.DeleteFile(headerFilePath);
                    }

                    _localFileIO.CopyFile(headerBackupFilePath, headerFilePath);
                    _localFileIO.DeleteFile(headerBackupFilePath);

                    if (_localFileIO.FileExists(dataFilePath))
                    {
                        _localFileIO.DeleteFile(dataFilePath);
                    }
                    _localFileIO.CopyFile(dataBackupFilePath, dataFilePath);
                    _localFileIO.DeleteFile(dataBackupFilePath);

                    break;
                }
                default:
                    _logger.Warn($"Restore Backup Data File called with unexpected type {typeToRestore}");
                    break;
            }
        }

        public async Task SaveDataFile<T>(MasterDataFile typeToSave, T dataInstance)
        {
            // Delegates with index 0.
            await this.SaveDataFile(typeToSave, dataInstance, 0);
        }

        /// <summary>
        /// All three file types rewrite the whole Archive currently held, on the thread pool; a
        /// failure is only logged.
        /// </summary>
        public async Task SaveDataFile<T>(MasterDataFile typeToSave, T dataInstance, int index)
        {
            switch (typeToSave)
            {
                case MasterDataFile.Unload:
                case MasterDataFile.Trailer:
                case MasterDataFile.Header:
                    if (!(await Task.Run(() => WriteArchiveToDisk())))
                    {
                        _logger.Error("Failed to update persistent archive data");
                    }
                    break;
                default:
                    _logger.Warn($"Save archive data called with unexpected type {typeToSave}");
                    break;
            }
        }

        /// <summary>
        /// Totals come from the viewable, non-deleted unloads and transfers and use the unit
        /// settings' weight converter; the work is synchronous.
        /// </summary>
        public Task UpdateAccumulatedWeights()
        {
            FarmInfo.UpdateAccumulatedWeights(ViewableUnloads, ViewableTransfers, _unitSettings.WeightConverter);
            return Task.CompletedTask;
        }

        #endregion
    }
}
