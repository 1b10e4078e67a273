/*
 * Runs the page that reprograms a connected controller with firmware embedded in this assembly.
 * UpdateControllers builds the list of connected controllers and picks one. Picking a controller
 * refreshes its version details and the firmware files for its hardware platform. The Reprogram
 * command checks for a downgrade, may ask for a password, and then starts the reprogrammer.
 * ReprogramStatusUpdate events then move the five step states (master, reboot, reformat, transfer,
 * finalize) from Init to Running to Success or Fail. OnAppearingAsync and OnDisappearingAsync
 * attach and detach the event handlers, so they need to be called in pairs.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Common;
using TormeVan.Maui.Features.Controller.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core.DataModels;
using RenviRio.Communication;
using RenviRio.Communication.Wifi;
using RenviRio.Protocol;
using RenviRio.Reprogramming;
using Microsoft.Maui.ApplicationModel;
using Common.Logging;
using Common.Tools;

namespace TormeVan.Maui.Features.Controller.Pages;

public partial class ReprogrammingPageViewModel : BasePageViewModel
{

    private const int DeviceInfoPollingPeriodMs = 5000;

    /// <summary>
    /// Holds the firmware images that match the selected controller's hardware platform, in sorted
    /// order. PopulateControllerFileListing clears and refills it in place.
    /// </summary>
    public ObservableCollection<ControllerAppObject> AppFileData { get; }

    [ObservableProperty] private string _currentControllerSerialNumber;

    [ObservableProperty] private string _currentControllerName;

    [ObservableProperty] private string _currentControllerSoftwareVer;

    [ObservableProperty] private bool _isControllerConnected;

    [ObservableProperty] private ControllerAppObject _selectedAppFileData;

    [ObservableProperty] private DeviceConnectionDisplayObject _selectedController;

    [ObservableProperty] private bool _showFailed;

    [ObservableProperty] private SoftwareVersion _currentSoftwareVersion;

    [ObservableProperty] private string _currentSoftwareVersionString;

    [ObservableProperty] private string _failReasonString;

    [ObservableProperty] private int _transferProgress;

    /// <summary>
    /// MasterState is the overall result and the other four track each stage. ResetStates,
    /// Reprogrammer_ReprogramStatusUpdate and SetRunningToFail are the only places that change
    /// them.
    /// </summary>
    [ObservableProperty] private ReprogrammingStepState _masterState;
    [ObservableProperty] private ReprogrammingStepState _rebootState;
    [ObservableProperty] private ReprogrammingStepState _reformatState;
    [ObservableProperty] private ReprogrammingStepState _transferState;
    [ObservableProperty] private ReprogrammingStepState _finalizeState;

    /// <summary>
    /// UpdateControllers replaces this with a new collection instead of clearing it, so bindings
    /// receive a property change for the whole list.
    /// </summary>
    [ObservableProperty] private ObservableCollection<DeviceConnectionDisplayObject> _controllerDisplayObjects;
    /// <summary>
    /// Assigned from the navigation attributes in OnAttributesReceived.
    /// </summary>
    private Assembly _solutionAssembly;
    /// <summary>
    /// Snapshot of the manager's ConnectedDevices taken by the latest UpdateControllers call,
    /// including disconnected entries.
    /// </summary>
    private IEnumerable<IDeviceConnection> _controllers;
    private readonly ILogProvider _logProvider;
    private readonly ILog _logger;
    private readonly IReprogrammer _reprogrammer;
    private readonly IUserDialogs _userDialogs;
    private readonly IDeviceConnection _deviceConnection;
    private readonly IBaseDeviceConnectionManager _deviceConnectionManager;

    public ReprogrammingPageViewModel(
        IDeviceConnection deviceConnection, IBaseDeviceConnectionManager deviceConnectionManager,
        BasePageService basePageService, ILogProvider logProvider, IUserDialogs userDialogs, IReprogrammer reprogrammer
    ) : base(basePageService)
    {
        _deviceConnection = deviceConnection;
        _deviceConnectionManager = deviceConnectionManager;
        _logProvider = logProvider;
        _logger = _logProvider.GetLogger<ReprogrammingPageViewModel>();
        _userDialogs = userDialogs;
        _reprogrammer = reprogrammer;

        // Both collections must exist before UpdateControllers runs, because it reads
        // ControllerDisplayObjects and may trigger PopulateControllerFileListing.
        ControllerDisplayObjects = new ObservableCollection<DeviceConnectionDisplayObject>();
        AppFileData = new ObservableCollection<ControllerAppObject>();

        // The refresh runs before any navigation attributes arrive. Any firmware listing at this
        // point comes from the selected controller alone.
        UpdateControllers();
        UpdateCurrentVersionInfo();
    }

    public override Task OnAppearingAsync()
    {
        UpdateControllers();
        UpdateCurrentVersionInfo();
        // Handlers are added on every appearance and removed in OnDisappearingAsync. Skipping that
        // removal would attach a second handler the next time the page appears.
        _reprogrammer.ReprogramStatusUpdate += Reprogrammer_ReprogramStatusUpdate;
        _deviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;
        if (_deviceConnectionManager is TcpDeviceConnectionManager tcpDeviceConnectionManager)
        {
            // On a TCP manager, PollSlaves is set on a thread-pool thread and the task is not
            // awaited, so appearing does not wait for it.
            Task.Run(() => tcpDeviceConnectionManager.PollSlaves = true);
        }

        return base.OnAppearingAsync();
    }

    /// <summary>
    /// Refreshes the controller list and the version details whenever the manager reports a change
    /// in connected devices.
    /// </summary>
    private void TcpDeviceConnectionManagerOnConnectedDevicesUpdated(object sender, IList<IDeviceConnection> e)
    {
        UpdateControllers();
        UpdateCurrentVersionInfo();
    }

    public override Task OnDisappearingAsync()
    {
        // Mirrors the subscriptions in OnAppearingAsync so the hidden page stops reacting to
        // reprogrammer and connection events.
        _reprogrammer.ReprogramStatusUpdate -= Reprogrammer_ReprogramStatusUpdate;
        _deviceConnection.ConnectionStatusChanged -= _deviceConnection_ConnectionStatusChanged;
        _deviceConnectionManager.ConnectedDevicesUpdated -= TcpDeviceConnectionManagerOnConnectedDevicesUpdated;
        if (_deviceConnectionManager is TcpDeviceConnectionManager tcpDeviceConnectionManager)
        {
            // Turns TCP polling off again, also without awaiting.
            Task.Run(() => tcpDeviceConnectionManager.PollSlaves = false);
            
        }

        return base.OnDisappearingAsync();
    }

    protected override Task OnAttributesReceived(object attributes)
    {
        // The attributes must be an Assembly, or this cast throws InvalidCastException.
        _solutionAssembly = (Assembly)attributes;
        UpdateControllers();
        UpdateCurrentVersionInfo();
        PopulateControllerFileListing();
        return base.OnAttributesReceived(attributes);
    }

    #region ALl the events

    [RelayCommand]
    private async Task Reprogram()
    {
        if (!ControllerDisplayObjects.Any()) return;
        if (SelectedController.DeviceConnection == null)
        {
            // When the selected entry has no connection, the first listed controller is used
            // instead.
            SelectedController = ControllerDisplayObjects.First();
        }
        
        ShowFailed = false;

        if (SelectedAppFileData == null) return;

        var warningMessage = string.Empty;
        // Compares the controller's version with the file's, major then minor then patch. Current
        // 3.0.0 against file 2.9.9 gives MajorVersionLower. Current 2.3.1 against 2.3.0 has equal
        // minors and a larger patch, so it gives MinorVersionLower. An equal or newer file gives
        // no warning.
        if (CurrentSoftwareVersion.Major > SelectedAppFileData.VersionInfo.Major)
        {
            warningMessage = ResourceStrings.MajorVersionLower;
        }

        else if (CurrentSoftwareVersion.Major == SelectedAppFileData.VersionInfo.Major)
        {
            if (CurrentSoftwareVersion.Minor > SelectedAppFileData.VersionInfo.Minor ||
                (CurrentSoftwareVersion.Minor == SelectedAppFileData.VersionInfo.Minor &&
                 CurrentSoftwareVersion.Patch > SelectedAppFileData.VersionInfo.Patch))
            {
                warningMessage = ResourceStrings.MinorVersionLower;
            }
        }

        // Because && short-circuits, the confirm dialog appears only when there is a warning.
        // Declining it cancels the run.
        var isCanceled = !string.IsNullOrEmpty(warningMessage) && !await _userDialogs.ConfirmAsync(
            warningMessage,
            ResourceStrings.ReprogramWarningTitle,
            ResourceStrings.ReprogramAnyway);

        if (isCanceled) return;

        // The password prompt applies only when the selected controller has one of these
        // two part numbers.
        var isItDangerTime = new uint[] { 80000002u, 81000002u }.Contains(SelectedController.DeviceConnection.DeviceInformation.PartNumber);
        if (isItDangerTime)
        {
            // The prompt text is compared to a fixed literal with an ordinal, case-sensitive
            // Equals.
            var result = await _userDialogs.PromptAsync(new PromptConfig
            {
                InputType = InputType.Password,
                Title = ResourceStrings.PasswordRequired,
                Message = ResourceStrings.PasswordRequiredMessage
            });

            if (!result.Text.Equals("REPROGRAMMING_PASSWORD_PLACEHOLDER"))
            {
                // A wrong entry is only logged and the command returns. The user sees no message
                // and the step states stay as they were.
                _logger.Warn("Reprogramming password entered incorrectly");
                return;
            }
        }
        
        // Clears step states left over from an earlier run so that SetRunningToFail only fails
        // steps that belong to this attempt.
        ResetStates();
        MasterState = ReprogrammingStepState.Running; // usually set by the reprogrammmer, but triggering it immediately.
        // This call is not awaited. Progress arrives through Reprogrammer_ReprogramStatusUpdate.
        SelectedAppFileData.ReprogramController(SelectedController.DeviceConnection, _reprogrammer);
    }

    #endregion

    #region Events to take care of

    private void _deviceConnection_ConnectionStatusChanged(object sender, bool connected)
    {
        // The refresh is posted to the main thread because it replaces bound collections and
        // properties.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            UpdateControllers();
            UpdateCurrentVersionInfo();
        });
    }

    /// <summary>
    /// Maps reprogrammer states onto the step indicators. Each stage-entry state marks the previous
    /// step Success and the next step Running: Rebooting, then ErasingSector, then
    /// TransferringReprogrammingData, then Finalize, then Succeeded. States before Rebooting are
    /// only logged.
    /// </summary>
    private void Reprogrammer_ReprogramStatusUpdate(object sender, ReprogramEventArgs e)
    {
        switch (e.CurrentState)
        {
            case ReprogramState.NotStarted:
                _logger.Info("REPROGRAMMER NOT STARTED");
                return;

            case ReprogramState.Start:
                _logger.Info("REPROGRAMMER Start");
                return;

            case ReprogramState.Connecting:
                _logger.Info("REPROGRAMMER Connecting");
                return;

            case ReprogramState.Disconnecting:
                _logger.Info("REPROGRAMMER Disconnecting");
                return;

            case ReprogramState.Rebooting:
                _logger.Info("REPROGRAMMER Rebooting");
                RebootState = ReprogrammingStepState.Running;
                return;

            case ReprogramState.ErasingSector:
                _logger.Info("REPROGRAMMER Erasing Sector");
                RebootState = ReprogrammingStepState.Success;
                ReformatState = ReprogrammingStepState.Running;
                return;

            case ReprogramState.TransferringReprogrammingData:
                ReformatState = ReprogrammingStepState.Success;
                TransferState = ReprogrammingStepState.Running;
                // TransferringReprogrammingData can arrive repeatedly. Each event updates the
                // percentage and sets the same two states again.
                TransferProgress = e.PercentageComplete;
                _logger.Info($"REPROGRAMMER Transferring Reprogramming Data : {TransferProgress}");
                return;

            case ReprogramState.Finalize:
                _logger.Info("REPROGRAMMER Reprogram Finalizing");
                TransferState = ReprogrammingStepState.Success;
                FinalizeState = ReprogrammingStepState.Running;
                return;

            case ReprogramState.Succeeded:
                _logger.Info("REPROGRAMMER Succeeded");
                FinalizeState = ReprogrammingStepState.Success;
                MasterState = ReprogrammingStepState.Success;
                DisplaySuccessDialogue();
                // The success alert is requested first, then navigation home is queued on the main
                // thread without being awaited, so this handler returns at once.
                MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await NavigateHome();
                    }
                );
                return;

            case ReprogramState.Failed:
                _logger.Info("REPROGRAMMER Failed");
                // The readable reason is set before SetRunningToFail makes the failure section
                // visible.
                FailReasonString = GetFailReasonString(e.CurrentStatus);
                SetRunningToFail();
                return;
        }
    }

    #endregion

    /// <summary>
    /// A null selection is ignored, so details and files from the previous controller stay on
    /// screen.
    /// </summary>
    partial void OnSelectedControllerChanged(DeviceConnectionDisplayObject value)
    {
        if (value == null) return;
        UpdateCurrentVersionInfo();
        PopulateControllerFileListing();
    }

    partial void OnCurrentSoftwareVersionChanged(SoftwareVersion value)
    {
        // Keeps a string copy of the version for binding.
        CurrentSoftwareVersionString = value.ToString();
    }

    private void DisplaySuccessDialogue()
    {
        _userDialogs.Alert(
            ResourceStrings.ReprogrammedMessage,
            ResourceStrings.ReprogrammedTitle
        );
    }

    /// <summary>
    /// Turns a status enum name into a sentence. A name such as SOME_ERROR becomes "Some error."
    /// Successful and None give an empty string.
    /// </summary>
    private static string GetFailReasonString(ReprogramStatusCode currentStatus)
    {
        var reason = "";
        if (currentStatus == ReprogramStatusCode.Successful || currentStatus == ReprogramStatusCode.None)
        {
            return reason;
        }

        reason = currentStatus.ToString().ToLower().Replace('_', ' ');
        // Guards reason[0] and the range slice against an empty enum name.
        if (reason.Length > 0)
        {
            reason = char.ToUpper(reason[0]) + reason[1..];
            reason += ".";
        }

        return reason;
    }

    private void ResetStates()
    {
        MasterState = ReprogrammingStepState.Init;
        RebootState = ReprogrammingStepState.Init;
        ReformatState = ReprogrammingStepState.Init;
        TransferState = ReprogrammingStepState.Init;
        FinalizeState = ReprogrammingStepState.Init;
    }

    /// <summary>
    /// Only steps currently Running become Fail. Completed steps keep Success and untouched steps
    /// keep Init, so the display shows where the run stopped.
    /// </summary>
    private void SetRunningToFail()
    {
        if (MasterState == ReprogrammingStepState.Running)
        {
            MasterState = ReprogrammingStepState.Fail;
        }

        if (RebootState == ReprogrammingStepState.Running)
        {
            RebootState = ReprogrammingStepState.Fail;
        }

        if (ReformatState == ReprogrammingStepState.Running)
        {
            ReformatState = ReprogrammingStepState.Fail;
        }

        if (TransferState == ReprogrammingStepState.Running)
        {
            TransferState = ReprogrammingStepState.Fail;
        }

        if (FinalizeState == ReprogrammingStepState.Running)
        {
            FinalizeState = ReprogrammingStepState.Fail;
        }

        ShowFailed = true;
    }

    /// <summary>
    /// Reads every manifest resource name in the assembly that declares this view model. It keeps
    /// the names that match the platform's regex, loads each one fully into memory as a
    /// ControllerAppObject, sorts them, and selects the first.
    /// </summary>
    private void PopulateControllerFileListing()
    {
        AppFileData.Clear();
        var assembly = GetType().GetTypeInfo().Assembly;
        var firmwareFilePaths = assembly.GetManifestResourceNames();
        
        // If there is no selected controller, no device information, or an unlisted platform, the
        // list is empty. AppFileData then stays empty and SelectedAppFileData keeps its earlier
        // value.
        var reprogrammingFileObjects =
            (SelectedController?.DeviceConnection?.DeviceInformation?.HardwarePlatform switch
            {
                HardwarePlatForm.Falcon =>
                    firmwareFilePaths.Where(f => Regex.IsMatch(f, ControllerAppObject.FalconFirmwareRegex)),
                HardwarePlatForm.FalconPlus =>
                    firmwareFilePaths.Where(f => Regex.IsMatch(f, ControllerAppObject.FalconPlusFirmwareRegex)),
                HardwarePlatForm.VelmezoThrasher =>
                    firmwareFilePaths.Where(f => Regex.IsMatch(f, ControllerAppObject.VelmezoThrasherFirmwareRegex)),
                HardwarePlatForm.VelmezoThrasherPlus =>
                    firmwareFilePaths.Where(f => Regex.IsMatch(f, ControllerAppObject.VelmezoThrasherPlusFirmwareRegex)),
                _ => new List<string>()
            }).ToList()
            .Select(file =>
            {
                using var ms = new MemoryStream();
                // If the resource stream is null, the ?. skips the copy and the object is built
                // with an empty byte array.
                assembly.GetManifestResourceStream(file)?.CopyTo(ms);
                return new ControllerAppObject(_logProvider, file, ms.ToArray());
            }).ToList();

        // Sorting in a list before putting it in the observable collection I think has better perf than I expected
        reprogrammingFileObjects.Sort();
        // Items are added one at a time, so each addition raises its own collection change.
        reprogrammingFileObjects.ForEach(f => { AppFileData.Add(f); });

        // The first file in sort order becomes the default selection.
        if (AppFileData.Count != 0)
        {
            SelectedAppFileData = AppFileData.First();
        }
    }

    private void UpdateCurrentVersionInfo()
    {
        // Reflects the injected _deviceConnection, which may not be the selected controller's
        // connection.
        IsControllerConnected = _deviceConnection.ConnectionStatus;
        if (SelectedController?.DeviceConnection != null)
        {
            // Assigning CurrentSoftwareVersion also updates CurrentSoftwareVersionString through
            // OnCurrentSoftwareVersionChanged. The same version is also passed on as the displayed
            // software version.
            CurrentSoftwareVersion = SelectedController.DeviceConnection.DeviceInformation.ApplicationSoftwareVersion;
            SetControllerInfo(
                SelectedController.DeviceConnection.DeviceInformation.DeviceName,
                SelectedController.DeviceConnection.DeviceInformation.SerialNumber,
                CurrentSoftwareVersion.ToString());
        }
        else
        {
            // With no selected connection, all three fields show the NoConnection text.
            SetControllerInfo(ResourceStrings.NoConnection, ResourceStrings.NoConnection, ResourceStrings.NoConnection);
        }
    }

    private void SetControllerInfo(string controllerName, string serialNumber, string softwareVer)
    {
        CurrentControllerName = controllerName;
        CurrentControllerSerialNumber = serialNumber;
        CurrentControllerSoftwareVer = softwareVer;
    }

    /// <summary>
    /// Because the method is async void, callers continue before the retry delay finishes and
    /// cannot observe exceptions from it. If the first read is empty, the device list is read once
    /// more after three seconds.
    /// </summary>
    private async void UpdateControllers()
    {
        _controllers = _deviceConnectionManager.ConnectedDevices;
        if (!_controllers.Any())
        {
            await Task.Delay(TimeSpan.FromSeconds(3)); // In some cases, the app itself triggers the update so continue waiting after a delay.
            _controllers = _deviceConnectionManager.ConnectedDevices;
        }
        
        // Captured before the collection is replaced, so that the same connection object can be
        // found again by reference.
        var previousConnection = SelectedController?.DeviceConnection;
        ControllerDisplayObjects = new ObservableCollection<DeviceConnectionDisplayObject>();
        // Only devices reporting ConnectionStatus true that also have DeviceInformation are
        // listed. They are shown under their device name.
        foreach (var controller in _controllers.Where(d => d.ConnectionStatus))
        {
            if (controller.DeviceInformation != null)
            {
                ControllerDisplayObjects.Add(new DeviceConnectionDisplayObject(
                    controller.DeviceInformation.DeviceName, controller));
            }
        }

        // With nothing listed, SelectedController keeps its old value even though that controller
        // no longer appears in the list.
        if (!ControllerDisplayObjects.Any()) return;
        // The previously selected controller is kept if still present, else the first is selected.
        // This triggers OnSelectedControllerChanged, which refreshes the version info and the firmware list.
        SelectedController = ControllerDisplayObjects.FirstOrDefault(c => c.DeviceConnection == previousConnection)
                             ?? ControllerDisplayObjects.First();
    }
}
