/*
 * Drives the manual control page. IsEnabled follows the device connection, and the manual control
 * group is polled while the page shows. Two commands write flags to the parameter groups. The tine
 * phasing border colour is derived from the main group's tine command and re-announced only when
 * that property changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RenviRio.Communication;
using Velmezo.SD7.Parameters.Enums;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;

namespace Velmezo.SD7.App.Maui.Features.ManualControl.Pages;

/// <summary>
/// The manual control page: the controls are enabled while the controller is connected, the
/// manual values are polled while the page shows, and the Phase button starts tine phasing (its
/// border is green while the tine is phasing).
/// </summary>
public partial class ManualControlPageViewModel : NavigationAwareBaseViewModel
{
    private readonly IDeviceConnection _deviceConnection;

    [ObservableProperty] private bool _isEnabled;

    public ManualControlPageViewModel(IAppNavigator appNavigator, IDeviceConnection deviceConnection, IManualControlParameter manualControlParameter,
        IErrorParameter errorParameter, IMainParameter mainParameter) : base(appNavigator)
    {
        _deviceConnection = deviceConnection;
        ManualControlParameter = manualControlParameter;
        ErrorParameter = errorParameter;
        MainParameter = mainParameter;
        // Connection events may arrive off the UI thread, so IsEnabled is set on the main thread.
        // The status is read from the connection when the handler runs, not taken from the event.
        _deviceConnection.ConnectionStatusChanged += (_, _) => MainThread.BeginInvokeOnMainThread(() => IsEnabled = _deviceConnection.ConnectionStatus);
        MainParameter.PropertyChanged += (_, e) =>
        {
            // Filtering by name avoids re-raising the colour for unrelated main group changes.
            if (e.PropertyName == nameof(IMainParameter.TineOutputCommandValue))
                OnPropertyChanged(nameof(TinePhasingButtonBorderColor));
        };
    }

    public IManualControlParameter ManualControlParameter { get; }
    public IErrorParameter ErrorParameter { get; }
    public IMainParameter MainParameter { get; }

    /// <summary>
    /// Green only while the tine output command is Phase; any other value gives gray.
    /// </summary>
    public Color TinePhasingButtonBorderColor => MainParameter.TineOutputCommandValue == OutputCommand.Phase ? EColors.Green : EColors.Gray;

    [RelayCommand]
    private void Timer()
    {
        MainParameter.ResetTimersValue = true;
    }

    [RelayCommand]
    private void TinePhase()
    {
        // Sets the start flag only; the border turns green once the main group reports the Phase
        // command.
        ManualControlParameter.TineStartPhasingValue = true;
    }

    public override Task OnAppearingAsync()
    {
        // Syncs IsEnabled with the connection as it stands now, which covers any change before the
        // handler above was attached.
        IsEnabled = _deviceConnection.ConnectionStatus;
        ManualControlParameter.RequestUpdate = true;
        return base.OnAppearingAsync();
    }

    public override Task OnDisappearingAsync()
    {
        ManualControlParameter.RequestUpdate = false;
        return base.OnDisappearingAsync();
    }
}
