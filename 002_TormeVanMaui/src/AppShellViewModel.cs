/*
 * This view model runs the app shell. It allows shell navigation only after the terms are
 * accepted, keeps the shown SSID current, and turns changes in machine, controller-time and
 * unload-weight parameters into sounds, toasts, dialogs and page navigation. The constructor
 * subscribes every handler and then starts the master data syncer on the thread pool, so syncer
 * events can arrive before the shell has loaded. Two boolean latches carry state from one
 * property-change callback to the next, so the auger-unfolded and auto-fold-fail alarms each sound
 * once per triggering episode. Both audio players are created on first use and reused after that.
 */
using System.Collections.Immutable;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using TormeVan.Maui.Features.PendingOperations.Pages;
using TormeVan.Maui.Utils.Exceptions;
using TormeVan.Maui.Utils.Services;
using TormeVan.Cloud.Models;
using TormeVan.Cloud.Services;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core;
using TormeVan.Core.Communication;
using TormeVan.Core.CartIds;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Parameters.Cart;
using TormeVan.Parameters.ControllerDateTime;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Parameters.UnloadWeightChange;
using RenviRio.Communication;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Plugin.Maui.Audio;
using TormeVan.Core.Communication;

namespace TormeVan.Maui;

public partial class AppShellViewModel : ObservableObject
{
    /// <summary>
    /// Backing field for Ssid; any change also raises a change notification for SsidWithAppInfo,
    /// which is built from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SsidWithAppInfo))]
    private string _ssid;

    /// <summary>
    /// Puts the app version on a second line under the SSID; for example, SSID "Cart7" and version
    /// 2.4.1 give "Cart7 \nv2.4.1 ".
    /// </summary>
    public string SsidWithAppInfo => $"{Ssid} \nv{AppInfo.Version.Major}.{AppInfo.Version.Minor}.{AppInfo.Version.Build} ";

    /// <summary>
    /// Set from the terms-and-conditions check in Loaded and NavigateHome; a change also notifies
    /// both platform-specific flags below.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(ShellEnabledAndroid))]
    [NotifyPropertyChangedFor(nameof(ShellEnabledIos))]
    [ObservableProperty]
    private bool _shellEnabled = true;

    /// <summary>
    /// Read through from the mode manager; the change notification is raised by hand in
    /// OperationModeManager_PropertyChanged.
    /// </summary>
    public bool IsConnectedAsMaster => _operationModeManager.IsConnectedAsMaster;

    /// <summary>
    /// At most one of these two flags is true on a given device, and both are false while the shell
    /// is disabled.
    /// </summary>
    public bool ShellEnabledIos => DeviceInfo.Current.Platform == DevicePlatform.iOS && ShellEnabled;
    public bool ShellEnabledAndroid => DeviceInfo.Current.Platform == DevicePlatform.Android && ShellEnabled;
    public IUnloadWeightChangeParameter UnloadWeightChangeParameter { get; }
    private readonly ILog _logger;
    private readonly IMasterDataSyncer _masterDataSyncer;
    private readonly IVelmezoSavedProperties _velmezoSavedProperties;
    private readonly IToaster _toaster;
    private readonly IUserDialogs _userDialogs;
    private readonly IAudioManager _audioManager;
    private readonly IAppInfo _appInfo;
    private readonly IWifiInfo _wifiInfo;
    private IDeviceConnection _deviceConnection;
    private readonly IParsingEngine _parsingEngine;
    private readonly ISendingEngine _sendingEngine;
    private readonly IOperationModeManager _operationModeManager;
    private IControllerDateTimeParameter _controllerDateTimeParameter;
    private IMachineStatusParameter _machineStatusParameter;
    private IMachineSensorReadingParameter _machineSensorReadingParameter;
    private readonly IPageNavigationService _pageNavigationService;
    private readonly ICartIds _cartIds;
    private readonly ICartParameter _cartParameter;
    /// <summary>
    /// Alarm latches: true means the next triggering condition may sound the alarm. Each is cleared
    /// after it sounds and set again only once its condition has gone away.
    /// </summary>
    private bool _augerUnfoldedAlarmCanSound = true;
    private bool _autoFoldAlarmCanSound = true;
    private readonly IPendingOperationManager _pendingOperationManager;
    private readonly IUnitSettings _unitSettings;
    private readonly IDigitalDisplayService _digitalDisplayService;
    private readonly IPermissionService _permissionService;
    /// <summary>
    /// Created lazily by SoundAlarm and SoundAlarm2 and then kept, so each sound file is opened
    /// only once.
    /// </summary>
    private IAudioPlayer _audioPlayer;
    private IAudioPlayer _weightAlarmAudioPlayer;
    private readonly IPusherService _pusherService;

    private IMasterDataManager MasterDataManager { get; }
    private readonly ISyncToCloudService _syncToCloudService;

    public AppShellViewModel(
        ILogProvider logprovider,
        IMasterDataSyncer masterDataSyncer,
        IUnloadWeightChangeParameter unloadWeightChangeParameter,
        IVelmezoSavedProperties velmezoSavedProperties,
        IToaster toaster,
        IUserDialogs userDialogs,
        IAudioManager audioManager,
        IAppInfo appInfo,
        IWifiInfo wifiInfo,
        IDeviceConnection deviceConnection,
        IParsingEngine parsingEngine,
        ISendingEngine sendingEngine,
        IOperationModeManager operationModeManager,
        IControllerDateTimeParameter dateTimeParameter,
        IMachineStatusParameter machineStatusParameter,
        IMachineSensorReadingParameter machineSensorReadingParameter,
        IPageNavigationService pageNavigationService,
        ICartIds cartIds,
        ICartParameter cartParameter,
        IPendingOperationManager pendingOperationManager,
        IUnitSettings unitSettings,
        IDigitalDisplayService digitalDisplayService,
        IPermissionService permissionService,
        IPusherService pusherService,
        IMasterDataManager masterDataManager,
        ISyncToCloudService syncToCloudService)
    {
        // The dependencies are stored before any event is subscribed, because the handlers read
        // these fields as soon as they fire.
        _logger = logprovider.GetLogger<AppShellViewModel>();
        _masterDataSyncer = masterDataSyncer;
        _velmezoSavedProperties = velmezoSavedProperties;
        _toaster = toaster;
        _userDialogs = userDialogs;
        _audioManager = audioManager;
        _appInfo = appInfo;
        _wifiInfo = wifiInfo;
        _deviceConnection = deviceConnection;
        _parsingEngine = parsingEngine;
        _sendingEngine = sendingEngine;
        _operationModeManager = operationModeManager;
        _controllerDateTimeParameter = dateTimeParameter;
        _machineStatusParameter = machineStatusParameter;
        _machineSensorReadingParameter = machineSensorReadingParameter;
        _pageNavigationService = pageNavigationService;
        _cartIds = cartIds;
        _cartParameter = cartParameter;
        _pendingOperationManager = pendingOperationManager;
        _unitSettings = unitSettings;
        _digitalDisplayService = digitalDisplayService;
        _permissionService = permissionService;
        _pusherService = pusherService;
        _syncToCloudService = syncToCloudService;

        // Any mode change raises IsConnectedAsMaster again and refreshes the digital display,
        // which only updates while connected as master.
        _operationModeManager.PropertyChanged += OperationModeManager_PropertyChanged;

        MasterDataManager = masterDataManager;
        UnloadWeightChangeParameter = unloadWeightChangeParameter;
        UnloadWeightChangeParameter.PropertyChanged += UnloadWeightChangeParameter_PropertyChanged;
        // Each source that can change which cart or network is current calls SetSsid: the syncer's
        // cart id change, Wi-Fi SSID changes, device connection status and network connectivity.
        _masterDataSyncer.CartIdChanged += (s, e) => SetSsid();

        // The handler ignores every Wi-Fi property except ConnectedSSID, then refreshes the SSID
        // before saving the cart ids.
        _wifiInfo.PropertyChanged += async (s, e) =>
        {
            if (e.PropertyName != nameof(IWifiInfo.ConnectedSSID)) return;

            // When we connect to a new cart via wifi, we need to manually set and save
            // the current ssid. 
            SetSsid();
            await _cartIds.SaveCartIds();
        };

        _deviceConnection.ConnectionStatusChanged += (_, _) => SetSsid();

        _controllerDateTimeParameter.PropertyChanged += _controllerDateTime_PropertyChanged;
        _machineStatusParameter.PropertyChanged += _machineStatusParameter_PropertyChanged;
        _pendingOperationManager.ExecutePermissionRequested += _pendingOperationManager_ExecutePermissionRequested;
        _masterDataSyncer.ReprogrammingRequired += _masterDataSyncer_ReprogrammingRequired;
        _masterDataSyncer.ControllerUninitializedDetected += _masterDataSyncer_ControllerUninitializedDetected;
        _masterDataSyncer.CartSerialHasNotBeenSet += MasterDataSyncerOnCartSerialHasNotBeenSet;
        // Logs the unhandled exception and then throws it again, so the crash still goes ahead
        // after it is recorded.
        MauiExceptions.UnhandledException += (sender, e) =>
        {
            _logger.Error("Crash!", (Exception)e.ExceptionObject);
            throw (Exception)e.ExceptionObject;
        };
        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

        // Only a change to the product unit string or to the weight step refreshes the digital
        // display; other unit settings are ignored.
        _unitSettings.PropertyChanged += (sender, args) =>
        {
            switch (args.PropertyName)
            {
                case nameof(IUnitSettings.CurrentProductUnitString):
                case nameof(IUnitSettings.WeightStep):
                    UpdateDigitalDisplay();
                    break;
            }
        };

        // Started without awaiting, so the constructor returns at once and the syncer runs in the
        // background.
        Task.Run(async () => { await _masterDataSyncer.StartMasterDataSyncer(); });
    }

    /// <summary>
    /// Runs on a background task. If the pending operations page is already showing, no prompt is
    /// shown. Confirming navigates there on the main thread; cancelling calls
    /// DenyExecutePermission.
    /// </summary>
    private void _pendingOperationManager_ExecutePermissionRequested(object sender, EventArgs e)
    {
        Task.Run(async () =>
        {
            if (Shell.Current.CurrentPage.GetType() != typeof(PendingOperationsPage))
            {
                if (await _userDialogs.ConfirmAsync(new ConfirmConfig()
                    {
                        Title = "Execute Pending Operations?",
                        Message = "Pending Operations were detected.",
                        OkText = "View Pending Operations",
                        CancelText = "Cancel"
                    }))
                {
                    MainThread.BeginInvokeOnMainThread(() => { _pageNavigationService.NavigateToPendingOperationsPage(); });
                }
                else _pendingOperationManager.DenyExecutePermission();
            }
        }).ThrowsExceptionOnMainThread();
    }

    /// <summary>
    /// Prompts for the cart serial until the upper-cased text matches
    /// ResourceStrings.CartSerialNumberRegex or the user dismisses. A valid entry is saved
    /// upper-cased with null characters removed, and then the cart ids are saved.
    /// </summary>
    private async void MasterDataSyncerOnCartSerialHasNotBeenSet(object sender, EventArgs e)
    {
        PromptResult result;
        do
        {
            result = await _userDialogs.PromptAsync(new PromptConfig()
            {
                Title = ResourceStrings.CartSerialNotSetTitle,
                Message = ResourceStrings.CartSerialNotSetMessage,
                OkText = "Set",
                CancelText = "Dismiss"
            });
        }
        // For example, entering an invalid serial and pressing Set opens the prompt again;
        // pressing Dismiss leaves the loop whatever text was typed.
        while (!Regex.IsMatch(result.Text.ToUpper(), ResourceStrings.CartSerialNumberRegex) &&
               result.Ok); // if text input fails test and ok was indicated, then loop until true or cancel is pressed

        // The handler unsubscribes whether the serial was set or dismissed, so later events from
        // the syncer do not open this prompt again.
        _masterDataSyncer.CartSerialHasNotBeenSet -= MasterDataSyncerOnCartSerialHasNotBeenSet;

        if (result.Ok)
        {
            _cartParameter.SaveCartSerialNumber(result.Text.ToUpper().Replace("\0", ""));
            await _cartIds.SaveCartIds();
        }
        else
        {
            _logger.Warn("Set Cart Serial Number dialog was dismissed");
        }
    }

    /// <summary>
    /// Checks the terms again, so terms accepted after the shell loaded enable it here. Then it
    /// empties the navigation stack and goes to the dashboard or to the blank page.
    /// </summary>
    [RelayCommand]
    async Task NavigateHome()
    {
        // Terms accepted since the shell loaded enable it now.
        ShellEnabled = await _permissionService.CheckIfTermsAndConditionsAccepted();
        // Keeps popping on the main thread until PopAsync returns null, so no pushed page stays
        // above the root before the absolute route is applied.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Page page;
            do
            {
                // One page is removed on each pass; the loop ends on the first null result.
                page = await Shell.Current.Navigation.PopAsync();
            } while (page != null);
        });

        // The "///" prefix makes the route absolute, which replaces the current shell location
        // instead of pushing onto it.
        if (ShellEnabled)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Shell.Current.GoToAsync("///DashboardPage");
            });
        }
        else
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Shell.Current.GoToAsync("///BlankPage");
            });
        }
    }

    /// <summary>
    /// Runs when the shell loads. The SSID is set only when the shell is enabled, and the screen is
    /// kept on in either case.
    /// </summary>
    [RelayCommand]
    private async Task Loaded()
    {
        ShellEnabled = await _permissionService.CheckIfTermsAndConditionsAccepted();

        if (ShellEnabled)
        {
            await Shell.Current.GoToAsync("///DashboardPage");
            SetSsid();
        }
        else
        {
            await Shell.Current.GoToAsync("///BlankPage");
        }

        DeviceDisplay.Current.KeepScreenOn = true;
    }

    /// <summary>
    /// Asks on the main thread whether to reprogram the controller and opens the software update
    /// page only if the user confirms. Exceptions from the dialog or the navigation are caught and
    /// dropped, because an exception leaving an async void handler would be raised on the
    /// synchronization context.
    /// </summary>
    private async void _masterDataSyncer_ReprogrammingRequired(object sender, EventArgs e)
    {
        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (await _userDialogs.ConfirmAsync(
                        "The expected controller software was not found. For the system to work correctly, " +
                        "reprogramming is required.",
                        "Controller Update Required", "Reprogram", "Cancel"))
                    await _pageNavigationService.NavigateToSoftwareUpdatePage();
            });
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Goes straight to the restore page, with no confirmation dialog.
    /// </summary>
    private async void _masterDataSyncer_ControllerUninitializedDetected(object sender, EventArgs e)
        => await _pageNavigationService.NavigateToRestorePage();

    /// <summary>
    /// Only a WheelSpeedKPH change runs the auger check and only an AutoFoldFail change runs the
    /// fold check, each only while its alarm is enabled in the saved properties.
    /// </summary>
    private void _machineStatusParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IMachineStatusParameter.WheelSpeedKPH) &&
            _velmezoSavedProperties.AugerUnfoldedAlarm)
            _checkIfSoundAlarmForAugerUnfolded();

        if (e.PropertyName == nameof(IMachineStatusParameter.AutoFoldFail) &&
            _velmezoSavedProperties.FoldFailAlarm)
            _checkIfSoundAlarmForAutoFoldFail();
    }

    /// <summary>
    /// Only the master corrects the controller clock; in other modes, controller time changes are
    /// ignored.
    /// </summary>
    private void _controllerDateTime_PropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (IsConnectedAsMaster)
            _checkTimeMisMatch();
    }

    private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        SetSsid();
    }

    /// <summary>
    /// Check first if the wheel speed is sufficient, and then if it is over the threshold.
    /// If so, sound a toast alarm and reset the _augerUnfoldedAlarmCanSound bool to false.
    /// Also, throw an info log message that only includes the current speed and threshold.
    /// </summary>
    private async void _checkIfSoundAlarmForAugerUnfolded()
    {
        // The offset creates a hysteresis band around MinimumGateCloseWheelSpeed. With a minimum
        // of 10, the alarm sounds at 13 or more and is re-armed only at 7 or less. With a minimum
        // of 2, the lower bound is held at 0 rather than -1.
        const double SPEED_OFFSET = 3;

        var lowerSpeedThreshold =
            Math.Max(0, _machineStatusParameter.MinimumGateCloseWheelSpeed - SPEED_OFFSET);

        var higherSpeedThreshold =
            _machineStatusParameter.MinimumGateCloseWheelSpeed
            + SPEED_OFFSET;

        // This re-arms the latch. Speeds strictly between the two thresholds leave it unchanged,
        // so small swings around one threshold do not repeat the alarm.
        if (lowerSpeedThreshold >= _machineStatusParameter.WheelSpeedKPH) _augerUnfoldedAlarmCanSound = true;

        // The alarm also needs the fold position to be past SpoutActiveFoldPosition; with the fold
        // at or below that position, it stays silent at any speed.
        if (_augerUnfoldedAlarmCanSound
            && _machineStatusParameter.WheelSpeedKPH >= higherSpeedThreshold
            && _machineSensorReadingParameter.Fold.Position > _machineStatusParameter.SpoutActiveFoldPosition)
        {
            await SoundAlarm();
            _toaster.AugerUnfoldedAlarmToast();
            _logger.Info($"The alarm has been set off as current wheel speed ({_machineStatusParameter.WheelSpeedKPH}) " +
                         $"is more than higherSpeedThreshold (${higherSpeedThreshold})");
            // The latch is cleared only after the sound has started, which holds the alarm back
            // until the speed drops to the lower threshold.
            _augerUnfoldedAlarmCanSound = false;
        }
    }

    /// <summary>
    /// Check if AutoFoldFail has been set AND if SoundAlarm has been passed over by another if statement.
    /// If so, sound a toast alarm and reset the _autoFoldAlarmCanSound bool to false.
    /// </summary>
    private async void _checkIfSoundAlarmForAutoFoldFail()
    {
        // A false AutoFoldFail re-arms the latch, so each change from false to true gives one
        // toast and one sound.
        if (!_machineStatusParameter.AutoFoldFail) _autoFoldAlarmCanSound = true;

        if (_autoFoldAlarmCanSound
            && _machineStatusParameter.AutoFoldFail)
        {
            // The latch is cleared before the await, so a callback that arrives while the sound is
            // loading sees it already false and does not toast again.
            _autoFoldAlarmCanSound = false;
            _toaster.AutoFoldFailToast();

            await SoundAlarm();
        }
    }

    /// <summary>
    /// The controller clock is set to the phone's clock only outside low-bandwidth mode, only in
    /// the Walk initialize state, and only when the clocks differ by more than two minutes in
    /// either direction. For example, a controller at 10:00 and a phone at 10:03 differ by 3
    /// minutes, so the clock is set.
    /// </summary>
    private void _checkTimeMisMatch()
    {
        if (!_sendingEngine.LowBandwidthMode &&
            (_controllerDateTimeParameter.ControllerDateTime - DateTime.Now).Duration() > TimeSpan.FromMinutes(2) &&
            _machineStatusParameter.MasterDataInitializeState == MasterDataInitializeState.Walk)
        {
            _controllerDateTimeParameter.SetDateTime(DateTime.Now);
            _logger.Info("Controller time has been automatically set to " + DateTime.Now.ToString());
        }
    }

    private void SetSsid()
    {
        // Starts from the Wi-Fi SSID with surrounding double quotes trimmed; with no Wi-Fi info or
        // no SSID, it starts from an empty string.
        Ssid = _wifiInfo?.ConnectedSSID?.Trim('"') ?? string.Empty;

        // While the device connection is up, the live Wi-Fi name is kept.
        if (_deviceConnection.ConnectionStatus)
        {
            return;
        }

        // When not connected, it falls back to the saved SSID of the selected cart; if that cart
        // is not found, the Wi-Fi value stays.
        if (!_velmezoSavedProperties.CartIds.TryGetValue(_velmezoSavedProperties.SelectedCartGuid, out var cart))
        {
            return;
        }

        Ssid = cart.SSID;
    }

    private void OperationModeManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(IsConnectedAsMaster));
        UpdateDigitalDisplay();
    }

    /// <summary>
    /// The four cases match in all but the alarm number. Each sounds and toasts only when its alarm
    /// has just become true during an unload or unload-cart event and the weight alarms are
    /// enabled. Senders that are not an IUnloadWeightChangeParameter are ignored.
    /// </summary>
    private async void UnloadWeightChangeParameter_PropertyChanged(object sender,
        PropertyChangedEventArgs e)
    {
        if (sender is not IUnloadWeightChangeParameter parameter) return;
        switch (e.PropertyName)
        {
            case nameof(IUnloadWeightChangeParameter.WeightAlarm1Reached) when
                parameter.WeightAlarm1Reached &&
                (parameter.UnloadEventMode == UnloadEventMode.UnloadInProgress
                 || parameter.UnloadEventMode == UnloadEventMode.UnloadCartInProgress)
                && _velmezoSavedProperties.UnloadWeightAlarms:
                _logger.Info(ResourceStrings.Alarm1reached);
                await SoundAlarm2();
                _toaster.WeightAlarmToast();
                break;
            case nameof(IUnloadWeightChangeParameter.WeightAlarm2Reached) when
                parameter.WeightAlarm2Reached &&
                (parameter.UnloadEventMode == UnloadEventMode.UnloadInProgress
                 || parameter.UnloadEventMode == UnloadEventMode.UnloadCartInProgress)
                && _velmezoSavedProperties.UnloadWeightAlarms:
                _logger.Info(ResourceStrings.Alarm2reached);
                await SoundAlarm2();
                _toaster.WeightAlarmToast();
                break;
            case nameof(IUnloadWeightChangeParameter.WeightAlarm3Reached) when
                parameter.WeightAlarm3Reached &&
                (parameter.UnloadEventMode == UnloadEventMode.UnloadInProgress
                 || parameter.UnloadEventMode == UnloadEventMode.UnloadCartInProgress)
                && _velmezoSavedProperties.UnloadWeightAlarms:
                _logger.Info(ResourceStrings.Alarm3reached);
                await SoundAlarm2();
                _toaster.WeightAlarmToast();
                break;
            case nameof(IUnloadWeightChangeParameter.WeightAlarm4Reached) when
                parameter.WeightAlarm4Reached &&
                (parameter.UnloadEventMode == UnloadEventMode.UnloadInProgress
                 || parameter.UnloadEventMode == UnloadEventMode.UnloadCartInProgress)
                && _velmezoSavedProperties.UnloadWeightAlarms:
                _logger.Info(ResourceStrings.Alarm4reached);
                await SoundAlarm2();
                _toaster.WeightAlarmToast();
                break;
        }
    }

    /// <summary>
    /// The warning sound is loaded from the app package on the first alarm. Seek(0) makes every
    /// later call replay it from the start.
    /// </summary>
    private async Task SoundAlarm()
    {
        if (_audioPlayer is null)
            _audioPlayer ??= _audioManager.CreatePlayer(
                await FileSystem.OpenAppPackageFileAsync("Warning-beeping-sound.mp3"));

        _audioPlayer.Seek(0);
        _audioPlayer.Play();
    }

    /// <summary>
    /// Weight alarms use their own player and sound file, so they do not share a playback position
    /// with the warning alarm.
    /// </summary>
    private async Task SoundAlarm2()
    {
        if (_weightAlarmAudioPlayer is null)
            _weightAlarmAudioPlayer ??= _audioManager.CreatePlayer(
                await FileSystem.OpenAppPackageFileAsync("Question-sound-effect.mp3"));

        _weightAlarmAudioPlayer.Seek(0);
        _weightAlarmAudioPlayer.Play();
    }

    /// <summary>
    /// Only the master pushes to the display; the cast to int drops the fraction, so a tare point
    /// of 12.7 is sent as 12.
    /// </summary>
    private void UpdateDigitalDisplay()
    {
        if (IsConnectedAsMaster)
        {
            _digitalDisplayService.UpdateDigitalDisplay((int)_velmezoSavedProperties.ZeroTarePointValue);
        }
    }

    /// <summary>
    /// Handle realtime data received from cloud - update existing farm objects
    /// </summary>
    private void PusherService_RealtimeDataReceived(object sender, IosCloudRealtimeData data)
    {
        // Each entry is looked up by id in the matching farm info list, and its accumulated weight
        // is overwritten. Unknown ids and missing weights leave local objects unchanged; volumes
        // are only logged.
        _logger.Info($"[IosCloudRealtimeData] Received at {data.Timestamp}");

        foreach (var field in data.Fields)
        {
            _logger.Info($"Field ID: {field.FieldId}, Weight: {field.AccumulatedWeight}, Volume: {field.AccumulatedVolume}");

            // Linear search by id; when ids are duplicated, only the first match is updated.
            var existingField = MasterDataManager.FarmInfo.Fields.FirstOrDefault(f => f.Id == field.FieldId);
            if (existingField != null)
            {
                if (field.AccumulatedWeight.HasValue)
                {
                    // The received weight replaces the stored accumulated value rather than adding
                    // to it.
                    existingField.AccumulatedWeightKg = (double)field.AccumulatedWeight.Value;
                    _logger.Info($"[Realtime Data] Updating field " + existingField.Name);
                }
            }
        }

        foreach (var truck in data.Truckloads)
        {
            _logger.Info($"Truckload ID: {truck.TruckloadId}, Weight: {truck.AccumulatedWeight}, Volume: {truck.AccumulatedVolume}");

            // Trucks are matched on TruckloadId, and updates are made without a per-item log line.
            var existingTruck = MasterDataManager.FarmInfo.Trucks.FirstOrDefault(t => t.Id == truck.TruckloadId);
            if (existingTruck != null)
            {
                if (truck.AccumulatedWeight.HasValue)
                {
                    existingTruck.AccumulatedWeightKg = (double)truck.AccumulatedWeight.Value;
                }
            }
        }

        foreach (var bin in data.Bins)
        {
            _logger.Info($"Bin ID: {bin.BinId}, Weight: {bin.AccumulatedWeight}, Volume: {bin.AccumulatedVolume}");

            // Bins follow the same match-and-overwrite rule as fields and trucks.
            var existingBin = MasterDataManager.FarmInfo.Bins.FirstOrDefault(b => b.Id == bin.BinId);
            if (existingBin != null)
            {
                if (bin.AccumulatedWeight.HasValue)
                {
                    existingBin.AccumulatedWeightKg = (double)bin.AccumulatedWeight.Value;
                }
            }
        }
    }
}
