/*
 * Drives a calibration screen whose lifetime is bracketed by OnAppearingAsync and
 * OnDisappearingAsync. Appearing turns on update requests for the manual-control and calibration
 * parameters and mirrors the device connection state into IsEnabled. It also hooks the connection
 * and validation-error events and switches calibration mode on. Disappearing unhooks those events,
 * releases the manual increase/decrease flags if connected, then stops the update requests.
 * Calibration mode is left on here; the shell turns it off once the user confirms leaving.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.Parameters.CalibrationParameters;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using RenviRio.Communication;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Layouts;

namespace Velmezo.SD7.App.Maui;

public partial class CalibrationPageViewModel : NavigationAwareBaseViewModel
{
    private readonly IDeviceConnection _deviceConnection;
    private readonly IUserDialogs _userDialogs;
    [ObservableProperty] private bool _isEnabled;
    [ObservableProperty] private FlexDirection _flexDirection;
    public IManualControlParameter ManualControlParameter { get; }
    public ICalibrationParameter CalibrationParameter { get; }
    public IErrorParameter ErrorParameter { get; }
    public IMainParameter MainParameter { get; }

    protected CalibrationPageViewModel(IAppNavigator appNavigator, 
                                       IDeviceConnection deviceConnection, 
                                       IManualControlParameter manualControlParameter, 
                                       ICalibrationParameter calibrationParameter, 
                                       IErrorParameter errorParameter, 
                                       IUserDialogs userDialogs, 
                                       IMainParameter mainParameter)
            : base(appNavigator)
    {
        this._deviceConnection = deviceConnection;
        this.ManualControlParameter = manualControlParameter;
        this.CalibrationParameter = calibrationParameter;
        this.ErrorParameter = errorParameter;
        this.MainParameter = mainParameter;
        this._userDialogs = userDialogs;
    }

    [RelayCommand]
    private void Timer()
    {
        // Only raises the reset flag on the main parameter; nothing in this class sets it back to
        // false.
        MainParameter.ResetTimersValue = true;
    }

    public override async Task OnAppearingAsync()
    {
        await base.OnAppearingAsync();
        await InternalViewIsAppearing();
    }

    public override async Task OnDisappearingAsync()
    {
        await base.OnDisappearingAsync();
        InternalViewIsDisappearing();
        ManualControlParameter.RequestUpdate = false;
        CalibrationParameter.RequestUpdate = false;
    }

    private Task InternalViewIsAppearing()
    {
        ManualControlParameter.RequestUpdate = true;
        CalibrationParameter.RequestUpdate = true;
        _deviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;
        // Seeded from the current status so the page reflects the connection before any change
        // event arrives.
        IsEnabled = _deviceConnection.ConnectionStatus;
        // Removing before adding keeps at most one subscription, even if the page appears again
        // without having disappeared first.
        CalibrationParameter.CalibrationValidationError -= CalibrationParameterOnCalibrationValidationError;
        CalibrationParameter.CalibrationValidationError += CalibrationParameterOnCalibrationValidationError;
        ErrorParameter.SetCalibrationMode(true);
        return Task.CompletedTask;
    }

    private void CalibrationParameterOnCalibrationValidationError(object sender, string e)
    {
        // Each validation message from the calibration parameter is shown as a five-second toast.
        _userDialogs.Toast(e, TimeSpan.FromSeconds(5));
    }

    private void InternalViewIsDisappearing()
    {
        _deviceConnection.ConnectionStatusChanged -= _deviceConnection_ConnectionStatusChanged;
        CalibrationParameter.CalibrationValidationError -= CalibrationParameterOnCalibrationValidationError;
        ResetJoystick();
    }

    private void _deviceConnection_ConnectionStatusChanged(object sender, bool connected)
    {
        // The update is marshalled to the main thread so the bound property changes there whatever
        // thread raised the event; the current ConnectionStatus is read rather than the event's
        // connected argument.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            IsEnabled = _deviceConnection.ConnectionStatus;
        });
    }

    private void ResetJoystick()
    {
        // When disconnected the flags are left untouched; when connected all eight wheel, pitch
        // and tine increase/decrease flags are cleared, so no manual movement stays requested
        // after the page goes away.
        if (!IsEnabled) 
            return;
        ManualControlParameter.LeftWheelManualIncreaseValue = false;
        ManualControlParameter.LeftWheelManualDecreaseValue = false;
        ManualControlParameter.RightWheelManualIncreaseValue = false;
        ManualControlParameter.RightWheelManualDecreaseValue = false;
        ManualControlParameter.PitchManualIncreaseValue = false;
        ManualControlParameter.PitchManualDecreaseValue = false;
        ManualControlParameter.TineManualIncreaseValue = false;
        ManualControlParameter.TineManualDecreaseValue = false;
    }
}
