/*
 * Manages the master-data files of a selected local folder and moves them to and from a
 * controller. Local reads and writes hold one semaphore per file type, and a save writes a
 * temporary file first and then copies it over the real file. Whether files carry a CRC depends on
 * whether use.crc is present, and that answer is cached in a static flag. Controller transfers go
 * to the controller file service with the configured retries, and some pushes then raise a CRC
 * flag so the controller checks the new file. Restore points copy the folder into timestamped
 * subfolders, and a restore pushes them back in a fixed order of stages.
 */
using System.Collections;
using System.Text.RegularExpressions;
using Common.Logging;
using Common.Tools;

using TormeVan.Common.Coordinator;
using TormeVan.Common.Enums;

using TormeVan.Common.SavedProperties;
using TormeVan.Core.DataModels;
using TormeVan.Core.FileIO;
using TormeVan.Parameters.ControllerFileCrc;
using TormeVan.Parameters.MasterdataFileCrc;
using RenviRio.FileOperations;

namespace TormeVan.Core.Master;

public class MasterDataFileIO : IMasterDataFileIO, IDataFileIO
{
    /// <summary>
    /// Both arrays are read at the same position. PullConfigFileFromController casts the block to
    /// an int and uses it in both, so entry 1 of this list is saved locally under entry 1 of the
    /// restore list. The two arrays must keep the same length and order.
    /// </summary>
    private static readonly string[] ConfigFileNames = ["config.hours", "config.parameters", "config.active", "config.zeroes", "config.cart"];
    public static readonly string[] RestoreConfigFileNames = ["restore.hours", "restore.parameters", "restore.active", "restore.zeroes", "restore.cart"];
    /// <summary>
    /// Caps how many uef files a restore pushes back. PushUefFilesToController takes the names that
    /// sort last as strings, so with six local uef files only five are sent.
    /// </summary>
    private const int MaxUefFilesToRestore = 5;
    public const string ActiveFarmFileName = "activeFarm.bin";
    public const string FarmInfoFileName = "farmInfo.bin";
    public const string PendingOperationsFileName = "pendingOperations.bin";
    /// <summary>
    /// Format for numbered unload files. The index is zero-padded to three digits, so index 7 gives
    /// unloads007.bin. Several filters use the text before the brace, "unloads", as a name prefix.
    /// </summary>
    public const string UnloadsFileName = "unloads{0:000}.bin";
    public const string TransfersFileName = "transfers.bin";
    public const string LegacyUnloadsFileName = "unloads.bin";
    public const string UseCrcFileName = "use.crc";
    public const string ResendUnloadsTxtFileName = "resend_unloads.txt";
    public const string UnloadEventFileNamePrefix = "uef";
    /// <summary>
    /// The dots in these patterns are not escaped, so each matches any single character. \b anchors
    /// the prefix at a word boundary, so uef_12.dl matches.
    /// </summary>
    private const string UEFRegex = @"\b(uef_)(\d+)(.dl)";
    public const string UnloadsRegex = @"\b(unloads)(\d+)(.bin)";
    private const string DebugLogRegex = @"\b(debug_)(\d+)(.log)";
    private const string UnloadLogRegex = @"\b(unload_)(\d+)(.dl)";
    private const string WeightLogRegex = @"\b(weight_)(\d+)(.dl)";
    private const string AugerLogRegex = @"\b(auger_)(\d+)(.dl)";
    private const string DriveLogRegex = @"\b(drive_)(\d+)(.dl)";
    private const string GenericLogRegex = @"\b(generic_)(\d+)(.dl)";
    /// <summary>
    /// Prefix of the temporary file that SaveDataFile writes before copying over the real one:
    /// farmInfo.bin is first written as tmp_farmInfo.bin.
    /// </summary>
    public const string TemporaryPrefix = "tmp_";

    /// <summary>
    /// The semaphores are static, so every instance of this class shares them and waits on the same
    /// file types. Each semaphore lets one holder in at a time.
    /// </summary>
    private static readonly SemaphoreSlim _masterDataLock = new(1, 1);
    private static readonly SemaphoreSlim _farmInfoLock = new(1, 1);
    /// <summary>
    /// Unload files get one semaphore per index. Index 0 exists from the start and GetFileLock adds
    /// the others on first use. Callers that lock _unloadsLock.Values cover only the indexes
    /// created so far.
    /// </summary>
    private static readonly Dictionary<int, SemaphoreSlim> _unloadsLock = new() { { 0, new SemaphoreSlim(1, 1) } };
    private static readonly SemaphoreSlim _transfersLock = new(1, 1);
    private static readonly SemaphoreSlim _activeInfoLock = new(1, 1);
    private static readonly SemaphoreSlim _pendingOperationsLock = new(1, 1);
    private static readonly SemaphoreSlim _uefLock = new(1, 1);

    private static readonly SemaphoreSlim _debugLogsLock = new(1, 1);
    private static readonly SemaphoreSlim _unloadLogsLock = new(1, 1);
    private static readonly SemaphoreSlim _weightLogsLock = new(1, 1);
    private static readonly SemaphoreSlim _augerLogsLock = new(1, 1);
    private static readonly SemaphoreSlim _driveLogsLock = new(1, 1);
    private static readonly SemaphoreSlim _genericLogsLock = new(1, 1);

    private static readonly SemaphoreSlim _configLock = new(1, 1);
    private static readonly SemaphoreSlim _crcLock = new(1, 1);
    private static readonly SemaphoreSlim _legacyUnloadsLock = new(1, 1);
    private static readonly SemaphoreSlim _resendUnloadLock = new(1, 1);
    /// <summary>
    /// Cached result of finding use.crc locally, or of the last PushUseCrcFileToController. It is
    /// static, so all instances see it. Once it is true, the open and save methods stop checking
    /// the file.
    /// </summary>
    private static bool _useCrC = false;
    /// <summary>
    /// Guards the forwarding of subscriptions for the three controller events below.
    /// </summary>
    private static object _lockObject = new();

    /// <summary>
    /// Raised by SaveDataFile only after a FarmInfo save has been copied into place. It carries the
    /// final and the temporary file names.
    /// </summary>
    public event EventHandler<MasterdataCrcUpdatedEventArgs>? MasterDataCrcUpdated;

    public bool IsCrcFilesCreated
    {
        get => _useCrC;
        private set => _useCrC = value;
    }

    /// <summary>
    /// Subscriptions are passed through to the controller file service, so handlers are attached to
    /// that service's event and raised by it.
    /// </summary>
    public event EventHandler<ControllerFilePulledEventArgs> ControllerFilePulled
    {
        add
        {
            lock (_lockObject)
                _controllerFileIO.ControllerFilePulled += value;
        }
        remove
        {
            lock (_lockObject)
                _controllerFileIO.ControllerFilePulled -= value;
        }
    }

    public event EventHandler<ControllerFilePullingEventArgs> ControllerFilePulling
    {
        add
        {
            lock (_lockObject)
                _controllerFileIO.ControllerFilePulling += value;
        }
        remove
        {
            lock (_lockObject)
                _controllerFileIO.ControllerFilePulling -= value;
        }
    }

    public event EventHandler<ListDirectoryResultEventArgs> ControllerFileListingComplete
    {
        add
        {
            lock (_lockObject)
                _controllerFileIO.ControllerFileListingComplete += value;
        }
        remove
        {
            lock (_lockObject)
                _controllerFileIO.ControllerFileListingComplete -= value;
        }
    }

    /// <summary>
    /// The constructor replaces these defaults with the configured values. Every controller push,
    /// pull and remove uses them as its attempt count and retry delay.
    /// </summary>
    private int FailedFileOperationRetryDelay = 500;
    private int MaxFileOperationRetryAttempts = 3;

    private readonly ILog _logger;
    private IControllerFileIO _controllerFileIO;
    private ILocalFileIO _localFileIO;
    private readonly IMasterDataFolder _masterDataFolder;
    private readonly ICrcFileService _crcFileService;
    private readonly IControllerFileCrcParameter _controllerFileCrcParameter;
    private readonly IVelmezoSavedProperties _velmezoSavedProperties;

    public MasterDataFileIO(
        ILogProvider logprovider,
        IControllerFileIO controllerFileIO,
        ILocalFileIO localFileIO,
        IMasterDataFolder masterDataFolder,
        IAttemptsAndDelayConfiguration attemptsAndDelayConfiguration,
        ICrcFileService crcFileService,
        IControllerFileCrcParameter controllerFileCrcParameter,
        IVelmezoSavedProperties velmezoSavedProperties)
    {
        _logger = logprovider.GetLogger<MasterDataFileIO>();
        _localFileIO = localFileIO;
        _controllerFileIO = controllerFileIO;
        _masterDataFolder = masterDataFolder;
        _crcFileService = crcFileService;
        _controllerFileCrcParameter = controllerFileCrcParameter;
        _velmezoSavedProperties = velmezoSavedProperties;
        FailedFileOperationRetryDelay = attemptsAndDelayConfiguration.FailedFileOperationRetryDelay;
        MaxFileOperationRetryAttempts = attemptsAndDelayConfiguration.MaxFileOperationAttempts;
    }

    /// <summary>
    /// These paths are recomputed on each access, so changing SelectedMasterDataFolder moves every
    /// later file path to the new folder.
    /// </summary>
    private string _masterDataDirectory => _localFileIO.GetStorageDirectory(DirectoryType.MasterData);

    private string _selectedMasterDataDirectory => Path.Combine(_masterDataDirectory, _masterDataFolder.SelectedMasterDataFolder);
    private string _controllerDirectory => _localFileIO.GetStorageDirectory(DirectoryType.Controller);

    /// <summary>
    /// Pulled log files go here: a subfolder of the controller storage directory with the same name
    /// as the selected master-data folder.
    /// </summary>
    private string _selectedControllerDirectory => Path.Combine(_controllerDirectory, _masterDataFolder.SelectedMasterDataFolder);

    /// <summary>
    /// Creates the folder if it is missing and only then selects it, so later path lookups point at
    /// an existing directory. The existence check and the creation each take the master-data lock
    /// separately.
    /// </summary>
    public async Task SetSelectedMasterDataDirectory(string masterDataFolderName)
    {
        if (!await MasterDataDirectoryExists(masterDataFolderName))
        {
            await CreateMasterDataDirectory(masterDataFolderName);
        }
        _masterDataFolder.SelectedMasterDataFolder = masterDataFolderName;
    }

    /// <summary>
    /// A failed push also sets the shared flag back to false. Later opens and saves then check for
    /// use.crc locally again before choosing the CRC path.
    /// </summary>
    public async Task<ControllerFileOperationResultData> PushUseCrcFileToController()
    {
        var results = await CoordinatePushFileToController(MasterDataFile.UseCrc, _selectedMasterDataDirectory);

        IsCrcFilesCreated = results.ResultCode == ControllerFileOperationResult.Success;

        return results;
    }

    /// <summary>
    /// Overrides existing block with file from controller.
    /// </summary>
    public async Task<ControllerFileOperationResultData> PullConfigFileFromController(EepromBlock block)
    {
        // The block's integer value indexes both name arrays, so it must be between 0 and 4. The
        // file is pulled under its config name, stored locally under the matching restore name,
        // and given the Append CRC position used for Config files.
        return await Coordinator.RunTask(GetFileLock(MasterDataFile.Config), () =>
            _controllerFileIO.PullFileFromControllerWithRetries(ConfigFileNames[(int)block], _selectedMasterDataDirectory, MaxFileOperationRetryAttempts,
                FailedFileOperationRetryDelay, RestoreConfigFileNames[(int)block], GetCrcPositionForFileType(MasterDataFile.Config)))!;
    }

    public async Task<List<ControllerFileOperationResultData>> PullMissingUnloadEventLogsFromController()
    {
        var pullResult = new List<ControllerFileOperationResultData>();
        _logger.Info("Checking for Unloads From Controller ... ");

        //Get the controller list of uef logs
        var fullControllerFileList = await _controllerFileIO.GetControllerDirectoryListing();
        // Only uef names are kept from the full controller listing.
        // DetermineControllerFilesToDownload then keeps the names that are missing locally, or
        // whose local copy differs in size or is older.
        var remoteFileList = FilterUEF(ref fullControllerFileList);
        var localFileList = GetLocalUefFiles(_selectedMasterDataDirectory);
        var controllerFiles = DetermineControllerFilesToDownload(remoteFileList, localFileList);

        _logger.Info($"UEF files: Local({localFileList.Count}) Remote({remoteFileList.Count}) To Download({controllerFiles.Count})");

        // The first test follows from the second, since the download list is a subset of the
        // remote list. With nothing to download, an empty list is returned and no semaphore is
        // taken.
        if (remoteFileList.Count > 0 && controllerFiles.Count > 0)
        {
            pullResult.AddRange(
                await CoordinatePullFilesFromController(
                    MasterDataFile.uef,
                    _selectedMasterDataDirectory,
                    controllerFiles.Select(f => f.Name).ToList()));
        }

        return pullResult;
    }

    /// <summary>
    /// Debug logs are written to the controller-side subfolder, not to the master-data folder.
    /// fileInfoList is the caller's record of logs already downloaded. A null list makes the filter
    /// return nothing, so nothing is pulled.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> PullDebugLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken)
    {
        List<ControllerFileOperationResultData> pullResult = new();
        _logger.Info("Checking for debug Log files From Controller ... ");

        //Get the controller list of debug logs
        IList<ControllerFileInformation>? fullControllerFileList = await _controllerFileIO.GetControllerDirectoryListing();
        // A controller log is chosen when it has no record, when its copy is at least as new as
        // the record, or when the record says it was not downloaded.
        List<string>? controllerFiles = GetOutdatedDebugLogs(fullControllerFileList, fileInfoList);

        _logger.Info($"Controller debug Log files: To Download({string.Join(",", controllerFiles)}");

        if (controllerFiles.Count > 0)
        {
            // The batch pull can return null, which is replaced by an empty list so AddRange
            // always gets a sequence.
            pullResult.AddRange(
                await CoordinatePullFilesFromController(
                    MasterDataFile.DebugLog,
                    _selectedControllerDirectory,
                    controllerFiles,
                    cancellationToken) ?? new List<ControllerFileOperationResultData>());
        }
        return pullResult;
    }

    /// <summary>
    /// Same flow as the debug-log pull, but filtered by the unload_ pattern and holding the
    /// unload-log semaphore, so it does not wait on the other log types' semaphores.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> PullUnloadLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken)
    {
        List<ControllerFileOperationResultData> pullResult = new();
        _logger.Info("Checking for unload Log files From Controller ... ");

        //Get the controller list of unload logs
        IList<ControllerFileInformation>? fullControllerFileList = await _controllerFileIO.GetControllerDirectoryListing();
        List<string>? controllerFiles = GetOutdatedUnloadLogs(fullControllerFileList, fileInfoList);

        _logger.Info($"Controller unload Log files: To Download({string.Join(",", controllerFiles)})");

        if (controllerFiles.Count > 0)
        {
            pullResult.AddRange(
                await CoordinatePullFilesFromController(
                    MasterDataFile.UnloadLog,
                    _selectedControllerDirectory,
                    controllerFiles,
                    cancellationToken) ?? new List<ControllerFileOperationResultData>());
        }

        return pullResult;
    }

    /// <summary>
    /// Same flow, filtered by the weight_ pattern and holding the weight-log semaphore.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> PullWeightLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken)
    {
        List<ControllerFileOperationResultData> pullResult = new();
        _logger.Info("Checking for weight Log files From Controller ... ");

        //Get the controller list of weight logs
        IList<ControllerFileInformation>? fullControllerFileList = await _controllerFileIO.GetControllerDirectoryListing();
        List<string>? controllerFiles = GetOutdatedWeightLogs(fullControllerFileList, fileInfoList);

        _logger.Info($"Controller weight Log files: To Download({string.Join(",", controllerFiles)})");

        if (controllerFiles.Count > 0)
        {
            pullResult.AddRange(
                await CoordinatePullFilesFromController(
                    MasterDataFile.WeightLog,
                    _selectedControllerDirectory,
                    controllerFiles,
                    cancellationToken) ?? new List<ControllerFileOperationResultData>());
        }
        return pullResult;
    }

    /// <summary>
    /// Same flow, filtered by the auger_ pattern and holding the auger-log semaphore.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> PullAugerLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken)
    {
        List<ControllerFileOperationResultData> pullResult = new();
        _logger.Info("Checking for auger Log files From Controller ... ");

        //Get the controller list of auger logs
        IList<ControllerFileInformation>? fullControllerFileList = await _controllerFileIO.GetControllerDirectoryListing();
        List<string>? controllerFiles = GetOutdatedAugerLogs(fullControllerFileList, fileInfoList);

        _logger.Info($"Controller auger Log files: To Download({string.Join(",", controllerFiles)})");

        if (controllerFiles.Count > 0)
        {
            pullResult.AddRange(
                await CoordinatePullFilesFromController(
                    MasterDataFile.AugerLog,
                    _selectedControllerDirectory,
                    controllerFiles,
                    cancellationToken) ?? new List<ControllerFileOperationResultData>());
        }
        return pullResult;
    }

    /// <summary>
    /// Same flow, filtered by the drive_ pattern and holding the drive-log semaphore.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> PullDriveLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken)
    {
        List<ControllerFileOperationResultData> pullResult = new();
        _logger.Info("Checking for drive Log files From Controller ... ");

        //Get the controller list of drive logs
        IList<ControllerFileInformation>? fullControllerFileList = await _controllerFileIO.GetControllerDirectoryListing();
        List<string>? controllerFiles = GetOutdatedDriveLogs(fullControllerFileList, fileInfoList);

        _logger.Info($"Controller drive Log files: To Download({string.Join(",", controllerFiles)})");

        if (controllerFiles.Count > 0)
        {
            pullResult.AddRange(
                await CoordinatePullFilesFromController(
                    MasterDataFile.DriveLog,
                    _selectedControllerDirectory,
                    controllerFiles,
                    cancellationToken) ?? new List<ControllerFileOperationResultData>());
        }
        return pullResult;
    }

    /// <summary>
    /// Same flow, filtered by the generic_ pattern and holding the generic-log semaphore.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> PullGenericLogsFromController(IEnumerable<ControllerFileInfo> fileInfoList, CancellationToken cancellationToken)
    {
        List<ControllerFileOperationResultData> pullResult = new();
        _logger.Info("Checking for generic Log files From Controller ... ");

        //Get the controller list of generic logs
        IList<ControllerFileInformation>? fullControllerFileList = await _controllerFileIO.GetControllerDirectoryListing();
        List<string>? controllerFiles = GetOutdatedGenericLogs(fullControllerFileList, fileInfoList);

        _logger.Info($"Controller generic Log files: To Download({string.Join(",", controllerFiles)})");

        if (controllerFiles.Count > 0)
        {
            pullResult.AddRange(
                await CoordinatePullFilesFromController(
                    MasterDataFile.GenericLog,
                    _selectedControllerDirectory,
                    controllerFiles,
                    cancellationToken) ?? new List<ControllerFileOperationResultData>());
        }
        return pullResult;
    }

    /// <summary>
    /// Removes every uef file the controller lists, including ones never pulled, while holding the
    /// uef semaphore.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> RemoveUefFilesFromController()
    {
        var fullControllerFileList = await _controllerFileIO.GetControllerDirectoryListing();
        var filteredFileList = FilterUEF(ref fullControllerFileList);
        return await CoordinateRemoveFilesFromController(MasterDataFile.uef, filteredFileList.Select(f => f.Name).ToList());
    }

    /// <summary>
    /// Removes every numbered unloads file the controller lists, as one batch under the index-0
    /// unload semaphore.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> RemoveUnloadsFilesFromController()
    {
        var fullControllerFileList = await _controllerFileIO.GetControllerDirectoryListing();
        var filteredFileList = FilterUnloads(ref fullControllerFileList);
        return await CoordinateRemoveFilesFromController(MasterDataFile.Unload, filteredFileList.Select(f => f.Name).ToList());
    }

    /// <summary>
    /// Removes only unloads.bin, while holding the uef semaphore. If the service returns an empty
    /// list, the method returns null.
    /// </summary>
    public async Task<ControllerFileOperationResultData> RemoveLegacyUnloadFileFromController()
    {
        var removeResult = await CoordinateRemoveFilesFromController(MasterDataFile.uef, new List<string>
        {
            GetFileName(MasterDataFile.LegacyUnloadBackup)
        });
        return removeResult.FirstOrDefault()!;
    }

    /// <summary>
    /// Example: a remote uef_3.dl of 120 bytes with a local copy of 100 bytes is downloaded. With
    /// equal sizes it is downloaded only if the local write time, converted to UTC, is earlier than
    /// the controller timestamp. A name with no local copy is always included.
    /// </summary>
    private List<ControllerFileInformation> DetermineControllerFilesToDownload(List<ControllerFileInformation> remoteUefList, List<FileInformation> localUefList)
    {
        return remoteUefList
            .Where(remote => !localUefList.Exists(local => local.Name == remote.Name)
                        || localUefList.Exists(lf =>
                                lf.Name == remote.Name
                                && (lf.Size != remote.Size || lf.DateTime.ToUniversalTime() < remote.Timestamp)
                                ))
            .ToList();
    }

    /// <summary>
    /// The saved properties map each unloads file name to the controller timestamp recorded when it
    /// was last pulled. A remote file is chosen when its name is absent or its timestamp is newer.
    /// For example, a record of 10:00 against a controller time of 10:05 means it is pulled again;
    /// equal times mean it is skipped.
    /// </summary>
    private List<ControllerFileInformation> DetermineUnloadFilesToDownload(IEnumerable<ControllerFileInformation> remoteUnloadsList)
    {
        var localFileList = _velmezoSavedProperties.SelectedCartControllerFiles;
        return remoteUnloadsList
            .Where(remote =>
                !localFileList.ContainsKey(remote.Name)
                || (localFileList.ContainsKey(remote.Name) && localFileList[remote.Name] < remote.Timestamp))
            .ToList();
    }

    /// <summary>
    /// Log variant of the comparison: a local file with the same name is replaced only when it is
    /// smaller than the remote one. Timestamps are not compared.
    /// </summary>
    private List<ControllerFileInformation> DetermineLogFilesToDownload(List<ControllerFileInformation> remoteLogList, List<FileInformation> localLogList)
    {
        var filteredControllerFiles = remoteLogList
            .Where(remote => !localLogList.Exists(local => local.Name == remote.Name)
                        || localLogList.Exists(lf =>
                                lf.Name == remote.Name
                                && lf.Size < remote.Size
                            ))
            .ToList();
        return filteredControllerFiles;
    }

    /// <summary>
    /// Both directory helpers resolve the name against the master-data storage root, not against
    /// the selected folder.
    /// </summary>
    public async Task<bool> MasterDataDirectoryExists(string masterDataFolderName)
    {
        return await Coordinator.RunFunction(GetFileLock(MasterDataFile.MasterData), () =>
            _localFileIO.DirectoryExists(Path.Combine(_masterDataDirectory, masterDataFolderName)), false);
    }

    public async Task CreateMasterDataDirectory(string masterDataFolderName)
    {
        await Coordinator.RunAction(GetFileLock(MasterDataFile.MasterData), () =>
            _localFileIO.CreateDirectory(Path.Combine(_masterDataDirectory, masterDataFolderName)));
    }

    /// <summary>
    /// Index 0 means nothing extra for every type except Unload, where it names unloads000.bin.
    /// </summary>
    public async Task<bool> CheckDataFileExists(MasterDataFile typeToOpen)
    {
        return await CheckDataFileExists(typeToOpen, 0);
    }

    public async Task<bool> CheckDataFileExists(MasterDataFile typeToOpen, int index)
    {
        return await Coordinator.RunFunction(GetFileLock(typeToOpen), () =>
            _localFileIO.FileExists(GetFilePath(typeToOpen, index)), false);
    }

    /// <summary>
    /// The folder listing is first narrowed to names starting with "unloads", so only such names
    /// can be returned for any type. For Unload the pattern needs three digits, and the result is
    /// sorted by name; zero-padding makes this numeric order, so unloads002.bin comes before
    /// unloads010.bin. For other types, the type's file name is used as the pattern.
    /// </summary>
    public List<string> GetFileNamesForMasterDataFileType(MasterDataFile type)
    {
        List<string>? availableIndexFiles = _localFileIO.GetFolderContents(_selectedMasterDataDirectory)
            .Where(information => information.Name.StartsWith(UnloadsFileName.Split('{').First()))
            .Select(f => f.Name)
            .ToList();

        Regex match;

        if (type == MasterDataFile.Unload)
        {
            match = new Regex(@"unloads[0-9][0-9][0-9].(bin)");
        }
        else
        {
            match = new Regex(GetFileName(type));
        }

        return availableIndexFiles.Where(f => match.IsMatch(f)).OrderBy(f => f).ToList();
    }

    /// <summary>
    /// Reads resend_unloads.txt and gets a list of indexes for unloads[].bin.
    /// </summary>
    public List<int> ExtractIndexesFromResendUnloadsTxt()
    {
        List<int> result = new();
        // A missing file is logged and gives an empty list instead of an exception.
        if (!_localFileIO.FileExists(GetFilePath(MasterDataFile.ResendUnloads)))
        {
            _logger.Warn($"Tried to open {GetFileName(MasterDataFile.ResendUnloads)} but it doesn't exist");
            return new List<int>();
        }

        using (var file = _localFileIO.OpenFileForReading(GetFilePath(MasterDataFile.ResendUnloads)))
            using (StreamReader reader = new(file))
            {
                string? line = reader.ReadLine();
                while (line != null)
                {
                    // Each line adds the first run of digits it contains, so a line reading
                    // unloads003.bin gives 3. A line without digits has no match, TryParse fails
                    // and nothing is added. Repeated numbers are kept.
                    if (int.TryParse(Regex.Match(line, @"\d+").Value, out int val))
                    {
                        result.Add(val);
                    }

                    line = reader.ReadLine();
                }
            }

        return result;
    }

    /// <summary>
    /// The overloads without an index use 0.
    /// </summary>
    public async Task<bool> CheckTemporaryDataFileExists(MasterDataFile file) => await CheckTemporaryDataFileExists(file, 0);

    public async Task<bool> CheckTemporaryDataFileExists(MasterDataFile file, int index)
    {
        return await Coordinator.RunFunction(GetFileLock(file), () =>
            _localFileIO.FileExists(GetTemporaryFilePath(file, index)), false);
    }

    public async Task<Stream?> OpenDataFile(MasterDataFile typeToOpen)
    {
        return await OpenDataFile(typeToOpen, 0);
    }

    /// <summary>
    /// use.crc is checked before the type's semaphore is taken, and only while the shared flag is
    /// false. With CRC in use, the file stream goes to RemoveCrc with the CRC expected at the
    /// front, and the file stream is disposed once RemoveCrc returns. The caller then owns the
    /// stream RemoveCrc produced; without CRC, it owns the raw file stream.
    /// </summary>
    public async Task<Stream?> OpenDataFile(MasterDataFile typeToOpen, int index)
    {
        if (!_useCrC)
        {
            _useCrC = await CheckDataFileExists(MasterDataFile.UseCrc); ;
        }

        return await Coordinator.RunFunction(GetFileLock(typeToOpen), () =>
        {
            if (!_useCrC)
            {
                return _localFileIO.OpenFileForReading(GetFilePath(typeToOpen, index));
            }

            using (var fileStream = _localFileIO.OpenFileForReading(GetFilePath(typeToOpen, index)))
            {
                return _crcFileService.RemoveCrc(fileStream, CrcPosition.Prepend);
            }
        }, null);
    }

    /// <summary>
    /// Returns null when the file is missing, could not be opened, or is empty, so callers must
    /// handle null even though T is not declared nullable.
    /// </summary>
    public async Task<T> ReadDataFile<T>(MasterDataFile typeToRead) where T : class
    {
        if (!await CheckDataFileExists(typeToRead))
            return null;
        using var stream = await OpenDataFile(typeToRead);
        return stream == null || stream.Length == 0 ? null : _crcFileService.ReadSerializedData<T>(stream);
    }

    public async Task<Stream?> OpenTemporaryDataFile(MasterDataFile fileType)
    {
        return await OpenTemporaryDataFile(fileType, 0);
    }

    /// <summary>
    /// Works like OpenDataFile but on the temporary file. For types whose temporary name equals the
    /// real name, this opens the real file.
    /// </summary>
    public async Task<Stream?> OpenTemporaryDataFile(MasterDataFile fileType, int index)
    {
        if (!_useCrC)
        {
            _useCrC = await CheckDataFileExists(MasterDataFile.UseCrc); ;
        }

        return await Coordinator.RunFunction(GetFileLock(fileType), () =>
        {
            string fileName = GetTemporaryFilePath(fileType, index);
            if (!_useCrC)
            {
                return _localFileIO.OpenFileForReading(fileName);
            }

            using (var fileStream = _localFileIO.OpenFileForReading(fileName))
            {
                _logger.Debug($"Opening file {fileName} and validating CRC");
                return _crcFileService.RemoveCrc(fileStream, CrcPosition.Prepend);
            }
        }, null);
    }

    public async Task SaveDataFile<T>(MasterDataFile typeToSave, T dataInstance)
    {
        await SaveDataFile<T>(typeToSave, dataInstance, 0);
    }

    /// <summary>
    /// A save runs these steps under the type's semaphore: delete any leftover temporary file,
    /// serialize into a new temporary file, copy it over the real file, then delete the temporary
    /// file. If the process stops after the temporary file is written, the real file is untouched,
    /// and the next save discards the leftover.
    /// </summary>
    public async Task SaveDataFile<T>(MasterDataFile typeToSave, T dataInstance, int index)
    {
        if (!_useCrC)
        {
            _useCrC = await CheckDataFileExists(MasterDataFile.UseCrc); ;
        }

        await Coordinator.RunAction(GetFileLock(typeToSave), () =>
        {
            string temp = GetTemporaryFilePath(typeToSave, index);
            // Removes a temporary file left by an earlier save that did not finish.
            if (_localFileIO.FileExists(temp))
            {
                string filePath = GetFilePath(typeToSave);
                _localFileIO.DeleteFile(temp);
                _logger.Warn($"Found existing Temporary File for {filePath} while trying to save. Deleting.");
            }

            var fileName = GetFileName(typeToSave, index);
            var tempFileName = GetTemporaryFileName(typeToSave, index);
            // The shared flag picks the write routine: when use.crc is not known, AppendCrc writes
            // the data; otherwise WriteSerializedData does.
            if (!_useCrC)
            {
                using (var fileStream = _localFileIO.OpenNewFileForWriting(temp))
                {
                    _crcFileService.AppendCrc(dataInstance, fileStream);
                }
            }
            else
            {
                using (var fileStream = _localFileIO.OpenNewFileForWriting(temp))
                {
                    _crcFileService.WriteSerializedData(dataInstance, fileStream);
                    _logger.Debug($"Finished saving tempfile {tempFileName}");
                }
            }


            // A type whose temporary file is the real one (use.crc, ...) is written in place.
            if (temp == GetFilePath(typeToSave, index))
                return;

            using (var destinationStream = _localFileIO.OpenFileForWriting(GetFilePath(typeToSave, index)))
            {
                using (var tempStream = _localFileIO.OpenFileForReading(temp))
                {
                    _logger.Debug($"copying Temp File {temp} to {GetFilePath(typeToSave, index)}");

                    tempStream.CopyTo(destinationStream);
                    _logger.Debug($"finished copying Temp File {temp} to {GetFilePath(typeToSave, index)}");
                    // The destination may already hold a longer, older file. Setting its length to
                    // the temporary file's length cuts off any bytes left after the copied data.
                    destinationStream.SetLength(tempStream.Length);
                }

                // The temporary file is deleted only after the copy. If copying throws, the file
                // stays behind, and the next save deletes it first.
                _localFileIO.DeleteFile(temp);

                // Only FarmInfo saves raise the CRC-updated event; saves of other types raise
                // nothing.
                if (typeToSave == MasterDataFile.FarmInfo)
                    MasterDataCrcUpdated?.Invoke(this, new MasterdataCrcUpdatedEventArgs(fileName, tempFileName));
            }
        });
    }

    public void BackupDataFile(MasterDataFile typeToBackup)
    {
        BackupDataFile(typeToBackup, 0);
    }

    /// <summary>
    /// Copies the file to the same path plus .bck, so Unload index 4 gives unloads004.bin.bck. An
    /// existing backup is never overwritten: the method logs a warning and keeps the older copy.
    /// Other types are only logged as errors. No semaphore is taken.
    /// </summary>
    public void BackupDataFile(MasterDataFile typeToBackup, int index)
    {
        switch (typeToBackup)
        {
            case MasterDataFile.ActiveInfo:
            case MasterDataFile.FarmInfo:
            case MasterDataFile.Unload:
            case MasterDataFile.LegacyUnloadBackup:
            case MasterDataFile.Transfers:
                string filePath = GetFilePath(typeToBackup, index);
                string backupPath = GetBackupFilePath(typeToBackup, index);

                if (_localFileIO.FileExists(backupPath))
                {
                    _logger.Warn($"Backup for {typeToBackup} already exists");
                    return;
                }

                _localFileIO.CopyFile(filePath, backupPath);
                break;
            default:
                _logger.Error($"Invalid MasterDataFileType {typeToBackup}");
                break;
        }
    }

    public void RestoreBackupDataFile(MasterDataFile typeToRestore)
    {
        RestoreBackupDataFile(typeToRestore, 0);
    }

    /// <summary>
    /// The current file is deleted before the backup is copied over it. The backup itself stays, so
    /// it can be restored again. A missing backup leaves the current file in place.
    /// </summary>
    public void RestoreBackupDataFile(MasterDataFile typeToRestore, int index)
    {
        switch (typeToRestore)
        {
            case MasterDataFile.ActiveInfo:
            case MasterDataFile.FarmInfo:
            case MasterDataFile.Unload:
            case MasterDataFile.LegacyUnloadBackup:
            case MasterDataFile.Transfers:
                string backupPath = GetBackupFilePath(typeToRestore, index);
                string filePath = GetFilePath(typeToRestore, index);

                if (!_localFileIO.FileExists(backupPath))
                {
                    _logger.Error($"The requested backup {typeToRestore} does not exist");
                    return;
                }

                if (_localFileIO.FileExists(filePath))
                {
                    _localFileIO.DeleteFile(filePath);
                }

                _localFileIO.CopyFile(backupPath, filePath);
                break;
            default:
                _logger.Error($"Invalid MasterDataFileType {typeToRestore}");
                break;
        }
    }

    /// <summary>
    /// Reads the whole file into memory and extracts the CRC stored at the front. It uses index 0,
    /// so for Unload it reads unloads000.bin.
    /// </summary>
    public async Task<uint> LoadCrcChecksumForMasterDataFile(MasterDataFile type)
    {
        using var file = _localFileIO.OpenFileForReading(GetFilePath(type));

        using MemoryStream mem = new MemoryStream();
        await file.CopyToAsync(mem);

        return _crcFileService.ExtractCrc(mem, CrcPosition.Prepend);
    }

    /// <summary>
    /// Only these types map to files in the selected folder. Config, uef, the log types and
    /// MasterData throw NotSupportedException.
    /// </summary>
    private string GetFilePath(MasterDataFile typeToOpen, int index = 0)
    {
        switch (typeToOpen)
        {
            case MasterDataFile.FarmInfo:
            case MasterDataFile.Transfers:
            case MasterDataFile.ActiveInfo:
            case MasterDataFile.Unload:
            case MasterDataFile.PendingOperations:
            case MasterDataFile.UseCrc:
            case MasterDataFile.LegacyUnloadBackup:
            case MasterDataFile.ResendUnloads:
                return Path.Combine(_selectedMasterDataDirectory, GetFileName(typeToOpen, index));
            default:
                throw new NotSupportedException($"File Path for {nameof(MasterDataFile)} {typeToOpen} not supported");
        }
    }

    /// <summary>
    /// Example: transfers.bin becomes transfers.bin.bck in the same folder.
    /// </summary>
    private string GetBackupFilePath(MasterDataFile typeToOpen, int index = 0) => GetFilePath(typeToOpen, index) + ".bck";

    private string GetTemporaryFilePath(MasterDataFile file, int index = 0)
    {
        string name = GetTemporaryFileName(file, index);
        return Path.Combine(_selectedMasterDataDirectory, name);
    }

    private string GetFileName(MasterDataFile fileType, int index = 0)
    {
        switch (fileType)
        {
            case MasterDataFile.FarmInfo:
                return FarmInfoFileName;
            case MasterDataFile.Unload:
                return string.Format(UnloadsFileName, index);
            case MasterDataFile.Transfers:
                return TransfersFileName;
            case MasterDataFile.ActiveInfo:
                return ActiveFarmFileName;
            case MasterDataFile.PendingOperations:
                return PendingOperationsFileName;
            case MasterDataFile.UseCrc:
                return UseCrcFileName;
            case MasterDataFile.LegacyUnloadBackup:
                return LegacyUnloadsFileName;
            case MasterDataFile.ResendUnloads:
                return ResendUnloadsTxtFileName;
            default:
                throw new NotSupportedException($"File Name for {nameof(MasterDataFile)} {fileType} not supported");
        }
    }

    /// <summary>
    /// The prefixed types get a separate tmp_ file. use.crc, the legacy unloads file and
    /// resend_unloads.txt return their real name, so SaveDataFile writes them in place.
    /// </summary>
    private string GetTemporaryFileName(MasterDataFile fileType, int index = 0)
    {
        string? baseFileName = GetFileName(fileType, index);
        switch (fileType)
        {
            case MasterDataFile.FarmInfo:
            case MasterDataFile.Unload:
            case MasterDataFile.Transfers:
            case MasterDataFile.ActiveInfo:
            case MasterDataFile.PendingOperations:
                return TemporaryPrefix + baseFileName;
            case MasterDataFile.UseCrc:
            case MasterDataFile.LegacyUnloadBackup:
            case MasterDataFile.ResendUnloads:
                return baseFileName;
            default:
                throw new NotSupportedException($"Temporary File Name for {nameof(MasterDataFile)} {fileType} not supported");
        }
    }

    /// <summary>
    /// Each file type maps to one static semaphore, and an unknown type throws ArgumentException.
    /// Unload indexes get separate semaphores, so saves of unloads003.bin and unloads004.bin do not
    /// wait on each other.
    /// </summary>
    private SemaphoreSlim GetFileLock(MasterDataFile toOpen, int index = 0)
    {
        switch (toOpen)
        {
            case MasterDataFile.MasterData:
                return _masterDataLock;
            case MasterDataFile.FarmInfo:
                return _farmInfoLock;
            case MasterDataFile.Unload:
                // A new index gets its semaphore here on first request. Entries are never removed,
                // so it is kept from then on.
                if (!_unloadsLock.ContainsKey(index))
                {
                    _unloadsLock[index] = new SemaphoreSlim(1, 1);
                }
                return _unloadsLock[index];
            case MasterDataFile.Transfers:
                return _transfersLock;
            case MasterDataFile.ActiveInfo:
                return _activeInfoLock;
            case MasterDataFile.PendingOperations:
                return _pendingOperationsLock;
            case MasterDataFile.uef:
                return _uefLock;
            case MasterDataFile.Config:
                return _configLock;
            case MasterDataFile.UseCrc:
                return _crcLock;
            case MasterDataFile.DebugLog:
                return _debugLogsLock;
            case MasterDataFile.UnloadLog:
                return _unloadLogsLock;
            case MasterDataFile.LegacyUnloadBackup:
                return _legacyUnloadsLock;
            case MasterDataFile.WeightLog:
                return _weightLogsLock;
            case MasterDataFile.AugerLog:
                return _augerLogsLock;
            case MasterDataFile.DriveLog:
                return _driveLogsLock;
            case MasterDataFile.GenericLog:
                return _genericLogsLock;
            case MasterDataFile.ResendUnloads:
                return _resendUnloadLock;
            default:
                throw new ArgumentException("invalid MasterDataFile " + toOpen.ToString());
        }
    }

    /// <summary>
    /// The CRC flag is raised only after a successful push, so the controller is asked to check
    /// FarmInfo only when the new file has arrived.
    /// </summary>
    public async Task<ControllerFileOperationResultData> PushFarmInfoToController()
    {
        var results = await CoordinatePushFileToController(MasterDataFile.FarmInfo, _selectedMasterDataDirectory);
        if (results.ResultCode != ControllerFileOperationResult.Success)
        {
            return results;
        }

        _logger.Info($"New MasterDataFile FarmInfo sent to controller. Raising the flag so controller can validate the CRC on it");
        _controllerFileCrcParameter.RaiseFlag(ControllerFileCrcParameterFlags.FileCrc);

        return results;
    }

    /// <summary>
    /// Indexes become names, so [1, 12] gives unloads001.bin and unloads012.bin. They are pushed in
    /// one call under the index-0 unload semaphore, because the lock is looked up without an index.
    /// The flag is raised only when every file succeeded; on any failure the results are returned
    /// without it.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> PushUnloadsToController(List<int> indexesToPush)
    {
        var filesToPush = indexesToPush.Select(i => GetFileName(MasterDataFile.Unload, i)).ToList();

        var results = await CoordinatePushFilesToController(MasterDataFile.Unload, _selectedMasterDataDirectory, filesToPush);
        if (results.Any(r => r.ResultCode != ControllerFileOperationResult.Success))
        {
            return results;
        }

        _logger.Info($"New MasterDataFiles {string.Join(",", filesToPush)} sent to controller. Raising the flag so controller can validate the CRC on it");
        _controllerFileCrcParameter.RaiseFlag(ControllerFileCrcParameterFlags.UnloadFile);

        return results;
    }


    /// <summary>
    /// As with FarmInfo, the transfers flag is raised only after a successful push.
    /// </summary>
    public async Task<ControllerFileOperationResultData> PushTransfersToController()
    {
        var results = await CoordinatePushFileToController(MasterDataFile.Transfers, _selectedMasterDataDirectory);
        if (results.ResultCode != ControllerFileOperationResult.Success)
        {
            return results;
        }

        _controllerFileCrcParameter.RaiseFlag(ControllerFileCrcParameterFlags.TransfersFile);
        _logger.Info($"New MasterDataFile Transfers sent to controller. Raising the flag so controller can validate the CRC on it");

        return results;
    }

    public async Task<ControllerFileOperationResultData> PullFarmInfoFromController()
    {
        return await CoordinatePullFileFromController(MasterDataFile.FarmInfo, _selectedMasterDataDirectory);
    }

    /// <summary>
    /// Each chosen file is pulled under the index-0 unload semaphore. After a success, the
    /// controller timestamp is stored under the file name, and the whole dictionary is assigned
    /// back to the saved property that DetermineUnloadFilesToDownload reads next time. A failed
    /// pull is recorded in the results but leaves the timestamp unchanged, so the file is chosen
    /// again.
    /// </summary>
    public async Task<Dictionary<int, ControllerFileOperationResultData>> PullUnloadsFromController()
    {
        Dictionary<int, ControllerFileOperationResultData>? results = new();

        List<Tuple<int, DateTime>> unloadIndexesToPull = await DetermineUnloadFileIndexesToPull();

        foreach (Tuple<int, DateTime>? index in unloadIndexesToPull)
        {
            var result = await CoordinatePullFileFromController(MasterDataFile.Unload, _selectedMasterDataDirectory, index.Item1);
            if (result.ResultCode == ControllerFileOperationResult.Success)
            {
                var selectedCartControllerFiles = _velmezoSavedProperties.SelectedCartControllerFiles;
                selectedCartControllerFiles[string.Format(UnloadsFileName, index.Item1)] = index.Item2;
                _velmezoSavedProperties.SelectedCartControllerFiles = selectedCartControllerFiles;
            }
            results.Add(index.Item1, result);
        }

        return results;
    }

    public async Task<ControllerFileOperationResultData> PullLegacyUnloadFileFromController()
    {
        return await CoordinatePullFileFromController(MasterDataFile.LegacyUnloadBackup, _selectedMasterDataDirectory);
    }

    public async Task<ControllerFileOperationResultData> PullTransfersFromController()
    {
        return await CoordinatePullFileFromController(MasterDataFile.Transfers, _selectedMasterDataDirectory);
    }

    public async Task<ControllerFileOperationResultData> PullUseCrcFromController()
    {
        return await CoordinatePullFileFromController(MasterDataFile.UseCrc, _selectedMasterDataDirectory);
    }

    public async Task<ControllerFileOperationResultData> PullResendUnloadsTxtFromController()
    {
        return await CoordinatePullFileFromController(MasterDataFile.ResendUnloads, _selectedMasterDataDirectory);
    }

    /// <summary>
    /// Looks only in the selected folder, while holding the uef semaphore.
    /// </summary>
    public async Task<bool> UefFilesExists()
    {
        return await Coordinator.RunFunction(GetFileLock(MasterDataFile.uef), () => _localFileIO.GetFolderContents(_selectedMasterDataDirectory).Exists(f => Regex.IsMatch(f.Name, UEFRegex)), false);
    }

    /// <summary>
    /// Each local uef file is read fully into its own MemoryStream, sized to the file and rewound
    /// to position 0. A zero-length file gets an empty stream and is never opened. The caller owns
    /// the returned streams.
    /// </summary>
    public async Task<List<(FileInformation, MemoryStream)>> GetUnloadDataFromFiles()
    {
        List<(FileInformation fileInfo, MemoryStream memoryStream)> streamList = new List<(FileInformation, MemoryStream)>();
        await RunWithLocks(() =>
        {
            var localFileList = GetLocalUefFiles(_selectedMasterDataDirectory);
            foreach (var file in localFileList)
            {
                var stream = new MemoryStream((int)file.Size);
                if (stream.Capacity > 0)
                {
                    using (var fileStream = _localFileIO.OpenFileForReading(file.Path))
                    {
                        fileStream.CopyTo(stream, stream.Capacity);
                    }
                }

                stream.Position = 0;
                streamList.Add((file, stream));
            }
        }, _uefLock);

        return streamList;
    }

    /// <summary>
    /// Takes the semaphores of the file types copied into restore points, plus every unload index
    /// semaphore created so far, before reading any folder.
    /// </summary>
    public async Task<IList<RestoreData>> GetRestoreDataList()
    {
        List<RestoreData> restoreDataList = new();
        var restoreDataPath = _localFileIO.GetStorageDirectory(DirectoryType.MasterData);

        List<SemaphoreSlim> semaphores = new List<SemaphoreSlim>
        {
            _farmInfoLock, _transfersLock, _activeInfoLock, _pendingOperationsLock,
            _uefLock, _configLock
        };
        semaphores.AddRange(_unloadsLock.Values);
        await RunWithLocks(() =>
        {
            var files = _localFileIO.GetFolderContents(_selectedMasterDataDirectory).ToList();

            // SaveCurrentRestoreData names restore subfolders with a yyyy-MM-dd_HH.mm.ss
            // timestamp, so descending name order puts the newest first. The first entry pairs the
            // newest folder's path with the files now in the selected folder, under the label
            // "Latest Restore Data". Then every restore folder follows with its own files, newest
            // first, so the newest folder appears twice.
            if (_localFileIO.GetFolderDirectories(_selectedMasterDataDirectory).Exists(d => d.Name == _localFileIO.RestoreDataFolderName))
            {
                var restoreDirectories = _localFileIO.GetFolderDirectories(Path.Combine(_selectedMasterDataDirectory, _localFileIO.RestoreDataFolderName))
                    .OrderByDescending(d => d.Name).ToList();

                var restorePoint = new RestoreData(restoreDirectories.First().Path, files, "Latest Restore Data");
                restoreDataList.Add(restorePoint);
                foreach (var restoreDirectory in restoreDirectories)
                {
                    var localFiles = _localFileIO.GetFolderContents(restoreDirectory.Path).ToList();
                    var restoreDataItem = new RestoreData(restoreDirectory.Path, localFiles);
                    restoreDataList.Add(restoreDataItem);
                }
            }
        }, semaphores.ToArray());
        return restoreDataList;
    }

    /// <summary>
    /// Moves unloads.bin to unloads.bin.legacy, first deleting any earlier .legacy file. Any
    /// exception is logged and reported as false instead of being thrown.
    /// </summary>
    public bool RenameLocalLegacyUnloadFile()
    {
        string currentPath = GetFilePath(MasterDataFile.LegacyUnloadBackup);
        string newPath = currentPath + ".legacy";

        try
        {
            if (_localFileIO.FileExists(newPath))
            {
                _logger.Warn($"{newPath} exists. Deleting");
                _localFileIO.DeleteFile(newPath);
            }

            _localFileIO.MoveFile(currentPath, newPath);
        }
        catch (Exception e)
        {
            _logger.Error(e);

            return false;
        }

        return true;
    }

    public async Task<List<Tuple<int, DateTime>>> DetermineUnloadFileIndexesToPull()
    {
        // Keeps controller names that start with "unloads" and also contain a number, so
        // unloads.bin is left out.
        var remoteList = (await _controllerFileIO.GetControllerDirectoryListing()).Where(f => f.Name.StartsWith(UnloadsFileName.Split('{').First()) && Regex.IsMatch(f.Name, UnloadsRegex)).ToList();

        var controllerUnloadFilesToDownload = DetermineUnloadFilesToDownload(remoteList);

        return controllerUnloadFilesToDownload.Select(f =>
        {
            // The index is the first run of digits in the name, so unloads012.bin gives 12. The
            // controller timestamp is passed along so it can be recorded after a successful pull.
            _ = int.TryParse(Regex.Match(f.Name, @"\d+").Value, out int index);

            return new Tuple<int, DateTime>(index, f.Timestamp);
        }).ToList();
    }

    /// <summary>
    /// A restore runs in stages: config files, FarmInfo, unload files, transfers, then uef files.
    /// Each stage runs only if every result so far succeeded, so one failure stops all later
    /// pushes, and the returned list ends with the stage that failed. Within a stage, the CRC flag
    /// is raised right after the push call.
    /// </summary>
    public async Task<List<ControllerFileOperationResultData>> PushRestoreFilesToController(RestoreData selectedRestoreData)
    {
        List<ControllerFileOperationResultData> results = new();

        results.AddRange(await PushConfigFilesToController(selectedRestoreData.RestorePath));

        if (results.All(r => r.ResultCode == ControllerFileOperationResult.Success))
        {
            results.Add(await CoordinatePushFileToController(MasterDataFile.FarmInfo, selectedRestoreData.RestorePath));
            _controllerFileCrcParameter.RaiseFlag(ControllerFileCrcParameterFlags.FileCrc);
        }

        if (results.All(r => r.ResultCode == ControllerFileOperationResult.Success))
        {
            // A restore point that holds the legacy unloads.bin pushes that file instead of the
            // numbered unload files. The unload flag is raised either way, even when no numbered
            // files were found.
            if (_localFileIO.FileExists(Path.Combine(selectedRestoreData.RestorePath, GetFileName(MasterDataFile.LegacyUnloadBackup))))
            {
                results.Add(await CoordinatePushFileToController(MasterDataFile.LegacyUnloadBackup, selectedRestoreData.RestorePath));
            }
            else
            {
                var localRestoreFilesToPush = GetLocalUnloadFiles(selectedRestoreData.RestorePath).Select(f => f.Name).ToList();
                if (localRestoreFilesToPush.Any())
                {
                    _logger.Info($"Restoring {string.Join(",", localRestoreFilesToPush)}");
                    var unloadsResults = await CoordinatePushFilesToController(MasterDataFile.Unload, selectedRestoreData.RestorePath, localRestoreFilesToPush);
                    results.AddRange(unloadsResults);
                }
            }

            _controllerFileCrcParameter.RaiseFlag(ControllerFileCrcParameterFlags.UnloadFile);
        }

        if (results.All(r => r.ResultCode == ControllerFileOperationResult.Success))
        {
            results.Add(await CoordinatePushFileToController(MasterDataFile.Transfers, selectedRestoreData.RestorePath));
            _controllerFileCrcParameter.RaiseFlag(ControllerFileCrcParameterFlags.TransfersFile);
        }

        if (results.All(r => r.ResultCode == ControllerFileOperationResult.Success))
        {
            results.AddRange(await PushUefFilesToController(selectedRestoreData.RestorePath));
        }

        return results;
    }

    /// <summary>
    /// The ref parameters are only read; each call returns a new filtered list.
    /// </summary>
    private List<ControllerFileInformation> FilterUEF(ref IList<ControllerFileInformation> fileList)
    {
        return fileList.Where(f => Regex.IsMatch(f.Name, UEFRegex)).ToList();
    }

    private List<ControllerFileInformation> FilterUnloads(ref IList<ControllerFileInformation> fileList)
    {
        return fileList.Where(f => Regex.IsMatch(f.Name, UnloadsRegex)).ToList();
    }

    public List<string> GetOutdatedDebugLogs(IEnumerable<ControllerFileInformation> fileList, IEnumerable<ControllerFileInfo> fileInfoList)
    {
        return FilterControllerLogsUsingLambda(fileList, fileInfoList, f => Regex.IsMatch(f.Name, DebugLogRegex));
    }

    public List<string> GetOutdatedUnloadLogs(IEnumerable<ControllerFileInformation> fileList, IEnumerable<ControllerFileInfo> fileInfoList)
    {
        return FilterControllerLogsUsingLambda(fileList, fileInfoList, f => Regex.IsMatch(f.Name, UnloadLogRegex));
    }

    public List<string> GetOutdatedWeightLogs(IEnumerable<ControllerFileInformation> fileList, IEnumerable<ControllerFileInfo> fileInfoList)
    {
        return FilterControllerLogsUsingLambda(fileList, fileInfoList, f => Regex.IsMatch(f.Name, WeightLogRegex));
    }

    public List<string> GetOutdatedAugerLogs(IEnumerable<ControllerFileInformation> fileList, IEnumerable<ControllerFileInfo> fileInfoList)
    {
        return FilterControllerLogsUsingLambda(fileList, fileInfoList, f => Regex.IsMatch(f.Name, AugerLogRegex));
    }

    public List<string> GetOutdatedDriveLogs(IEnumerable<ControllerFileInformation> fileList, IEnumerable<ControllerFileInfo> fileInfoList)
    {
        return FilterControllerLogsUsingLambda(fileList, fileInfoList, f => Regex.IsMatch(f.Name, DriveLogRegex));
    }

    public List<string> GetOutdatedGenericLogs(IEnumerable<ControllerFileInformation> fileList, IEnumerable<ControllerFileInfo> fileInfoList)
    {
        return FilterControllerLogsUsingLambda(fileList, fileInfoList, f => Regex.IsMatch(f.Name, GenericLogRegex));
    }

    /// <summary>
    /// Left-joins the controller entries to the caller's records by name. A controller file with no
    /// record gets DateTime.MinValue as its local date, so it is always selected. Controller
    /// timestamps are converted to local time before the comparison, and equal times count as
    /// outdated: a controller time of 09:00 against a record of 09:00 is pulled again. A record
    /// flagged NotDownloaded is selected whatever the dates.
    /// </summary>
    private List<string> FilterControllerLogsUsingLambda(IEnumerable<ControllerFileInformation> fileList, IEnumerable<ControllerFileInfo> fileInfoList, Func<ControllerFileInformation, bool> condition)
    {
        if (fileInfoList == null)
        {
            return new List<string>();
        }

        return fileList
            .GroupJoin(fileInfoList, cf => cf.Name, f => f.FileName, (cf, ff) => new { cf, ff })
            .SelectMany(a => a.ff.DefaultIfEmpty(), (a, f) => new { Controller = a.cf, Local = f })
            .Where(a => condition(a.Controller))
            .Select(i => new { Name = i.Controller.Name, ControllerModifiedDate = i.Controller.Timestamp.ToLocalTime(), LocalModifiedDate = i.Local == null ? DateTime.MinValue : i.Local.LastModifiedDate, i.Local?.NotDownloaded})
            .Where(i => i.ControllerModifiedDate >= i.LocalModifiedDate || i.NotDownloaded == true)
            .Select(i => i.Name)
            .ToList();
    }

    private List<FileInformation> GetLocalUefFiles(string sourcePath)
    {
        return _localFileIO.GetFolderContents(sourcePath).Where(f => Regex.IsMatch(f.Name, UEFRegex)).ToList();
    }

    /// <summary>
    /// Needs both the "unloads" prefix and a number in the name, so unloads.bin is left out.
    /// </summary>
    private List<FileInformation> GetLocalUnloadFiles(string sourcePath)
    {
        return _localFileIO.GetFolderContents(sourcePath).Where(f => f.Name.StartsWith(UnloadsFileName.Split('{').First()) && Regex.IsMatch(f.Name, UnloadsRegex)).ToList();
    }

    private List<FileInformation> GetLocalLogFiles(string sourcePath)
    {
        return _localFileIO.GetFolderContents(sourcePath).Where(f => Regex.IsMatch(f.Name, DebugLogRegex)).ToList();
    }

    /// <summary>
    /// A single-file push uses the index-0 name and semaphore, and passes the same file name for
    /// both of the service's name arguments.
    /// </summary>
    private async Task<ControllerFileOperationResultData> CoordinatePushFileToController(MasterDataFile fileType, string sourcePath)
    {
        var results = await Coordinator.RunTask(GetFileLock(fileType), () =>
            _controllerFileIO.PushFileToControllerWithRetries(GetFileName(fileType), sourcePath, MaxFileOperationRetryAttempts,
                FailedFileOperationRetryDelay, GetFileName(fileType)));
        return results!;
    }

    /// <summary>
    /// A batch push holds one semaphore for the whole batch; for Unload that is the index-0
    /// semaphore.
    /// </summary>
    private async Task<List<ControllerFileOperationResultData>> CoordinatePushFilesToController(MasterDataFile fileType, string sourcePath, List<string> filesToPush)
    {
        var results = await Coordinator.RunTask(GetFileLock(fileType), () =>
            _controllerFileIO.PushFilesToControllerWithRetries(filesToPush, sourcePath, MaxFileOperationRetryAttempts,
                FailedFileOperationRetryDelay));
        return results!;
    }

    /// <summary>
    /// Passes the temporary file name and the type's CRC position to the service; for FarmInfo
    /// these are tmp_farmInfo.bin and Prepend.
    /// </summary>
    private async Task<ControllerFileOperationResultData> CoordinatePullFileFromController(MasterDataFile fileType, string destinationPath)
    {
        var results = await Coordinator.RunTask(GetFileLock(fileType), () =>
            _controllerFileIO.PullFileFromControllerWithRetries(GetFileName(fileType), destinationPath, MaxFileOperationRetryAttempts,
                FailedFileOperationRetryDelay, GetTemporaryFileName(fileType),
                GetCrcPositionForFileType(fileType)));
        return results!;
    }

    /// <summary>
    /// Index 5 gives unloads005.bin and tmp_unloads005.bin. The index-0 semaphore is still held,
    /// because the lock is looked up without an index.
    /// </summary>
    private async Task<ControllerFileOperationResultData> CoordinatePullFileFromController(MasterDataFile fileType, string destinationPath, int index)
    {
        var results = await Coordinator.RunTask(GetFileLock(fileType), () =>
            _controllerFileIO.PullFileFromControllerWithRetries(GetFileName(fileType, index), destinationPath, MaxFileOperationRetryAttempts,
                FailedFileOperationRetryDelay, GetTemporaryFileName(fileType, index),
                GetCrcPositionForFileType(fileType)));
        return results!;
    }

    /// <summary>
    /// This is the only wrapper that forwards a cancellation token, both to the service and to the
    /// coordinator. A null result is returned as it is, and the log-pull callers replace it with an
    /// empty list.
    /// </summary>
    private async Task<List<ControllerFileOperationResultData>?> CoordinatePullFilesFromController(MasterDataFile fileType, string destinationPath, List<string> filesToPull, CancellationToken cancellationToken = default)
    {
        var results = await Coordinator.RunTask(GetFileLock(fileType), () =>
            _controllerFileIO.PullFilesFromControllerWithRetries(filesToPull, destinationPath, MaxFileOperationRetryAttempts,
                FailedFileOperationRetryDelay, cancellationToken,
                GetCrcPositionForFileType(fileType)), null, cancellationToken);
        return results;
    }

    /// <summary>
    /// Types not listed, such as uef and the log types, get CrcPosition.None.
    /// </summary>
    private CrcPosition GetCrcPositionForFileType(MasterDataFile fileType)
    {
        switch (fileType)
        {
            case MasterDataFile.FarmInfo:
            case MasterDataFile.Unload:
            case MasterDataFile.Transfers:
                return CrcPosition.Prepend;
            case MasterDataFile.Config:
                return CrcPosition.Append;
            default:
                return CrcPosition.None;
        }
    }

    private async Task<List<ControllerFileOperationResultData>> CoordinateRemoveFilesFromController(MasterDataFile fileType, List<string> filesToRemove)
    {
        var results = await Coordinator.RunTask(GetFileLock(fileType), () =>
            _controllerFileIO.RemoveFilesFromControllerWithRetries(filesToRemove, MaxFileOperationRetryAttempts,
                FailedFileOperationRetryDelay));
        return results!;
    }

    private async Task<List<ControllerFileOperationResultData>> PushUefFilesToController(string restoreSourcePath)
    {
        _logger.Info($"Pushing Uef Files");
        // Takes the five names that sort last in descending string order.
        var localUefFiles = GetLocalUefFiles(restoreSourcePath).OrderByDescending(f => f.Name).Take(MaxUefFilesToRestore).Select(f => f.Name).ToList();
        return await CoordinatePushFilesToController(MasterDataFile.uef, restoreSourcePath, localUefFiles);
    }

    private async Task<List<ControllerFileOperationResultData>> PushConfigFilesToController(string restoreSourcePath)
    {
        _logger.Info($"Pushing Controller Restore Files");
        // Pushes all five restore.* files from the restore folder as one batch under the config
        // semaphore.
        return await CoordinatePushFilesToController(MasterDataFile.Config, restoreSourcePath, RestoreConfigFileNames.ToList());
    }

    public async Task<bool> SaveCurrentRestoreData()
    {
        _logger.Info($"Creating Restore Point");
        var result = false;
        // The folder name is the current local time to the second. A second call within the same
        // second finds the folder already there and returns false without copying anything.
        var restorePath = Path.Combine(_selectedMasterDataDirectory, _localFileIO.RestoreDataFolderName, System.DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss"));
        List<SemaphoreSlim> semaphores = new List<SemaphoreSlim>
        {
            _farmInfoLock, _transfersLock, _activeInfoLock, _pendingOperationsLock,
            _uefLock, _configLock, _crcLock
        };
        semaphores.AddRange(_unloadsLock.Values);
        if (!_localFileIO.DirectoryExists(restorePath))
        {
            // Copies only the top-level files of the selected folder. It holds the semaphores of
            // each copied type and of the unload indexes known so far.
            await RunWithLocks(() =>
            {
                _localFileIO.CreateDirectory(restorePath);

                var files = _localFileIO.GetFolderContents(_selectedMasterDataDirectory);

                foreach (var file in files)
                {
                    using (var destinationStream = _localFileIO.OpenNewFileForCopying(Path.Combine(restorePath, file.Name)))
                    {
                        using (var sourceStream = _localFileIO.OpenFileForReading(file.Path))
                        {
                            sourceStream.CopyTo(destinationStream);
                        }
                    }
                }
            }, semaphores.ToArray());
            result = true;
        }
        else
        {
            _logger.Error($"Directory [{restorePath}] already exists");
        }

        return result;
    }

    /// <summary>
    /// Copies farmInfo.bin, transfers.bin and every numbered unloads file from the selected folder
    /// into the archive-temp directory, creating that directory first if needed.
    /// </summary>
    public async Task CopyMasterArchiveDataToArchiveTemp()
    {
        List<SemaphoreSlim> semaphores = new List<SemaphoreSlim>
        {
            _masterDataLock, _farmInfoLock, _transfersLock
        };
        semaphores.AddRange(_unloadsLock.Values);
        await RunWithLocks(() =>
        {
            var masterDataDirectory = _localFileIO.GetStorageDirectory(DirectoryType.MasterData);
            var _archiveTempDirectory = _localFileIO.GetStorageDirectory(DirectoryType.ArchiveTemp);
            var localUnloadsFiles = GetLocalUnloadFiles(_selectedMasterDataDirectory);

            if (!_localFileIO.DirectoryExists(_archiveTempDirectory))
            {
                _localFileIO.CreateDirectory(_archiveTempDirectory);
            }

            _localFileIO.CopyFile(Path.Combine(_selectedMasterDataDirectory, FarmInfoFileName), Path.Combine(_archiveTempDirectory, FarmInfoFileName));
            _localFileIO.CopyFile(Path.Combine(_selectedMasterDataDirectory, TransfersFileName), Path.Combine(_archiveTempDirectory, TransfersFileName));

            foreach (var unloadFile in localUnloadsFiles)
            {
                _localFileIO.CopyFile(Path.Combine(_selectedMasterDataDirectory, unloadFile.Name), Path.Combine(_archiveTempDirectory, unloadFile.Name));
            }
        }, semaphores.ToArray());
    }

    public async Task RemoveLocalUefFiles()
    {
        await RunWithLocks(() =>
        {
            var files = GetLocalUefFiles(_selectedMasterDataDirectory);
            // Logs only when at least one file was deleted.
            if (files.Any())
            {
                foreach (var file in files)
                {
                    _localFileIO.DeleteFile(file.Path);
                }
                _logger.Info($"Local uef files removed [{string.Join(", ", files.Select(uef => uef.Name))}]");
            }
        }, _uefLock);
    }

    public async Task RemoveLocalUnloads()
    {
        await RunWithLocks(() =>
        {
            // Only names matching the three-digit unloads pattern are deleted, while all unload
            // semaphores created so far are held.
            var files = GetFileNamesForMasterDataFileType(MasterDataFile.Unload).Select(file => Path.Combine(_selectedMasterDataDirectory, file));
            foreach (var file in files)
            {
                _localFileIO.DeleteFile(file);
            }
        }, _unloadsLock.Values.ToArray());
    }

    public async Task RemoveLocalTransfers()
    {
        await RunWithLocks(() =>
        {
            var file = Path.Combine(_selectedMasterDataDirectory, TransfersFileName);
            _localFileIO.DeleteFile(file);
        }, _transfersLock);
    }

    public async Task RemoveLocalPending()
    {
        await RunWithLocks(() =>
        {
            var file = Path.Combine(_selectedMasterDataDirectory, PendingOperationsFileName);
            _localFileIO.DeleteFile(file);
        }, _pendingOperationsLock);
    }

    public async Task RemoveLocalResendUnloads()
    {
        await RunWithLocks(() =>
        {
            var file = Path.Combine(_selectedMasterDataDirectory, ResendUnloadsTxtFileName);
            _localFileIO.DeleteFile(file);
        }, _resendUnloadLock);
    }

    /// <summary>
    /// Waits on the semaphores in array order and releases them in reverse. The release runs even
    /// when the action throws. The lock lists passed here keep farmInfo before transfers before the
    /// unload semaphores, so these calls take the shared semaphores in the same relative order.
    /// </summary>
    private async Task RunWithLocks(Action action, params SemaphoreSlim[] semaphores)
    {
        for (int i = 0; i < semaphores.Length; i++)
        {
            await semaphores[i].WaitAsync();
        }
        try
        {
            action();
        }
        finally
        {
            for (int i = semaphores.Length - 1; i >= 0; i--)
            {
                semaphores[i].Release();
            }
        }
    }
}
