/*
 * Backs a diagnostics page that tracks, for each selected cart, which controller log files were
 * pulled and when. It pulls those logs from the controller and emails diagnostics.
 * OnAppearingAsync validates the cart serial number and calls
 * SetupLastControllerDiagnosticDownload, which reconciles the saved file list with the
 * controller's directory listing. It then resubscribes to connection, master-mode and record
 * property-change events. Each download command goes through RunDownloadTask, whose pulled-file
 * handler updates the shared LastControllerDiagnosticsDownload record and writes it back into the
 * saved dictionary keyed by SelectedCartGuid. IsBusy and LoadingIndicatorText are the UI state
 * shared by setup, downloads, email and connection changes.
 */
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using TormeVan.Maui.Utils.Mvvm;
using Velmezo.SyvofenApp.Maui.Utils;
using TormeVan.Common;
using TormeVan.Core.Communication;
using TormeVan.Core.DataModels;
using TormeVan.Core.Email;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Core.Services;
using TormeVan.Parameters.Cart;
using RenviRio.Communication;
using RenviRio.FileOperations;
using Newtonsoft.Json;
using ControllerFileInfo = TormeVan.Common.SavedProperties.ControllerFileInfo;
using DiagnosticsInformation = TormeVan.Common.SavedProperties.DiagnosticsInformation;

namespace Velmezo.SyvofenApp.Maui.Features.Diagnostics.Pages;

public partial class SendDiagnosticsPageViewModel : BasePageViewModel
{
    private readonly ISendingEngine _sendingEngine;
    private readonly IUserDialogs _dialogs;
    private readonly IDeviceConnection _deviceConnection;
    private readonly IMasterDataFileIO _masterDataFileIo;
    private readonly IDiagnosticsEmailer _diagnosticsEmailer;
    private readonly IHasInternetService _hasInternetService;
    private readonly IControllerFileIO _controllerFileIo;
    private readonly ICartParameter _cartParameter;
    private ILog _logger;
    /// <summary>
    /// Its token is passed to every controller pull and to the email Task.Run; no code in this
    /// class calls Cancel on it.
    /// </summary>
    private readonly CancellationTokenSource _busyWithBackgroundTaskTokenSource;

    /// <summary>
    /// Holds one cart's record of last download start times, last email send time and per-file
    /// download state. The same instance is stored in the saved dictionary under SelectedCartGuid,
    /// and changes are written back by assigning that dictionary to the saved property, as done at
    /// several points below.
    /// </summary>
    public DiagnosticsInformation LastControllerDiagnosticsDownload { get; set; }

    /// <summary>
    /// Stores the injected services, resolves a logger for this type and creates the token source
    /// shared by background work.
    /// </summary>
    public SendDiagnosticsPageViewModel(BasePageService basePageService,
        IUserDialogs dialogs,
        ILogProvider logProvider,
        IDeviceConnection deviceConnection,
        ISendingEngine sendingEngine,
        ICartParameter cartParameter,
        IMasterDataFileIO masterDataFileIo,
        IDiagnosticsEmailer diagnosticsEmailer,
        IHasInternetService hasInternetService,
        IControllerFileIO controllerFileIo) : base(basePageService)
    {
        _sendingEngine = sendingEngine;
        _dialogs = dialogs;
        _deviceConnection = deviceConnection;
        _cartParameter = cartParameter;
        _masterDataFileIo = masterDataFileIo;
        _diagnosticsEmailer = diagnosticsEmailer;
        _hasInternetService = hasInternetService;
        _controllerFileIo = controllerFileIo;
        _logger = logProvider.GetLogger<SendDiagnosticsPageViewModel>();

        _busyWithBackgroundTaskTokenSource = new CancellationTokenSource();
        _busyWithBackgroundTaskTokenSource.Token.ThrowIfCancellationRequested();
    }


    /// <summary>
    /// Ensures a record exists for the selected cart. If the device is connected, it merges the
    /// controller's directory listing into the file list: names new on the controller are added as
    /// not downloaded, and names no longer on the controller are dropped. Example: saved list {a,
    /// b} and controller listing {b, c} give {b, c}, with c marked NotDownloaded and a removed.
    /// Runs with IsBusy set and clears it at the end.
    /// </summary>
    public async Task SetupLastControllerDiagnosticDownload()
    {
        IsBusy = true;
        LoadingIndicatorText = "enumerating files...";
        var diagLogsDownload = VelmezoSavedProperties.LastControllerDiagnosticsLogsDownload;

        // On the first visit for this cart GUID, a record is seeded with DateTime.MinValue dates,
        // meaning never downloaded or sent, and an empty file list, then stored.
        if (!diagLogsDownload.ContainsKey(VelmezoSavedProperties.SelectedCartGuid))
        {
            LastControllerDiagnosticsDownload = new DiagnosticsInformation
            {
                CartSerialNumber = _cartParameter.CartSerialNumber,
                FalconSerialNumber = _deviceConnection.DeviceInformation?.SerialNumber,
                LastDebugDownloadStartDate = DateTime.MinValue,
                LastAugerDownloadStartDate = DateTime.MinValue,
                LastDriveDownloadStartDate = DateTime.MinValue,
                LastGenericDownloadStartDate = DateTime.MinValue,
                LastUnloadsDownloadStartDate = DateTime.MinValue,
                LastWeightDownloadStartDate = DateTime.MinValue,
                LastEmailSendDate = DateTime.MinValue,
                ControllerFileInfoList = new List<ControllerFileInfo>()
            };
            diagLogsDownload.Add(VelmezoSavedProperties.SelectedCartGuid, LastControllerDiagnosticsDownload);
            // The dictionary is assigned back so the saved property receives the new entry.
            VelmezoSavedProperties.LastControllerDiagnosticsLogsDownload = diagLogsDownload;
        }

        // An instance already held from an earlier call is kept; otherwise the stored record for
        // the selected cart is loaded.
        LastControllerDiagnosticsDownload ??=
            VelmezoSavedProperties.LastControllerDiagnosticsLogsDownload[VelmezoSavedProperties.SelectedCartGuid];

        // Need to copy the controllerFileInfoList to a new list, because we can't modify the list while we are enumerating it
        var copyControllerFileInfoList =
            new List<ControllerFileInfo>(LastControllerDiagnosticsDownload.ControllerFileInfoList);

        // Reconciliation needs the controller's directory listing, so without a connection the
        // saved list is left unchanged.
        if (_deviceConnection.ConnectionStatus)
        {
            // a null check for the current list will only happen right after the diagnostics.json file has been
            // successfully downloaded from the cart for the first time. The file is sent as an UpdatedFile from the
            // device in ConnectionStatusChanged, however this file transfer can overlap this method of property setup.
            // We can just pull the updated copy from the SavedProperties. However, because this method is called as a
            // result of the file transfer, this will result in some behavior where if the cart is disconnected, one
            // extra initialize call will be made and the list will be cleared, then the next time this is called, the
            // diagnostics.json file exists again and it finishes using that file as expected. We don't really want this
            // page to soft initialize because it does some background stuff that would be annoying to just do
            // everytime we navigate to this page. This is a tough thing to overcome because the diagnostics.json file
            // is different from all of other cart initializers that operate on the same connection status event.

            var controllerFileInformationList = await _controllerFileIo.GetControllerDirectoryListing();

            // An empty listing skips reconciliation entirely, so the saved list is not emptied
            // when the controller reports no files.
            if (controllerFileInformationList.Any())
            {
                foreach (ControllerFileInformation fileInformation in controllerFileInformationList)
                {
                    // Matching uses string.Equals, an exact, case-sensitive comparison of file
                    // names.
                    bool isInList = copyControllerFileInfoList.Any(f => f.FileName.Equals(fileInformation.Name));
                    if (!isInList)
                    {
                        // DateTime.MinValue together with NotDownloaded true marks a file seen on
                        // the controller but never pulled.
                        copyControllerFileInfoList.Add(new ControllerFileInfo
                            { FileName = fileInformation.Name, LastModifiedDate = DateTime.MinValue, NotDownloaded = true });
                    }
                }

                // We want to only keep the ControllerFileInfo objects that exist on the actual controller. This is
                // because our current settings file method caps the number of files that can be downloaded, and thereby
                // how many ControllerFileInfo objects that can exist. When we were supporting multiple iterations of
                // the software, there were files on the controller that existed that we did not need to validate
                // against. However, now that we have only 30 or so files they can all be available to be downloaded and
                // "re-downloaded" if necessary.
                var onControllerOnlyControllerFileInfoList = copyControllerFileInfoList
                    .Select(f => f.FileName)
                    .Except(controllerFileInformationList.Select(f => f.Name)).ToList();

                // Despite its name, this list holds names present in the saved list but absent
                // from the controller listing, and each of them is removed here.
                foreach (string fileName in onControllerOnlyControllerFileInfoList)
                {
                    _logger.Info(
                        $"Removing {fileName} from LastControllerDiagnosticsDownload.ControllerFileInfoList");
                    // FindIndex finds a match here because every name in the loop came from this
                    // same list.
                    int index = copyControllerFileInfoList.FindIndex(f =>
                        f.FileName.Equals(fileName));
                    copyControllerFileInfoList.RemoveAt(index);
                }

                // A fresh list is assigned rather than the existing one being edited in place.
                LastControllerDiagnosticsDownload.ControllerFileInfoList =
                    new List<ControllerFileInfo>(copyControllerFileInfoList);

                // The record is saved here only when entries were removed; newly added
                // not-downloaded entries stay in memory until a later save, such as a pulled-file
                // event or a record property change.
                if (onControllerOnlyControllerFileInfoList.Any())
                {
                    _logger.Info("Files were removed from LastControllerDiagnosticsDownload.ControllerFileInfoList");
                    diagLogsDownload[VelmezoSavedProperties.SelectedCartGuid] = LastControllerDiagnosticsDownload;
                    VelmezoSavedProperties.LastControllerDiagnosticsLogsDownload = diagLogsDownload;
                }
            }
        }

        // RaisePropertyChangedAllMessages only raises when the object actually changes, so we add a notify call to
        // the "bound" instance here.
        OnPropertyChanged(nameof(LastControllerDiagnosticsDownload));

        // Logs the current list as indented JSON, one log call per text line; this runs whether or
        // not the device is connected.
        _logger.Info("Files Currently in LastControllerDiagnosticsDownload.ControllerFileInfoList: ");
        string json = JsonConvert.SerializeObject(copyControllerFileInfoList, Formatting.Indented);
        foreach (string s in json.Split('\n'))
        {
            _logger.Info(s);
        }

        LoadingIndicatorText = string.Empty;
        IsBusy = false;
    }

    /// <summary>
    /// Read on each CanExecute query; RefreshView makes the commands query it again after downloads
    /// and master-mode responses.
    /// </summary>
    public bool IsConnectedAsMaster => OperationModeManager.IsConnectedAsMaster;

    /// <summary>
    /// Each download command is enabled only while connected as master. The toolkit generates a
    /// command property named after the method with a Command suffix, for example
    /// DownloadControllerDebugLogFilesCommand.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    private async Task DownloadControllerDebugLogFiles()
    {
        await RunDownloadTask(DownloadDebugLogs);
    }

    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    private async Task DownloadControllerUnloadLogFiles()
    {
        await RunDownloadTask(DownloadUnloadLogs);
    }

    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    private async Task DownloadControllerWeightLogFiles()
    {
        await RunDownloadTask(DownloadWeightLogs);
    }

    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    private async Task DownloadControllerAugerLogFiles()
    {
        await RunDownloadTask(DownloadAugerLogs);
    }

    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    private async Task DownloadControllerDriveLogFiles()
    {
        await RunDownloadTask(DownloadDriveLogs);
    }

    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    private async Task DownloadControllerGenericLogFiles()
    {
        await RunDownloadTask(DownloadGenericLogs);
    }

    /// <summary>
    /// Pulls every log category in one command, each in turn.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsConnectedAsMaster))]
    private async Task DownloadAllFiles()
    {
        await RunDownloadTask(DownloadAllLogs);
    }

    /// <summary>
    /// Records the start time before pulling, so the date reflects the attempt even if the pull
    /// fails. The pull runs on a worker thread and receives the live file list, the same list the
    /// pulled handler updates as each file completes.
    /// </summary>
    private async Task DownloadDebugLogs()
    {
        LastControllerDiagnosticsDownload.LastDebugDownloadStartDate = DateTime.Now;
        await Task.Run(() =>
            _masterDataFileIo.PullDebugLogsFromController(LastControllerDiagnosticsDownload.ControllerFileInfoList,
                _busyWithBackgroundTaskTokenSource.Token));
    }

    private async Task DownloadUnloadLogs()
    {
        LastControllerDiagnosticsDownload.LastUnloadsDownloadStartDate = DateTime.Now;
        await Task.Run(() =>
            _masterDataFileIo.PullUnloadLogsFromController(LastControllerDiagnosticsDownload.ControllerFileInfoList,
                _busyWithBackgroundTaskTokenSource.Token));
    }

    private async Task DownloadWeightLogs()
    {
        LastControllerDiagnosticsDownload.LastWeightDownloadStartDate = DateTime.Now;
        await Task.Run(() =>
            _masterDataFileIo.PullWeightLogsFromController(LastControllerDiagnosticsDownload.ControllerFileInfoList,
                _busyWithBackgroundTaskTokenSource.Token));
    }

    private async Task DownloadAugerLogs()
    {
        LastControllerDiagnosticsDownload.LastAugerDownloadStartDate = DateTime.Now;
        await Task.Run(() =>
            _masterDataFileIo.PullAugerLogsFromController(LastControllerDiagnosticsDownload.ControllerFileInfoList,
                _busyWithBackgroundTaskTokenSource.Token));
    }

    private async Task DownloadDriveLogs()
    {
        LastControllerDiagnosticsDownload.LastDriveDownloadStartDate = DateTime.Now;
        await Task.Run(() =>
            _masterDataFileIo.PullDriveLogsFromController(LastControllerDiagnosticsDownload.ControllerFileInfoList,
                _busyWithBackgroundTaskTokenSource.Token));
    }

    private async Task DownloadGenericLogs()
    {
        LastControllerDiagnosticsDownload.LastGenericDownloadStartDate = DateTime.Now;
        await Task.Run(() =>
            _masterDataFileIo.PullGenericLogsFromController(LastControllerDiagnosticsDownload.ControllerFileInfoList,
                _busyWithBackgroundTaskTokenSource.Token));
    }

    /// <summary>
    /// Runs the six categories one after another. An exception in one stops the rest, and the
    /// finally block in RunDownloadTask still resets the state.
    /// </summary>
    private async Task DownloadAllLogs()
    {
        await DownloadDebugLogs();
        await DownloadUnloadLogs();
        await DownloadWeightLogs();
        await DownloadAugerLogs();
        await DownloadDriveLogs();
        await DownloadGenericLogs();
    }

    private async Task RunDownloadTask(Func<Task> downloadTask)
    {
        // Low-bandwidth mode and the pull event handlers apply only while the download runs. The
        // restore steps below run even when the download throws, so the mode, the handlers and
        // the busy state are always reset.
        _sendingEngine.LowBandwidthMode = true;
        IsBusy = true;

        // Handlers are attached for each run and detached in finally, so repeated commands do not
        // stack duplicate handlers.
        _masterDataFileIo.ControllerFilePulling += OnMasterDataFileIoOnControllerFilePulling;
        _masterDataFileIo.ControllerFilePulled += OnMasterDataFileIoOnControllerFilePulled;
        try
        {
            await downloadTask();
        }
        finally
        {
            _masterDataFileIo.ControllerFilePulling -= OnMasterDataFileIoOnControllerFilePulling;
            _masterDataFileIo.ControllerFilePulled -= OnMasterDataFileIoOnControllerFilePulled;
            IsBusy = false;
            _sendingEngine.LowBandwidthMode = false;
        }

        // Skipped if the download throws, because the exception propagates past the finally block.
        RefreshView();
    }

    /// <summary>
    /// Shows the pull progress text produced by the event args' ToString.
    /// </summary>
    private void OnMasterDataFileIoOnControllerFilePulling(object sender, ControllerFilePullingEventArgs e)
    {
        LoadingIndicatorText = e.ToString();
    }

    /// <summary>
    /// Records one pull result. It replaces the matching entry or appends a new one, stamping
    /// LastModifiedDate with UTC now and setting NotDownloaded to the inverse of success. Example:
    /// a successful pull of a listed file sets NotDownloaded to false, while a failed one keeps it
    /// true so the file still shows as pending.
    /// </summary>
    private void OnMasterDataFileIoOnControllerFilePulled(object s, ControllerFilePulledEventArgs e)
    {
        LoadingIndicatorText = string.Empty;
        var index = LastControllerDiagnosticsDownload.ControllerFileInfoList.FindIndex(f =>
            f.FileName.Equals(e.Data.FileName));

        if (index >= 0)
        {
            // The slot gets a new ControllerFileInfo object rather than having the old one edited.
            LastControllerDiagnosticsDownload.ControllerFileInfoList[index] = new ControllerFileInfo
            {
                FileName = e.Data.FileName,
                LastModifiedDate = DateTime.UtcNow,
                NotDownloaded = !(e.Data.ResultCode == ControllerFileOperationResult.FileTransferSuccessful)
            };
        }
        else
        {
            _logger.Info($"Adding {e.Data.FileName}, LastModifiedDate => {DateTime.Now}, NotDownloaded => {!(e.Data.ResultCode == ControllerFileOperationResult.FileTransferSuccessful)}");

            LastControllerDiagnosticsDownload.ControllerFileInfoList.Add(new ControllerFileInfo
            {
                FileName = e.Data.FileName,
                LastModifiedDate = DateTime.UtcNow,
                NotDownloaded = !(e.Data.ResultCode == ControllerFileOperationResult.FileTransferSuccessful)
            });
        }

        // Shows a red toast on any result other than FileTransferSuccessful and a green toast
        // otherwise, each for five seconds.
        if (e.Data.ResultCode != ControllerFileOperationResult.FileTransferSuccessful)
        {
            _dialogs.Toast(new ToastConfig($"Failed downloading {e.Data.FileName}")
            {
                BackgroundColor = TormeVan.Common.EColors.FailRed,
                MessageTextColor = System.Drawing.Color.WhiteSmoke,
                Duration = TimeSpan.FromSeconds(5)
            });
        }
        else
        {
            _dialogs.Toast(new ToastConfig($"Done downloading {e.Data.FileName} with result: {e.Data.ResultCode}")
            {
                BackgroundColor = TormeVan.Common.EColors.SuccessGreen,
                MessageTextColor = System.Drawing.Color.WhiteSmoke,
                Duration = TimeSpan.FromSeconds(5)
            });
        }

        // RefreshView raises the UI notifications on the main thread, whichever thread raised this
        // event.
        RefreshView();

        // We have to set the property manually since the property on the viewmodel does not raise the setter event when
        // manipulating the ControllerFileInfoList property
        var newDictionaryEntry = VelmezoSavedProperties.LastControllerDiagnosticsLogsDownload;
        // The entry for the selected cart is overwritten with the updated record before the
        // dictionary is reassigned.
        newDictionaryEntry[VelmezoSavedProperties.SelectedCartGuid] = LastControllerDiagnosticsDownload;
        VelmezoSavedProperties.LastControllerDiagnosticsLogsDownload = newDictionaryEntry;
    }

    /// <summary>
    /// Requires an internet connection, then prompts until the user enters non-empty text or
    /// cancels. The emailer's status and failure handlers are attached only while the send runs.
    /// </summary>
    [RelayCommand]
    private async Task Email()
    {
        PromptResult result;
        if (!await CheckForInternetConnection())
        {
            _dialogs.Toast(ResourceStrings.NoInternet);
            return;
        }

        // user *must* type something for the issue description
        do
        {
            result = await _dialogs.PromptAsync(new PromptConfig()
            {
                Title = ResourceStrings.SendDiagnosticsDescribeIssueLabel,
                Message = ResourceStrings.SendDiagnosticsDescribeIssuePrompt
            });
        } while (result.Ok && string.IsNullOrEmpty(result.Value));

        // Cancel leaves without sending and without touching IsBusy.
        if (!result.Ok)
        {
            return;
        }

        IsBusy = true;
        _diagnosticsEmailer.StatusUpdated += DiagnosticsEmailerOnStatusUpdated;
        _diagnosticsEmailer.EmailSendFailed += DiagnosticsEmailerOnEmailSendFailed;

        await Task.Run(() =>
        {
            // LastEmailSendDate changes only when SendDiagnostics reports success.
            if (_diagnosticsEmailer.SendDiagnostics(result.Value))
            {
                // update the send diagnostics time to be now
                LastControllerDiagnosticsDownload.LastEmailSendDate = DateTime.Now;
            }

            // Wait for 1 second, because sometimes the status updated event updates this string
            // again after we set it to string.empty
            Thread.Sleep(TimeSpan.FromSeconds(1));
        }, _busyWithBackgroundTaskTokenSource.Token);
        // This method has no finally block; UnsubscribeFromEvents also detaches these two
        // handlers.
        IsBusy = false;
        _diagnosticsEmailer.StatusUpdated -= DiagnosticsEmailerOnStatusUpdated;
        _diagnosticsEmailer.EmailSendFailed -= DiagnosticsEmailerOnEmailSendFailed;
    }

    /// <summary>
    /// Shows the failure text from the emailer in an alert.
    /// </summary>
    private void DiagnosticsEmailerOnEmailSendFailed(object sender, string e)
    {
        _dialogs.Alert(e, "Sending Email Failed");
    }

    /// <summary>
    /// Shows each status message from the emailer in the loading indicator.
    /// </summary>
    private void DiagnosticsEmailerOnStatusUpdated(object sender, string e)
    {
        LoadingIndicatorText = e;
    }

    /// <summary>
    /// On the main thread, makes every download command re-check CanExecute and asks the record to
    /// raise change notifications for all of its properties.
    /// </summary>
    private void RefreshView()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            DownloadControllerDebugLogFilesCommand.NotifyCanExecuteChanged();
            DownloadControllerUnloadLogFilesCommand.NotifyCanExecuteChanged();
            DownloadControllerWeightLogFilesCommand.NotifyCanExecuteChanged();
            DownloadControllerAugerLogFilesCommand.NotifyCanExecuteChanged();
            DownloadControllerDriveLogFilesCommand.NotifyCanExecuteChanged();
            DownloadControllerGenericLogFilesCommand.NotifyCanExecuteChanged();
            DownloadAllFilesCommand.NotifyCanExecuteChanged();
            
            LastControllerDiagnosticsDownload.RaisePropertyChangedAllMessages();
        });
    }

    /// <summary>
    /// Generated IsBusy property; every change clears LoadingIndicatorText through OnIsBusyChanged.
    /// </summary>
    [ObservableProperty] private bool _isBusy;

    [ObservableProperty]
    private string _loadingIndicatorText;

    /// <summary>
    /// Because of this, callers set IsBusy before LoadingIndicatorText, since text set first would
    /// be cleared. SetupLastControllerDiagnosticDownload, for example, sets IsBusy and then the
    /// text.
    /// </summary>
    partial void OnIsBusyChanged(bool value)
    {
        LoadingIndicatorText = string.Empty;
    }

    /// <summary>
    /// Async void event handler. It blocks a worker thread for one second, then on connect
    /// validates the serial number and rebuilds the file list. When validation returns false, it
    /// returns right after navigating back, before RefreshView and before IsBusy is cleared.
    /// </summary>
    private async void DeviceConnectionOnConnectionStatusChanged(object sender, bool connected)
    {
        IsBusy = true;
        LoadingIndicatorText = "Device Connection Changed";
        await Task.Run(() => { Thread.Sleep(1000); });

        if (connected)
        {
            if (!await CheckCartSerialNumber())
            {
                return;
            }

            await SetupLastControllerDiagnosticDownload();
        }

        RefreshView();
        IsBusy = false;
    }

    /// <summary>
    /// Re-evaluates the commands' master-mode CanExecute after a 250 ms worker-thread delay.
    /// </summary>
    private async void OperationModeManagerOnMasterModeResponseReceived(object sender, EventArgs e)
    {
        // Give the cart a moment to update its shared class instance
        await Task.Run(() => { Thread.Sleep(250); });
        RefreshView();
    }

    /// <summary>
    /// Saves the record whenever one of its properties changes, except properties whose names end
    /// in DownloadMessage, which return without saving. While connected as master, it also stamps
    /// the cart and device serial numbers, using an empty string when a serial number is null.
    /// </summary>
    private void OnLastControllerDiagnosticsDownloadOnPropertyChanged(object sender, 
        System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != null && e.PropertyName.EndsWith("DownloadMessage"))
        {
            return;
        }

        
        var newDictionaryEntry = VelmezoSavedProperties.LastControllerDiagnosticsLogsDownload;

        if (OperationModeManager.IsConnectedAsMaster)
        {
            LastControllerDiagnosticsDownload.CartSerialNumber = _cartParameter.CartSerialNumber ?? string.Empty;
            LastControllerDiagnosticsDownload.FalconSerialNumber = _deviceConnection.DeviceInformation.SerialNumber ?? string.Empty;
        }

        newDictionaryEntry[VelmezoSavedProperties.SelectedCartGuid] = LastControllerDiagnosticsDownload;
        VelmezoSavedProperties.LastControllerDiagnosticsLogsDownload = newDictionaryEntry;
    }

    /// <summary>
    /// The serial number is checked only when the device is connected. A dismissed prompt navigates
    /// back and skips both setup and subscription.
    /// </summary>
    public override async Task OnAppearingAsync()
    {
        if (_deviceConnection.ConnectionStatus)
        {
            if (!await CheckCartSerialNumber())
            {
                return;
            }
        }

        await SetupLastControllerDiagnosticDownload();

        // Unsubscribing first keeps handlers from being attached twice when the page appears
        // again.
        UnsubscribeFromEvents();

        SubscribeToEvents();
    }

    /// <summary>
    /// Passes if either the live cart parameter or the saved entry for the selected cart matches
    /// the serial-number pattern. Otherwise it prompts until a matching value is entered or the
    /// dialog is dismissed, and a dismissal navigates back and returns false.
    /// </summary>
    private async Task<bool> CheckCartSerialNumber()
    {
        if (!Regex.IsMatch(_cartParameter.CartSerialNumber ?? "", ResourceStrings.CartSerialNumberRegex) &&
            !Regex.IsMatch(VelmezoSavedProperties.CartIds[VelmezoSavedProperties.SelectedCartGuid]?.CartSerialNumber ?? "", ResourceStrings.CartSerialNumberRegex))
        {
            PromptResult result;
            do
            {
                result = await _dialogs.PromptAsync(new PromptConfig()
                {
                    Title = ResourceStrings.CartSerialNotSetTitle,
                    Message = ResourceStrings.CartSerialNotSetMessage,
                    OkText = "Set",
                    CancelText = "Dismiss",
                });
            } while (result.Ok && !Regex.IsMatch(result.Text, ResourceStrings.CartSerialNumberRegex));

            if (result.Ok)
            {
                // The entered serial number is saved uppercased with NUL characters removed, and
                // the calling thread is then blocked for half a second before the method returns
                // true.
                _cartParameter.SaveCartSerialNumber(result.Text.ToUpper().Replace("\0", ""));
                Thread.Sleep(500);
            }
            else
            {
                _logger.Warn("Set Cart Serial Number dialog was dismissed. Navigating back to Diagnostics menu");
                await NavigateBackAsync();
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Requires LastControllerDiagnosticsDownload to be set, which
    /// SetupLastControllerDiagnosticDownload does before OnAppearingAsync calls this method.
    /// </summary>
    internal void SubscribeToEvents()
    {
        _deviceConnection.ConnectionStatusChanged += DeviceConnectionOnConnectionStatusChanged;
        OperationModeManager.MasterModeResponseReceived += OperationModeManagerOnMasterModeResponseReceived;

        LastControllerDiagnosticsDownload.PropertyChanged += OnLastControllerDiagnosticsDownloadOnPropertyChanged;
    }

    /// <summary>
    /// Removing a C# event handler that is not attached does nothing, so this can run before any
    /// subscription exists.
    /// </summary>
    internal void UnsubscribeFromEvents()
    {
        _deviceConnection.ConnectionStatusChanged -= DeviceConnectionOnConnectionStatusChanged;
        OperationModeManager.MasterModeResponseReceived -= OperationModeManagerOnMasterModeResponseReceived;

        // Email and file pulling events only exist as long as the page is open, and should be removed if navigating back
        _diagnosticsEmailer.StatusUpdated -= DiagnosticsEmailerOnStatusUpdated;
        _diagnosticsEmailer.EmailSendFailed -= DiagnosticsEmailerOnEmailSendFailed;
        _masterDataFileIo.ControllerFilePulling -= OnMasterDataFileIoOnControllerFilePulling;
        _masterDataFileIo.ControllerFilePulled -= OnMasterDataFileIoOnControllerFilePulled;
    }

    /// <summary>
    /// Delegates to the internet service and returns its result.
    /// </summary>
    private async Task<bool> CheckForInternetConnection()
    {
        return await _hasInternetService.CheckForInternetConnection();
    }
}
