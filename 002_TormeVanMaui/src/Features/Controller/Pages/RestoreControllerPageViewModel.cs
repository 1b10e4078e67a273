/*
 * Drives the controller restore page, which pushes initialization files, resets the controller,
 * restores from a saved restore point and saves the current data as a new restore point. The file
 * work for these commands runs through the master data file IO service. Initialize and Restore
 * report per-file results in a toast or an alert, and Save reports through the toaster. The Check
 * methods recompute the button flags when the page appears, when the connection changes, when
 * machine status properties change and when the selected restore data changes. Handlers are
 * attached in OnAppearingAsync and detached in OnDisappearingAsync, so these updates arrive only
 * while the page is shown.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using System.Drawing;
// The toasts take System.Drawing colours.
using Color = System.Drawing.Color;
using System.Text.RegularExpressions;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core;
using TormeVan.Core.DataModels;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Parameters.MemoryControl;
using Common.Tools;
using RenviRio.Communication;

namespace TormeVan.Maui.Features.Controller.Pages;

public partial class RestoreControllerPageViewModel : BasePageViewModel
{
    #region Fields

    private readonly ILog _logger;
    private readonly IUserDialogs _dialogs;
    private readonly IToaster _toaster;
    
    private readonly IDeviceConnection _deviceConnection;

    private readonly IMemoryControlParameter _memoryControlParameter;

    private readonly IMasterDataFileIO _masterDataFileIo;
    private readonly IMasterDataManager _masterDataManager;

    /// <summary>
    /// Created once in the constructor with show: false and reused, so each command only shows and
    /// hides them around its own work.
    /// </summary>
    private readonly IProgressDialog _restoreLoadingDialog;
    private readonly IProgressDialog _initializeLoadingDialog;
    private readonly IProgressDialog _resetLoadingDialog;
    /// <summary>
    /// Fixed time in milliseconds that Reset keeps its loading dialog up after the reset request,
    /// since it waits on a delay rather than on any completion signal.
    /// </summary>
    private const int ShowLoadingTimoutMs = 5000;

    private const string RestoreTransferFailedMessage = "There was a problem transferring the restore data";
    private const string InitializeTransferFailedMessage = "There was a problem transferring the initialization files";

    private const string RestoreTransferFailedString = "Restore File Transfer Failed";
    private const string InitializeTransferFailedString = "Initialize File Transfer Failed";

    private const string FileSystemInvalidString = "The controller's File System is invalid.";
    private const string InvalidRestoreDataString = "The Selected Restore Data is invalid.";

    private const string RemoveString = "Remove";
    private const string PushString = "Push";

    /// <summary>
    /// These configs are static and shared by every instance of the page; the failure paths assign
    /// Message afresh before appending per-file lines, so text from an earlier failure is replaced
    /// rather than piled up.
    /// </summary>
    private static readonly AlertConfig RestoreTransferFailedAlertDialog = new()
    {
        Title = RestoreTransferFailedString,
    };
    private static readonly AlertConfig InitializeTransferFailedAlertDialog = new()
    {
        Title = InitializeTransferFailedString,
    };
    private static readonly AlertConfig ControllerResetAlertConfig = new()
    {
        Title = "Resetting File Data",
        Message = "The controller will now reset. Please reconnect and 'Restore' the controller file data.",
    };
    private static readonly ToastConfig InitializeTransferSuccessToast = new("Initialize Success!")
    {
        BackgroundColor = Color.LimeGreen,
        MessageTextColor = Color.WhiteSmoke,
    };
    private static readonly ToastConfig RestoreTransferSuccessToast = new("Restore Files Pushed!")
    {
        BackgroundColor = Color.LimeGreen,
        MessageTextColor = Color.WhiteSmoke,
    };

    #endregion

    #region Properties

    private bool Connected => _deviceConnection.ConnectionStatus;
    /// <summary>
    /// Both status flags are read from MachineStatusParameter, whose NandTestResult and
    /// MasterDataInitializeState changes are what MachineStatusParameter_PropertyChanged reacts to.
    /// </summary>
    private bool Initialized => MachineStatusParameter.MasterDataInitializeState == MasterDataInitializeState.Initialized;
    private bool FileSystemCorrupt => MachineStatusParameter.NandTestResult == NandTestResult.Corrupt;

    /// <summary>
    /// False when nothing is selected, because the property pattern does not match null; only a
    /// non-null selection with IsValid false counts as invalid.
    /// </summary>
    private bool IsInvalidSelectedData => SelectedRestoreData is { IsValid: false };

    [ObservableProperty] private string _restoreButtonDisabledReason;

    [ObservableProperty] private IList<RestoreData> _restoreList;

    [ObservableProperty] private bool _restoreEnabled;
    [ObservableProperty] private bool _showRestoreDisabledReason;
    [ObservableProperty] private bool _restorePickerEnabled;
    [ObservableProperty] private bool _resetEnabled;
    [ObservableProperty] private bool _isNandCorrupt;
    [ObservableProperty] private bool _initializeEnabled;
    [ObservableProperty] private bool _showInitializedDisabledReason;

    [ObservableProperty] private bool _saveEnabled;

    /// <summary>
    /// Setting this runs the generated OnSelectedRestoreDataChanged hook, which re-evaluates the
    /// restore flags.
    /// </summary>
    [ObservableProperty] private RestoreData _selectedRestoreData;
    #endregion

    public RestoreControllerPageViewModel(
        ILogProvider logProvider,
        IUserDialogs dialogs,
        IToaster toaster,
        IMemoryControlParameter memoryControlParameter,
        IMasterDataFileIO masterDataFileIo,
        IMasterDataManager masterDataManager,
        IDeviceConnection deviceConnection,
        BasePageService basePageService) 
        : base(basePageService)
    {
        _logger = logProvider.GetLogger<RestoreControllerPageViewModel>();
        _dialogs = dialogs;
        _toaster = toaster;

        _deviceConnection = deviceConnection;

        _memoryControlParameter = memoryControlParameter;

        _masterDataFileIo = masterDataFileIo;
        _masterDataManager = masterDataManager;

        _restoreLoadingDialog = _dialogs.Loading("Restoring files.\nDo not turn off the power.", show: false);
        _initializeLoadingDialog = _dialogs.Loading("Initializing files.\nDo not turn off the power.", show: false);
        _resetLoadingDialog = _dialogs.Loading("Resetting File Data.", show: false);
    }

    #region Page Lifecycle

    public override Task OnAppearingAsync()
    {
        // These subscriptions are paired with the removals in OnDisappearingAsync; without those
        // removals the view model would keep recomputing flags after the page is gone.
        MachineStatusParameter.PropertyChanged += MachineStatusParameter_PropertyChanged;
        _deviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;

        // CheckNandCorrupt must run before CheckInitializeEnabled and CheckRestoreEnabled because
        // both read IsNandCorrupt. CheckForSavedRestoreConfigs loads on a background task, so the
        // restore flags are computed again once its selection is assigned.
        CheckForSavedRestoreConfigs();
        CheckNandCorrupt();
        CheckInitializeEnabled();
        CheckRestoreEnabled();
        CheckResetEnabled();
        CheckSaveEnabled();

        return base.OnAppearingAsync();
    }

    public override Task OnDisappearingAsync()
    {
        MachineStatusParameter.PropertyChanged -= MachineStatusParameter_PropertyChanged;
        _deviceConnection.ConnectionStatusChanged -= _deviceConnection_ConnectionStatusChanged;

        return base.OnDisappearingAsync();
    }
    #endregion
    #region Relay Commands

    [RelayCommand]
    private void Initialize(object e)
    {
        Task.Run(async () =>
        {
            // Each unload index is the first run of digits in the file name, e.g. a name
            // containing 12 gives 12; a name with no digits leaves Value empty, TryParse fails and
            // the index becomes 0.
            var indexes = _masterDataFileIo.GetFileNamesForMasterDataFileType(MasterDataFile.Unloads)
                .Select(f =>
                {
                    int.TryParse(Regex.Match(f, @"\d+").Value, out var index);
                    return index;
                })
                .ToList();

            // The dialog is shown through the main thread because this code runs inside Task.Run.
            MainThread.BeginInvokeOnMainThread(() => { _initializeLoadingDialog.Show(); });
            // The four pushes run one after another, each awaited, and all of them run even if an
            // earlier one fails, so the failure message can list every problem.
            var pushCrcCheckResult = await _masterDataFileIo.PushUseCrcFileToController();
            var pushFarmInfoResult = await _masterDataFileIo.PushFarmInfoToController();
            var pushUnloadsResult = await _masterDataFileIo.PushUnloadsToController(indexes);
            var pushTransfersResult = await _masterDataFileIo.PushTransfersToController();
            
            await Task.Delay(TimeSpan.FromSeconds(1));

            // Initialization counts as done only when every push succeeded, including each unload
            // file; an empty unload result list passes All.
            if (pushFarmInfoResult.ResultCode == ControllerFileOperationResult.Success &&
                pushUnloadsResult.All(r => r.ResultCode == ControllerFileOperationResult.Success) &&
                pushTransfersResult.ResultCode == ControllerFileOperationResult.Success &&
                pushCrcCheckResult.ResultCode == ControllerFileOperationResult.Success)
            {
                // Master data is marked initialized before the active farm objects are rebuilt and
                // the restore list reloaded.
                _memoryControlParameter.SetMasterDataState(MasterDataInitializeState.Initialized);
                _masterDataManager.InitializeActiveFarmObjects();
                await Task.Delay(TimeSpan.FromSeconds(1));
                CheckForSavedRestoreConfigs();
                MainThread.BeginInvokeOnMainThread(() => { _initializeLoadingDialog.Hide(); });
                _dialogs.Toast(InitializeTransferSuccessToast);
            }
            else
            {
                // Message is reset to the base text, then one line is appended per failed push,
                // e.g. "\n - Transfers [code]", or per failed unload file with its name.
                InitializeTransferFailedAlertDialog.Message = InitializeTransferFailedMessage;
                if (pushFarmInfoResult.ResultCode != ControllerFileOperationResult.Success)
                {
                    InitializeTransferFailedAlertDialog.Message += $"\n - Farm Info [{pushFarmInfoResult.ResultCode}]";
                }

                if (pushUnloadsResult.Any(r => r.ResultCode != ControllerFileOperationResult.Success))
                {
                    foreach (var result in pushUnloadsResult.Where(r => r.ResultCode != ControllerFileOperationResult.Success))
                    {
                        InitializeTransferFailedAlertDialog.Message += $"\n - Unloads {result.FileName} [{result.ResultCode}]";
                    }
                }

                if (pushTransfersResult.ResultCode != ControllerFileOperationResult.Success)
                {
                    InitializeTransferFailedAlertDialog.Message += $"\n - Transfers [{pushTransfersResult.ResultCode}]";
                }
                
                if (pushCrcCheckResult.ResultCode != ControllerFileOperationResult.Success)
                {
                    InitializeTransferFailedAlertDialog.Message += $"\n - Crc Check [{pushCrcCheckResult.ResultCode}]";
                }
                
                MainThread.BeginInvokeOnMainThread(() => { _initializeLoadingDialog.Hide(); });
                _dialogs.Alert(InitializeTransferFailedAlertDialog);
            }
        }).ThrowsExceptionOnMainThread();
    }

    [RelayCommand]
    private void Reset(object e)
    {
        _logger.Warn("Controller Reset Initiated!");

        Task.Run(async () =>
        {
            // Nothing is cleared or reset unless the user confirms; Cancel simply ends the task.
            var confirmResult = await _dialogs.ConfirmAsync(new ConfirmConfig()
            {
                Title = "Confirm Reset",
                Message = "Resetting the controller will erase all farm information, unloads and configuration files. Are you sure you want to reset the controller?",
                OkText = "Reset Controller",
                CancelText = "Cancel"
            });

            if (confirmResult == true)
            {
                // All four active controller identifiers are set to the default GUID before the
                // controller is asked to reset its configuration only.
                _masterDataManager.UpdateActiveControllerInfo(EConstants.DefaultGuid, EConstants.DefaultGuid, EConstants.DefaultGuid, EConstants.DefaultGuid);

                _resetLoadingDialog.Show();
                _memoryControlParameter.ResetController(ResetFlags.ConfigOnly);
                // The reset is not awaited; the dialog stays visible for the fixed 5000 ms and
                // then the reconnect alert is shown.
                await Task.Delay(ShowLoadingTimoutMs);
                _resetLoadingDialog.Hide();
                _dialogs.Alert(ControllerResetAlertConfig);
            }
        }).ThrowsExceptionOnMainThread();
    }

    [RelayCommand]
    private async Task Restore(object e)
    {
        _logger.Warn("Controller Restore Initiated!");

        // Gathers the controller remove results from both remove steps so the success check and
        // the failure message cover them together.
        var removeResults = new List<ControllerFileOperationResultData>();

        // Both states are set before any file work: master data is marked as having no farm info
        // and the restore as in progress.
        _memoryControlParameter.SetMasterDataState(MasterDataInitializeState.NoFarmInfo);
        _memoryControlParameter.SetFileRestoreState(ControllerRestoreState.Restoring);

        await Task.Run(async () =>
        {
            MainThread.BeginInvokeOnMainThread(() => { _restoreLoadingDialog.Show(); });

            // Order is controller UEF files, local UEF files, controller unloads, local unloads,
            // then the push of the selected data; the local removals return nothing, so their
            // outcome is not checked.
            removeResults.AddRange(
                await _masterDataFileIo.RemoveUefFilesFromController()
            );

            await _masterDataFileIo.RemoveLocalUefFiles();

            removeResults.AddRange(
                await _masterDataFileIo.RemoveUnloadsFilesFromController()
            );

            await _masterDataFileIo.RemoveLocalUnloads();

            // Pushes the current selection; the Restore button that reaches this is gated by
            // CheckRestoreEnabled on connection and file system state.
            var pushResults = await _masterDataFileIo.PushRestoreFilesToController(SelectedRestoreData);
            await Task.Delay(TimeSpan.FromSeconds(1));

            MainThread.BeginInvokeOnMainThread(() => { _restoreLoadingDialog.Hide(); });

            // Success needs every remove and every push result to succeed; only then is the state
            // set to Restored, the selection cleared and a full controller reset requested.
            if (removeResults.All(r => r.ResultCode == ControllerFileOperationResult.Success))
            {
                if (pushResults.All(r => r.ResultCode == ControllerFileOperationResult.Success))
                {
                    _memoryControlParameter.SetFileRestoreState(ControllerRestoreState.Restored);
                    // Clearing the selection re-runs CheckRestoreEnabled, which turns the picker
                    // flag off because null is not valid data.
                    SelectedRestoreData = null;
                    _dialogs.Toast(RestoreTransferSuccessToast);
                    _memoryControlParameter.ResetController();
                }
                else
                {
                    // For a failing group the message lists every result of that group, not only
                    // the failed ones, as "name, code" pairs inside brackets.
                    RestoreTransferFailedAlertDialog.Message = $"{RestoreTransferFailedMessage}.";
                    if (removeResults.Any(r => r.ResultCode != ControllerFileOperationResult.Success))
                    {
                        RestoreTransferFailedAlertDialog.Message +=
                            $"\n - {RemoveString} :\n[{string.Join("\n ", removeResults.Select(f => $"{f.FileName}, {f.ResultCode}"))}]";
                    }

                    if (pushResults.Any(r => r.ResultCode != ControllerFileOperationResult.Success))
                    {
                        RestoreTransferFailedAlertDialog.Message +=
                            $"\n - {PushString} :\n[{string.Join("\n ", pushResults.Select(f => $"{f.FileName}, {f.ResultCode}"))}]";
                    }

                    _dialogs.Alert(RestoreTransferFailedAlertDialog);
                }

            }
            else
            {
                // Same message building as the push-failure path, reached when any remove failed;
                // push results are still reported because the push ran regardless.
                RestoreTransferFailedAlertDialog.Message = $"{RestoreTransferFailedMessage}.";
                if (removeResults.Any(r => r.ResultCode != ControllerFileOperationResult.Success))
                {
                    RestoreTransferFailedAlertDialog.Message +=
                        $"\n - {RemoveString} :\n[{string.Join("\n ", removeResults.Select(f => $"{f.FileName}, {f.ResultCode}"))}]";
                }

                if (pushResults.Any(r => r.ResultCode != ControllerFileOperationResult.Success))
                {
                    RestoreTransferFailedAlertDialog.Message +=
                        $"\n - {PushString} :\n[{string.Join("\n ", pushResults.Select(f => $"{f.FileName}, {f.ResultCode}"))}]";
                }

                _dialogs.Alert(RestoreTransferFailedAlertDialog);
            }
        });
    }

    [RelayCommand]
    private async Task SaveRestoreData(object e)
    {
        _logger.Info($"Save Restore Data Pressed");

        bool saveResult;
        // Disposing the loading dialog at the end of the using block closes it before the result
        // toast, and also if the save throws.
        using (_dialogs.Loading(ResourceStrings.CreatingRestorePoint))
        {
            await Task.Delay(TimeSpan.FromSeconds(1));
            saveResult = await _masterDataFileIo.SaveCurrentRestoreData();
        }

        if (saveResult)
        {
            // The list is reloaded only after a successful save, so the new restore point appears
            // in the picker; the current selection is not changed here.
            RestoreList = await _masterDataFileIo.GetRestoreDataList();
            _toaster.RestorePointCreatedToast();
        }
        else
        {
            _toaster.RestorePointFailedToast();
        }
    }
    #endregion

    #region Check

    private void CheckForSavedRestoreConfigs()
    {
        Task.Run(async () =>
        {
            // The first entry becomes the selection, or null when the list is empty; null leaves
            // the picker flag off and hides the invalid-data reason.
            RestoreList = await _masterDataFileIo.GetRestoreDataList();
            SelectedRestoreData = RestoreList.FirstOrDefault();
        }).ThrowsExceptionOnMainThread();
    }

    private void CheckInitializeEnabled()
    {
        // Initialize is offered only when connected, not yet initialized and the file system is
        // not corrupt; the reason label shows only when connected and already initialized.
        InitializeEnabled = Connected && !Initialized && !IsNandCorrupt;
        ShowInitializedDisabledReason = Connected && Initialized;
    }

    private void CheckNandCorrupt()
    {
        // A disconnected controller clears the corrupt flag whatever the last NAND result was.
        IsNandCorrupt = Connected && FileSystemCorrupt;
    }

    private void CheckRestoreEnabled()
    {
        // Example: connected, NAND fine, selection invalid gives reason InvalidRestoreDataString,
        // RestoreEnabled true, ShowRestoreDisabledReason true and RestorePickerEnabled false; with
        // a corrupt NAND the reason becomes FileSystemInvalidString and RestoreEnabled false.
        RestoreButtonDisabledReason = IsNandCorrupt ? FileSystemInvalidString : InvalidRestoreDataString; 
        RestoreEnabled = Connected && !IsNandCorrupt;
        ShowRestoreDisabledReason = Connected && (IsNandCorrupt || IsInvalidSelectedData);
        
        RestorePickerEnabled = RestoreEnabled && SelectedRestoreData is { IsValid: true };
    }

    private void CheckResetEnabled()
    {
        // Reset and Save depend only on the connection, unlike the other flags.
        ResetEnabled = Connected;
    }

    private void CheckSaveEnabled()
    {
        SaveEnabled = Connected;
    }
    #endregion

    #region Event Handlers

    private void MachineStatusParameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A NAND result change updates the corrupt flag and both buttons that read it; an
        // initialize state change updates only the Initialize flags; other properties are ignored.
        switch (e.PropertyName)
        {
            case nameof(MachineStatusParameter.NandTestResult):
                CheckNandCorrupt();
                CheckInitializeEnabled();
                CheckRestoreEnabled();
                break;
            case nameof(MachineStatusParameter.MasterDataInitializeState):
                CheckInitializeEnabled();
                break;
        }
    }

    private void _deviceConnection_ConnectionStatusChanged(object sender, bool e)
    {
        // A connection change re-runs every Check except the restore list load, keeping
        // CheckNandCorrupt ahead of the two that read its result.
        CheckResetEnabled();
        CheckNandCorrupt();
        CheckInitializeEnabled();
        CheckRestoreEnabled();
        CheckSaveEnabled();
    }

    /// <summary>
    /// Keeps the picker flag and the disabled reason in step with each new selection, including
    /// null.
    /// </summary>
    partial void OnSelectedRestoreDataChanged(RestoreData value)
    {
        CheckRestoreEnabled();
    }
    #endregion
}
