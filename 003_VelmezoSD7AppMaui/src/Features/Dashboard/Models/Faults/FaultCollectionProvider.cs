/*
 * Keeps a fixed set of fault objects up to date for the connected controller and publishes the
 * active ones as ActiveFaults, raising PropertyChanged when that list changes. EvaluateFaults
 * recomputes the Active flags from connection status, the error and main parameters and the
 * current Shell page. It runs at construction, on any error-parameter change, on three
 * main-parameter properties and on connection changes. A connection change also re-runs the
 * part-number and software-version checks, whose flags EvaluateFaults leaves as they are while
 * connected. FaultButtonClicked shows a fault's text and, for faults that carry an Action, runs it
 * after the user confirms.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Velmezo.SD7.App.Maui.Utils;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using RenviRio.Communication;
using Common.Tools;
using Common.Logging;
using Velmezo.SD7.App.Maui.Features.Presets.Pages;
using Velmezo.SD7.App.Maui.Features.Calibration.Pages;
using Velmezo.SD7.Parameters.Enums;
using RenviRio.Protocol;
using Velmezo.SD7.App.Maui.Utils.Services;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public partial class FaultCollectionProvider : IFaultCollectionProvider, System.ComponentModel.INotifyPropertyChanged
{
    #region Faults

    /// <summary>
    /// Each fault is a single static instance, so its Active flag and Action are shared by every
    /// FaultCollectionProvider.
    /// </summary>
    private static readonly DisconnectedFault FaultDisconnectedFault = new();
    private static readonly ResetTimerRunningFault FaultResetTimerRunningFault = new();
    private static readonly DownPressureOutputFault FaultDownPressureOutputFault = new();
    private static readonly TineSensorFault FaultTineSensorFault = new();
    private static readonly TineIncreaseOutputFault FaultTineIncreaseOutputFault = new();
    private static readonly TineDecreaseOutputFault FaultTineDecreaseOutputFault = new();
    private static readonly PitchSensorFault FaultPitchSensorFault = new();
    private static readonly PitchIncreaseOutputFault FaultPitchIncreaseOutputFault = new();
    private static readonly PitchDecreaseOutputFault FaultPitchDecreaseOutputFault = new();
    private static readonly SteeringControlFault FaultSteeringControlFault = new();
    private static readonly LeftWheelSensorFault FaultLeftWheelSensorFault = new();
    private static readonly LeftWheelIncreaseOutputFault FaultLeftWheelIncreaseOutputFault = new();
    private static readonly LeftWheelDecreaseOutputFault FaultLeftWheelDecreaseOutputFault = new();
    private static readonly RightWheelSensorFault FaultRightWheelSensorFault = new();
    private static readonly RightWheelIncreaseOutputFault FaultRightWheelIncreaseOutputFault = new();
    private static readonly RightWheelDecreaseOutputFault FaultRightWheelDecreaseOutputFault = new();
    private static readonly LeftWingSensorFault FaultLeftWingSensorFault = new();
    private static readonly RightWingSensorFault FaultRightWingSensorFault = new();
    private static readonly LatchOutputFault FaultLatchOutputFault = new();
    private static readonly LeftLatchFault FaultLeftLatchFault = new();
    private static readonly RightLatchFault FaultRightLatchFault = new();
    private static readonly DHarnessFault FaultDHarnessFault = new();
    private static readonly BHarnessFault FaultBHarnessFault = new();
    private static readonly TineTimeoutFault FaultTineTimeoutFault = new();
    private static readonly PitchTimeoutFault FaultPitchTimeoutFault = new();
    private static readonly LeftWheelTimeoutFault FaultLeftWheelTimeoutFault = new();
    private static readonly RightWheelTimeoutFault FaultRightWheelTimeoutFault = new();
    private static readonly TineManualFault FaultTineManualFault = new();
    private static readonly PitchManualFault FaultPitchManualFault = new();
    private static readonly LeftWheelManualFault FaultLeftWheelManualFault = new();
    private static readonly RightWheelManualFault FaultRightWheelManualFault = new();
    private static readonly LatchManualFault FaultLatchManualFault = new();
    private static readonly DownPressureManualFault FaultDownPressureManualFault = new();
    private static readonly CalibrationModeFault FaultCalibrationMode = new();
    private static readonly TinePhasingFault FaultTinePhasing = new();
    private static readonly ControllerProgrammedWithDifferentVelmezoProductFault FaultControllerProgrammedWithDifferentVelmezoProductFault = new();
    private static readonly MismatchSoftwareVersionFault FaultMismatchSoftwareVersionFault = new();
    private static readonly CannotSavePresetsWhenOfflineFault FaultCannotSavePresetsWhenOfflineFault = new();
    
    /// <summary>
    /// The order here is the order of ActiveFaults, because EvaluateFaults filters this list
    /// without sorting; reset-timer, controller-product and version faults therefore always come
    /// first when active.
    /// </summary>
    private static List<IFault> Faults { get; } =
        new List<IFault>
        {
            FaultResetTimerRunningFault,
            FaultControllerProgrammedWithDifferentVelmezoProductFault,
            FaultMismatchSoftwareVersionFault,
            FaultDisconnectedFault,
            FaultDownPressureOutputFault,
            FaultTineSensorFault,
            FaultTineIncreaseOutputFault,
            FaultTineDecreaseOutputFault,
            FaultPitchSensorFault,
            FaultPitchIncreaseOutputFault,
            FaultPitchDecreaseOutputFault,
            FaultSteeringControlFault,
            FaultLeftWheelSensorFault,
            FaultLeftWheelIncreaseOutputFault,
            FaultLeftWheelDecreaseOutputFault,
            FaultRightWheelSensorFault,
            FaultRightWheelIncreaseOutputFault,
            FaultRightWheelDecreaseOutputFault,
            FaultLeftWingSensorFault,
            FaultRightWingSensorFault,
            FaultLatchOutputFault,
            FaultLeftLatchFault,
            FaultRightLatchFault,
            FaultDHarnessFault,
            FaultBHarnessFault,
            FaultTineTimeoutFault,
            FaultPitchTimeoutFault,
            FaultLeftWheelTimeoutFault,
            FaultRightWheelTimeoutFault,
            FaultTineManualFault,
            FaultPitchManualFault,
            FaultLeftWheelManualFault,
            FaultRightWheelManualFault,
            FaultLatchManualFault,
            FaultDownPressureManualFault,
            FaultCannotSavePresetsWhenOfflineFault,
            FaultCalibrationMode,
            FaultTinePhasing
        };
    #endregion

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling member's name, so the ActiveFaults setter raises the
    /// change for "ActiveFaults".
    /// </summary>
    protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// EvaluateFaults sets its Active flag to true exactly when ActiveFaults is empty.
    /// </summary>
    public NoFaults NoFaultsData { get; } = new NoFaults();

    private ILog _logger;

    private readonly IDeviceConnection _deviceConnection;
    private readonly IErrorParameter _errorParameter;
    private readonly IMainParameter _mainParameter;
    private readonly IVelmezoSavedProperties _velmezoSavedProperties;
    private readonly IUserDialogs _userDialogs;
    private readonly ICheckVersionService _checkVersionService;

    public FaultCollectionProvider(
        ILogProvider logProvider,
        IDeviceConnection deviceConnection,
        IErrorParameter errorParameter,
        IMainParameter mainParameter,
        IVelmezoSavedProperties velmezoSavedProperties,
        IUserDialogs userDialogs,
        ICheckVersionService checkVersionService)
    {
        _logger = logProvider.GetLogger<FaultCollectionProvider>();

        _deviceConnection = deviceConnection;
        _errorParameter = errorParameter;
        _mainParameter = mainParameter;
        _velmezoSavedProperties = velmezoSavedProperties;
        _userDialogs = userDialogs;
        _checkVersionService = checkVersionService;
        
        // The part-number and version checks read device information, so they only run here when
        // already connected; otherwise the first connection event runs them.
        if (_deviceConnection.ConnectionStatus)
        {
            CheckPartNumber();
            CheckAppControllerMismatchSoftwareVersion();
        }
        
        // The handler passes its work to the main thread, so these checks and the re-evaluation
        // happen there, not on the thread raising the event.
        _deviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;

        // Any error-parameter property change triggers a full re-evaluation; no property name is
        // filtered.
        _errorParameter.PropertyChanged += (_, _) => { EvaluateFaults(); };

        // Unlike error parameters, only the main-parameter properties that EvaluateFaults reads
        // cause a re-evaluation.
        _mainParameter.PropertyChanged += _mainParameter_PropertyChanged;
        // Actions are attached before the first evaluation, so FaultButtonClicked already finds
        // them on the two software-update faults.
        SetFaultActions();

        
        
        // Runs once up front so ActiveFaults and NoFaultsData reflect the state at construction.
        EvaluateFaults();
    }

    private void CheckAppControllerMismatchSoftwareVersion()
    {
        // The fault is active whenever the service reports that controller and app versions do not
        // match.
        bool versionCheck = _checkVersionService.CheckControllerAppVersionMatch(_deviceConnection, _velmezoSavedProperties);
        FaultMismatchSoftwareVersionFault.Active = !versionCheck;
    }

    private void SetFaultActions()
    {
        //Go to Software Update Page
        FaultMismatchSoftwareVersionFault.Action = new  Action(() =>
        {
            // An absolute route; the returned task is not awaited, so the action returns before
            // navigation finishes.
            Shell.Current.GoToAsync("//SoftwareUpdatePage");
        });
        
        // Because this fault has an Action, FaultButtonClicked shows a confirm dialog for it
        // instead of a plain alert.
        FaultControllerProgrammedWithDifferentVelmezoProductFault.Action = new Action(() =>
        {
            Shell.Current.GoToAsync("//SoftwareUpdatePage");
        });
    }
    
    private void CheckPartNumber()
    {
        // Check from here first whether the part number is using the right controller.
        if (_deviceConnection.DeviceInformation.PartNumber != _velmezoSavedProperties.ExpectedControllerPartNumber)
        {
            // A part number found in the bootloader list is accepted without an alert, leaving the
            // fault off.
            if (_velmezoSavedProperties.BootloaderSoftwarePartNumbers.Contains(_deviceConnection.DeviceInformation.PartNumber))
            {
                FaultControllerProgrammedWithDifferentVelmezoProductFault.Active = false;
            }
            else
            {
                _logger.Warn($"Wrong controller part number: {_deviceConnection.DeviceInformation.PartNumber}");
                // The alert is not awaited, so the fault flag is set immediately while the dialog
                // is still open.
                _ = _userDialogs.AlertAsync(ResourceStrings.WrongControllerConnected);
                FaultControllerProgrammedWithDifferentVelmezoProductFault.Active = true;
            }
        }
        else
        {
            // Matching part number: the fault is cleared, which also removes a fault left from an
            // earlier wrong controller.
            FaultControllerProgrammedWithDifferentVelmezoProductFault.Active = false;
        }
    }

    private void _deviceConnection_ConnectionStatusChanged(object sender, bool connected)
    {
        // Work runs on the main thread, where Shell.Current and dialogs are used.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                CheckPartNumber();
                CheckAppControllerMismatchSoftwareVersion();
                EvaluateFaults();
            }
            catch (Exception ex)
            {
                // An exception in any step is logged and stops the later steps, so a failing
                // part-number check also skips EvaluateFaults.
                _logger.Error(ex);
            }
        });
    }

    private void _mainParameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // These are the three main-parameter properties that EvaluateFaults reads; other
            // property names are ignored.
            case nameof(IMainParameter.CurrentFoldState):
            case nameof(IMainParameter.ResetTimersValue):
            case nameof(IMainParameter.TineOutputCommandValue):
                EvaluateFaults();
                break;
        }
    }

    /// <summary>
    /// Recomputes every Active flag and then rebuilds ActiveFaults; the steps inside each branch
    /// depend on order, as noted below.
    /// </summary>
    public void EvaluateFaults()
    {
        if (!_deviceConnection.ConnectionStatus)
        {
            // Clears every fault, including the part-number and version faults set by the checks;
            // the connected branch never sets those two, so they stay off until the checks run
            // again.
            Faults.ForEach(f => f.Active = false);

            // While disconnected, ActiveFaults holds at least this fault, so NoFaultsData is never
            // active offline.
            FaultDisconnectedFault.Active = true;
            
            // Only raised offline and only when a presets page is showing; the null check keeps it
            // off when there is no Shell.
            FaultCannotSavePresetsWhenOfflineFault.Active = Shell.Current is not null && (Shell.Current.CurrentPage is PresetsPage || Shell.Current.CurrentPage is PresetsFormPage);
        }
        else
        {
            FaultCannotSavePresetsWhenOfflineFault.Active = false;

            // False when Shell.Current or its page is null, since the type pattern does not match
            // null.
            bool calibrationMode = Shell.Current?.CurrentPage is WheelCalibrationPage or PitchCalibrationPage or TineCalibrationPage;

            FaultDisconnectedFault.Active = false;
            // Reset-timer status comes from the main parameters, not from the error parameters.
            FaultResetTimerRunningFault.Active = _mainParameter.ResetTimersValue;
            // D-harness needs all four sensor errors (pitch, tine, right wheel, right wing). It is
            // computed before those sensor faults because they read its Active flag: with only
            // tine and pitch errors set, the harness fault is off and both sensor faults show;
            // with all four set, only the harness fault shows.
            FaultDHarnessFault.Active = _errorParameter.PitchSensorErrorValue && _errorParameter.TineSensorErrorValue && _errorParameter.RightWheelSensorErrorValue && _errorParameter.RightWingSensorErrorValue;
            // Same scheme for the B harness with the left wheel and left wing sensors; both errors
            // must be set, and it must be computed before those two sensor faults.
            FaultBHarnessFault.Active = _errorParameter.LeftWheelSensorErrorValue && _errorParameter.LeftWingSensorErrorValue;
            // Any output error state other than None counts as a fault; the same rule applies to
            // every output fault below.
            FaultDownPressureOutputFault.Active = _errorParameter.DownPressureOutputErrorStateValue != OutputError.None;
            // Suppressed when the D-harness fault is active, so one harness problem does not also
            // show as several sensor faults.
            FaultTineSensorFault.Active = _errorParameter.TineSensorErrorValue && !FaultDHarnessFault.Active;
            FaultTineIncreaseOutputFault.Active = _errorParameter.TineIncreaseOutputErrorStateValue != OutputError.None;
            FaultTineDecreaseOutputFault.Active = _errorParameter.TineDecreaseOutputErrorStateValue != OutputError.None;
            FaultPitchSensorFault.Active = _errorParameter.PitchSensorErrorValue && !FaultDHarnessFault.Active;
            FaultPitchIncreaseOutputFault.Active = _errorParameter.PitchIncreaseOutputErrorStateValue != OutputError.None;
            FaultPitchDecreaseOutputFault.Active = _errorParameter.PitchDecreaseOutputErrorStateValue != OutputError.None;
            // Steering and the timeout faults below copy their error flags directly, with no
            // harness or calibration masking.
            FaultSteeringControlFault.Active = _errorParameter.SteeringControlErrorValue;
            FaultLeftWheelSensorFault.Active = _errorParameter.LeftWheelSensorErrorValue && !FaultBHarnessFault.Active;
            FaultLeftWheelIncreaseOutputFault.Active = _errorParameter.LeftWheelIncreaseOutputErrorStateValue != OutputError.None;
            FaultLeftWheelDecreaseOutputFault.Active = _errorParameter.LeftWheelDecreaseOutputErrorStateValue != OutputError.None;
            FaultRightWheelSensorFault.Active = _errorParameter.RightWheelSensorErrorValue && !FaultDHarnessFault.Active;
            FaultRightWheelIncreaseOutputFault.Active = _errorParameter.RightWheelIncreaseOutputErrorStateValue != OutputError.None;
            FaultRightWheelDecreaseOutputFault.Active = _errorParameter.RightWheelDecreaseOutputErrorStateValue != OutputError.None;
            FaultLeftWingSensorFault.Active = _errorParameter.LeftWingSensorErrorValue && !FaultBHarnessFault.Active;
            FaultRightWingSensorFault.Active = _errorParameter.RightWingSensorErrorValue && !FaultDHarnessFault.Active;
            FaultLatchOutputFault.Active = _errorParameter.LatchOutputErrorStateValue != OutputError.None;
            // Latch faults only apply when unfolded (in field mode); in any other fold state they are off.
            FaultLeftLatchFault.Active = _mainParameter.CurrentFoldState == FoldState.Field && !_errorParameter.LatchLeftValue;
            FaultRightLatchFault.Active = _mainParameter.CurrentFoldState == FoldState.Field && !_errorParameter.LatchRightValue;
            FaultTineTimeoutFault.Active = _errorParameter.TineTimeoutValue;
            FaultPitchTimeoutFault.Active = _errorParameter.PitchTimeoutValue;
            FaultLeftWheelTimeoutFault.Active = _errorParameter.LeftWheelTimeoutValue;
            FaultRightWheelTimeoutFault.Active = _errorParameter.RightWheelTimeoutValue;
            // Driven by the tine output command rather than by an error flag: active while that
            // command is Phase.
            FaultTinePhasing.Active = _mainParameter.TineOutputCommandValue == OutputCommand.Phase;
            // Manual-control faults for tine, pitch and both wheels are hidden on a calibration
            // page, where the calibration-mode fault shows instead.
            FaultTineManualFault.Active = _errorParameter.TineDisableAutoControlValue && !calibrationMode;
            FaultPitchManualFault.Active = _errorParameter.PitchDisableAutoControlValue && !calibrationMode;
            FaultLeftWheelManualFault.Active = _errorParameter.LeftWheelDisableAutoControlValue && !calibrationMode;
            FaultRightWheelManualFault.Active = _errorParameter.RightWheelDisableAutoControlValue && !calibrationMode;
            // Latch and down-pressure manual faults are not masked by calibration mode.
            FaultLatchManualFault.Active = _errorParameter.LatchDisableAutoControlValue;
            FaultDownPressureManualFault.Active = _errorParameter.DownPressureDisableAutoControlValue;
            FaultCalibrationMode.Active = calibrationMode;
        }

        // Filtering keeps the order of Faults; the setter raises a change only if the result
        // differs from the current list.
        ActiveFaults = Faults.Where(f => f.Active).ToList();

        // Set on every evaluation, whether or not ActiveFaults changed.
        NoFaultsData.Active = ActiveFaults.Count == 0;
    }

    /// <summary>
    /// Starts empty, so a first evaluation that finds no faults raises no PropertyChanged.
    /// </summary>
    private List<IFault> _activeFaults = new();
    public List<IFault> ActiveFaults
    {
        get => _activeFaults;
        private set
        {
            // Compares element by element in order; equal lists keep the old instance and raise
            // nothing, while the same faults in a different order still count as a change.
            if (_activeFaults.SequenceEqual(value))
            {
                return;
            }

            _activeFaults = value;

            // Raised only when the contents differ, so bindings refresh only on an actual change.
            RaisePropertyChanged();
        }
    }

    private Command<Fault>? _faultButtonClickedCommand;

    [RelayCommand]
    public async Task FaultButtonClicked(Fault f)
    {
        // The toolkit's RelayCommand attribute exposes this method as a bindable
        // FaultButtonClickedCommand. A fault without an Action gets a plain alert with its header
        // and detail, and that alert is not awaited.
        if (f.Action is null)
        {
            _userDialogs.Alert(new AlertConfig
            {
                Title = f.Header,
                Message = f.Detail
            });
        }
        else if (await _userDialogs.ConfirmAsync(new ConfirmConfig
        {
            Title = f.Header,
            Message = f.Detail,
            OkText = f.OkMessage,
            CancelText = f.CancelMessage,
        }))
        {
            // Runs only when the user confirms; cancelling does nothing.
            f.Action();
        }
    }
}
