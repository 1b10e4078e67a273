/*
 * Shows the wheel speed PPR and wheel radius from the sensor-reading parameter and lets the user
 * change them. Each command prompts for a number, checks it against inclusive EConstants bounds,
 * and either sends it through the machine-control parameter or shows an alert. The commands never
 * set the displayed values themselves. Those values refresh only through the sensor parameter's
 * PropertyChanged event, and the view model listens to that event only while the page is visible.
 */
using System.ComponentModel;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Common;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class WheelCalibrationPageViewModel : BasePageViewModel
{
    [ObservableProperty] private int _wheelSpeedPpr;
    [ObservableProperty] private int _wheelRadius;

    private IUserDialogs _dialogs;
    private readonly IMachineSensorReadingParameter MachineSensorReadingParameter;
    private IMachineControlParameter MachineControlParameter;

    public WheelCalibrationPageViewModel(IUserDialogs userDialogs, IMachineSensorReadingParameter machineSensorReadingParameter, IMachineControlParameter machineControlParameter, BasePageService basePageService)
        : base(basePageService)
    {
        _dialogs = userDialogs;
        MachineSensorReadingParameter = machineSensorReadingParameter;
        MachineControlParameter = machineControlParameter;

        // Seeds the values from the current readings so the page shows numbers before any change
        // event arrives.
        WheelSpeedPpr = MachineSensorReadingParameter.WheelSpeedPPR;
        WheelRadius = MachineSensorReadingParameter.WheelRadius;
    }

    public override Task OnAppearingAsync()
    {
        // Paired with the unsubscribe in OnDisappearingAsync so updates arrive only while the page
        // is visible; an appear without a matching disappear would attach the handler twice.
        MachineSensorReadingParameter.PropertyChanged += MachineSensorReadingParameter_PropertyChanged;
        return base.OnAppearingAsync();
    }

    public override Task OnDisappearingAsync()
    {
        MachineSensorReadingParameter.PropertyChanged -= MachineSensorReadingParameter_PropertyChanged;
        return base.OnDisappearingAsync();
    }

    [RelayCommand]
    private async Task SetWheelSpeedPpr()
    {
        // The placeholder shows the current value. Cancelling leaves Ok false, so nothing further
        // happens.
        var result = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = ResourceStrings.EnterNewWheelSpeedPPR,
            OkText = ResourceStrings.Save,
            CancelText = ResourceStrings.Cancel,
            IsCancellable = true,
            InputType = InputType.Number,
            Placeholder = $"{WheelSpeedPpr}",
        });

        if (result.Ok == true)
        {
            // Non-numeric text, such as an empty entry, and numbers outside the range both lead to
            // the same alert.
            if (int.TryParse(result.Text, out var ppr) && ValidateWheelSpeedPpr(ppr))
            {
                // WheelSpeedPpr is not updated here; it changes only when the sensor parameter
                // later raises PropertyChanged with the new reading.
                MachineControlParameter.SendWheelSpeedPPR(ppr);
            }
            else
            {
                await _dialogs.AlertAsync(string.Format(ResourceStrings.InvalidWheelSpeedPPR, EConstants.MIN_WHEEL_SPEED_PPR, EConstants.MAX_WHEEL_SPEED_PPR));
            }
        }
    }

    [RelayCommand]
    private async Task SetWheelRadius()
    {
        var result = await _dialogs.PromptAsync(new PromptConfig
        {
            Title = ResourceStrings.EnterNewWheelRadius,
            OkText = ResourceStrings.Save,
            CancelText = ResourceStrings.Cancel,
            IsCancellable = true,
            InputType = InputType.Number,
            Placeholder = $"{WheelRadius}",
        });

        if (result.Ok == true)
        {
            if (int.TryParse(result.Text, out var radius) && ValidateWheelRadius(radius))
            {
                // As with PPR, WheelRadius on screen waits for the sensor parameter's change event
                // rather than taking the sent value.
                MachineControlParameter.SendWheelRadius(radius);
            }
            else
            {
                await _dialogs.AlertAsync(string.Format(ResourceStrings.InvalidWheelRadius, EConstants.MIN_WHEEL_RADIUS, EConstants.MAX_WHEEL_RADIUS));
            }
        }
    }

    private void MachineSensorReadingParameter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Both properties are re-read on any change, whatever e.PropertyName names; the cast
        // relies on the sender being the sensor parameter subscribed in OnAppearingAsync.
        WheelSpeedPpr = ((IMachineSensorReadingParameter) sender!).WheelSpeedPPR;
        WheelRadius = ((IMachineSensorReadingParameter) sender!).WheelRadius;
    }

    private bool ValidateWheelSpeedPpr(int value)
    {
        // Both ends are inclusive, so MIN_WHEEL_SPEED_PPR and MAX_WHEEL_SPEED_PPR themselves pass.
        return value >= EConstants.MIN_WHEEL_SPEED_PPR && value <= EConstants.MAX_WHEEL_SPEED_PPR;
    }

    private bool ValidateWheelRadius(int value)
    {
        return value >= EConstants.MIN_WHEEL_RADIUS && value <= EConstants.MAX_WHEEL_RADIUS;
    }
}
