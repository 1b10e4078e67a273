/*
 * Builds, stores and reads season archives on local storage, each archive being a header file and
 * a data file. Controller data is pulled into local files, turned into an Archive object from a
 * directory's farm info, unload and transfer files, and written as season_header.bin and
 * season_data.bin. MoveTempArchiveToCloseDateFolder takes those two files from the archive temp
 * directory into Archives/<cartGuid>/<close date>, so they must be written to the temp directory
 * first. Most methods catch a fixed set of I/O and argument exceptions, log them and return false,
 * null or an empty list. All reads go through DeserializeFromFile, which strips a prepended CRC
 * when one checks out and retries a failed read under a different path.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Common.Logging;
using Common.Tools;
using TormeVan.Common.Enums;
using TormeVan.Common.Services;
using TormeVan.Core.Archives.DataModels;
using TormeVan.Core.DataModels;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Core.Archives.Services
{
    public class ArchiveFileIoService : IArchiveFileIOService
    {
        /// <summary>
        /// Matches unload file names such as "unloads12.bin": the word "unloads", one or more
        /// digits, then the extension.
        /// </summary>
        public const string UnloadsRegex = @"\b(unloads)(\d+)(.bin)";

        private ILocalFileIO _localFileIO;
        private ILog _logger;
        private IMasterDataFileIO _masterDataFileIO;
        private IVelmezoSerializer _serializer;
        private readonly IUnloadNameUpdaterService _unloadNameUpdaterService;
        private readonly ICrcFileService _crcFileService;
        private IMasterDataManager _masterDataManager;

        public ArchiveFileIoService(ILocalFileIO localFileIO,
            ILogProvider logProvider,
            IMasterDataManager masterDataManager,
            IMasterDataFileIO masterDataFileIO,
            IVelmezoSerializer serializer,
            IUnloadNameUpdaterService unloadNameUpdaterService,
            ICrcFileService crcFileService)
        {
            _localFileIO = localFileIO;
            _masterDataManager = masterDataManager;
            _masterDataFileIO = masterDataFileIO;
            _serializer = serializer;
            _unloadNameUpdaterService = unloadNameUpdaterService;
            _crcFileService = crcFileService;
            _logger = logProvider.GetLogger<ArchiveFileIoService>();
        }

        /// <summary>
        /// Returns what SaveCurrentRestoreData reports; the listed exceptions are logged and give
        /// false, and any other exception reaches the caller.
        /// </summary>
        public async Task<bool> BackupCurrentData()
        {
            var backupSuccess = false;

            try
            {
                backupSuccess = await _masterDataFileIO.SaveCurrentRestoreData();
            }
            catch(Exception e) when (e is ArgumentNullException ||
                                     e is NotSupportedException ||
                                     e is ObjectDisposedException ||
                                     e is IOException)
            {
                _logger.Error($"Failed to save current restore data: {e.Message}");
            }

            return backupSuccess;
        }

        /// <summary>
        /// Deletes every entry that GetFolderContents returns for the temp directory, one at a
        /// time. The first failed delete stops the loop and returns false, so later files stay in
        /// place.
        /// </summary>
        public bool ClearTempFolder()
        {
            var clearSuccess = false;
            var tempDirectory = "";

            try
            {
                tempDirectory = _localFileIO.GetStorageDirectory(DirectoryType.ArchiveTemp);
                var files = _localFileIO.GetFolderContents(tempDirectory);

                foreach(var file in files)
                {
                    _localFileIO.DeleteFile(file.Path);
                }

                clearSuccess = true;
            }
            catch(Exception e) when (e is IOException ||
                                                        e is UnauthorizedAccessException ||
                                                        e is ArgumentException ||
                                                        e is ArgumentNullException ||
                                                        e is NotSupportedException)
            {
                clearSuccess = false;
                _logger.Error($"Failed to delete files in {tempDirectory}: {e.Message}");
            }

            return clearSuccess;
        }

        /// <summary>
        /// Reads the loose files in archiveDirectory and writes the combined header and data back
        /// into that same directory. It returns false without writing anything when farmInfo.bin
        /// can't be read, because ConvertFilesToArchiveObject then returns null.
        /// </summary>
        public bool ConvertFilesToArchiveFiles(string archiveDirectory, long cartGuid, ArchiveResult archiveResult)
        {
            var success = false;
            var archive = ConvertFilesToArchiveObject(archiveDirectory, cartGuid, archiveResult);
            if(archive != null)
            {
                success = WriteArchiveToFile(archive, archiveDirectory,"season_data.bin","season_header.bin");
            }

            return success;
        }

        /// <summary>
        /// The result is true only when the copy finishes without one of the listed exceptions; any
        /// other exception reaches the caller.
        /// </summary>
        public async Task<bool> CopyLocalArchiveDataToTempFolder()
        {
            var copySuccess = false;

            try
            {
                await _masterDataFileIO.CopyMasterArchiveDataToArchiveTemp();
                copySuccess = true;
            }
            catch(Exception e) when (e is IOException ||
                                     e is UnauthorizedAccessException ||
                                     e is ArgumentException ||
                                     e is ArgumentNullException ||
                                     e is NotSupportedException)
            {
                _logger.Error($"Failed to copy local archive data to temp folder: {e.Message}");
            }

            return copySuccess;
        }

        public Archive ConvertFilesToArchiveObject(string archiveDirectory, long cartGuid, ArchiveResult archiveResult)
        {
            Archive archive = null;
            // Read with the CRC check on. When this comes back null, the unload and transfer files
            // are still read, but the method returns null.
            var farmInfo = DeserializeFromFile<FarmInfo>(archiveDirectory, "farmInfo.bin");

            // The StartsWith test is a quick prefix filter, so the regex runs only on names that
            // already begin with "unloads".
            var unloadFiles = _localFileIO.GetFolderContents(archiveDirectory)
                                         .Where(f => f.Name.StartsWith("unloads") && Regex.IsMatch(f.Name, UnloadsRegex))
                                         .ToList();

            var unloads = new List<Load>();
            foreach (var archiveFile in unloadFiles)
            {
                // Every matching file adds its whole list, in directory-listing order. A file that
                // can't be read adds nothing and does not stop the loop.
                unloads.AddRange(DeserializeFromFile<List<Load>>(archiveDirectory, archiveFile.Name)??new List<Load>());
            }

            var transfers = DeserializeFromFile<List<BinTransfer>>(archiveDirectory, "transfers.bin") ??
                            new List<BinTransfer>();

            // Each item gets its own DateTime.UtcNow call, so the timestamps within one archive
            // can differ slightly.
            if (unloads.Any())
            {
                unloads.ForEach(u =>
                {
                    u.LastModifiedDate = DateTime.UtcNow;
                });
            }

            if (transfers.Any())
            {
                transfers.ForEach(t =>
                {
                    t.LastModifiedDate = DateTime.UtcNow;
                });
            }

            if (farmInfo != null)
            {
                // The header is always marked Closed, and it takes its close time and name from
                // archiveResult rather than from the files.
                archive = new Archive
                {
                    Data = new ArchiveData
                    {
                        BinTransfers = new ObservableCollection<BinTransfer>(transfers),
                        Unloads = new ObservableCollection<Load>(unloads),
                        FarmInfo = farmInfo
                    },
                    Header = new ArchiveHeader
                    {
                        CartGuid = cartGuid,
                        CloseDateTimeUtc = archiveResult.CloseDateTimeUtc,
                        Status = ArchiveStatus.Closed,
                        Name = archiveResult.Name
                    }
                };
            }

            return archive;
        }

        public bool DeleteDirectory(string directory)
        {
            var success = false;
            try
            {
                // The true argument makes the delete recursive, so files and subfolders go with
                // the directory.
                _localFileIO.DeleteDirectory(directory, true);
                success = true;
            }
            catch(Exception e) when (e is IOException ||
                                     e is UnauthorizedAccessException ||
                                     e is ArgumentException ||
                                     e is ArgumentNullException ||
                                     e is NotSupportedException)
            {
                _logger.Error($"Failed to delete archiveDirectory {directory}: {e.Message}");
            }

            return success;
        }

        /// <summary>
        /// Pulls farm info, then transfers, then unloads, and each step runs only if the one before
        /// it succeeded. pullFileResult keeps the first failing result, so the log names the file
        /// that broke the chain.
        /// </summary>
        public async Task<bool> DownloadActiveDataDataFromController()
        {
            var pullFileResult = await _masterDataFileIO.PullFarmInfoFromController();

            if(pullFileResult.ResultCode == ControllerFileOperationResult.Success)
            {
                pullFileResult = await _masterDataFileIO.PullTransfersFromController();
            }

            if(pullFileResult.ResultCode == ControllerFileOperationResult.Success)
            {
                var results = await _masterDataFileIO.PullUnloadsFromController();

                // The unload pull gives one result per entry. The first failing entry replaces the
                // transfer result; if every entry succeeds, or there are none, the transfer
                // result's Success stands.
                if(results.Any(r=>r.Value.ResultCode != ControllerFileOperationResult.Success))
                {
                    pullFileResult = results.First(r=>r.Value.ResultCode != ControllerFileOperationResult.Success).Value;
                }
            }

            if(pullFileResult.ResultCode != ControllerFileOperationResult.Success)
            {
                _logger.Error($"Failed to download {pullFileResult.FileName}.  Returned error: {pullFileResult.ResultCode}");
            }

            return pullFileResult.ResultCode == ControllerFileOperationResult.Success;
        }

        public string GetArchivePathWithCloseDate(long cartGuid, DateTime closeDateTime)
        {
            // The "s" format gives a sortable yyyy-MM-ddTHH:mm:ss name, and its colons are why
            // DeserializeFromFile retries with ':' replaced by '_'.
            return Path.Combine(GetPathToCartArchives(cartGuid), closeDateTime.ToString("s"));
        }

        public string GetArchiveTempPath()
        {
            return _localFileIO.GetStorageDirectory(DirectoryType.ArchiveTemp);
        }

        /// <summary>
        /// Expects one subfolder per archive under the cart folder. Headers are read without the
        /// CRC check, and a folder whose header can't be read is skipped. A listed exception while
        /// listing the folders ends the method with whatever was collected so far.
        /// </summary>
        public List<ArchiveHeader> GetArchiveHeadersForCart(long cartGuid)
        {
            var archiveHeaders = new List<ArchiveHeader>();
            try
            {
                var directories = _localFileIO.GetFolderDirectories(GetPathToCartArchives(cartGuid));
                foreach (var directory in directories)
                {
                    var archiveHeader = DeserializeFromFile<ArchiveHeader>(directory.Path, "season_header.bin",false);

                    if(archiveHeader != null)
                    {
                        archiveHeaders.Add(archiveHeader);
                    }
                }
            }
            catch(Exception e) when (e is IOException ||
                                     e is UnauthorizedAccessException ||
                                     e is ArgumentException ||
                                     e is ArgumentNullException ||
                                     e is NotSupportedException)
            {
                _logger.Error($"Failed to retrieve archive headers: {e.Message}");
            }

            return archiveHeaders;
        }

        public bool MoveTempArchiveToCloseDateFolder(long cartGuid, DateTime closeDateTime)
        {
            var success = false;
            var createdFolder = false;
            var closeDateFolder = GetArchivePathWithCloseDate(cartGuid, closeDateTime);

            try
            {
                // An existing close-date folder is never reused, so an archive already closed at
                // the same second is not overwritten; createdFolder stays false and nothing is
                // moved.
                if(_localFileIO.DirectoryExists(closeDateFolder))
                {
                    createdFolder = false;
                    _logger.Error($"Failed to create archiveDirectory {closeDateFolder}.  Directory already exists.");
                }
                else
                {
                    _localFileIO.CreateDirectory(closeDateFolder);
                    createdFolder = true;
                }
            }
            catch(Exception e) when (e is IOException ||
                                     e is UnauthorizedAccessException ||
                                     e is ArgumentException ||
                                     e is ArgumentNullException ||
                                     e is NotSupportedException)
            {
                _logger.Error($"Failed to create archiveDirectory {closeDateFolder} : {e.Message}");
            }

            if(createdFolder)
            {
                // When the move fails, the new folder is deleted recursively. If the header had
                // already moved before the data failed, the header is removed with the folder
                // rather than returned to temp.
                if(MoveArchiveFiles(GetArchiveTempPath(), closeDateFolder))
                {
                    success = true;
                }
                else
                {
                    if(DeleteDirectory(closeDateFolder))
                    {
                        _logger.Debug($"Deleted archiveDirectory {closeDateFolder}");
                    }
                    else
                    {
                        _logger.Error($"Failed to clean up incomplete archive.  Failed to delete archiveDirectory {closeDateFolder}");
                    }

                    success = false;
                }
            }

            return success;
        }

        public bool UpdateArchiveStatus(long cartGuid, DateTime closeDateTime, ArchiveStatus status)
        {
            var success = false;

            // Both the read here and the write below use the same close-date path. SerializeToFile
            // adds no CRC, which is consistent with reading season_header.bin without the CRC
            // check.
            var header = DeserializeFromFile<ArchiveHeader>(GetArchivePathWithCloseDate(cartGuid, closeDateTime), "season_header.bin", false);

            if(header != null)
            {
                header.Status = status;
                // Close time and cart guid are rewritten from the arguments, so the header matches
                // the folder it lives in even if the stored values differed.
                header.CloseDateTimeUtc = closeDateTime;
                header.CartGuid = cartGuid;
                success = SerializeToFile(header, GetArchivePathWithCloseDate(cartGuid, closeDateTime), "season_header.bin");
            }


            return success;
        }

        /// <summary>
        /// The header is written first and the data is written whatever the header result is. The
        /// method returns true only if both writes succeed; after a partial failure, whichever file
        /// did get written stays on disk.
        /// </summary>
        public bool WriteArchiveToFile(Archive archive, string directory, string dataFileName, string headerFileName)
        {
            _logger.Info($"Archive Header: date:{archive.Header.CloseDateTimeUtc.ToUniversalTime()}, status: {archive.Header.Status}");
            var header = SerializeToFile(archive.Header, directory, headerFileName);
            var data = SerializeToFile(archive.Data, directory, dataFileName);

            return (header && data);
        }

        /// <summary>
        /// Returns null (default) when both read attempts fail. The file is copied into memory
        /// first so that the CRC check and the deserializer can each rewind the same bytes.
        /// </summary>
        private T? DeserializeFromFile<T>(string directory, string fileName, bool checkCrc = true) where T : class
        {
            var deserializedObject = default(T);
            var file = Path.Combine(directory, fileName);

            try
            {
                using(var ms = new MemoryStream())
                {
                    using(var stream = _localFileIO.OpenFileForReading(file))
                    {
                        if(stream.CanRead)
                        {
                            stream.CopyTo(ms);
                        }

                        // CopyTo leaves the memory stream at its end, so it has to be rewound
                        // before the CRC check or deserialization can see any data.
                        ms.Position = 0;

                        // The CRC is stripped only when checkCrc is set and the check passes. In
                        // every other case the whole buffer, prepended bytes included, is handed
                        // to the deserializer unchanged.
                        if(checkCrc && _crcFileService.CheckCrc(ms, CrcPosition.Prepend))
                        {
                            deserializedObject = _serializer.Deserialize<T>(_crcFileService.RemoveCrc(ms, CrcPosition.Prepend));
                        }
                        else
                        {
                            deserializedObject = _serializer.Deserialize<T>(ms);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the first attempt, including a missing file or bad data,
                // leads to a retry with every ':' in the full path replaced by '_'.
                try
                {
                    file = file.Replace(":", "_");
                    using (var ms = new MemoryStream())
                    {
                        using (var stream = _localFileIO.OpenFileForReading(file))
                        {
                            if (stream.CanRead)
                            {
                                stream.CopyTo(ms);
                            }


                            ms.Position = 0;

                            // Unlike the first attempt, the retry checks for a CRC whatever
                            // checkCrc says.
                            if (_crcFileService.CheckCrc(ms, CrcPosition.Prepend))
                            {
                                deserializedObject =
                                    _serializer.Deserialize<T>(_crcFileService.RemoveCrc(ms, CrcPosition.Prepend));
                            }
                            else
                            {
                                deserializedObject = _serializer.Deserialize<T>(ms);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Only a failure of the retry is logged, and the message shows the altered
                    // path.
                    _logger.Error($"Error deserializing the {file} File : {e.Message}");
                }
            }
            return deserializedObject;
        }

        private string GetPathToCartArchives(long cartGuid)
        {
            // Gives Archives/<cartGuid>, with the cart guid as a plain decimal number; each
            // archive is a subfolder under this path.
            return Path.Combine(_localFileIO.GetStorageDirectory(DirectoryType.Archives), cartGuid.ToString());
        }

        private bool MoveArchiveFiles(string sourceDirectory, string destinationDirectory)
        {
            var movedFiles = false;
            try
            {
                // The header moves before the data, so a failure on the second move leaves the
                // header already in the destination.
                _localFileIO.MoveFile(Path.Combine(sourceDirectory, "season_header.bin"),
                                      Path.Combine(destinationDirectory, "season_header.bin"));
                _localFileIO.MoveFile(Path.Combine(sourceDirectory, "season_data.bin"),
                                     Path.Combine(destinationDirectory, "season_data.bin"));
                movedFiles = true;
            }
            catch(Exception e) when (e is IOException ||
                                     e is UnauthorizedAccessException ||
                                     e is ArgumentException ||
                                     e is ArgumentNullException ||
                                     e is NotSupportedException)
            {
                _logger.Error($"Failed to move archive data from {sourceDirectory} to {destinationDirectory}: {e.Message}");
            }

            return movedFiles;
        }

        /// <summary>
        /// Uses CreateFile on the target path and writes the serializer output with no CRC added.
        /// It returns true only after the stream has been disposed without error; protobuf errors
        /// are caught alongside the I/O ones.
        /// </summary>
        private bool SerializeToFile<T>(T data, string directory, string fileName)
        {
            var success = false;
            var file = Path.Combine(directory, fileName);

            try
            {
                using(Stream outputStream = _localFileIO.CreateFile(file))
                {
                    _serializer.Serialize(outputStream, data);
                }
                success = true;
            }
            catch(Exception e) when (e is ProtoBuf.ProtoException ||
                                     e is IOException ||
                                     e is UnauthorizedAccessException ||
                                     e is ArgumentException ||
                                     e is ArgumentNullException ||
                                     e is NotSupportedException)
            {
                _logger.Error($"Serialization failed to create file to {file}: {e.Message}");
            }

            return success;
        }

        /// <summary>
        /// Returns null if season_data.bin cannot be read. Missing collections are replaced with
        /// empty ones. Farm object parent links, unload names and transfer references are rebuilt
        /// after loading. Also returns null if FarmInfo is missing.
        /// </summary>
        public ArchiveData? LoadArchiveData(long cartGuid, DateTime closeDateTimeUtc)
        {
            var archiveData = DeserializeFromFile<ArchiveData>(GetArchivePathWithCloseDate(cartGuid, closeDateTimeUtc), "season_data.bin", false);

            if (archiveData == null || archiveData.FarmInfo == null)
            {
                return null;
            }

            archiveData.BinTransfers = archiveData.BinTransfers ?? new ObservableCollection<BinTransfer>();
            archiveData.Unloads = archiveData.Unloads ?? new ObservableCollection<Load>();

            // Runs on the freshly deserialized FarmInfo before the unloads are named and the
            // transfers are pointed at it, since both of those steps read this FarmInfo.
            archiveData.FarmInfo.UpdateParentReferences(_logger);
            _unloadNameUpdaterService.AddNamesToUnloads(archiveData.Unloads, archiveData.FarmInfo);
            foreach (var transfer in archiveData.BinTransfers)
            {
                transfer.UpdateFarmObjectReferences(archiveData.FarmInfo);
            }

            return archiveData;
        }
    }
}
