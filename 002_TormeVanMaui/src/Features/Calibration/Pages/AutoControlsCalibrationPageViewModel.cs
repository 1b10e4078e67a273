/*
 * Drives a calibration page for the machine's automatic controls: it mirrors the controller's
 * auto-control state into a toggle, confirms before the operator turns them off, and offers
 * commands that toggle gate-close and pivot options and edit unload-detection settings through
 * prompts and action sheets. OnAppearingAsync subscribes to machine status changes and syncs the
 * toggle, and OnDisappearingAsync unsubscribes. SyncAutoControls and the changing hook share the
 * _isSyncingAutoControls flag, so syncs from the controller skip the dialog. Setting commands
 * require a master connection, and three of them also require auto controls to be on. Each setter
 * writes to a parameter object, then raises PropertyChanged for the matching display property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Converters;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.ModeManager;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.Merlin;
using TormeVan.Parameters.UnloadWeightChange;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class AutoControlsCalibrationPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Backing field for the generated IsMasterAutomaticControl property. Each change re-raises the
    /// row height and IsMasterAndAutoControls, and re-queries CanExecute on the three commands
    /// gated by IsMasterAndAutoControls, so those buttons follow the toggle.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMasterAutomaticControlEnabledRowHeight), nameof(IsMasterAndAutoControls))]
    [NotifyCanExecuteChangedFor(nameof(AutoGateCloseSpeedCommand), nameof(AutoGateCloseWeightCommand), nameof(PivotAutoUpCommand))]
    private bool _isMasterAutomaticControl;

    private readonly IUnitSettings _unitSettings;
    private IUserDialogs _userDialogs;
    private readonly IMachineControlParameter _machineControlParameter;
    private readonly IWeightConverter _weightConverter;
    private readonly IMerlinSettingsParameter _merlinSettingsParameter;
    private IVelmezoSavedProperties _savedProperties;
    /// <summary>
    /// True only while SyncAutoControls assigns the toggle, so OnIsMasterAutomaticControlChanging
    /// can tell a controller sync from an operator change.
    /// </summary>
    private bool _isSyncingAutoControls;

    /// <summary>
    /// The threshold is held in kilograms and shown in the user's unit. In lbs it shows two
    /// decimals, and other units round to a whole number, so 123.456 shows as "123.46" in lbs and
    /// as "123" otherwise.
    /// </summary>
    public string CurrentWeightChangeThresholdConvertedString =>
        _unitSettings.WeightUnit != WeightUnit.lbs
            ? $"{_weightConverter.ConvertKgToUnit(_merlinSettingsParameter.WeightChangeThreshold, _unitSettings.WeightUnit):0} {_unitSettings.GetFriendlyString(_unitSettings.WeightUnit)}"
            : $"{_weightConverter.ConvertKgToUnit(_merlinSettingsParameter.WeightChangeThreshold, _unitSettings.WeightUnit):F2} {_unitSettings.GetFriendlyString(_unitSettings.WeightUnit)}";

    public string CurrentBlockConfidence => GetActionSheetStringForConfidenceLevels(_merlinSettingsParameter.BlockConfidence);

    /// <summary>
    /// Recomputed from UnloadWeightChangeParameter.UnloadEventMode on every read.
    /// </summary>
    public bool AutomaticUnloadDetection => UnloadEventState();

    public double UnloadTimeout => _merlinSettingsParameter.UnloadTimeout;

    public string CurrentEndUnloadRate => GetActionSheetStringForEndUnloadRate(_merlinSettingsParameter.EndUnloadRate);

    private bool IsMasterAndAutoControls => ModeManager.IsConnectedAsMaster && IsMasterAutomaticControl;

    private bool IsMaster => ModeManager.IsConnectedAsMaster;

    /// <summary>
    /// Collapses the row to zero height while auto controls are on and lets it size to content
    /// while they are off.
    /// </summary>
    public GridLength IsMasterAutomaticControlEnabledRowHeight => IsMasterAutomaticControl ? 0 : GridLength.Auto;

    public IMachineSensorReadingParameter MachineSensorReadingParameter { get; }

    public IOperationModeManager ModeManager { get; }

    public IUnloadWeightChangeParameter UnloadWeightChangeParameter { get; }

    /// <summary>
    /// Only stores dependencies. Event subscription waits for OnAppearingAsync.
    /// </summary>
    public AutoControlsCalibrationPageViewModel(IOperationModeManager modeManager, IUserDialogs userDialogs, IUnloadWeightChangeParameter unloadWeightChangeParameter, IMachineSensorReadingParameter machineSensorReadingParameter, IMachineControlParameter machineControlParameter, IUnitSettings unitSettings, IWeightConverter weightConverter, IMerlinSettingsParameter merlinSettingsParameter, BasePageService basePageService, IVelmezoSavedProperties savedProperties)
      : base(basePageService)
    {
        ModeManager = modeManager;
        _userDialogs = userDialogs;
        UnloadWeightChangeParameter = unloadWeightChangeParameter;
        MachineSensorReadingParameter = machineSensorReadingParameter;
        _machineControlParameter = machineControlParameter;
        _unitSettings = unitSettings;
        _weightConverter = weightConverter;
        _merlinSettingsParameter = merlinSettingsParameter;
        _savedProperties = savedProperties;
    }

    public override Task OnAppearingAsync()
    {
        // Paired with the unsubscribe in OnDisappearingAsync, so status changes reach this view
        // model only while the page is shown.
        MachineStatusParameter.PropertyChanged += this.MachineStatusParameter_PropertyChanged;
        // Syncs the toggle with the controller state every time the page appears.
        SyncAutoControls();
        return base.OnAppearingAsync();
    }

    public override Task OnDisappearingAsync()
    {
        MachineStatusParameter.PropertyChanged -= this.MachineStatusParameter_PropertyChanged;
        return base.OnDisappearingAsync();
    }

    private void MachineStatusParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only AutoControlsDisabled changes resync the toggle. All other status properties are
        // ignored here.
        if (e.PropertyName == nameof(MachineStatusParameter.AutoControlsDisabled))
            SyncAutoControls();
    }

    /// <summary>
    /// Sets the toggle to the controller's state; this sync does not ask for confirmation.
    /// </summary>
    private void SyncAutoControls()
    {
        // The generated setter calls the changing hook synchronously, so the flag is set for
        // exactly that call. If the value is unchanged, the setter returns early and the hook does
        // not run.
        _isSyncingAutoControls = true;
        IsMasterAutomaticControl = !MachineStatusParameter.AutoControlsDisabled;
        _isSyncingAutoControls = false;
    }

    /// <summary>
    /// Runs on every attempted change, before the new value is stored. Only the operator turning
    /// auto controls off (old value true) asks for confirmation. Turning them on sends nothing to the controller
    /// from here.
    /// </summary>
    partial void OnIsMasterAutomaticControlChanging(bool oldValue, bool newValue)
    {
        // Controller-driven syncs stop here, so they never show a dialog or send a command.
        if (_isSyncingAutoControls) return;
        // The hook returns at once, so the toggle already holds newValue while the dialog is open.
        // The dialog's outcome then either confirms that value or puts the old one back.
        Task.Run(async () =>
        {
            // Only a true-to-false change is acted on. Turning the toggle on does nothing further
            // in this hook.
            if (oldValue)
            {
                if (await _userDialogs.ConfirmAsync(new ConfirmConfig()
                {
                    Title = ResourceStrings.DisableAutoControlsDialogToggledTitle,
                    Message = ResourceStrings.DisableAutoControlsDialogToggledMessage,
                    OkText = "Disable"
                }))
                {
                    // On confirmation the toggle already reads off, so only the controller command
                    // is needed.
                    _machineControlParameter.SetAutomaticControlDisabled(true);
                }
                else
                {
                    // Declining puts the toggle back to on, on the main thread. The
                    // nested change has old value false, so it shows no second dialog.
                    MainThread.BeginInvokeOnMainThread(() => IsMasterAutomaticControl = true);
                }
            }
        });
    }

    /// <summary>
    /// Enabled only when connected as master with auto controls on. Each invocation toggles the
    /// weight-based gate-close setting on the parameter.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsMasterAndAutoControls))]
    private void AutoGateCloseWeight() => UnloadWeightChangeParameter.ToggleTargetGateCloseEnabled();

    /// <summary>
    /// Same gating as above. It toggles the speed-based gate-close setting.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsMasterAndAutoControls))]
    private void AutoGateCloseSpeed() => UnloadWeightChangeParameter.ToggleSpeedGateCloseEnabled();

    /// <summary>
    /// Passes the current sensor reading's Pivot.AutoUp value to SendAugerPivotAutoUp.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsMasterAndAutoControls))]
    private void PivotAutoUp() => _machineControlParameter.SendAugerPivotAutoUp(MachineSensorReadingParameter.Pivot.AutoUp);

    /// <summary>
    /// Uses UnloadEventState as the current state. When true it sends Manual, and when false it
    /// sends Auto.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsMaster))]
    private async Task UnloadDetection()
    {
        if (UnloadEventState())
        {
            // When leaving the true state, a visible balance-cart indicator is first announced in
            // an awaited alert and then hidden, all before Manual is sent.
            if (_savedProperties.VisibleBalanceCartIndicator)
            {
                await _userDialogs.AlertAsync(new AlertConfig()
                {
                    Title = "Auto Unload Detection",
                    Message = "Disabling Unload Detection hides Cart Balance Indicator"
                });
                _savedProperties.VisibleBalanceCartIndicator = false;
            }
            _machineControlParameter.SendManualUnloadControl(ManualUnloadControl.Manual);
        }
        else if (!UnloadEventState())
        {
            _machineControlParameter.SendManualUnloadControl(ManualUnloadControl.Auto);
        }
    }

    [RelayCommand(CanExecute = nameof(IsMaster))]
    private async Task CurrentWeightChangeThresholdClicked()
    {
        // The prompt and the follow-up work run on the main thread.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // The prompt message shows bounds of 50 kg and 350 kg in the user's unit, with the
            // same lbs-versus-other formatting as the current value.
            var maximumWeightString = _unitSettings.WeightUnit == WeightUnit.lbs
                ? $"{_weightConverter.ConvertKgToUnit(350, _unitSettings.WeightUnit):F2} {_unitSettings.GetFriendlyString(_unitSettings.WeightUnit)}"
                : $"{_weightConverter.ConvertKgToUnit(350, _unitSettings.WeightUnit):0} {_unitSettings.GetFriendlyString(_unitSettings.WeightUnit)}";

            var minimumWeightString = _unitSettings.WeightUnit == WeightUnit.lbs
                ? $"{_weightConverter.ConvertKgToUnit(50, _unitSettings.WeightUnit):F2} {_unitSettings.GetFriendlyString(_unitSettings.WeightUnit)}"
                : $"{_weightConverter.ConvertKgToUnit(50, _unitSettings.WeightUnit):0} {_unitSettings.GetFriendlyString(_unitSettings.WeightUnit)}";

            var thresholdPromptResult = await _userDialogs.PromptAsync(new PromptConfig()
            {
                Title = ResourceStrings.WeightChangeThreshold,
                Message = string.Format(ResourceStrings.WeightChangeThresholdDetailMessage, _unitSettings.GetFriendlyString(_unitSettings.WeightUnit), minimumWeightString, maximumWeightString),
                InputType = InputType.DecimalNumber
            });

            // Cancelling the prompt leaves the threshold unchanged.
            if (!thresholdPromptResult.Ok) return;

            // An entry that does not parse leaves newThreshold at 0, which then goes through the
            // range check.
            double.TryParse(thresholdPromptResult.Value, out var newThreshold);

            // The entry is in the user's unit, so both bounds are converted into that unit first.
            // It accepts values from 50 kg up to but not including 4294967 kg. Out-of-range input
            // returns silently with no message.
            if (newThreshold < _weightConverter.ConvertKgToUnit(50, _unitSettings.WeightUnit) || newThreshold >= _weightConverter.ConvertKgToUnit(4294967, _unitSettings.WeightUnit)) return;

            // The value is converted back to kilograms before storing, then cast to decimal for
            // the setter.
            var newThresholdKg = _weightConverter.ConvertWeightValueToKg(newThreshold, _unitSettings.WeightUnit);
            _merlinSettingsParameter.SetWeightChangeThreshold((decimal)newThresholdKg);
            // Refreshes the displayed threshold, which reads the stored kilogram value.
            this.OnPropertyChanged(nameof(CurrentWeightChangeThresholdConvertedString));
        });
    }

    [RelayCommand(CanExecute = nameof(IsMaster))]
    private async Task UnloadDetectionTimeout()
    {
        // The message shows 1 and 60 as bounds, and the check below uses the same numbers.
        var timeoutThresholdResult = await _userDialogs.PromptAsync(new PromptConfig()
        {
            Title = ResourceStrings.UnloadDetectionTimeout,
            Message = string.Format(ResourceStrings.UnloadDetectionTimeoutMessage, 1.ToString(), 60.ToString()),
            InputType = InputType.DecimalNumber
        });

        if (!timeoutThresholdResult.Ok) return;

        // Unparsable input gives 0, which the range check rejects.
        double.TryParse(timeoutThresholdResult.Value, out var threshold);

        // The lower bound is inclusive and the upper exclusive: 1 and 59.5 are stored, while 60
        // and 0.5 are dropped without a message.
        if (threshold < 1 || threshold >= 60) return;

        // Stored as entered, then UnloadTimeout is re-raised so the page shows the new value.
        _merlinSettingsParameter.UnloadTimeout = threshold;
        this.OnPropertyChanged(nameof(UnloadTimeout));
    }

    [RelayCommand(CanExecute = nameof(IsMaster))]
    private void EndUnloadRateClicked()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var unloadRateActionSheet = new List<ActionSheetOption>();
            // Builds one option per EndUnloadRate value in Enum.GetValues order. The values arrive
            // boxed, which is why the label and setter helpers take object.
            foreach (var endUnloadRate in System.Enum.GetValues(typeof(EndUnloadRate)))
            {
                // Since C# 5, each foreach iteration gets its own variable, so every option's
                // lambda sets its own rate.
                unloadRateActionSheet.Add(new ActionSheetOption(title: GetActionSheetStringForEndUnloadRate(endUnloadRate), action: () => SetEndUnloadRate(endUnloadRate)));
            }
            _userDialogs.ActionSheet(new ActionSheetConfig()
            {
                Title = ResourceStrings.SelectEndUnloadRate,
                Options = unloadRateActionSheet,
                Cancel = new ActionSheetOption(title: ResourceStrings.Cancel, action: null)
            });
        });
    }

    [RelayCommand(CanExecute = nameof(IsMaster))]
    private void BlockConfidenceClicked()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var blockConfidenceActionSheet = new List<ActionSheetOption>();
            // Same pattern as the end-unload-rate sheet, here with one option per ConfidenceLevels
            // value.
            foreach (var blockConfidence in System.Enum.GetValues(typeof(ConfidenceLevels)))
            {
                blockConfidenceActionSheet.Add(
                  new ActionSheetOption(title: GetActionSheetStringForConfidenceLevels(blockConfidence), action: () => SetBlockConfidence(blockConfidence)));
            }
            _userDialogs.ActionSheet(new ActionSheetConfig()
            {
                Title = ResourceStrings.SelectBlockConfidence,
                Options = blockConfidenceActionSheet,
                Cancel = new ActionSheetOption(title: ResourceStrings.Cancel, action: null)
            });
        });
    }

    /// <summary>
    /// Used both for the current setting's label and for every sheet option. Unlisted enum values
    /// and non-ConfidenceLevels arguments fall back to the None label.
    /// </summary>
    public string GetActionSheetStringForConfidenceLevels(object confidenceLevel)
    {
        if (confidenceLevel is ConfidenceLevels level)
        {
            switch (level)
            {
                case ConfidenceLevels.NONE:
                    return ResourceStrings.None;
                case ConfidenceLevels.CONFIDENCE_MIN:
                    return ResourceStrings.Minimum;
                case ConfidenceLevels.CONFIDENCE_VERY_LOW:
                    return ResourceStrings.VeryLow;
                case ConfidenceLevels.CONFIDENCE_LOW:
                    return ResourceStrings.Low;
                case ConfidenceLevels.CONFIDENCE_MODERATE:
                    return ResourceStrings.Moderate;
                case ConfidenceLevels.CONFIDENCE_HIGH:
                    return ResourceStrings.High;
                case ConfidenceLevels.CONFIDENCE_VERY_HIGH:
                    return ResourceStrings.VeryHigh;
                case ConfidenceLevels.CONFIDENCE_MAX:
                    return ResourceStrings.Maximum;
                default:
                    return ResourceStrings.None;
            }
        }

        return ResourceStrings.None;
    }

    /// <summary>
    /// Only the four TimeoutDouble modes give false. Every other mode, including Off and any value
    /// not listed, gives true. The UnloadDetection command treats true as the state to leave by
    /// sending Manual.
    /// </summary>
    public bool UnloadEventState()
    {
        return UnloadWeightChangeParameter.UnloadEventMode switch
        {
            UnloadEventMode.Off => true,
            UnloadEventMode.CartAndDelayOff => true,
            UnloadEventMode.CartSpeedOnAndDelayOff => true,
            UnloadEventMode.DelayOn => true,
            UnloadEventMode.Double => true,
            UnloadEventMode.Timeout => true,
            UnloadEventMode.TimeoutCartAndDelayOff => true,
            UnloadEventMode.TimeoutCartSpeedOnAndDelayOff => true,
            UnloadEventMode.TimeoutDelayOn => true,

            UnloadEventMode.TimeoutDoubleCartAndDelayOff => false,
            UnloadEventMode.TimeoutDoubleCartSpeedOnAndDelayOff => false,
            UnloadEventMode.TimeoutDoubleDelayOff => false,
            UnloadEventMode.TimeoutDoubleDelayOn => false,
            _ => true,
        };
    }

    /// <summary>
    /// Named rates map to resource labels. A rate with no case shows its integer value, so a value
    /// of 7 shows "7". A non-EndUnloadRate argument falls back to its ToString text.
    /// </summary>
    private string GetActionSheetStringForEndUnloadRate(object endUnloadRate)
    {
        if (endUnloadRate is EndUnloadRate rate)
        {
            switch (rate)
            {
                case EndUnloadRate.None:
                    return ResourceStrings.None;
                case EndUnloadRate.Slow:
                    return ResourceStrings.Slow;
                case EndUnloadRate.Moderate:
                    return ResourceStrings.Moderate;
                case EndUnloadRate.Fast:
                    return ResourceStrings.Fast;
                case EndUnloadRate.Aggressive:
                    return ResourceStrings.Aggressive;
                default:
                    return $"{(int)rate}";
            }
        }

        return $"{endUnloadRate}";
    }

    private void SetEndUnloadRate(object endUnloadRate)
    {
        // Master status is checked again when an option is picked, after the sheet was opened. If
        // not master, an alert is shown and nothing changes.
        if (ModeManager.IsConnectedAsMaster)
        {
            // The unboxing cast needs an EndUnloadRate, which every option from the sheet passes.
            _merlinSettingsParameter.EndUnloadRate = (EndUnloadRate)endUnloadRate;
            this.OnPropertyChanged(nameof(CurrentEndUnloadRate));
        }
        else
        {
            _userDialogs.Alert(ResourceStrings.MasterModeSettingDetailedMessage, ResourceStrings.MasterModeSetting);
        }
    }

    private void SetBlockConfidence(object blockCondfidence)
    {
        // Same check as SetEndUnloadRate: the value is stored and its label re-raised only when
        // connected as master.
        if (ModeManager.IsConnectedAsMaster)
        {
            _merlinSettingsParameter.BlockConfidence = (ConfidenceLevels)blockCondfidence;
            this.OnPropertyChanged(nameof(CurrentBlockConfidence));
        }
        else
        {
            _userDialogs.Alert(ResourceStrings.MasterModeSettingDetailedMessage, ResourceStrings.MasterModeSetting);
        }
    }
}
