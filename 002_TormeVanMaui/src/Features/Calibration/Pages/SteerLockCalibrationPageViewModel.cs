/*
 * Backs a steer lock calibration page. It shows the steer lock state machine's state by name, lets
 * the user pick a lock mode, adjust an auto-lock threshold in fixed steps within bounds, and
 * choose a wheel direction filter strength from an action sheet. On appearing it loads the mode
 * and threshold from machine status. Mode and filter commands send their value at once. Threshold
 * steps change only the local value until the set command sends it.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.Extensions;
using TormeVan.Parameters.MachineControl;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.ApplicationModel;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class SteerLockCalibrationPageViewModel : BasePageViewModel
{
    public string SteeringSmStateText
    {
        // Enum.GetName returns null when the state value is not a defined member of
        // SteerLockSmState.
        get { return Enum.GetName(typeof(SteerLockSmState), MachineStatusParameter.SteerLockSmState); }
    }

    [ObservableProperty] private double _autoLockThreshold;
    [ObservableProperty] public SteerLockMode _currentSteeringMode;

    public double BigStep
    {
        get
        {
            // For kph this returns the reciprocal of the miles-per-km constant; for any other unit
            // it returns 1.
            if (UnitSettings.SpeedUnit == SpeedUnit.kph)
                return 1d / EConstants.MILES_PER_KM;
            return 1;
        }
    }

    public IUnitSettings UnitSettings { get; }
    public IMachineControlParameter MachineControlParameter { get; }

    /// <summary>
    /// Bounds for the step commands, inclusive.
    /// </summary>
    private const double AutoLockThresholdMin = 5;
    private const double AutoLockThresholdMax = 50;
    private const double StepAmount = 1d;

    private IUserDialogs _dialogs;
    private ILog _logger;

    public SteerLockCalibrationPageViewModel(
        ILogProvider logProvider,
        IUserDialogs dialogs,
        IMachineControlParameter machineControlParameter,
        IUnitSettings unitSettings,
        BasePageService basePageService) : base(basePageService)
    {
        _dialogs = dialogs;
        _logger = logProvider.GetLogger<SteerLockCalibrationPageViewModel>();
        MachineControlParameter = machineControlParameter;
        UnitSettings = unitSettings;
    }

    public override Task OnAppearingAsync()
    {
        // Seeds the bound properties from current machine status on each appearance, so the page
        // reflects the machine rather than stale local edits.
        CurrentSteeringMode = MachineStatusParameter.SteerLockMode;
        AutoLockThreshold = MachineStatusParameter.AutoLockThreshold;
        return base.OnAppearingAsync();
    }

    [RelayCommand]
    private void SetWheelDirectionEmaAlpha()
    {
        var filterOptions = new List<ActionSheetOption>();
        foreach (ProductFilterStrength alpha in Enum.GetValues(typeof(ProductFilterStrength)))
        {
            filterOptions.Add(new ActionSheetOption(EnumHelper.ToString(alpha, true), () =>
            {
                // The enum's integer value is read as thousandths, so a member with value 250
                // would send 0.25.
                double alphaToSend = (int)alpha / 1000.0;
                MachineControlParameter.SendWheelDirectionEmaAlpha(alphaToSend);
            }));
        }
        
        // The sheet is shown on the main thread because the command may run elsewhere. Each
        // option's action sends its alpha when chosen.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            _dialogs.ActionSheet(new ActionSheetConfig
            {
                Title = ResourceStrings.EnterNewWheelDirectionEmaAlpha,
                Options = filterOptions,
                Cancel = new ActionSheetOption(ResourceStrings.Cancel)
            });
        });
    }

    [RelayCommand]
    private void SetSteeringModeLocked()
    {
        // Skips both the property change and the send when the mode is already selected, so
        // repeated taps send nothing.
        if (CurrentSteeringMode == SteerLockMode.Locked) return;

        CurrentSteeringMode = SteerLockMode.Locked;
        MachineControlParameter.SendSteerLockMode(SteerLockMode.Locked);
    }

    [RelayCommand]
    private void SetSteeringModeManual()
    {
        if (CurrentSteeringMode == SteerLockMode.Manual) return;

        CurrentSteeringMode = SteerLockMode.Manual;
        MachineControlParameter.SendSteerLockMode(SteerLockMode.Manual);
    }

    [RelayCommand]
    private void SetSteeringModeAutomatic()
    {
        if (CurrentSteeringMode == SteerLockMode.Automatic) return;

        CurrentSteeringMode = SteerLockMode.Automatic;
        MachineControlParameter.SendSteerLockMode(SteerLockMode.Automatic);
    }

    [RelayCommand]
    private void SetAutoLockThreshold()
    {
        // Sends whatever the property holds; only the step commands clamp it.
        MachineStatusParameter.SendAutoLockThreshold(AutoLockThreshold);
    }

    [RelayCommand]
    private void StepDownAutoLockThreshold()
    {
        // Clamping keeps the floor, so 5 - 1 = 4 becomes 5; likewise 50 + 1 stays 50 when stepping
        // up.
        AutoLockThreshold = (AutoLockThreshold - StepAmount).Clamp(AutoLockThresholdMin, AutoLockThresholdMax);
    }

    [RelayCommand]
    private void StepUpAutoLockThreshold()
    {
        AutoLockThreshold = (AutoLockThreshold + StepAmount).Clamp(AutoLockThresholdMin, AutoLockThresholdMax);
    }

    private bool ValidateWheelDirectionEmaAlpha(double value)
    {
        return value >= 0 && value <= 1;
    }
}
