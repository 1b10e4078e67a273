/*
 * Backs a settings page made of ProductSettingItem rows. Each row pairs a title with a Detail
 * string, and most rows also carry an action that opens an action sheet or a number prompt when
 * the row is tapped or selected. A choice goes to one of three places: unit settings (unit types
 * and measurement units), saved properties (the bin volume warning limit and the boolean toggles),
 * or the machine through the control parameter (weight filter strength and display type, sent only
 * while connected as master). The actions never write row text themselves. Instead, the change
 * events of unit settings, machine status and saved properties rewrite Detail in place.
 * OnAppearingAsync rebuilds every row before it subscribes to those events, and
 * OnDisappearingAsync unsubscribes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.DataModels;
using TormeVan.Core.ModeManager;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Parameters.UnloadWeightChange;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPageViewModel : BasePageViewModel
{
    #region Fields
    private ILog _logger;
    private readonly IUserDialogs _dialogs;
    private readonly IVelmezoSavedProperties _savedProperties;
    private readonly IUnitSettings _unitSettings;
    private readonly IMachineControlParameter _machineControlParameter;
    private readonly IMachineStatusParameter _machineStatusParameter;
    /// <summary>
    /// Detail text for the step-resolution row when rounding does not apply. It is composed once in
    /// the constructor as "1 (" + LockedFor + " " + volume unit + ")". It uses the volume unit in
    /// effect at that moment and is not rebuilt afterwards.
    /// </summary>
    private string _stepResolutionLocked;
    /// <summary>
    /// Rows are kept in fields as well as in GeneralSettingsSource, so the change handlers can
    /// rewrite a row's Detail in place. Every row field is null until PopulateGeneralSettingsSource
    /// first runs.
    /// </summary>
    private ProductSettingItem _unitTypeSetting;
    private ProductSettingItem _overrideTruckUnitTypeSetting;
    private ProductSettingItem _overrideBinUnitTypeSetting;
    private ProductSettingItem _weightUnitSetting;
    private ProductSettingItem _volumeUnitSetting;
    private ProductSettingItem _densityUnitSetting;
    private ProductSettingItem _areaUnitSetting;
    private ProductSettingItem _temperatureUnitSetting;
    private ProductSettingItem _weightStepSetting;
    private ProductSettingItem _weightFilterStrengthSetting;
    private ProductSettingItem _displayTypeSetting;
    private ProductSettingItem _unloadWeightAlarmsSetting;
    private ProductSettingItem _foldFailAlarmSetting;
    private ProductSettingItem _augerUnfoldedAlarm;
    private ProductSettingItem _visibleSteerLockModeSetting;
    private ProductSettingItem _groupUnloadsByTruckloadSetting;
    private ProductSettingItem _truckSelectionClearsPrevTruck;
    private ProductSettingItem _cartBalanceIndicator;
    private ProductSettingItem _binVolumeWarningLimit;
    private ProductSettingItem _speedUnitSetting;
    #endregion

    #region ModeEnabled Fields

    /// <summary>
    /// IsConnectedAsMaster on this manager decides whether filter strength and display type choices
    /// are sent to the machine or answered with a master-mode alert.
    /// </summary>
    public IOperationModeManager ModeManager { get; }
    /// <summary>
    /// Source of UnloadEventMode. UnloadEventState reads it when the cart balance indicator is
    /// switched on.
    /// </summary>
    public IUnloadWeightChangeParameter UnloadWeightChangeParameter { get; }
    /// <summary>
    /// The getter always returns null and the setter runs the chosen row's action and then raises
    /// the change. The bound selection therefore reads back null, each selection behaves like a
    /// tap, and the same row can be picked again. Toggle rows have no OnAction, so selecting them
    /// does nothing.
    /// </summary>
    public ProductSettingItem SelectedSetting { get { return null; } set { value?.OnAction?.Invoke(); OnPropertyChanged(nameof(SelectedSetting)); } }

    public bool VisibleSteerLockControl
    {
        get => _savedProperties.VisibleSteerLockControl;
        // Writes that arrive while PageLoaded is false are dropped without a change notification,
        // so a value pushed before the page reports loaded never reaches saved properties. The
        // same guard sits on every toggle setter in this region.
        set
        {
            if (!PageLoaded)
            {
                return;
            }
            _savedProperties.VisibleSteerLockControl = value;
            OnPropertyChanged(nameof(VisibleSteerLockControl));
        }
    }

    public bool VisibleCartBalanceIndicator
    {
        get => _savedProperties.VisibleBalanceCartIndicator;
        // The write is handed to an async void method because switching on may first need a
        // confirmation dialog. The setter returns before the dialog is answered.
        set
        {
            if (!PageLoaded)
            {
                return;
            }
            HandleVisibleCartBalanceIndicatorChanged(value);
        }
    }
    /// <summary>
    /// Decides whether the new toggle value may be stored. Switching on while no unload event is
    /// active requires the user to confirm, because enabling the indicator also turns on automatic
    /// unload detection at the machine.
    /// </summary>
    private async void HandleVisibleCartBalanceIndicatorChanged(bool value)
    {

        var setCartBalanceIndicator = false;
        // A prompt is shown only when switching on while UnloadEventState is false, for example
        // with UnloadEventMode.LoadEvent. Switching off, or switching on during any unload mode,
        // goes to the else branch and is stored without asking.
        if (value && !UnloadEventState())
        {
            var confirmed = await _dialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = "Cart Balance Indicator",
                Message = "Enabling Cart Balance Indicator enables Automatic Unload Detection",
                OkText = ResourceStrings.Enable,
                CancelText = ResourceStrings.Cancel,
            });

            // On cancel nothing is sent to the machine and the stored flag is left as it was.
            if (confirmed)
            {
                // Automatic unload control is sent to the machine before the flag is stored. The
                // two happen only together, inside the confirmed branch.
                _machineControlParameter.SendManualUnloadControl(ManualUnloadControl.Auto);
                setCartBalanceIndicator = true;
            }
        }
        else
        {
            setCartBalanceIndicator = true;
        }
        if (setCartBalanceIndicator)
        {
            _savedProperties.VisibleBalanceCartIndicator = value;
        }
        // Raised in every branch. When the dialog was cancelled, the bound toggle re-reads the
        // unchanged stored value and springs back to its previous position.
        OnPropertyChanged(nameof(VisibleCartBalanceIndicator));

    }
    /// <summary>
    /// Like the other plain toggles, this one is written straight into saved properties, with no
    /// machine command and no confirmation.
    /// </summary>
    public bool AugerUnfoldedAlarm
    {
        get => _savedProperties.AugerUnfoldedAlarm;
        set
        {
            if (!PageLoaded)
            {
                return;
            }
            _savedProperties.AugerUnfoldedAlarm = value;
            OnPropertyChanged(nameof(AugerUnfoldedAlarm));
        }
    }

    public bool UnloadWeightAlarms
    {
        get => _savedProperties.UnloadWeightAlarms;
        set
        {
            if (!PageLoaded)
            {
                return;
            }
            _savedProperties.UnloadWeightAlarms = value;
            OnPropertyChanged(nameof(UnloadWeightAlarms));
        }
    }

    public bool FoldFailAlarm
    {
        get => _savedProperties.FoldFailAlarm;
        set
        {
            if (!PageLoaded)
            {
                return;
            }
            _savedProperties.FoldFailAlarm = value;
            OnPropertyChanged(nameof(FoldFailAlarm));
        }
    }

    public bool GroupUnloadsByTruckload
    {
        get => _savedProperties.GroupUnloadsByTruckload;
        set
        {
            if (!PageLoaded)
            {
                return;
            }
            _savedProperties.GroupUnloadsByTruckload = value;
            OnPropertyChanged(nameof(GroupUnloadsByTruckload));
        }
    }

    public bool TruckSelectionClearsPrevTruck
    {
        get => _savedProperties.TruckSelectionClearsPrevTruck;
        set
        {
            if (!PageLoaded)
            {
                return;
            }
            _savedProperties.TruckSelectionClearsPrevTruck = value;
            OnPropertyChanged(nameof(TruckSelectionClearsPrevTruck));
        }
    }

    /// <summary>
    /// Each PopulateGeneralSettingsSource call replaces this with a new collection instead of
    /// clearing it, which is why that method raises the property change afterwards.
    /// </summary>
    public ObservableCollection<ProductSettingItem> GeneralSettingsSource { get; set; }
    #endregion
    /// <summary>
    /// Only stores dependencies and starts with an empty row list. Nothing is read from the machine
    /// and nothing is subscribed until OnAppearingAsync.
    /// </summary>
    public GeneralSettingsPageViewModel(
        ILogProvider logProvider,
        IUserDialogs dialogs,
        IVelmezoSavedProperties savedProperties,
        IUnitSettings unitSettings,
        IOperationModeManager modeManager,
        IMachineControlParameter machineControlParameter,
        BasePageService basePageService,
        IMachineStatusParameter machineStatusParameter,
        IUnloadWeightChangeParameter unloadWeightChangeParameter
        ) : base(basePageService)
    {
        _logger = logProvider.GetLogger<GeneralSettingsPageViewModel>();
        _dialogs = dialogs;
        _savedProperties = savedProperties;
        _unitSettings = unitSettings;
        _stepResolutionLocked = $"1 ({ResourceStrings.LockedFor} {_unitSettings.VolumeUnit})";
        ModeManager = modeManager;
        _machineControlParameter = machineControlParameter;
        _machineStatusParameter = machineStatusParameter;

        GeneralSettingsSource = [];
        UnloadWeightChangeParameter = unloadWeightChangeParameter;

    }

    /// <summary>
    /// Rebuilds all rows from current values on every appearance, then attaches the three change
    /// handlers that keep the row text current while the page is shown.
    /// </summary>
    public override Task OnAppearingAsync()
    {
        // Must run before DetermineWeightStepSettingEnabled and before the subscriptions. Both
        // dereference row fields such as _weightStepSetting and _binVolumeWarningLimit, which are
        // null before the first population.
        PopulateGeneralSettingsSource();
        DetermineWeightStepSettingEnabled();
        _savedProperties.BinVolumeWarningLimitUpdated += SavedProperties_BinVolumeWarningLimitUpdated;
        _unitSettings.PropertyChanged += UnitSettings_PropertyChanged;
        _machineStatusParameter.PropertyChanged += MachineStatusParameter_PropertyChanged;
        return base.OnAppearingAsync();
    }

    /// <summary>
    /// Detaches the same three handlers attached on appearing. Provided every appearance is
    /// followed by a disappearance, handlers do not pile up across visits and the services stop
    /// writing into rows of a hidden page.
    /// </summary>
    public override Task OnDisappearingAsync()
    {
        _unitSettings.PropertyChanged -= UnitSettings_PropertyChanged;
        _savedProperties.BinVolumeWarningLimitUpdated -= SavedProperties_BinVolumeWarningLimitUpdated;
        _machineStatusParameter.PropertyChanged -= MachineStatusParameter_PropertyChanged;
        return base.OnDisappearingAsync();
    }
    /// <summary>
    /// Creates a fresh row object for every setting, fills its Detail from current values, and
    /// publishes them as a new collection. Earlier row objects are simply replaced, and the
    /// handlers then work on the new fields.
    /// </summary>
    private void PopulateGeneralSettingsSource()
    {
        // Raw machine status values are cast to enums without a range check. GetActionSheetString
        // validates them, and for an undefined value it resets the setting and yields an empty
        // detail.
        DisplayType savedDisplayType = (DisplayType)_machineStatusParameter.DisplayType;
        ProductFilterStrength savedProductFilterStrength = (ProductFilterStrength)_machineStatusParameter.EmaAlpha1000ths;
        _unitTypeSetting = new ProductSettingItem(ResourceStrings.SelectedUnitType, GetActionSheetString(_unitSettings.UnitType), SelectUnitType);
        _overrideTruckUnitTypeSetting = new ProductSettingItem(ResourceStrings.TruckUnitTypeOverride, GetActionSheetString(_unitSettings.TruckUnitTypeOverride), SelectTruckUnitTypeOverride);
        _overrideBinUnitTypeSetting = new ProductSettingItem(ResourceStrings.BinUnitTypeOverride, GetActionSheetString(_unitSettings.BinUnitTypeOverride), SelectBinUnitTypeOverride);
        _weightUnitSetting = new ProductSettingItem(ResourceStrings.WeightUnit, GetActionSheetString(_unitSettings.WeightUnit), SelectWeightUnit);
        _volumeUnitSetting = new ProductSettingItem(ResourceStrings.VolumeUnit, GetActionSheetString(_unitSettings.VolumeUnit), SelectVolumeUnit);
        _areaUnitSetting = new ProductSettingItem(ResourceStrings.AreaUnit, GetActionSheetString(_unitSettings.AreaUnit), SelectAreaUnit);
        _densityUnitSetting = new ProductSettingItem(ResourceStrings.DensityUnit, GetActionSheetString(_unitSettings.DensityUnit), SelectDensityUnit);
        _temperatureUnitSetting = new ProductSettingItem(ResourceStrings.TemperatureUnit, GetActionSheetString(_unitSettings.TemperatureUnit), SelectTemperatureUnit);
        _speedUnitSetting = new ProductSettingItem(ResourceStrings.SpeedUnit, GetActionSheetString(_unitSettings.SpeedUnit), SelectSpeedUnit);
        _weightStepSetting = new ProductSettingItem(ResourceStrings.StepResolution, GetActionSheetString(_unitSettings.WeightStep), SelectResolutionStep);
        _weightFilterStrengthSetting = new ProductSettingItem(ResourceStrings.WeightFilterStrength, GetActionSheetString(savedProductFilterStrength), SelectWeightFilterStrength);
        _displayTypeSetting = new ProductSettingItem(ResourceStrings.DisplayType, GetActionSheetString(savedDisplayType), SelectDisplayType);
        // These toggle rows get only a title and no action, so tapping them through RowTapped or
        // SelectedSetting does nothing in this class.
        _visibleSteerLockModeSetting = new ProductSettingItem(ResourceStrings.VisibleSteerLockControls);
        _unloadWeightAlarmsSetting = new ProductSettingItem(ResourceStrings.UnloadWeightAlarms);
        _foldFailAlarmSetting = new ProductSettingItem(ResourceStrings.FoldFailAlarm);
        _augerUnfoldedAlarm = new ProductSettingItem(ResourceStrings.AugerUnfoldedAlarm);
        _groupUnloadsByTruckloadSetting = new ProductSettingItem(ResourceStrings.GroupByTruckload);
        _truckSelectionClearsPrevTruck = new ProductSettingItem(ResourceStrings.TruckSelectionClearsPrevTruck);
        _cartBalanceIndicator = new ProductSettingItem(ResourceStrings.CartBalanceIndicator);
        // The stored limit is always in bushels. With m3 it is converted, rounded and shown
        // without a unit suffix. Otherwise it is rounded and the enum name is appended, so 1000.5
        // bushels shows as "1000bu", because Math.Round rounds halves to the even neighbour.
        string currentBinWarningVolumeLimit = _unitSettings.VolumeUnit == VolumeUnit.m3 ? Math.Round(UnitManager.ConvertBuToM3(_savedProperties.BinWarningVolumeLimitBushels)).ToString(CultureInfo.InvariantCulture) : Math.Round(_savedProperties.BinWarningVolumeLimitBushels).ToString(CultureInfo.InvariantCulture) + _unitSettings.VolumeUnit.ToString();
        _binVolumeWarningLimit = new ProductSettingItem(ResourceStrings.BinVolumeWarningLimit, currentBinWarningVolumeLimit, SetBinVolumeWarningLimit);
        // The order of this list, not the order of construction above, is the on-screen order. For
        // example, density comes before area here.
        GeneralSettingsSource = new ObservableCollection<ProductSettingItem>
        {
            _unitTypeSetting,
            _overrideTruckUnitTypeSetting,
            _overrideBinUnitTypeSetting,
            _weightUnitSetting,
            _volumeUnitSetting,
            _densityUnitSetting,
            _areaUnitSetting,
            _temperatureUnitSetting,
            _speedUnitSetting,
            _weightStepSetting,
            _weightFilterStrengthSetting,
            _displayTypeSetting,
            _binVolumeWarningLimit,
            _unloadWeightAlarmsSetting,
            _foldFailAlarmSetting,
            _augerUnfoldedAlarm,
            _visibleSteerLockModeSetting,
            _groupUnloadsByTruckloadSetting,
            _truckSelectionClearsPrevTruck,
            _cartBalanceIndicator,
        };
        // Needed because the property itself now points at a new collection instance; the binding
        // would otherwise keep the old one.
        OnPropertyChanged(nameof(GeneralSettingsSource));
    }

    /// <summary>
    /// Opens a decimal prompt for the bin volume warning limit in the active volume unit and stores
    /// the accepted value in bushels.
    /// </summary>
    private void SetBinVolumeWarningLimit()
    {
        // The work runs on a thread-pool task, so the row action returns immediately and nothing
        // awaits the prompt or its result.
        Task.Run(async () =>
        {
            // The seed is the stored bushel value, converted to cubic metres when that unit is
            // active. Unlike the row detail, it is not rounded, so 1000.5 bushels appears as
            // 1000.5 in the prompt.
            double currentBinWarningVolumeLimit = _unitSettings.VolumeUnit == VolumeUnit.m3 ? UnitManager.ConvertBuToM3(_savedProperties.BinWarningVolumeLimitBushels) : _savedProperties.BinWarningVolumeLimitBushels;
            var prompt = await _dialogs.PromptAsync(new PromptConfig
            {
                OkText = ResourceStrings.Save,
                CancelText = ResourceStrings.Cancel,
                IsCancellable = true,
                InputType = Acr.UserDialogs.InputType.DecimalNumber,
                Title = ResourceStrings.BinVolumeWarningLimit + " (" + _unitSettings.VolumeUnit.ToString() + ")",
                Text = currentBinWarningVolumeLimit.ToString(CultureInfo.CurrentCulture),
            });
            // Cancel leaves the stored limit untouched and shows nothing.
            if (prompt.Ok)
            {
                // Parsing uses the current culture, the same culture the seeded text is written
                // with, so both formats match on a comma-decimal locale.
                if (Double.TryParse(prompt.Text, out double unloadWeight))
                {
                    // Input is in the active volume unit, so cubic metres are converted back to
                    // bushels and the stored value stays in bushels whichever unit is shown. The
                    // row detail is refreshed by the BinVolumeWarningLimitUpdated handler, not
                    // here.
                    _savedProperties.BinWarningVolumeLimitBushels = _unitSettings.VolumeUnit == VolumeUnit.m3 ? UnitManager.ConvertM3ToBu(unloadWeight) : unloadWeight;
                }
                else
                {
                    // Unparseable text, including an empty entry, only shows an alert. The prompt
                    // is not reopened and the old limit stays.
                    _dialogs.Alert(ResourceStrings.InvalidUnloadWeight);
                }
            }
        });
    }

    #region Event Handlers
    /// <summary>
    /// Matches on literal property names. Any other name, including a null one, matches no case and
    /// changes nothing.
    /// </summary>
    private void UnitSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "UnitType":
                // A unit type change can switch step-resolution rounding on or off, so the step
                // row's lock state is re-evaluated as well as the label.
                _unitTypeSetting.Detail = GetActionSheetString(_unitSettings.UnitType);
                DetermineWeightStepSettingEnabled();
                break;

            case "WeightUnit":
                _weightUnitSetting.Detail = GetActionSheetString(_unitSettings.WeightUnit);
                break;

            case "SpeedUnit":
                _speedUnitSetting.Detail = GetActionSheetString(_unitSettings.SpeedUnit);
                break;

            case "VolumeUnit":
                _volumeUnitSetting.Detail = GetActionSheetString(_unitSettings.VolumeUnit);
                // A volume unit change reformats the bin warning limit in the new unit, using the
                // same expression as PopulateGeneralSettingsSource, and re-evaluates the step
                // lock.
                _binVolumeWarningLimit.Detail = _unitSettings.VolumeUnit == VolumeUnit.m3 ? Math.Round(UnitManager.ConvertBuToM3(_savedProperties.BinWarningVolumeLimitBushels)).ToString(CultureInfo.InvariantCulture) : Math.Round(_savedProperties.BinWarningVolumeLimitBushels).ToString(CultureInfo.InvariantCulture) + _unitSettings.VolumeUnit.ToString();
                DetermineWeightStepSettingEnabled();
                break;

            case "AreaUnit":
                _areaUnitSetting.Detail = GetActionSheetString(_unitSettings.AreaUnit);
                break;

            case "DensityUnit":
                _densityUnitSetting.Detail = GetActionSheetString(_unitSettings.DensityUnit);
                break;

            case "TemperatureUnit":
                _temperatureUnitSetting.Detail = GetActionSheetString(_unitSettings.TemperatureUnit);
                break;

            case "WeightStep":
                // There is no direct label write here. DetermineWeightStepSettingEnabled sets the
                // Detail, showing either the new step or the locked text.
                DetermineWeightStepSettingEnabled();
                break;

            case "TruckUnitTypeOverride":
                _overrideTruckUnitTypeSetting.Detail = GetActionSheetString(_unitSettings.TruckUnitTypeOverride);
                break;

            case "BinUnitTypeOverride":
                _overrideBinUnitTypeSetting.Detail = GetActionSheetString(_unitSettings.BinUnitTypeOverride);
                break;
        }
    }

    /// <summary>
    /// nameof on a member access yields only the final identifier, so these cases match
    /// "EmaAlpha1000ths" and "DisplayType". This handler is how a filter or display type sent by
    /// SetActiveFilter or SetActiveDisplayType reaches the row text.
    /// </summary>
    private void MachineStatusParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(_machineStatusParameter.EmaAlpha1000ths):
                _weightFilterStrengthSetting.Detail = GetActionSheetString((ProductFilterStrength)(int)_machineStatusParameter.EmaAlpha1000ths);
                break;
            case nameof(_machineStatusParameter.DisplayType):
                _displayTypeSetting.Detail = GetActionSheetString((DisplayType)_machineStatusParameter.DisplayType);
                break;
            default:
                break;
        }
    }
    #endregion




    #region DisplaySettings
    /// <summary>
    /// Turns a setting value into row or option text after validating it. Unit type, display type
    /// and filter strength use the friendly string alone. Resolution uses its integer value.
    /// Weight, volume, density, area and temperature units join the EnumHelper string and the
    /// friendly string with " - ". Speed units use the EnumHelper string alone, with null mapped to
    /// empty. Any other enum type gives an empty string.
    /// </summary>
    public string GetActionSheetString(Enum setting)
    {
        try
        {
            // For an undefined value, ValidateEnum resets that setting to a fallback and throws.
            // The exception is caught below, so the caller receives an empty string instead of an
            // exception.
            ValidateEnum(setting);
            switch (setting)
            {
                case UnitType or DisplayType or ProductFilterStrength:
                    return _unitSettings.GetFriendlyString(setting);
                case ProductValueResolution resolution:
                    return $"{(int)resolution}";
                case WeightUnit or VolumeUnit or DensityUnit or AreaUnit or TemperatureUnit:
                    return EnumHelper.ToString(setting, true) + " - " + _unitSettings.GetFriendlyString(setting);
                case SpeedUnit:
                    return EnumHelper.ToString(setting, true) ?? "";
                default:
                    return string.Empty;
            }
        }
        catch (InvalidEnumArgumentException ex)
        {
            string error = ex.Message;
            // The alert is shown only while DeviceConnection reports a connection. Without one,
            // the reset done by ValidateEnum still happens, silently.
            if (DeviceConnection.ConnectionStatus)
            {
                _dialogs.Alert(error + " " + ResourceStrings.SetToDefault);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Builds one option per UnitType value except None. Each lambda captures its own foreach
    /// variable, so every option sets exactly the value it is labelled with.
    /// </summary>
    private void SelectUnitType()
    {
        List<ActionSheetOption> unitOptions = new List<ActionSheetOption>();
        foreach (UnitType unit in Enum.GetValues(typeof(UnitType)))
        {
            // None is left out of the main unit type sheet but is still offered in
            // both override sheets.
            if (unit == UnitType.None)
                continue;

            unitOptions.Add(new ActionSheetOption(GetActionSheetString(unit), () =>
            {
                _unitSettings.SetActiveUnitType(unit);
            }));
        }
        
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectUnitType,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }

    /// <summary>
    /// Offers every VolumeUnit value. A choice goes only to unit settings; the row, the bin limit
    /// text and the step lock follow through the VolumeUnit change notification.
    /// </summary>
    private void SelectVolumeUnit()
    {
        List<ActionSheetOption> unitOptions = new List<ActionSheetOption>();
        foreach (VolumeUnit unit in Enum.GetValues(typeof(VolumeUnit)))
        {
            unitOptions.Add(new ActionSheetOption(GetActionSheetString(unit), () =>
            {
                _unitSettings.SetActiveVolumeUnit(unit);
            }));
        }
        
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectVolumeUnit,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }
    /// <summary>
    /// When rounding applies, every ProductValueResolution value is offered. Otherwise the sheet
    /// holds a single option, labelled with the locked text, that sets One, so no other step can be
    /// chosen.
    /// </summary>
    private void SelectResolutionStep()
    {
        List<ActionSheetOption> unitOptions = new List<ActionSheetOption>();
        if (_unitSettings.ShouldApplyStepResolutionRounding())
        {
            foreach (ProductValueResolution unit in Enum.GetValues(typeof(ProductValueResolution)))
            {
                unitOptions.Add(new ActionSheetOption(GetActionSheetString(unit), () =>
                {
                    _unitSettings.SetActiveWeightStepResolution(unit);
                }));
            }
        }
        else
        {
            var unit = ProductValueResolution.One;
            unitOptions.Add(new ActionSheetOption(_stepResolutionLocked, () =>
            {
                _unitSettings.SetActiveWeightStepResolution(unit);
            }));
        }
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectWeightResolution,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }

    /// <summary>
    /// Each choice goes through SetActiveFilter, so it takes effect only when connected as master.
    /// The row text changes only once machine status reports the new EmaAlpha1000ths.
    /// </summary>
    private void SelectWeightFilterStrength()
    {
        List<ActionSheetOption> filterOptions = new List<ActionSheetOption>();
        foreach (ProductFilterStrength alpha in Enum.GetValues(typeof(ProductFilterStrength)))
        {
            filterOptions.Add(new ActionSheetOption(GetActionSheetString(alpha), () =>
            {
                SetActiveFilter(alpha);
            }));
        }
        
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectWeightFilterStrength,
                Options = filterOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }
    /// <summary>
    /// Same pattern as SelectVolumeUnit: the choice is written to unit settings and the row text
    /// follows from the TemperatureUnit notification.
    /// </summary>
    private void SelectTemperatureUnit()
    {
        List<ActionSheetOption> unitOptions = new List<ActionSheetOption>();
        foreach (TemperatureUnit unit in Enum.GetValues(typeof(TemperatureUnit)))
        {
            unitOptions.Add(new ActionSheetOption(GetActionSheetString(unit), () =>
            {
                _unitSettings.SetActiveTemperatureUnit(unit);
            }));
        }
        
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectTemperatureUnit,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }
    /// <summary>
    /// The choice is written to unit settings, and the row follows from the DensityUnit
    /// notification.
    /// </summary>
    private void SelectDensityUnit()
    {
        List<ActionSheetOption> unitOptions = new List<ActionSheetOption>();
        foreach (DensityUnit unit in Enum.GetValues(typeof(DensityUnit)))
        {
            unitOptions.Add(new ActionSheetOption(GetActionSheetString(unit), () =>
            {
                _unitSettings.SetActiveDensityUnit(unit);
            }));
        }
        
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectDensityUnit,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }
    /// <summary>
    /// The choice is written to unit settings, and the row follows from the AreaUnit notification.
    /// </summary>
    private void SelectAreaUnit()
    {
        List<ActionSheetOption> unitOptions = new List<ActionSheetOption>();
        foreach (AreaUnit unit in Enum.GetValues(typeof(AreaUnit)))
        {
            unitOptions.Add(new ActionSheetOption(GetActionSheetString(unit), () =>
            {
                _unitSettings.SetActiveAreaUnit(unit);
            }));
        }
        
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectAreaUnit,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }
    /// <summary>
    /// Each choice goes through SetActiveDisplayType, which sends it only when connected as master
    /// and otherwise shows the master-mode alert.
    /// </summary>
    private void SelectDisplayType()
    {
        List<ActionSheetOption> displayType = new List<ActionSheetOption>();

        foreach (DisplayType display in Enum.GetValues(typeof(DisplayType)))
        {
            displayType.Add(new ActionSheetOption(GetActionSheetString(display), () =>
            {
                SetActiveDisplayType(display);
            }));
        }

        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectDisplayType,
                Options = displayType,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }
    /// <summary>
    /// Checks that a value is a defined member of its enum. For an undefined value it first resets
    /// the matching setting to a fixed fallback and then throws InvalidEnumArgumentException
    /// carrying that setting's title. For example, an undefined stored UnitType is reset to
    /// default(UnitType), whose underlying value is 0. SpeedUnit and any other type fall to default
    /// and are accepted unchecked.
    /// </summary>
    private void ValidateEnum(Enum value)
    {
        switch (value)
        {
            case UnitType unitType:
                if (!Enum.IsDefined(typeof(UnitType), unitType))
                {
                    _unitSettings.SetActiveUnitType(default(UnitType));
                    throw new InvalidEnumArgumentException(ResourceStrings.SelectedUnitType);
                }
                break;
            case WeightUnit weightUnit:
                if (!Enum.IsDefined(typeof(WeightUnit), weightUnit))
                {
                    _unitSettings.SetActiveWeightUnit(WeightUnit.lbs);
                    throw new InvalidEnumArgumentException(ResourceStrings.WeightUnit);
                }
                break;
            case VolumeUnit volumeUnit:
                if (!Enum.IsDefined(typeof(VolumeUnit), volumeUnit))
                {
                    _unitSettings.SetActiveVolumeUnit(VolumeUnit.bu);
                    throw new InvalidEnumArgumentException(ResourceStrings.VolumeUnit);
                }
                break;
            case AreaUnit areaUnit:
                if (!Enum.IsDefined(typeof(AreaUnit), areaUnit))
                {
                    _unitSettings.SetActiveAreaUnit(AreaUnit.ac);
                    throw new InvalidEnumArgumentException(ResourceStrings.AreaUnit);
                }
                break;
            case DensityUnit densityUnit:
                if (!Enum.IsDefined(typeof(DensityUnit), densityUnit))
                {
                    _unitSettings.SetActiveDensityUnit(DensityUnit.PoundsPerBushel);
                    throw new InvalidEnumArgumentException(ResourceStrings.DensityUnit);
                }
                break;
            case TemperatureUnit temperatureUnit:
                if (!Enum.IsDefined(typeof(TemperatureUnit), temperatureUnit))
                {
                    _unitSettings.SetActiveTemperatureUnit(TemperatureUnit.F);
                    throw new InvalidEnumArgumentException(ResourceStrings.TemperatureUnit);
                }
                break;
            case ProductValueResolution productValueResolution:
                if (!Enum.IsDefined(typeof(ProductValueResolution), productValueResolution))
                {
                    _unitSettings.SetActiveWeightStepResolution(ProductValueResolution.One);
                    throw new InvalidEnumArgumentException(ResourceStrings.StepResolution);
                }
                break;
            case ProductFilterStrength weightFilterStrength:
                if (!Enum.IsDefined(typeof(ProductFilterStrength), weightFilterStrength))
                {
                    // The filter and display type fallbacks are machine settings, so they are sent
                    // only when connected as master. Otherwise nothing is sent and only the
                    // setter's alert path runs.
                    SetActiveFilter(1000);
                    throw new InvalidEnumArgumentException(ResourceStrings.WeightFilterStrength);
                }
                break;
            case DisplayType displayType:
                if (!Enum.IsDefined(typeof(DisplayType), displayType))
                {
                    // Unlike SetActiveFilter, SetActiveDisplayType shows its master-mode alert
                    // even when no device is connected.
                    SetActiveDisplayType(0);
                    throw new InvalidEnumArgumentException(ResourceStrings.DisplayType);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Takes object so that both the boxed ProductFilterStrength from the option sheet and the int
    /// fallback 1000 from ValidateEnum can be passed. The value is cast to int and sent as the EMA
    /// alpha.
    /// </summary>
    private void SetActiveFilter(object activeAlpha)
    {
        if (ModeManager.IsConnectedAsMaster)
        {
            _machineControlParameter.SendEmaAlpha((int)activeAlpha);
            // Raises the change on this view model under the name EmaAlpha1000ths. The row's
            // Detail is updated separately, when machine status raises its own change.
            OnPropertyChanged(nameof(_machineStatusParameter.EmaAlpha1000ths));
        }
        else
        {
            // When not master, the alert appears only while a device is connected. Otherwise the
            // choice is dropped silently.
            if (DeviceConnection.ConnectionStatus) _dialogs.Alert(ResourceStrings.MasterModeSettingDetailedMessage, ResourceStrings.MasterModeSetting);
        }
    }
    /// <summary>
    /// Offers every WeightUnit value. The row label is refreshed by the WeightUnit case of the unit
    /// settings handler.
    /// </summary>
    private void SelectWeightUnit()
    {
        List<ActionSheetOption> unitOptions = new List<ActionSheetOption>();
        foreach (WeightUnit unit in Enum.GetValues(typeof(WeightUnit)))
        {
            unitOptions.Add(new ActionSheetOption(GetActionSheetString(unit), () =>
            {
                _unitSettings.SetActiveWeightUnit(unit);
            }));
        }
        
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectWeightUnit,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }

    /// <summary>
    /// Builds the options with LINQ. ToList evaluates them at once, so every label is formatted on
    /// the calling thread before the sheet is queued to the main thread.
    /// </summary>
    private void SelectSpeedUnit()
    {
        List<ActionSheetOption> unitOptions = Enum.GetValues(typeof(SpeedUnit)).Cast<SpeedUnit>()
        .Select(unit => new ActionSheetOption(GetActionSheetString(unit), () =>
        {
            _unitSettings.SetActiveSpeedUnit(unit);
        }))
        .ToList();

        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectSpeedUnit,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }

    /// <summary>
    /// Mirrors SetActiveFilter: the display type is sent only when connected as master, and the row
    /// updates from the machine status change, not from the change raised here.
    /// </summary>
    private void SetActiveDisplayType(object display)
    {
        if (ModeManager.IsConnectedAsMaster)
        {
            _machineControlParameter.SendDisplayType((int)display);
            OnPropertyChanged(nameof(_machineStatusParameter.DisplayType));
        }
        else
        {
            _dialogs.Alert(ResourceStrings.MasterModeSettingDetailedMessage, ResourceStrings.MasterModeSetting);
        }
    }
    /// <summary>
    /// Unlike the main unit type sheet, both override sheets offer every UnitType value, including
    /// None.
    /// </summary>
    private void SelectTruckUnitTypeOverride()
    {
        List<ActionSheetOption> unitOptions = new List<ActionSheetOption>();
        foreach (UnitType unit in Enum.GetValues(typeof(UnitType)))
        {
            unitOptions.Add(new ActionSheetOption(GetActionSheetString(unit), () =>
            {
                _unitSettings.SetActiveTruckUnitTypeOverride(unit);
            }));
        }
        
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectTruckUnitTypeOverride,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }

    /// <summary>
    /// Same options as the truck override sheet, but the choice is stored as the bin unit type
    /// override.
    /// </summary>
    private void SelectBinUnitTypeOverride()
    {
        List<ActionSheetOption> unitOptions = new List<ActionSheetOption>();
        foreach (UnitType unit in Enum.GetValues(typeof(UnitType)))
        {
            unitOptions.Add(new ActionSheetOption(GetActionSheetString(unit), () =>
            {
                _unitSettings.SetActiveBinUnitTypeOverride(unit);
            }));
        }
        
        // ActionSheetOptions must be invoked on main thread
        MainThread.BeginInvokeOnMainThread(() => {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.SelectBinUnitTypeOverride,
                Options = unitOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }
    #endregion
    /// <summary>
    /// Sets the step row's enabled state and text from ShouldApplyStepResolutionRounding. It runs
    /// on appearing and after UnitType, VolumeUnit and WeightStep changes. It changes only the row;
    /// the stored WeightStep is not reset when the row locks.
    /// </summary>
    private void DetermineWeightStepSettingEnabled()
    {
        if (_unitSettings.ShouldApplyStepResolutionRounding())
        {
            _weightStepSetting.IsEnabled = true;
            _weightStepSetting.Detail = GetActionSheetString(_unitSettings.WeightStep);
        }
        else
        {
            _weightStepSetting.IsEnabled = false;
            _weightStepSetting.Detail = _stepResolutionLocked;
        }
    }
    /// <summary>
    /// Uses the same bin limit format as PopulateGeneralSettingsSource and the VolumeUnit case, so
    /// a format change must be made in all three places.
    /// </summary>
    private void SavedProperties_BinVolumeWarningLimitUpdated(object sender, EventArgs e)
    {
        _binVolumeWarningLimit.Detail = _unitSettings.VolumeUnit == VolumeUnit.m3 ? Math.Round(UnitManager.ConvertBuToM3(_savedProperties.BinWarningVolumeLimitBushels)).ToString(CultureInfo.InvariantCulture) : Math.Round(_savedProperties.BinWarningVolumeLimitBushels).ToString(CultureInfo.InvariantCulture) + _unitSettings.VolumeUnit.ToString();
    }

    /// <summary>
    /// Returns true for each listed unload mode, false for the five no-unload, load and neutral
    /// modes. HandleVisibleCartBalanceIndicatorChanged asks for confirmation only when this returns
    /// false.
    /// </summary>
    public bool UnloadEventState()
    {
        switch (UnloadWeightChangeParameter.UnloadEventMode)
        {
            case UnloadEventMode.UnloadAutoEvent:
            case UnloadEventMode.UnloadFoldSwitchSeen:
            case UnloadEventMode.UnloadPPEvent:
            case UnloadEventMode.UnloadPPFoldSwitchSeen:
            case UnloadEventMode.UnloadPPMonitorEvent:
            case UnloadEventMode.UnloadPPSpreadSwitchSeen:
            case UnloadEventMode.UnloadSpreadSwitchSeen:
            case UnloadEventMode.UnloadLocalSwitchSeen:
            case UnloadEventMode.UnloadRemoteSwitchSeen:
            case UnloadEventMode.UnloadPPLocalSwitchSeen:
            case UnloadEventMode.UnloadPPRemoteSwitchSeen:
            case UnloadEventMode.UnloadManualSwitchSeen:
                return true;
            case UnloadEventMode.UnloadNoEvent:
            case UnloadEventMode.LoadEvent:
            case UnloadEventMode.LoadFoldSwitchSeen:
            case UnloadEventMode.NoLoadSwitchSeen:
            case UnloadEventMode.NeutralModeEvent:
                return false;
            // Any value not named above counts as an unload state, so enabling the indicator then
            // skips the confirmation.
            default:
                return true;
        }
    }

    /// <summary>
    /// The CommunityToolkit source generator turns this into a RowTappedCommand for the view to
    /// bind. An item that is not a ProductSettingItem, or a toggle row without OnAction, is
    /// ignored.
    /// </summary>
    [RelayCommand]
    private void RowTapped(ItemTappedEventArgs itemArgs)
    {
        var tapped = itemArgs.Item as ProductSettingItem;
        tapped?.OnAction?.Invoke();
    }

}
