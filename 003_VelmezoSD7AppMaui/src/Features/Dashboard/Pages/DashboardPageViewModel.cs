/*
 * Exposes a device's parameter objects to a dashboard page and derives from them fold-state flags,
 * per-actuator transition statuses, preset button colors and command availability. Parameter
 * PropertyChanged events flow in two ways. OnParameterPropertyChanged looks the changed name up in
 * a reflection-built map and re-raises every view-model property marked with
 * NotifyPropertyDependsOn for it, while hand-written switches refresh the relevant commands'
 * CanExecute. DeviceConnected is set from the connection event, the constructor, OnInit and
 * OnAppearingAsync, and gates most commands. Send commands copy saved presets into the active
 * preset values, and Set commands save the active values back, push them to the presets file and
 * flash the button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.App.Maui.Features.Dashboard.Controls;
using Velmezo.SD7.App.Maui.Features.ManualControl.Modals;
using Velmezo.SD7.App.Maui.Utils;
using Velmezo.SD7.App.Maui.Utils.DataModels;
using Velmezo.SD7.Parameters.Common;
using Velmezo.SD7.Parameters.Enums;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.FileParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using Velmezo.SD7.Parameters.UserPresetParameters;
using RenviRio.Communication;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using FoldState = Velmezo.SD7.Parameters.Enums.FoldState;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Pages;

public partial class DashboardPageViewModel : NavigationAwareBaseViewModel
{
    /// <summary>
    /// Built once per type by reflecting over public instance properties, this maps a source
    /// property name to the names of the view-model properties that depend on it. For example, a
    /// "CurrentFoldState" change maps to InTransportMode, InFieldMode and the three TransitionTo
    /// flags. The lookup uses the name alone and never the object that raised it, so equally named
    /// properties on different parameter objects trigger the same dependents.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, IReadOnlyList<string>> NotifyPropertyDependents =
        NotifyPropertyDependsOnAttribute.DiscoverPropertiesDependents(typeof(DashboardPageViewModel), BindingFlags.Instance | BindingFlags.Public);

    /// <summary>
    /// Logger obtained for this type in the constructor and used for connection changes, value
    /// edits, skipped dialogs and steering steps.
    /// </summary>
    private readonly ILog _logger;

    private readonly IMainParameter _mainParameter;
    private readonly IUserDialogs _userDialogs;
    private readonly IErrorParameter _errorParameter;
    private readonly IDeviceConnection _deviceConnection;
    private readonly ISendingEngine _sendingEngine;
    /// <summary>
    /// Incremented by each steering press so that every press loop gets its own token. That token
    /// is stored in one of the two press-state fields below, so a loop can tell whether it still
    /// owns the button.
    /// </summary>
    private volatile int _steerIdGenerator;
    /// <summary>
    /// Holds 0 while the increase button is released, or the id of the press loop currently
    /// repeating. Release and SteerCenter write 0, and the loop re-reads the field on every pass,
    /// which is why it is volatile.
    /// </summary>
    private volatile int _steerIncreasePressState;
    /// <summary>
    /// Mirror of the increase state for the decrease button. Each loop also reads the other
    /// button's field and applies no step while that button is held, so holding both buttons moves
    /// nothing.
    /// </summary>
    private volatile int _steerDecreasePressState;

    /// <summary>
    /// Generated DeviceConnected property. A change re-evaluates CanExecute for the mode,
    /// steering-press and preset commands and raises change notifications for the Can* properties
    /// that read it, so bound buttons enable and disable together with the connection.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(FieldModePressedCommand))]
    [NotifyCanExecuteChangedFor(nameof(TransportModePressedCommand))]
    [NotifyCanExecuteChangedFor(nameof(SteerIncreasePressCommand))]
    [NotifyCanExecuteChangedFor(nameof(SteerDecreasePressCommand))]
    [NotifyCanExecuteChangedFor(nameof(SendPreset1Command))]
    [NotifyCanExecuteChangedFor(nameof(SetPreset1Command))]
    [NotifyCanExecuteChangedFor(nameof(SendPreset2Command))]
    [NotifyCanExecuteChangedFor(nameof(SetPreset2Command))]
    [NotifyCanExecuteChangedFor(nameof(SendPreset3Command))]
    [NotifyCanExecuteChangedFor(nameof(SetPreset3Command))]
    [NotifyCanExecuteChangedFor(nameof(SendPreset4Command))]
    [NotifyCanExecuteChangedFor(nameof(SetPreset4Command))]
    [NotifyPropertyChangedFor(nameof(CanSteerIncrease))]
    [NotifyPropertyChangedFor(nameof(CanSteerDecrease))]
    [NotifyPropertyChangedFor(nameof(CanSteerCenter))]
    [NotifyPropertyChangedFor(nameof(CanSetPresets))]
    [NotifyPropertyChangedFor(nameof(CanSetFieldMode))]
    [NotifyPropertyChangedFor(nameof(CanSetTransportMode))]
    private bool _deviceConnected;

    /// <summary>
    /// Parameter objects are exposed publicly so the page can bind to their values directly, as
    /// well as through the derived properties below.
    /// </summary>
    public IUserPresetParameter UserPresetParameter { get; }
    public IMainParameter MainParameter => _mainParameter;
    public IErrorParameter ErrorParameter => _errorParameter;
    public IFileParameter FileParameter { get; }
    public IManualControlParameter ManualControlParameter { get; }

    private readonly IPresetsFile _presetsFile;

    /// <summary>
    /// Each preset name is read from saved properties on every get. The names are only re-raised
    /// when the presets file reports a load, so a name changed elsewhere shows up after the next
    /// load.
    /// </summary>
    public string Preset1Name => SavedProperties.Preset1Value.Name;

    public string Preset2Name => SavedProperties.Preset2Value.Name;

    public string Preset3Name => SavedProperties.Preset3Value.Name;

    public string Preset4Name => SavedProperties.Preset4Value.Name; 

    /// <summary>
    /// Refreshed through the dependency map whenever MainParameter raises SerialNumberValue,
    /// including after the serial prompt below assigns a new value.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(MainParameter.SerialNumberValue))]
    public string SerialNumber => MainParameter.SerialNumberValue;

    /// <summary>
    /// Saved presets 1 to 4. Send commands read them, Set commands replace them, and the color and
    /// name properties compare against them.
    /// </summary>
    private IVelmezoSavedProperties SavedProperties { get; }
    /// <summary>
    /// One color shared by all four preset buttons while their flag in the flash array is set.
    /// ColorFlash toggles it between two colors, so buttons flashing at the same moment show the
    /// same color.
    /// </summary>
    private Color _flashColor = EColors.Gray;

    // Tracks which preset "Set" button should flash
    // 0-3 indices of the presets for Colors and Commands
    private readonly bool[] _flash = new bool[4];
    
    /// <summary>
    /// The constructor stores the dependencies and attaches all event handlers. They stay attached
    /// for the view model's lifetime, except the serial prompt handler, which detaches itself on
    /// its first call. DeviceConnected is seeded at the end so that command state is correct before
    /// any connection event arrives.
    /// </summary>
    public DashboardPageViewModel(
            ILogProvider logProvider, IMainParameter mainParameter, IErrorParameter errorParameter, IUserPresetParameter userPresetParameter,
            IDeviceConnection deviceConnection, ISendingEngine sendingEngine, IVelmezoSavedProperties velmezoSavedProperties, IPresetsFile presetsFile,
            IFileParameter fileParameter, IManualControlParameter manualControlParameter, IUserDialogs userDialogs,
            IAppNavigator appNavigator) : base(appNavigator)
    {
        _logger = logProvider.GetLogger<DashboardPageViewModel>();

        _mainParameter = mainParameter;
        _errorParameter = errorParameter;
        UserPresetParameter = userPresetParameter;
        _deviceConnection = deviceConnection;
        _sendingEngine = sendingEngine;
        SavedProperties = velmezoSavedProperties;
        _presetsFile = presetsFile;
        FileParameter = fileParameter;
        ManualControlParameter = manualControlParameter;
        _userDialogs = userDialogs;

        // Connection changes are moved onto the main thread because the handler sets bound
        // properties and command state. Polling follows the connection state, and the presets file
        // is then requested again. That call is not awaited, so the handler returns before the
        // file arrives.
        _deviceConnection.ConnectionStatusChanged += (_, b) => MainThread.BeginInvokeOnMainThread(() =>
        {
            _logger.Info($"Connection Status changed to {b}");
            _sendingEngine.Polling = b;
            DeviceConnected = b;
            _presetsFile.GetPresetsFile();
        });

        // Two subscriptions work side by side. The first re-raises dependent properties through
        // the attribute map, and the second, below, refreshes command CanExecute for the names it
        // knows.
        _mainParameter.PropertyChanged += OnParameterPropertyChanged;
        _mainParameter.PropertyChanged += (_, args) =>
        {
            switch (args.PropertyName)
            {
                // The down-pressure, pitch and tine cases each refresh only their own plus/minus
                // pair, because those CanExecute checks compare the current value against its
                // bounds.
                case nameof(MainParameter.DownPressureValue):
                    IncreaseDownPressureValueCommand.NotifyCanExecuteChanged();
                    DecreaseDownPressureValueCommand.NotifyCanExecuteChanged();
                    break;

                case nameof(MainParameter.PitchValue):
                    IncreasePitchValueCommand.NotifyCanExecuteChanged();
                    DecreasePitchValueCommand.NotifyCanExecuteChanged();
                    break;

                case nameof(MainParameter.TineAngleValue):
                    IncreaseTineAngleValueCommand.NotifyCanExecuteChanged();
                    DecreaseTineAngleValueCommand.NotifyCanExecuteChanged();
                    break;

                // Fold state gates pitch, tine, preset, centering and mode commands, so all of
                // them are re-evaluated together. Manual-control updates are requested only while
                // the fold state is Unknown, which is how the transition properties read it. In
                // Transport or Field, RequestUpdate becomes false.
                case nameof(MainParameter.CurrentFoldState):
                    IncreaseDownPressureValueCommand.NotifyCanExecuteChanged();
                    DecreaseDownPressureValueCommand.NotifyCanExecuteChanged();
                    IncreasePitchValueCommand.NotifyCanExecuteChanged();
                    DecreasePitchValueCommand.NotifyCanExecuteChanged();
                    IncreaseTineAngleValueCommand.NotifyCanExecuteChanged();
                    DecreaseTineAngleValueCommand.NotifyCanExecuteChanged();
                    SetPreset1Command.NotifyCanExecuteChanged();
                    SetPreset2Command.NotifyCanExecuteChanged();
                    SetPreset3Command.NotifyCanExecuteChanged();
                    SetPreset4Command.NotifyCanExecuteChanged();
                    SendPreset1Command.NotifyCanExecuteChanged();
                    SendPreset2Command.NotifyCanExecuteChanged();
                    SendPreset3Command.NotifyCanExecuteChanged();
                    SendPreset4Command.NotifyCanExecuteChanged();
                    SteerCenterCommand.NotifyCanExecuteChanged();
                    TransportModePressedCommand.NotifyCanExecuteChanged();
                    FieldModePressedCommand.NotifyCanExecuteChanged();
                    ManualControlParameter.RequestUpdate = MainParameter.CurrentFoldState == FoldState.Unknown;
                    break;

                // Inversion swaps which bound each steering command checks, so both press commands
                // are re-evaluated when it flips.
                case nameof(MainParameter.InverseSteeringValue):
                    SteerIncreasePressCommand.NotifyCanExecuteChanged();
                    SteerDecreasePressCommand.NotifyCanExecuteChanged();
                    break;
            }
        };
        // A one-shot prompt for a missing serial number. The handler removes itself before showing
        // the dialog.
        MainParameter.HarrowSerialHasNotBeenSet += MainParameterOnHarrowSerialHasNotBeenSet;

        _errorParameter.PropertyChanged += OnParameterPropertyChanged;

        // Active preset changes refresh the matching plus/minus commands. The preset colors are
        // raised for every property name, including the active name, because a color depends on
        // all four active values at once.
        UserPresetParameter.PropertyChanged += (_, args) =>
        {
            switch (args.PropertyName)
            {
                case nameof(UserPresetParameter.ActivePresetDownPressureValue):
                    IncreaseDownPressureValueCommand.NotifyCanExecuteChanged();
                    DecreaseDownPressureValueCommand.NotifyCanExecuteChanged();
                    break;

                case nameof(UserPresetParameter.ActivePresetPitchValue):
                    IncreasePitchValueCommand.NotifyCanExecuteChanged();
                    DecreasePitchValueCommand.NotifyCanExecuteChanged();
                    break;

                case nameof(UserPresetParameter.ActivePresetTineAngleValue):
                    IncreaseTineAngleValueCommand.NotifyCanExecuteChanged();
                    DecreaseTineAngleValueCommand.NotifyCanExecuteChanged();
                    break;
            }
            RaiseColorPropertyChange();
        };

        // File and manual-control parameters feed only the dependency map. Their transition
        // statuses need no command refresh.
        FileParameter.PropertyChanged += OnParameterPropertyChanged;
        ManualControlParameter.PropertyChanged += OnParameterPropertyChanged;
        // The names follow the loaded list; a new preset file time comes before its file is pulled.
        _presetsFile.PresetsLoaded += (_, _) =>
        {
            OnPropertyChanged(nameof(Preset1Name));
            OnPropertyChanged(nameof(Preset2Name));
            OnPropertyChanged(nameof(Preset3Name));
            OnPropertyChanged(nameof(Preset4Name));
        };

        
        // Reads the current status once, so a connection made before construction is reflected
        // even though no event will fire for it.
        DeviceConnected = _deviceConnection.ConnectionStatus;
    }

    /// <summary>
    /// An async void event handler, so every exception is caught and logged here rather than
    /// escaping to the synchronization context. It detaches itself first, so the prompt appears at
    /// most once for this view model, even if the user skips it.
    /// </summary>
    private async void MainParameterOnHarrowSerialHasNotBeenSet(object? sender, EventArgs args)
    {
        try
        {
            MainParameter.HarrowSerialHasNotBeenSet -= MainParameterOnHarrowSerialHasNotBeenSet;
            PromptResult result;
            string trimmed;
            // Repeats until the entry matches the serial-number pattern. Cancel, or an empty or
            // whitespace-only entry, leaves the loop through the early return without setting
            // anything.
            do
            {
                result = await _userDialogs.PromptAsync(
                    new PromptConfig
                    {
                        Title = ResourceStrings.HarrowSerialNotSetTitle,
                        Message = ResourceStrings.HarrowSerialNotSetMessage,
                        OkText = ResourceStrings.Set,
                        CancelText = ResourceStrings.SkipForNow,
                    });
                if (!result.Ok || string.IsNullOrWhiteSpace(result.Text))
                {
                    _logger.Warn("Set Harrow Serial Number dialog was skipped");
                    return;
                }
                // Input is normalized before the pattern check. For example, " ab12 " becomes
                // "AB12", and the upper-cased form is what gets stored.
                trimmed = result.Text.Trim().ToUpper();
            } while (!System.Text.RegularExpressions.Regex.IsMatch(trimmed, ResourceStrings.HarrowSerialNumberRegex));
            
            // The assignment raises SerialNumberValue, which the dependency map turns into a
            // SerialNumber change for the page.
            MainParameter.SerialNumberValue = trimmed;
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// The shared handler for every parameter object. The sender is ignored, and a null property
    /// name (the whole-object change form) refreshes nothing because only named entries exist in
    /// the map.
    /// </summary>
    private void OnParameterPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != null
            && NotifyPropertyDependents.TryGetValue(e.PropertyName, out var propertyNames))
        {
            foreach (var propertyName in propertyNames)
            {
                OnPropertyChanged(propertyName);
            }
        }
    }

    /// <summary>
    /// An async void navigation hook. Polling is switched on before the connection state is read,
    /// and the presets file fetch is awaited so that failures surface inside this method.
    /// </summary>
    protected override async void OnInit(IDictionary<string, object> query)
    {
        base.OnInit(query);

        _sendingEngine.Polling = true;
        DeviceConnected = _deviceConnection.ConnectionStatus;

        await _presetsFile.GetPresetsFile();
    }

    /// <summary>
    /// Each time the page shows, file and preset updates are requested and polling is enabled. The
    /// presets file is then re-fetched and its records reloaded without waiting for the result.
    /// </summary>
    public override async Task OnAppearingAsync()
    {
        await base.OnAppearingAsync();
        FileParameter.RequestUpdate = true;
        UserPresetParameter.RequestUpdate = true;
        _sendingEngine.Polling = true;

        DeviceConnected = _deviceConnection.ConnectionStatus;

        _presetsFile.GetFileAndLoadPresetRecords();
    }

    /// <summary>
    /// Only the two update requests are cleared when the page hides. Polling keeps the value set on
    /// appearing or by the connection handler.
    /// </summary>
    public override async Task OnDisappearingAsync()
    {
        await base.OnDisappearingAsync();

        FileParameter.RequestUpdate = false;
        UserPresetParameter.RequestUpdate = false;
    }

    /// <summary>
    /// Fold flags read the current state directly. Unknown counts as neither Transport nor Field.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(MainParameter.CurrentFoldState))]
    public bool InTransportMode => MainParameter.CurrentFoldState == FoldState.Transport;

    /// <summary>
    /// Unknown is treated as moving, and the target picks which transition flag is set. For
    /// example, current Unknown with target Field sets only TransitionToFieldMode. With current
    /// Field, all three flags are false.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(MainParameter.CurrentFoldState), nameof(MainParameter.TargetFoldState))]
    public bool TransitionToTransportMode => MainParameter.CurrentFoldState == FoldState.Unknown && MainParameter.TargetFoldState == FoldState.Transport;

    [NotifyPropertyDependsOn(nameof(MainParameter.CurrentFoldState), nameof(MainParameter.TargetFoldState))]
    public bool TransitionToUnknown => MainParameter.CurrentFoldState == FoldState.Unknown && MainParameter.TargetFoldState == FoldState.Unknown;

    [NotifyPropertyDependsOn(nameof(MainParameter.CurrentFoldState), nameof(MainParameter.TargetFoldState))]
    public bool TransitionToFieldMode => MainParameter.CurrentFoldState == FoldState.Unknown && MainParameter.TargetFoldState == FoldState.Field;

    [NotifyPropertyDependsOn(nameof(MainParameter.CurrentFoldState))]
    public bool InFieldMode => MainParameter.CurrentFoldState == FoldState.Field;

    /// <summary>
    /// Precedence runs: not in progress gives Waiting; disabled auto control gives ManualConfirmed
    /// or ManualControl; then Failure, Success, Pause and InProgress. For example, in progress with
    /// auto control on, failure true and success true yields Failure. With auto control disabled,
    /// the failure and success arguments are not consulted at all. Pause defaults to false, and
    /// only the drive-backward status passes it.
    /// </summary>
    private static TransitionStatus ComputeTransitionStatus(bool inProgress, bool disableAutoControl, bool manualConfirmed,
                                                            bool failure, bool success, bool pause = false) => !inProgress ? TransitionStatus.Waiting :
                                                                                                               disableAutoControl ? (manualConfirmed ? TransitionStatus.ManualConfirmed : TransitionStatus.ManualControl) :
                                                                                                               failure ? TransitionStatus.Failure :
                                                                                                               success ? TransitionStatus.Success :
                                                                                                               pause ? TransitionStatus.Pause : TransitionStatus.InProgress;

    /// <summary>
    /// Down pressure runs while its output command is Lift, never reports failure, and counts as
    /// done once the model position is below 1. For example, a position of 0.5 gives Success, while
    /// exactly 1 stays InProgress.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.DownPressureOutputCommandValue), nameof(ErrorParameter.DownPressureDisableAutoControlValue),
        nameof(ManualControlParameter.DownPressureManualConfirmValue), nameof(ManualControlParameter.DownPressureModelPositionValue))]
    public TransitionStatus TransitionDownPressureTransportStatus => ComputeTransitionStatus(
        ManualControlParameter.DownPressureOutputCommandValue == DownPressureOutputCommand.Lift,
        ErrorParameter.DownPressureDisableAutoControlValue,
        ManualControlParameter.DownPressureManualConfirmValue == ManualConfirmPosition.Transport,
        false,
        ManualControlParameter.DownPressureModelPositionValue < 1);

    /// <summary>
    /// Pitch to transport is in progress on a Transport command. A sensor error or a timeout both
    /// count as failure, and reaching the PID target counts as success.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.PitchOutputCommandValue), nameof(ErrorParameter.PitchDisableAutoControlValue),
        nameof(ManualControlParameter.PitchManualConfirmValue), nameof(ErrorParameter.PitchSensorErrorValue),
        nameof(ErrorParameter.PitchTimeoutValue),
        nameof(ManualControlParameter.PitchPidTargetReachedValue))]
    public TransitionStatus TransitionPitchTransportStatus => ComputeTransitionStatus(
        ManualControlParameter.PitchOutputCommandValue == OutputCommand.Transport,
        ErrorParameter.PitchDisableAutoControlValue,
        ManualControlParameter.PitchManualConfirmValue == ManualConfirmPosition.Transport,
        ErrorParameter.PitchSensorErrorValue || ErrorParameter.PitchTimeoutValue,
        ManualControlParameter.PitchPidTargetReachedValue);

    /// <summary>
    /// Same rules as the transport case, keyed to the Field command and a manual confirm at Field.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.PitchOutputCommandValue), nameof(ErrorParameter.PitchDisableAutoControlValue),
        nameof(ManualControlParameter.PitchManualConfirmValue), nameof(ErrorParameter.PitchSensorErrorValue),
        nameof(ErrorParameter.PitchTimeoutValue), nameof(ManualControlParameter.PitchPidTargetReachedValue))]
    public TransitionStatus TransitionPitchFieldStatus => ComputeTransitionStatus(
        ManualControlParameter.PitchOutputCommandValue == OutputCommand.Field,
        ErrorParameter.PitchDisableAutoControlValue,
        ManualControlParameter.PitchManualConfirmValue == ManualConfirmPosition.Field,
        ErrorParameter.PitchSensorErrorValue || ErrorParameter.PitchTimeoutValue,
        ManualControlParameter.PitchPidTargetReachedValue);

    /// <summary>
    /// Tine reads its output command from MainParameter, not ManualControlParameter. The dependency
    /// map still fires here, because the lookup is by property name only.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(MainParameter.TineOutputCommandValue), nameof(ErrorParameter.TineDisableAutoControlValue),
        nameof(ManualControlParameter.TineManualConfirmValue), nameof(ErrorParameter.TineSensorErrorValue), nameof(ErrorParameter.TineTimeoutValue),
        nameof(ManualControlParameter.TinePidTargetReachedValue))]
    public TransitionStatus TransitionTineTransportStatus => ComputeTransitionStatus(
        MainParameter.TineOutputCommandValue == OutputCommand.Transport,
        ErrorParameter.TineDisableAutoControlValue,
        ManualControlParameter.TineManualConfirmValue == ManualConfirmPosition.Transport,
        ErrorParameter.TineSensorErrorValue || ErrorParameter.TineTimeoutValue,
        ManualControlParameter.TinePidTargetReachedValue);

    [NotifyPropertyDependsOn(nameof(MainParameter.TineOutputCommandValue), nameof(ErrorParameter.TineDisableAutoControlValue),
        nameof(ManualControlParameter.TineManualConfirmValue), nameof(ErrorParameter.TineSensorErrorValue), nameof(ErrorParameter.TineTimeoutValue),
        nameof(ManualControlParameter.TinePidTargetReachedValue))]
    public TransitionStatus TransitionTineFieldStatus
    {
        get
        {
            var outputCommand = MainParameter.TineOutputCommandValue;
            // Field progress counts the Field command; the controller has no tillage command of its own.
            var inProgress = outputCommand == OutputCommand.Field;
            return ComputeTransitionStatus(inProgress,
                ErrorParameter.TineDisableAutoControlValue,
                ManualControlParameter.TineManualConfirmValue == ManualConfirmPosition.Field,
                ErrorParameter.TineSensorErrorValue || ErrorParameter.TineTimeoutValue,
                ManualControlParameter.TinePidTargetReachedValue);
        }
    }

    /// <summary>
    /// Left wheel transport and field statuses follow the pitch pattern, keyed to the command and
    /// the manual confirm position of each mode.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.LeftWheelOutputCommandValue), nameof(ErrorParameter.LeftWheelDisableAutoControlValue),
        nameof(ManualControlParameter.LeftWheelManualConfirmValue), nameof(ErrorParameter.LeftWheelSensorErrorValue),
        nameof(ErrorParameter.LeftWheelTimeoutValue), nameof(ManualControlParameter.LeftWheelPidTargetReachedValue))]
    public TransitionStatus TransitionLeftWheelTransportStatus => ComputeTransitionStatus(
        ManualControlParameter.LeftWheelOutputCommandValue == OutputCommand.Transport,
        ErrorParameter.LeftWheelDisableAutoControlValue,
        ManualControlParameter.LeftWheelManualConfirmValue == ManualConfirmPosition.Transport,
        ErrorParameter.LeftWheelSensorErrorValue || ErrorParameter.LeftWheelTimeoutValue,
        ManualControlParameter.LeftWheelPidTargetReachedValue);

    [NotifyPropertyDependsOn(nameof(ManualControlParameter.LeftWheelOutputCommandValue), nameof(ErrorParameter.LeftWheelDisableAutoControlValue),
        nameof(ManualControlParameter.LeftWheelManualConfirmValue), nameof(ErrorParameter.LeftWheelSensorErrorValue),
        nameof(ErrorParameter.LeftWheelTimeoutValue), nameof(ManualControlParameter.LeftWheelPidTargetReachedValue))]
    public TransitionStatus TransitionLeftWheelFieldStatus => ComputeTransitionStatus(
        ManualControlParameter.LeftWheelOutputCommandValue == OutputCommand.Field,
        ErrorParameter.LeftWheelDisableAutoControlValue,
        ManualControlParameter.LeftWheelManualConfirmValue == ManualConfirmPosition.Field,
        ErrorParameter.LeftWheelSensorErrorValue || ErrorParameter.LeftWheelTimeoutValue,
        ManualControlParameter.LeftWheelPidTargetReachedValue);

    /// <summary>
    /// Pivot counts a Field command as both in progress and successful. So once the wheel has moved
    /// on to Field, the pivot step shows Success even if the PID target is not reached. With a
    /// Pivot command and the target not reached, it shows InProgress.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.LeftWheelOutputCommandValue), nameof(ErrorParameter.LeftWheelDisableAutoControlValue),
        nameof(ManualControlParameter.LeftWheelManualConfirmValue), nameof(ErrorParameter.LeftWheelSensorErrorValue),
        nameof(ErrorParameter.LeftWheelTimeoutValue), nameof(ManualControlParameter.LeftWheelPidTargetReachedValue))]
    public TransitionStatus TransitionLeftWheelPivotStatus => ComputeTransitionStatus(
        ManualControlParameter.LeftWheelOutputCommandValue == OutputCommand.Field
        || ManualControlParameter.LeftWheelOutputCommandValue == OutputCommand.Pivot,
        ErrorParameter.LeftWheelDisableAutoControlValue,
        ManualControlParameter.LeftWheelManualConfirmValue == ManualConfirmPosition.Field
        || ManualControlParameter.LeftWheelManualConfirmValue == ManualConfirmPosition.Pivot,
        ErrorParameter.LeftWheelSensorErrorValue || ErrorParameter.LeftWheelTimeoutValue,
        ManualControlParameter.LeftWheelPidTargetReachedValue || ManualControlParameter.LeftWheelOutputCommandValue == OutputCommand.Field);

    /// <summary>
    /// Right wheel statuses mirror the left wheel ones, property for property.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.RightWheelOutputCommandValue), nameof(ErrorParameter.RightWheelDisableAutoControlValue),
        nameof(ManualControlParameter.RightWheelManualConfirmValue), nameof(ErrorParameter.RightWheelSensorErrorValue),
        nameof(ErrorParameter.RightWheelTimeoutValue), nameof(ManualControlParameter.RightWheelPidTargetReachedValue))]
    public TransitionStatus TransitionRightWheelTransportStatus => ComputeTransitionStatus(
        ManualControlParameter.RightWheelOutputCommandValue == OutputCommand.Transport,
        ErrorParameter.RightWheelDisableAutoControlValue,
        ManualControlParameter.RightWheelManualConfirmValue == ManualConfirmPosition.Transport,
        ErrorParameter.RightWheelSensorErrorValue || ErrorParameter.RightWheelTimeoutValue,
        ManualControlParameter.RightWheelPidTargetReachedValue);


    [NotifyPropertyDependsOn(nameof(ManualControlParameter.RightWheelOutputCommandValue), nameof(ErrorParameter.RightWheelDisableAutoControlValue),
        nameof(ManualControlParameter.RightWheelManualConfirmValue), nameof(ErrorParameter.RightWheelSensorErrorValue),
        nameof(ErrorParameter.RightWheelTimeoutValue), nameof(ManualControlParameter.RightWheelPidTargetReachedValue))]
    public TransitionStatus TransitionRightWheelFieldStatus => ComputeTransitionStatus(
        ManualControlParameter.RightWheelOutputCommandValue == OutputCommand.Field,
        ErrorParameter.RightWheelDisableAutoControlValue,
        ManualControlParameter.RightWheelManualConfirmValue == ManualConfirmPosition.Field,
        ErrorParameter.RightWheelSensorErrorValue || ErrorParameter.RightWheelTimeoutValue,
        ManualControlParameter.RightWheelPidTargetReachedValue);

    /// <summary>
    /// Right wheel pivot uses the same rule as the left: a Field or Pivot command counts as in
    /// progress, and a Field command alone counts as success.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.RightWheelOutputCommandValue), nameof(ErrorParameter.RightWheelDisableAutoControlValue),
        nameof(ManualControlParameter.RightWheelManualConfirmValue), nameof(ErrorParameter.RightWheelSensorErrorValue),
        nameof(ErrorParameter.RightWheelTimeoutValue), nameof(ManualControlParameter.RightWheelPidTargetReachedValue))]
    public TransitionStatus TransitionRightWheelPivotStatus => ComputeTransitionStatus(
        ManualControlParameter.RightWheelOutputCommandValue == OutputCommand.Field
        || ManualControlParameter.RightWheelOutputCommandValue == OutputCommand.Pivot,
        ErrorParameter.RightWheelDisableAutoControlValue,
        ManualControlParameter.RightWheelManualConfirmValue == ManualConfirmPosition.Field
        || ManualControlParameter.RightWheelManualConfirmValue == ManualConfirmPosition.Pivot,
        ErrorParameter.RightWheelSensorErrorValue || ErrorParameter.RightWheelTimeoutValue,
        ManualControlParameter.RightWheelPidTargetReachedValue || ManualControlParameter.RightWheelOutputCommandValue == OutputCommand.Field);

    /// <summary>
    /// The latch counts as manually confirmed for field when manual open is false. Success uses the
    /// same Close test as in-progress, so with auto control on and no output error, a Close command
    /// shows Success at once rather than InProgress.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.LatchOutputCommandValue), nameof(ErrorParameter.LatchDisableAutoControlValue), nameof(ManualControlParameter.LatchManualOpenValue),
        nameof(ErrorParameter.LatchOutputErrorStateValue))]
    public TransitionStatus TransitionLatchFieldStatus => ComputeTransitionStatus(
        ManualControlParameter.LatchOutputCommandValue == LatchOutputCommand.Close,
        ErrorParameter.LatchDisableAutoControlValue,
        !ManualControlParameter.LatchManualOpenValue,
        ErrorParameter.LatchOutputErrorStateValue != OutputError.None,
        ManualControlParameter.LatchOutputCommandValue == LatchOutputCommand.Close);

    /// <summary>
    /// The transport latch mirrors the field latch: an Open command is both in progress and
    /// successful, and manual confirmation means the manual open flag is set.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.LatchOutputCommandValue), nameof(ErrorParameter.LatchDisableAutoControlValue), nameof(ManualControlParameter.LatchManualOpenValue),
        nameof(ErrorParameter.LatchOutputErrorStateValue))]
    public TransitionStatus TransitionLatchTransportStatus => ComputeTransitionStatus(
        ManualControlParameter.LatchOutputCommandValue == LatchOutputCommand.Open,
        ErrorParameter.LatchDisableAutoControlValue,
        ManualControlParameter.LatchManualOpenValue,
        ErrorParameter.LatchOutputErrorStateValue != OutputError.None,
        ManualControlParameter.LatchOutputCommandValue == LatchOutputCommand.Open);

    /// <summary>
    /// Every flag except in-progress is false, so this status is only ever Waiting or InProgress,
    /// driven by an Open latch command.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ManualControlParameter.LatchOutputCommandValue))]
    public TransitionStatus TransitionDriveForwardStatus => ComputeTransitionStatus(
        ManualControlParameter.LatchOutputCommandValue == LatchOutputCommand.Open,
        false,
        false,
        false,
        false);

    [NotifyPropertyDependsOn(nameof(ManualControlParameter.LeftWheelOutputCommandValue), nameof(ManualControlParameter.RightWheelOutputCommandValue),
        nameof(ManualControlParameter.LeftWheelPidTargetReachedValue), nameof(ManualControlParameter.RightWheelPidTargetReachedValue),
        nameof(ManualControlParameter.LeftWheelManualConfirmValue), nameof(ManualControlParameter.RightWheelManualConfirmValue),
        nameof(ErrorParameter.LatchLeftValue), nameof(ErrorParameter.LatchRightValue))]
    public TransitionStatus TransitionDriveBackwardStatus
    {
        get
        {
            // Because && binds tighter than ||, the step is in progress either when both wheels
            // hold Pivot and each has reached or confirmed Field or Pivot, or when either wheel is
            // commanded Field. For example, left Pivot reached and right Pivot unconfirmed and
            // unreached gives Waiting.
            var inProgress = ManualControlParameter.LeftWheelOutputCommandValue == OutputCommand.Pivot
                             && ManualControlParameter.RightWheelOutputCommandValue == OutputCommand.Pivot
                             && (ManualControlParameter.LeftWheelPidTargetReachedValue
                                 || ManualControlParameter.LeftWheelManualConfirmValue == ManualConfirmPosition.Field
                                 || ManualControlParameter.LeftWheelManualConfirmValue == ManualConfirmPosition.Pivot)
                             && (ManualControlParameter.RightWheelPidTargetReachedValue
                                 || ManualControlParameter.RightWheelManualConfirmValue == ManualConfirmPosition.Field
                                 || ManualControlParameter.RightWheelManualConfirmValue == ManualConfirmPosition.Pivot)
                             || ManualControlParameter.LeftWheelOutputCommandValue == OutputCommand.Field
                             || ManualControlParameter.RightWheelOutputCommandValue == OutputCommand.Field;
            // Success needs both latches, both wheels commanded Field, and each wheel reached or
            // confirmed at Field. Pause applies when either wheel has neither reached nor been
            // confirmed. For example, both latches set and both wheels on Field, with the right
            // wheel unreached and its confirm None, gives Pause.
            return ComputeTransitionStatus(inProgress,
                false,
                false,
                false,
                ErrorParameter.LatchLeftValue && ErrorParameter.LatchRightValue
                                              && ManualControlParameter.LeftWheelOutputCommandValue == OutputCommand.Field
                                              && ManualControlParameter.RightWheelOutputCommandValue == OutputCommand.Field
                                              && (ManualControlParameter.LeftWheelPidTargetReachedValue ||
                                                  ManualControlParameter.LeftWheelManualConfirmValue == ManualConfirmPosition.Field)
                                              && (ManualControlParameter.RightWheelPidTargetReachedValue ||
                                                  ManualControlParameter.RightWheelManualConfirmValue == ManualConfirmPosition.Field),
                !ManualControlParameter.LeftWheelPidTargetReachedValue && ManualControlParameter.LeftWheelManualConfirmValue == ManualConfirmPosition.None
                || !ManualControlParameter.RightWheelPidTargetReachedValue && ManualControlParameter.RightWheelManualConfirmValue == ManualConfirmPosition.None);
        }
    }

    /// <summary>
    /// True only when auto control is disabled on all four of tine, pitch, left wheel and right
    /// wheel. Any single enabled axis makes it false.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(ErrorParameter.TineDisableAutoControlValue), nameof(ErrorParameter.PitchDisableAutoControlValue),
        nameof(ErrorParameter.LeftWheelDisableAutoControlValue), nameof(ErrorParameter.RightWheelDisableAutoControlValue))]
    public bool TransitionUnknownCalibrationNeeded => ErrorParameter.TineDisableAutoControlValue
                                                      && ErrorParameter.PitchDisableAutoControlValue
                                                      && ErrorParameter.LeftWheelDisableAutoControlValue
                                                      && ErrorParameter.RightWheelDisableAutoControlValue;

    #region Commands

    /// <summary>
    /// Navigates by absolute route, replacing the current shell stack with the wheel calibration
    /// page.
    /// </summary>
    [RelayCommand]
    private Task GoToCalibration() => Shell.Current.GoToAsync("//WheelCalibrationPage");

    /// <summary>
    /// Builds the modal's view model and binds IsEnabled to DeviceConnected, so the modal greys out
    /// if the connection drops while it is open. The per-kind bindings are TwoWay, so button
    /// presses, speed, confirm and auto-control toggles in the modal write straight into the
    /// parameter objects. The step's description becomes the title.
    /// </summary>
    private Task PopupManualControls(TransitionStep step, ManualControlKind kind, ManualConfirmPosition targetPosition = ManualConfirmPosition.None)
    {
        var modalViewModel = new ManualControlModalViewModel(_userDialogs, kind, targetPosition)
        {
            Title = step.Description,
        };
        modalViewModel.SetBinding(ManualControlModalViewModel.IsEnabledProperty, new Binding
        {
            Source = this,
            Path = nameof(DeviceConnected),
        });

        switch (kind)
        {
            // For the left wheel, the modal's left button drives Increase and its right button
            // drives Decrease. The right wheel case below pairs them the other way round.
            case ManualControlKind.LeftWheel:
                modalViewModel.SetBinding(ManualControlModalViewModel.LeftButtonPressedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.LeftWheelManualIncreaseValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.RightButtonPressedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.LeftWheelManualDecreaseValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.ManualSpeedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.LeftWheelManualSpeedValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.ManualConfirmProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.LeftWheelManualConfirmValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.DisableAutoControlProperty,
                    new Binding { Source = ErrorParameter, Path = nameof(ErrorParameter.LeftWheelDisableAutoControlValue), Mode = BindingMode.TwoWay });
                break;

            case ManualControlKind.RightWheel:
                modalViewModel.SetBinding(ManualControlModalViewModel.LeftButtonPressedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.RightWheelManualDecreaseValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.RightButtonPressedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.RightWheelManualIncreaseValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.ManualSpeedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.RightWheelManualSpeedValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.ManualConfirmProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.RightWheelManualConfirmValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.DisableAutoControlProperty,
                    new Binding { Source = ErrorParameter, Path = nameof(ErrorParameter.RightWheelDisableAutoControlValue), Mode = BindingMode.TwoWay });
                break;

            // Pitch and tine use the top and bottom buttons instead of left and right. Top is
            // bound to Increase in both cases.
            case ManualControlKind.Pitch:
                modalViewModel.SetBinding(ManualControlModalViewModel.TopButtonPressedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.PitchManualIncreaseValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.BottomButtonPressedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.PitchManualDecreaseValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.ManualSpeedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.PitchManualSpeedValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.ManualConfirmProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.PitchManualConfirmValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.DisableAutoControlProperty,
                    new Binding { Source = ErrorParameter, Path = nameof(ErrorParameter.PitchDisableAutoControlValue), Mode = BindingMode.TwoWay });

                break;

            case ManualControlKind.Tine:
                modalViewModel.SetBinding(ManualControlModalViewModel.TopButtonPressedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.TineManualIncreaseValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.BottomButtonPressedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.TineManualDecreaseValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.ManualSpeedProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.TineManualSpeedValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.ManualConfirmProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.TineManualConfirmValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.DisableAutoControlProperty,
                    new Binding { Source = ErrorParameter, Path = nameof(ErrorParameter.TineDisableAutoControlValue), Mode = BindingMode.TwoWay });
                break;

            // The latch binds only its open flag and auto-control toggle, so no speed or confirm
            // bindings are set for it.
            case ManualControlKind.Latch:
                modalViewModel.SetBinding(ManualControlModalViewModel.LatchOpenProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.LatchManualOpenValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.DisableAutoControlProperty,
                    new Binding { Source = ErrorParameter, Path = nameof(ErrorParameter.LatchDisableAutoControlValue), Mode = BindingMode.TwoWay });
                break;
            case ManualControlKind.DownPressure:
                modalViewModel.SetBinding(ManualControlModalViewModel.DownPressureManualProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.DownPressureManualControlPercentValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.ManualConfirmProperty,
                    new Binding { Source = ManualControlParameter, Path = nameof(ManualControlParameter.DownPressureManualConfirmValue), Mode = BindingMode.TwoWay });
                modalViewModel.SetBinding(ManualControlModalViewModel.DisableAutoControlProperty,
                    new Binding { Source = ErrorParameter, Path = nameof(ErrorParameter.DownPressureDisableAutoControlValue), Mode = BindingMode.TwoWay });
                break;

            // A kind without a case here throws before any modal is pushed.
            default: throw new ArgumentOutOfRangeException(nameof(kind));
        }

        // Pushed modally without animation, and the returned task completes when the push does,
        // not when the modal closes.
        return Shell.Current.Navigation.PushModalAsync(new ManualControlModal(modalViewModel), false);
    }

    /// <summary>
    /// Each popup command passes the TransitionStep it receives from the page. Tine, latch and down
    /// pressure leave the target position at None.
    /// </summary>
    [RelayCommand]
    private Task PopupTineManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.Tine);

    [RelayCommand]
    private Task PopupPitchTransportManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.Pitch, ManualConfirmPosition.Transport);

    [RelayCommand]
    private Task PopupPitchFieldManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.Pitch, ManualConfirmPosition.Field);

    [RelayCommand]
    private Task PopupLeftWheelTransportManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.LeftWheel, ManualConfirmPosition.Transport);

    [RelayCommand]
    private Task PopupLeftWheelPivotManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.LeftWheel, ManualConfirmPosition.Pivot);

    [RelayCommand]
    private Task PopupLeftWheelFieldManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.LeftWheel, ManualConfirmPosition.Field);

    [RelayCommand]
    private Task PopupRightWheelTransportManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.RightWheel, ManualConfirmPosition.Transport);

    [RelayCommand]
    private Task PopupRightWheelPivotManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.RightWheel, ManualConfirmPosition.Pivot);

    [RelayCommand]
    private Task PopupRightWheelFieldManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.RightWheel, ManualConfirmPosition.Field);

    [RelayCommand]
    private Task PopupLatchManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.Latch);

    [RelayCommand]
    private Task PopupDownPressureManualControls(TransitionStep step)
        => PopupManualControls(step, ManualControlKind.DownPressure);

    /// <summary>
    /// Each press takes a fresh id and claims the button only if its state is 0, so a repeated
    /// press while held starts no second loop. The loop steps once at once and then every 250 ms
    /// until release or centering writes 0. For example, a one-second hold gives about four or five
    /// steps.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSteerIncrease))]
    private async Task SteerIncreasePress()
    {
        var id = Interlocked.Increment(ref _steerIdGenerator);
        if (Interlocked.CompareExchange(ref _steerIncreasePressState, id, 0) == 0)
        {
            while (_steerIncreasePressState == id)
            {
                if (_steerDecreasePressState == 0)
                {
                    // The button's direction depends on inversion: with inversion on it calls
                    // SteerIncrease, otherwise SteerDecrease. CanSteerIncrease checks the matching
                    // bound in Transport.
                    if (MainParameter.InverseSteeringValue) SteerIncrease();
                    else SteerDecrease();
                }

                await Task.Delay(250);
            }
        }
    }

    /// <summary>
    /// Writing 0 ends the loop at its next check, at most one delay later.
    /// </summary>
    [RelayCommand]
    private void SteerIncreaseRelease()
    {
        _steerIncreasePressState = 0;
    }

    /// <summary>
    /// The mirror of the increase press, with the helper mapping reversed: with inversion on it
    /// calls SteerDecrease, otherwise SteerIncrease.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSteerDecrease))]
    private async Task SteerDecreasePress()
    {
        var id = Interlocked.Increment(ref _steerIdGenerator);
        if (Interlocked.CompareExchange(ref _steerDecreasePressState, id, 0) == 0)
        {
            while (_steerDecreasePressState == id)
            {
                if (_steerIncreasePressState == 0)
                {
                    if (MainParameter.InverseSteeringValue) SteerDecrease();
                    else SteerIncrease();
                    if (!CanSteerIncrease)
                    {
                        break;
                    }
                }

                await Task.Delay(250);
            }
        }
    }

    [RelayCommand]
    private void SteerDecreaseRelease()
    {
        _steerDecreasePressState = 0;
    }

    /// <summary>
    /// Clears both press states, so any running loop stops, and then sets steering straight to 0.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSteerCenter))]
    private void SteerCenter()
    {
        _steerIncreasePressState = 0;
        _steerDecreasePressState = 0;
        MainParameter.SteeringValue = 0;
    }

    /// <summary>
    /// Prompts for a decimal of at most four characters, parsed with the current culture. Cancel
    /// does nothing, while anything unparsable or out of range is logged and shown an alert.
    /// </summary>
    [RelayCommand]
    private async Task DownPressureValue()
    {
        _logger.Info("Down Pressure Value Pressed");
        var result = await _userDialogs.PromptAsync(
            new PromptConfig
            {
                Title = ResourceStrings.DownPressure,
                OkText = ResourceStrings.Save,
                CancelText = ResourceStrings.Cancel,
                IsCancellable = true,
                InputType = InputType.DecimalNumber,
                MaxLength = 4
            });

        if (!result.Ok)
        {
            return;
        }

        if (decimal.TryParse(result.Text, out var downPressureValue))
        {
            // Negative input is mapped to -0.1, which then fails the range check, so negatives are
            // rejected. Other values round to one decimal using decimal's default to-even rule.
            // For example, "2.25" becomes 2.2 and "9.96" becomes 10.0, and both are accepted.
            downPressureValue = downPressureValue < 0 ? -0.1M : Math.Round(downPressureValue, 1);
            if (downPressureValue >= 0 && downPressureValue <= 10)
            {
                _logger.Info(
                    $"Changing ActivePresetDownPressureValue from {UserPresetParameter.ActivePresetDownPressureValue} to {downPressureValue} ");
                UserPresetParameter.ActivePresetDownPressureValue = downPressureValue;
                return;
            }
        }

        _logger.Warn($"Invalid ActivePresetDownPressureValue value: {result.Text}");
        await _userDialogs.AlertAsync(ResourceStrings.InvalidDownPressure, ResourceStrings.Alert, ResourceStrings.OK);
    }

    [RelayCommand]
    private async Task PitchValue()
    {
        _logger.Info("Pitch Value Pressed");
        var result = await _userDialogs.PromptAsync(
            new PromptConfig
            {
                Title = ResourceStrings.PitchDashboardLabel,
                OkText = ResourceStrings.Save,
                CancelText = ResourceStrings.Cancel,
                IsCancellable = true,
                InputType = InputType.DecimalNumber,
                MaxLength = 4
            });

        if (!result.Ok)
        {
            return;
        }

        // Pitch accepts -5 to 5 inclusive, with no rounding. Four characters fit an entry such as
        // "-4.5".
        if (decimal.TryParse(result.Text, out var pitchValue) && pitchValue <= 5 && pitchValue >= -5)
        {
            _logger.Info($"Changing ActivePresetPitchValue from {UserPresetParameter.ActivePresetPitchValue} to {pitchValue} ");
            UserPresetParameter.ActivePresetPitchValue = pitchValue;
            return;
        }

        _logger.Warn($"Invalid ActivePresetPitchValue value: {result.Text}");
        await _userDialogs.AlertAsync(ResourceStrings.InvalidPitch, ResourceStrings.Alert, ResourceStrings.OK);
    }

    [RelayCommand]
    private async Task TineValue()
    {
        _logger.Info("Tine Value Pressed");
        var result = await _userDialogs.PromptAsync(
            new PromptConfig
            {
                Title = ResourceStrings.TineDashboardLabel,
                OkText = ResourceStrings.Save,
                CancelText = ResourceStrings.Cancel,
                IsCancellable = true,
                InputType = InputType.DecimalNumber,
                MaxLength = 4
            });

        if (!result.Ok)
        {
            return;
        }

        // Tine accepts 0 to 10 inclusive and stores the parsed value unrounded.
        if (decimal.TryParse(result.Text, out var tineAngleValue) && tineAngleValue <= 10 && tineAngleValue >= 0)
        {
            _logger.Info($"Changing ActivePresetTineAngleValue from {UserPresetParameter.ActivePresetTineAngleValue} to {tineAngleValue} ");
            UserPresetParameter.ActivePresetTineAngleValue = tineAngleValue;
            return;
        }

        _logger.Warn($"Invalid ActivePresetTineAngleValue value: {result.Text}");
        await _userDialogs.AlertAsync(ResourceStrings.InvalidTine, ResourceStrings.Alert, ResourceStrings.OK);
    }

    #region Commands with conditionals

    [RelayCommand(CanExecute = nameof(CanIncreaseDownPressureValue))]
    private void IncreaseDownPressureValue()
    {
        // From the below-zero value, one step lands exactly on 0. Otherwise the step size is added
        // and capped at 10. For example, with step 0.5, -0.1 becomes 0, and 9.8 becomes 10.
        UserPresetParameter.ActivePresetDownPressureValue = UserPresetParameter.ActivePresetDownPressureValue < 0
            ? 0
            : Math.Min(UserPresetParameter.ActivePresetDownPressureValue + MainParameter.PresetStepSizeValue, 10);
    }

    [RelayCommand(CanExecute = nameof(CanDecreaseDownPressureValue))]
    private void DecreaseDownPressureValue()
    {
        // Values above 0 step down and are floored at 0. At 0 or below, the next press sets -0.1,
        // after which CanDecreaseDownPressureValue is false. For example, with step 0.5, 0.3
        // becomes 0 and then -0.1.
        UserPresetParameter.ActivePresetDownPressureValue = UserPresetParameter.ActivePresetDownPressureValue <= 0
            ? -0.1M // scenario for minValue (0.0D) being reached - means that this value is below the 57c scale
            : Math.Max(UserPresetParameter.ActivePresetDownPressureValue - MainParameter.PresetStepSizeValue, 0);
    }

    [RelayCommand(CanExecute = nameof(CanIncreasePitchValue))]
    private void IncreasePitchValue()
    {
        // Pitch steps are clamped to ±5, and tine steps to 0 to 10. The step size comes from
        // MainParameter each time a step is taken.
        UserPresetParameter.ActivePresetPitchValue = Math.Min(UserPresetParameter.ActivePresetPitchValue + MainParameter.PresetStepSizeValue, 5);
    }

    [RelayCommand(CanExecute = nameof(CanDecreasePitchValue))]
    private void DecreasePitchValue()
    {
        UserPresetParameter.ActivePresetPitchValue = Math.Max(UserPresetParameter.ActivePresetPitchValue - MainParameter.PresetStepSizeValue, -5);
    }

    [RelayCommand(CanExecute = nameof(CanIncreaseTineAngleValue))]
    private void IncreaseTineAngleValue()
    {
        UserPresetParameter.ActivePresetTineAngleValue = Math.Min(UserPresetParameter.ActivePresetTineAngleValue + MainParameter.PresetStepSizeValue, 10);
    }

    [RelayCommand(CanExecute = nameof(CanDecreaseTineAngleValue))]
    private void DecreaseTineAngleValue()
    {
        UserPresetParameter.ActivePresetTineAngleValue = Math.Max(UserPresetParameter.ActivePresetTineAngleValue - MainParameter.PresetStepSizeValue, 0);
    }


    [RelayCommand(CanExecute = nameof(CanSetTransportMode))]
    private async Task TransportModePressed()
    {
        // Pressing the mode that is already targeted does nothing and shows no dialog.
        if (MainParameter.TargetFoldState == FoldState.Transport)
        {
            return;
        }

        if (!await _userDialogs.ConfirmAsync(
                new ConfirmConfig
                {
                    Title = ResourceStrings.SafeForTransportTitle,
                    Message = ResourceStrings.SafeForTransportMessage,
                    OkText = ResourceStrings.TransportMode,
                    CancelText = ResourceStrings.Cancel,
                }))
        {
            return;
        }

        // Steering is centered before the Transport target is written, so the device receives the
        // new target with steering at 0. Field mode below does not touch steering.
        MainParameter.SteeringValue = 0;
        MainParameter.TargetFoldState = FoldState.Transport;
    }

    [RelayCommand(CanExecute = nameof(CanSetFieldMode))]
    private async Task FieldModePressed()
    {
        if (MainParameter.TargetFoldState == FoldState.Field)
        {
            return;
        }

        if (!await _userDialogs.ConfirmAsync(
                new ConfirmConfig
                {
                    Title = ResourceStrings.SafeForFieldModeTitle,
                    Message = ResourceStrings.SafeForFieldModeMessage,
                    OkText = ResourceStrings.FieldMode,
                    CancelText = ResourceStrings.Cancel,
                }))
        {
            return;
        }

        MainParameter.TargetFoldState = FoldState.Field;
    }

    #endregion

    [RelayCommand]
    private void Timer()
    {
        // Logs the previous flag and then sets it true. Nothing shown here sets it back to false.
        _logger.Info($"SendTimerResets requested. Current MainParameter.ResetTimersValue: {MainParameter.ResetTimersValue}");
        MainParameter.ResetTimersValue = true;
    }

    /// <summary>
    /// Copies all four saved values into the active preset. Each assignment raises its own change,
    /// so the colors are recomputed four times, and preset 1 matches once the name is written last.
    /// </summary>
    [RelayCommand(CanExecute = "CanSetPresets")]
    private void SendPreset1()
    {
        UserPresetParameter.ActivePresetDownPressureValue = SavedProperties.Preset1Value.DownPressure;
        UserPresetParameter.ActivePresetPitchValue = SavedProperties.Preset1Value.Pitch;
        UserPresetParameter.ActivePresetTineAngleValue = SavedProperties.Preset1Value.Tine;
        UserPresetParameter.ActivePresetNameValue = SavedProperties.Preset1Value.Name;
    }

    [RelayCommand(CanExecute = "CanSetPresets")]
    private void SetPreset1()
    {
        // Keeps the saved name and button and takes the three values from the active preset. The
        // button then shows as matched only if the active name already equals that preset's name.
        var phase = new Preset
        {
            Name = SavedProperties.Preset1Value.Name,
            DownPressure = UserPresetParameter.ActivePresetDownPressureValue,
            Pitch = UserPresetParameter.ActivePresetPitchValue,
            Tine = UserPresetParameter.ActivePresetTineAngleValue,
            Button = SavedProperties.Preset1Value.Button
        };

        // The new preset is stored, sent to the presets file and flashed at index 0, which pairs
        // with Preset1Color. Each Set command uses the index of its own preset.
        SavedProperties.Preset1Value = phase;
        _presetsFile.MainPagePresetButtonUpdate(phase);
        ColorFlash(nameof(Preset1Color), 0);
    }

    [RelayCommand(CanExecute = "CanSetPresets")]
    private void SendPreset2()
    {
        UserPresetParameter.ActivePresetDownPressureValue = SavedProperties.Preset2Value.DownPressure;
        UserPresetParameter.ActivePresetPitchValue = SavedProperties.Preset2Value.Pitch;
        UserPresetParameter.ActivePresetTineAngleValue = SavedProperties.Preset2Value.Tine;
        UserPresetParameter.ActivePresetNameValue = SavedProperties.Preset2Value.Name;
    }

    [RelayCommand(CanExecute = "CanSetPresets")]
    private void SetPreset2()
    {
        var phase = new Preset
        {
            Name = SavedProperties.Preset2Value.Name,
            DownPressure = UserPresetParameter.ActivePresetDownPressureValue,
            Pitch = UserPresetParameter.ActivePresetPitchValue,
            Tine = UserPresetParameter.ActivePresetTineAngleValue,
            Button = SavedProperties.Preset2Value.Button
        };

        SavedProperties.Preset2Value = phase;
        _presetsFile.MainPagePresetButtonUpdate(phase);
        ColorFlash(nameof(Preset2Color), 1);
    }

    [RelayCommand(CanExecute = "CanSetPresets")]
    private void SendPreset3()
    {
        UserPresetParameter.ActivePresetDownPressureValue = SavedProperties.Preset3Value.DownPressure;
        UserPresetParameter.ActivePresetPitchValue = SavedProperties.Preset3Value.Pitch;
        UserPresetParameter.ActivePresetTineAngleValue = SavedProperties.Preset3Value.Tine;
        UserPresetParameter.ActivePresetNameValue = SavedProperties.Preset3Value.Name;
    }

    [RelayCommand(CanExecute = "CanSetPresets")]
    private void SetPreset3()
    {
        var phase = new Preset
        {
            Name = SavedProperties.Preset3Value.Name,
            DownPressure = UserPresetParameter.ActivePresetDownPressureValue,
            Pitch = UserPresetParameter.ActivePresetPitchValue,
            Tine = UserPresetParameter.ActivePresetTineAngleValue,
            Button = SavedProperties.Preset3Value.Button
        };

        SavedProperties.Preset3Value = phase;
        _presetsFile.MainPagePresetButtonUpdate(phase);
        ColorFlash(nameof(Preset3Color), 2);
    }

    [RelayCommand(CanExecute = "CanSetPresets")]
    private void SendPreset4()
    {
        UserPresetParameter.ActivePresetDownPressureValue = SavedProperties.Preset4Value.DownPressure;
        UserPresetParameter.ActivePresetPitchValue = SavedProperties.Preset4Value.Pitch;
        UserPresetParameter.ActivePresetTineAngleValue = SavedProperties.Preset4Value.Tine;
        UserPresetParameter.ActivePresetNameValue = SavedProperties.Preset4Value.Name;
    }

    [RelayCommand(CanExecute = "CanSetPresets")]
    private void SetPreset4()
    {
        var phase = new Preset
        {
            Name = SavedProperties.Preset4Value.Name,
            DownPressure = UserPresetParameter.ActivePresetDownPressureValue,
            Pitch = UserPresetParameter.ActivePresetPitchValue,
            Tine = UserPresetParameter.ActivePresetTineAngleValue,
            Button = SavedProperties.Preset4Value.Button
        };

        SavedProperties.Preset4Value = phase;
        _presetsFile.MainPagePresetButtonUpdate(phase);
        ColorFlash(nameof(Preset4Color), 3);
    }

    #endregion

    #region Commands CanExecuteFunctions

    /// <summary>
    /// Down pressure is not gated on fold state, only on its range. Its lower test is strict
    /// against -0.1, so 0 still allows one step down to that value.
    /// </summary>
    public bool CanIncreaseDownPressureValue => UserPresetParameter.ActivePresetDownPressureValue < 10;

    public bool CanDecreaseDownPressureValue => UserPresetParameter.ActivePresetDownPressureValue > -.1M;

    /// <summary>
    /// Pitch and tine steps additionally require CurrentFoldState to be Field. That is why
    /// fold-state changes refresh these commands.
    /// </summary>
    public bool CanIncreasePitchValue => UserPresetParameter.ActivePresetPitchValue < 5 && MainParameter.CurrentFoldState == FoldState.Field;

    public bool CanDecreasePitchValue => UserPresetParameter.ActivePresetPitchValue > -5 && MainParameter.CurrentFoldState == FoldState.Field;

    public bool CanIncreaseTineAngleValue => UserPresetParameter.ActivePresetTineAngleValue < 10 && MainParameter.CurrentFoldState == FoldState.Field;

    public bool CanDecreaseTineAngleValue => UserPresetParameter.ActivePresetTineAngleValue > 0 && MainParameter.CurrentFoldState == FoldState.Field;

    /// <summary>
    /// Connected and in Transport, the bound checked follows inversion: with inversion on it is
    /// below the maximum, otherwise above the minimum. This matches the helper the increase press
    /// loop calls.
    /// </summary>
    public bool CanSteerIncrease => DeviceConnected && MainParameter.CurrentFoldState == FoldState.Transport
        ? MainParameter.InverseSteeringValue ? MainParameter.SteeringValue < MainParameter.MaxSteerRangeValue : MainParameter.SteeringValue > MainParameter.MinSteerRangeValue
        : MainParameter.SteeringValue > MainParameter.MinSteerRangeValue;

    public bool CanSteerDecrease => DeviceConnected && MainParameter.CurrentFoldState == FoldState.Transport
        ? MainParameter.InverseSteeringValue ? MainParameter.SteeringValue > MainParameter.MinSteerRangeValue : MainParameter.SteeringValue < MainParameter.MaxSteerRangeValue
        : MainParameter.SteeringValue > MainParameter.MinSteerRangeValue;

    /// <summary>
    /// Centering needs a connection and Transport, while presets need a connection and Field. Mode
    /// changes need only the connection.
    /// </summary>
    private bool CanSteerCenter => DeviceConnected && MainParameter.CurrentFoldState == FoldState.Transport;

    private bool CanSetPresets => DeviceConnected && MainParameter.CurrentFoldState == FoldState.Field;

    private bool CanSetFieldMode => DeviceConnected;

    private bool CanSetTransportMode => DeviceConnected;

    #endregion

    #region Color Change properties

    /// <summary>
    /// Mode buttons highlight the target fold state, not the current one, so a button lights as
    /// soon as it is confirmed.
    /// </summary>
    [NotifyPropertyDependsOn(nameof(MainParameter.TargetFoldState))]
    public Color TransportModeColor =>
        MainParameter.TargetFoldState != FoldState.Transport ? EColors.LightBlueGray : EColors.SecondaryLight;

    [NotifyPropertyDependsOn(nameof(MainParameter.TargetFoldState))]
    public Color FieldModeColor =>
        MainParameter.TargetFoldState != FoldState.Field ? EColors.LightBlueGray : EColors.SecondaryLight;

    /// <summary>
    /// A running flash overrides the color. Otherwise the button is highlighted when its saved
    /// preset equals the active preset in all four fields.
    /// </summary>
    public Color Preset1Color => _flash[0] ? _flashColor :
        PresetMatches(SavedProperties.Preset1Value) ? EColors.SecondaryLight : EColors.LightBlueGray;

    public Color Preset2Color => _flash[1] ? _flashColor :
        PresetMatches(SavedProperties.Preset2Value) ? EColors.SecondaryLight : EColors.LightBlueGray;

    public Color Preset3Color => _flash[2] ? _flashColor :
        PresetMatches(SavedProperties.Preset3Value) ? EColors.SecondaryLight : EColors.LightBlueGray;

    public Color Preset4Color => _flash[3] ? _flashColor :
        PresetMatches(SavedProperties.Preset4Value) ? EColors.SecondaryLight : EColors.LightBlueGray;

    #endregion

    /// <summary>
    /// Decimal equality compares values, so 2.5 and 2.50 match. The name comparison uses string ==,
    /// which is ordinal and case-sensitive.
    /// </summary>
    private bool PresetMatches(Preset preset)
        => preset.DownPressure == UserPresetParameter.ActivePresetDownPressureValue &&
           preset.Pitch == UserPresetParameter.ActivePresetPitchValue &&
           preset.Tine == UserPresetParameter.ActivePresetTineAngleValue &&
           preset.Name == UserPresetParameter.ActivePresetNameValue;

    /// <summary>
    /// Async void and run on the caller's thread. It sets the flag and then alternates the shared
    /// color twice, 250 ms per phase, about one second in all. Afterwards it clears the flag and
    /// raises the property once more, so the normal matched or unmatched color returns.
    /// </summary>
    private async void ColorFlash(string color, int flashArrayNumber)
    {
        _flash[flashArrayNumber] = true;
        for (var i = 0; i < 2; i++)
        {
            _flashColor = EColors.EPrimaryLight;
            OnPropertyChanged(color);
            await Task.Delay(250);
            _flashColor = EColors.Gray;
            OnPropertyChanged(color);
            await Task.Delay(250);
        }

        _flash[flashArrayNumber] = false;
        OnPropertyChanged(color);
    }

    /// <summary>
    /// This needs to be called any time a user preset value is changed since we aren't binding to the UserPresetParameter directly.
    /// </summary>
    private void RaiseColorPropertyChange()
    {
        OnPropertyChanged(nameof(Preset1Color));
        OnPropertyChanged(nameof(Preset2Color));
        OnPropertyChanged(nameof(Preset3Color));
        OnPropertyChanged(nameof(Preset4Color));
    }
    
    private void SteerIncrease()
    {
        // Steps by 4 only while below the maximum. The haptic pulse fires on every call, so a held
        // button still vibrates at the limit.
        if (MainParameter.SteeringValue < MainParameter.MaxSteerRangeValue)
        {
            MainParameter.SteeringValue += 4;
            _logger.Info($"MainParameter.SteeringValue = {MainParameter.SteeringValue}");
        }

        HapticFeedback.Perform(HapticFeedbackType.LongPress);
    }

    private void SteerDecrease()
    {
        // Steps down by 4 only while above the minimum. It logs each new value and pulses on every
        // call, like the increase helper.
        if (MainParameter.SteeringValue > MainParameter.MinSteerRangeValue)
        {
            MainParameter.SteeringValue -= 4;
            _logger.Info($"MainParameter.SteeringValue = {MainParameter.SteeringValue}");
        }

        HapticFeedback.Perform(HapticFeedbackType.LongPress);
    }
}
