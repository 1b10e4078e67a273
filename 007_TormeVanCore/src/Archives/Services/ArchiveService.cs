/*
 * Runs the user-driven archive of the selected cart's active data. ArchiveActiveData checks
 * preconditions, asks for confirmation, runs Archive on a pool thread, shows the outcome in an
 * alert and raises Archived. Archive takes one UTC close time and prompts for an optional name. It
 * then backs up and downloads data, converts it into an archive in a close-date folder, and
 * finally has the active-data clearing service wipe local and controller data and open a new data
 * container. Each stage runs only if the previous one succeeded, and the ArchiveError it ends with
 * shows how far it got.
 */
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.Archives.DataModels;
using TormeVan.Core.Archives.Enums;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Parameters.Merlin;
using TormeVan.Parameters.UnloadWeightChange;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace TormeVan.Core.Archives.Services
{
    public class ArchiveService : IArchiveService
    {
        #region Constructors

        public ArchiveService(
            IUserDialogs userDialogs,
            IUnloadWeightChangeParameter unloadWeightChangeParameter,
            IPendingOperationManager pendingOperationManager,
            IOperationModeManager modeManager,
            ILogProvider logProvider,
            IArchiveFileIOService archiveFileIoService,
            IClearActiveDataService clearActiveDataService,
            IVelmezoSavedProperties velmezoSavedProperties,
            IFormsDevice formsDevice,
            IMerlinWeightParameter merlinWeightParameter)
        {
            _userDialogs = userDialogs;
            _unloadWeightChangeParameter = unloadWeightChangeParameter;
            _pendingOperationManager = pendingOperationManager;
            _modeManager = modeManager;


            _logger = logProvider.GetLogger<ArchiveService>();              
            _archiveFileIoService = archiveFileIoService;
            _clearActiveDataService = clearActiveDataService;
            _velmezoSavedProperties = velmezoSavedProperties;
            _formsDevice = formsDevice;
            _merlinWeightParameter = merlinWeightParameter;
        }

        #endregion

        #region Fields

        private IClearActiveDataService _clearActiveDataService;
        private IVelmezoSavedProperties _velmezoSavedProperties;
        private IFormsDevice _formsDevice;
        private readonly IMerlinWeightParameter _merlinWeightParameter;
        private ILog _logger;
        private IOperationModeManager _modeManager;
        private IPendingOperationManager _pendingOperationManager;
        private IArchiveFileIOService _archiveFileIoService;
        private IUnloadWeightChangeParameter _unloadWeightChangeParameter;
        private IUserDialogs _userDialogs;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised at the end of every ArchiveActiveData call. It carries true only for NoError or
        /// SuccessButControllerRestartRequired; a failed check or a declined confirmation also
        /// raises it, with false.
        /// </summary>
        public event EventHandler<bool> Archived;

        #endregion

        #region Methods

        /// <summary>
        /// Nothing is archived unless CanArchiveActive passes and the user confirms the dialog.
        /// </summary>
        public async Task ArchiveActiveData()
        {
            var archived = false;

            if (await CanArchiveActive())
            {
                if (await _userDialogs.ConfirmAsync(ResourceStrings.ArchiveDataConfirmationMessage,
                        ResourceStrings.ArchiveData, ResourceStrings.ArchiveData, ResourceStrings.Cancel))
                {
                    // Archive runs through Task.Run, and the continuation runs whether it
                    // completed or faulted, so an exception becomes a result instead of making
                    // this await throw.
                    var archiveResult = await Task.Run(async () => await Archive())
                        .ContinueWith(task =>
                        {
                            if (task.IsFaulted)
                            {
                                _logger.Fatal("Unhandled exception while archiving: " + task.Exception.Message);

                                // The exception is also rethrown inside a main-thread callback,
                                // while the continuation itself still returns
                                // FailedAndRestoreRequired, so the restore alert below is shown.
                                _formsDevice.BeginInvokeOnMainThread(() =>
                                {
                                    throw task.Exception;
                                });
                                return new ArchiveResult{Error = ArchiveError.FailedAndRestoreRequired};
                            }
                            else
                            {
                                return task.Result;
                            }
                        });
                    // Only the two success outcomes set archived and reset the purged-UEF set;
                    // both failure outcomes leave them as they were.
                    switch (archiveResult.Error)
                    {
                        case ArchiveError.Failed:
                            await _userDialogs.AlertAsync(
                                ResourceStrings.ArchiveDataFailedTryAgain,
                                ResourceStrings.ArchiveDataFailed);
                            break;
                        case ArchiveError.FailedAndRestoreRequired:
                            await _userDialogs.AlertAsync(
                                ResourceStrings.ArchiveDataFailedRestoreRequired,
                                ResourceStrings.ArchiveDataFailed);
                            break;
                        case ArchiveError.NoError:
                            archived = true;

                            ClearPurgedUefsList();

                            // The close time is shown in local time formatted with the current
                            // culture, unlike the name prompt in Archive, which uses the invariant
                            // culture.
                            await _userDialogs.AlertAsync(string.Format(
                                    ResourceStrings.ArchivedWithCloseDateMessage, archiveResult.CloseDateTimeUtc.ToLocalTime().ToString()),
                                ResourceStrings.Archived);
                            break;
                        case ArchiveError.SuccessButControllerRestartRequired:
                            archived = true;

                            ClearPurgedUefsList();

                            await _userDialogs.AlertAsync(string.Format(
                                    ResourceStrings.ArchivedWithCloseDateRestartRequiredMessage, archiveResult.CloseDateTimeUtc.ToLocalTime().ToString()),
                                ResourceStrings.Archived);
                            break;
                    }
                    // Logged for every outcome once the user has confirmed, with the close time
                    // still in UTC.
                    _logger.Info(
                        $"Archiving active data ({archiveResult.CloseDateTimeUtc}) ended with result: {archiveResult.Error}");
                }
            }
            Archived?.Invoke(this, archived);
        }

        /// <summary>
        /// Called only on the two success outcomes, so a failed archive keeps the recorded purged
        /// UEF file names.
        /// </summary>
        private void ClearPurgedUefsList()
        {
            _velmezoSavedProperties.SelectedCartPurgedUefFiles = new HashSet<string>();
        }

        private bool HasLoadcellErrors()
        {
            // Either of the two Merlin load cells being offline counts as an error; archiving
            // needs both online.
            return !_merlinWeightParameter.Merlin1Online || !_merlinWeightParameter.Merlin2Online;
        }

        private bool AnyActiveUnloads()
        {
            // Any unload mode other than Idle or Weighing means an unload is in progress, and that
            // blocks archiving.
            return _unloadWeightChangeParameter.UnloadEventMode != UnloadEventMode.Idle &&
                   _unloadWeightChangeParameter.UnloadEventMode != UnloadEventMode.Weighing;
        }

        private bool AnyPendingOperations()
        {
            return _pendingOperationManager.HasUnexecutedOperations;
        }

        /// <summary>
        /// Checks run in a fixed order: master connection, load cells, active unloads, pending
        /// operations. Only the first failing check shows its alert, and the method returns false
        /// without testing the rest.
        /// </summary>
        private async Task<bool> CanArchiveActive()
        {
            var canArchive = false;
            if (!_modeManager.IsConnectedAsMaster)
            {
                await _userDialogs.AlertAsync(ResourceStrings.ArchiveDataFailedNotConnectedAsMasterMessage,
                    ResourceStrings.ArchiveDataFailed);
            }
            else if (HasLoadcellErrors())
            {
                await _userDialogs.AlertAsync(ResourceStrings.MerlinDisconnectMessage,
                    ResourceStrings.ArchiveDataFailed);
            }
            else if (AnyActiveUnloads())
            {
                await _userDialogs.AlertAsync(ResourceStrings.ArchiveDataFailedUnloadDetectedMessage,
                    ResourceStrings.ArchiveDataFailed);
            }
            else if (AnyPendingOperations())
            {
                await _userDialogs.AlertAsync(
                    ResourceStrings.ArchiveDataFailedUnexecutedOperationsPendingMessage,
                    ResourceStrings.ArchiveDataFailed);
            }
            else
            {
                canArchive = true;
            }

            return canArchive;
        }

        /// <summary>
        /// Nothing is cleared until the archive has been written to its close-date folder, and the
        /// error code records the last stage reached.
        /// </summary>
        private async Task<ArchiveResult> Archive()
        {
            var cartGuid = _velmezoSavedProperties.SelectedCartGuid;
            // This single close time names the archive folder, labels the prompt's default and
            // marks the archive status, so all of them agree.
            var result = new ArchiveResult
            {
                Error = ArchiveError.NoError, 
                CloseDateTimeUtc = DateTime.UtcNow,
                Name = null
            };

            // The name is capped at 31 characters. Cancelling leaves Name null; the placeholder
            // shows the local close time.
            var nameResult = await _userDialogs.PromptAsync(new PromptConfig
            {
                Title = 
                    $"Please enter a name for the archive. Default will be " +
                    $"{result.CloseDateTimeUtc.ToLocalTime().ToString(CultureInfo.InvariantCulture)}",
                OkText = "Save",
                CancelText = "Cancel",
                IsCancellable = true,
                InputType = InputType.Name,
                MaxLength = 31,
                Placeholder = (result.CloseDateTimeUtc.ToLocalTime()).ToString(CultureInfo.InvariantCulture)
            });

            if (nameResult.Ok)
            {
                result.Name = nameResult.Text;    
            }

            _logger.Info($"Archiving active data with close datetime: {result.CloseDateTimeUtc}");

            // && means the temp folder is cleared only after a successful backup; if either step
            // fails, the download and the copy are skipped.
            var backupSuccess = await _archiveFileIoService.BackupCurrentData() && _archiveFileIoService.ClearTempFolder();

            if (backupSuccess)
            {
                // Controller data is downloaded only after the backup and the temp-folder clear
                // both succeeded.
                backupSuccess = await _archiveFileIoService.DownloadActiveDataDataFromController();
            }

            if (backupSuccess)
            {
                backupSuccess = await _archiveFileIoService.CopyLocalArchiveDataToTempFolder();
            }

            // Short-circuiting means conversion runs only after every earlier step succeeded, and
            // the move only after conversion succeeded. Any failure here ends as Failed, before
            // any active data is cleared.
            if (!backupSuccess || 
                !_archiveFileIoService.ConvertFilesToArchiveFiles(_archiveFileIoService.GetArchiveTempPath(), cartGuid, result)
                || !_archiveFileIoService.MoveTempArchiveToCloseDateFolder(cartGuid, result.CloseDateTimeUtc))
            {
                result.Error = ArchiveError.Failed;
            }

            if (result.Error == ArchiveError.NoError)
            {
                // The archive status becomes Complete only after local active data was cleared,
                // and a new controller data container is opened only after both. A failure from
                // here on comes after data removal has started, hence FailedAndRestoreRequired.
                backupSuccess = await _clearActiveDataService.ClearLocalActiveData() &&
                    _archiveFileIoService.UpdateArchiveStatus(cartGuid, result.CloseDateTimeUtc, ArchiveStatus.Complete);
                if (backupSuccess)
                {
                    backupSuccess = await _clearActiveDataService.IncrementActiveDataContainerOnController();
                }

                if (!backupSuccess)
                {
                    result.Error = ArchiveError.FailedAndRestoreRequired;
                }
            }

            if (result.Error == ArchiveError.NoError)
            {
                // A failed controller reset still counts as archived; it only changes the code to
                // SuccessButControllerRestartRequired.
                if (!_clearActiveDataService.ClearControllerActiveData())
                {
                    result.Error = ArchiveError.SuccessButControllerRestartRequired;
                }
            }

            return result;
        }

        #endregion
    }
}
