/*
 * Decides what to do when a uef data-log file fails to load, and tracks failures in a saved
 * dictionary keyed by active data container and file number. While connected as master, the file
 * is pulled again from the controller until a retry count is passed. After that, if the controller
 * holds no later uef file, the user may confirm creating an empty next-numbered file; it is pushed
 * to the controller and the controller is reset. When not connected as master, the user is only
 * alerted. Every change to the dictionary is written back through the saved-properties setter.
 */
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.MemoryControl;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TormeVan.Core.Services
{
    public class FailedDeserializeService : IFailedDeserializeService
    {
        private IActiveFarmObjects _activeFarmObjects;
        private ILog _logger;
        private IMasterDataFolder _masterDataFolder;
        private IOperationModeManager _operationModeManager;

        private readonly IControllerFileIO _controllerFileIO;
        private readonly IVelmezoSavedProperties _velmezoSavedProperties;
        private readonly ILocalFileIO _localFileIO;
        private readonly IMemoryControlParameter _memoryControlParameter;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Recomputed on every access, so it always reflects the currently selected master data
        /// folder.
        /// </summary>
        private string _masterDataDirectory =>
            _localFileIO.GetStorageDirectory(DirectoryType.MasterData);

        private string _selectedMasterDataDirectory =>
            Path.Combine(_masterDataDirectory, _masterDataFolder.SelectedMasterDataFolder);

        /// <summary>
        /// Retry budget: tracked counts 1 through 3 still lead to a pull, and 4 triggers the
        /// recreate path.
        /// </summary>
        private int CorruptUefRetries = 3;
        private readonly int FailedFileOperationRetryDelay = 500;
        private readonly int MaxFileOperationRetryAttempts = 3;

        public FailedDeserializeService(
            IActiveFarmObjects activeFarmObjects,
            IControllerFileIO controllerFileIO,
            IVelmezoSavedProperties velmezoSavedProperties,
            Common.Services.IVelmezoSerializer velmezoSerializer,
            ILocalFileIO localFileIO,
            ILogProvider logProvider,
            IMasterDataFolder masterDataFolder,
            IMemoryControlParameter memoryControlParameter,
            IOperationModeManager operationModeManager,
            IUserDialogs userDialogs)
        {
            _logger = logProvider.GetLogger<FailedDeserializeService>();

            _activeFarmObjects = activeFarmObjects;
            _controllerFileIO = controllerFileIO;
            _velmezoSavedProperties = velmezoSavedProperties;
            _localFileIO = localFileIO;
            _masterDataFolder = masterDataFolder;
            _memoryControlParameter = memoryControlParameter;
            _operationModeManager = operationModeManager;
            _userDialogs = userDialogs;
        }

        /// <summary>
        /// Returns true only when a pull from the controller was awaited.
        /// </summary>
        public async Task<bool> HandleFailedDeserializedUEF(string UefFileName)
        {
            bool fileRepulled = false;

            FailedUefInformation newFailed = new FailedUefInformation
            {
                UefFileName = UefFileName,
                ActiveDataContainerId = _activeFarmObjects.ActiveDataContainer.Id,
                Retries = 1
            };
            var fileNumber = FileNumber(UefFileName);
            var failedFileDict = _velmezoSavedProperties.FailedUefFiles;
            // The key joins container id and file number. For example, container 7 with
            // "uef_00012.dl" gives "7-12", since FileNumber reads "00012" as 12.
            string failedFileDictKey = newFailed.ActiveDataContainerId.ToString() + "-" + fileNumber.ToString();
            if (failedFileDict.ContainsKey(failedFileDictKey))
            {
                // Trace as master: the first failure stores 1 and pulls, and the failures with
                // counts 1, 2 and 3 each increment and pull. That makes four pulls in all, and the
                // fifth failure reaches the recreate branch with count 4.
                if (failedFileDict[failedFileDictKey].Retries <= this.CorruptUefRetries)
                {
                    if (_operationModeManager.IsConnectedAsMaster)
                    {
                        _logger.Debug($"[{UefFileName}] is already a FailedUEF, Retries [{failedFileDict[failedFileDictKey].Retries}], Pull File");
                        failedFileDict[failedFileDictKey].Retries = failedFileDict[failedFileDictKey].Retries + 1;
                        _velmezoSavedProperties.FailedUefFiles = failedFileDict;

                        await _controllerFileIO.PullFileFromControllerWithRetries(
                            UefFileName,
                            this._selectedMasterDataDirectory,
                            this.MaxFileOperationRetryAttempts,
                            this.FailedFileOperationRetryDelay);
                        fileRepulled = true;
                    }
                    else
                    {
                        // A non-master alert here does not increment the count, so pulls resume
                        // once the app is connected as master.
                        await _userDialogs.AlertAsync(
                            string.Format(ResourceStrings.UefLoadFailedNotMasterMessage, UefFileName),
                            ResourceStrings.UefLoadFailTitle);
                    }
                }
                else if (failedFileDict[failedFileDictKey].Retries == this.CorruptUefRetries + 1)
                {
                    //controller probably crashed while creating the next uef_?.dl
                    bool createFile = true;
                    var availableFiles = await _controllerFileIO.GetControllerDirectoryListing();
                    // An empty controller listing means no file is created.
                    if (availableFiles.Any())
                    {
                        foreach (var file in availableFiles)
                        {
                            // Any name containing "uef" whose digits form a higher number than the
                            // failed file blocks creation.
                            if (file.Name.Contains("uef"))
                                if (FileNumber(file.Name) > fileNumber)
                                    createFile = false;
                        }
                        if (createFile)
                        {
                            var answer = await _userDialogs.ConfirmAsync(
                                string.Format(ResourceStrings.UefLoadFailMessage, UefFileName),
                                ResourceStrings.UefLoadFailTitle,
                                ResourceStrings.FixAndRestart);
                            if (answer)
                            {
                                fileNumber = fileNumber + 1;
                                // The next number is padded to five digits: 12 becomes
                                // "uef_00013.dl". The local file is created empty and closed at
                                // once so that it can be pushed.
                                string zeroUefFile = "uef_" + fileNumber.ToString().PadLeft(5, '0') + ".dl";
                                System.IO.File.Create(this._selectedMasterDataDirectory + "/" + zeroUefFile).Dispose();

                                var pushResult = await _controllerFileIO.PushFileToControllerWithRetries(
                                        zeroUefFile,
                                        this._selectedMasterDataDirectory,
                                        this.MaxFileOperationRetryAttempts,
                                        this.FailedFileOperationRetryDelay);

                                // The count rises to 5 only after a successful push. A declined
                                // dialog or a failed push leaves it at 4, so the next failure asks
                                // again.
                                if (pushResult.ResultCode == ControllerFileOperationResult.Success)
                                {
                                    failedFileDict[failedFileDictKey].Retries = failedFileDict[failedFileDictKey].Retries + 1;
                                    _velmezoSavedProperties.FailedUefFiles = failedFileDict;
                                    _memoryControlParameter.ResetController(ResetFlags.ControlProcessorReset);
                                }
                            }
                        }

                    }
                }
            }
            else if (_operationModeManager.IsConnectedAsMaster)
            {
                _logger.Debug($"Adding [{UefFileName}] to dictionary with key[{failedFileDictKey}], Pull File");
                failedFileDict.Add(failedFileDictKey, newFailed);
                _velmezoSavedProperties.FailedUefFiles = failedFileDict;

                await _controllerFileIO.PullFileFromControllerWithRetries(
                        UefFileName,
                        this._selectedMasterDataDirectory,
                        this.MaxFileOperationRetryAttempts,
                        this.FailedFileOperationRetryDelay);
                fileRepulled = true;
            }
            else
            {
                _logger.Debug($"Adding [{UefFileName}] to dictionary with key[{failedFileDictKey}]");
                // A first failure while not master is stored with 0, so a later master retry still
                // gets the full number of pulls.
                newFailed.Retries = 0;
                failedFileDict.Add(failedFileDictKey, newFailed);
                _velmezoSavedProperties.FailedUefFiles = failedFileDict;

                await _userDialogs.AlertAsync(
                    string.Format(ResourceStrings.UefLoadFailedNotMasterMessage, UefFileName),
                    ResourceStrings.UefLoadFailTitle);
            }

            return fileRepulled;
        }

        /// <summary>
        /// Joins every digit in the name, wherever it appears, and parses the result.
        /// "uef_00012.dl" gives 12, a name with no digits gives 0, and too many digits for an int
        /// make int.Parse throw OverflowException.
        /// </summary>
        private int FileNumber(string fileName)
        {
            string fileDigits = string.Empty;
            int retval = 0;
            for (int i = 0; i < fileName.Length; ++i)
            {
                if (Char.IsDigit(fileName[i]))
                    fileDigits += fileName[i];
            }

            if (fileDigits.Length > 0)
                retval = int.Parse(fileDigits);

            return retval;
        }
    }
}
