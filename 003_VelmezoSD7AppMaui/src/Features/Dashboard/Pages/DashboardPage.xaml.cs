/*
 * Code-behind for the dashboard page: the constructor takes the view model and makes it the
 * binding context, and the steer button handlers send presses and releases to the view model's
 * steer commands. Each handler gets a command and flag pair from one of the Click or Release
 * helpers and passes it to Run, which executes the command only when the flag is set and the
 * command allows it. Static helpers build arrays of Binding objects from view model property
 * names, one array per dashboard section. One handler writes a decimal into the main parameter's
 * steering value.
 */
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.App.Maui.Features.Dashboard.Controls;
using Velmezo.SD7.Parameters.Enums;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.UserPresetParameters;
using Microsoft.Maui.Controls;
using System;
using CommunityToolkit.Maui.Alerts;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Pages;

public partial class DashboardPage : BasePage
{
    public DashboardPage(
        DashboardPageViewModel vm)
        : base()
    {
        // InitializeComponent creates the elements declared in XAML first, so setting the binding
        // context afterwards lets their bindings resolve against the view model.
        InitializeComponent();

        // Child elements inherit this context, so every binding without an explicit source
        // resolves its path against this view model, including the ones BindToViewModel builds.
        this.BindingContext = vm;
    }

    // The steer buttons run the view model's press commands while held and its release commands
    // when let go.
    private void SteerDecreasePressed(object sender, EventArgs e) => Run(ClickDecrease(BindingContext as DashboardPageViewModel));

    private void SteerDecreaseReleased(object sender, EventArgs e) => Run(ReleaseDecrease(BindingContext as DashboardPageViewModel));

    private void SteerIncreasePressed(object sender, EventArgs e) => Run(ClickIncrease(BindingContext as DashboardPageViewModel));

    private void SteerIncreaseReleased(object sender, EventArgs e) => Run(ReleaseIncrease(BindingContext as DashboardPageViewModel));

    /// <summary>
    /// The tuple accepts the helpers' IAsyncRelayCommand and IRelayCommand results through implicit
    /// tuple conversion, because both derive from ICommand.
    /// </summary>
    private static void Run((System.Windows.Input.ICommand Command, bool IsTrigger) click)
    {
        // When no view model is bound, the helpers return default, which is (null, false). Testing
        // IsTrigger first short-circuits before Command is touched, so a null command is never
        // dereferenced.
        if (click.IsTrigger && click.Command.CanExecute(null))
            click.Command.Execute(null);
    }

    private void TransitionToFieldModePressed(object? sender, EventArgs e)
    {
    }

    private void TransitionLatchModePressed(object? sender, EventArgs e)
    {
    }

    /// <summary>
    /// No Source is set, so the path is evaluated against the target element's BindingContext. With
    /// BindingMode.Default the target property's own default mode applies, and callers pass TwoWay
    /// where a control's change must be written back to the view model.
    /// </summary>
    private static Binding BindToViewModel(string path, BindingMode mode = BindingMode.Default)
    {
        return new Binding(path, mode);
    }

    // Steps moving the implement into field position, each with its manual control popup.
    private static Binding[] FieldTransitionBindings()
    {
        // Entries are positional. Each step's status binding is followed by its popup command,
        // except the drive-backward status at index 4, which has no command paired with it.
        return new[]
        {
            BindToViewModel(nameof(DashboardPageViewModel.TransitionLeftWheelPivotStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupLeftWheelPivotManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionRightWheelPivotStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupRightWheelPivotManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionDriveBackwardStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionLeftWheelFieldStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupLeftWheelFieldManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionRightWheelFieldStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupRightWheelFieldManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionPitchFieldStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupPitchFieldManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionTineFieldStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupTineManualControlsCommand)),
        };
    }

    // Section shown while the implement position is unknown.
    private static Binding[] UnknownPositionBindings()
    {
        // The section binding comes first, then DeviceConnected as two-way, then the calibration
        // bindings and GoToCalibrationCommand.
        return new[]
        {
            BindToViewModel(nameof(DashboardPageViewModel.TransitionToUnknown)),
            BindToViewModel(nameof(DashboardPageViewModel.DeviceConnected), BindingMode.TwoWay),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionUnknownCalibrationNeeded)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionUnknownCalibrationNeeded)),
            BindToViewModel(nameof(DashboardPageViewModel.GoToCalibrationCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionUnknownCalibrationNeeded)),
        };
    }

    // Steps moving the implement into transport position, each with its manual control popup.
    private static Binding[] TransportTransitionBindings()
    {
        // The TransitionToTransportMode and two-way DeviceConnected bindings come first. Status
        // and popup-command pairs follow, and the drive-forward status at the end stands alone.
        return new[]
        {
            BindToViewModel(nameof(DashboardPageViewModel.TransitionToTransportMode)),
            BindToViewModel(nameof(DashboardPageViewModel.DeviceConnected), BindingMode.TwoWay),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionDownPressureTransportStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupDownPressureManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionTineTransportStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupTineManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionPitchTransportStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupPitchTransportManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionLeftWheelTransportStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupLeftWheelTransportManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionRightWheelTransportStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupRightWheelTransportManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionLatchTransportStatus)),
            BindToViewModel(nameof(DashboardPageViewModel.PopupLatchManualControlsCommand)),
            BindToViewModel(nameof(DashboardPageViewModel.TransitionDriveForwardStatus)),
        };
    }

    // Steering section shown in transport mode.
    private static Binding[] SteeringBindings()
    {
        // Dotted paths such as MainParameter.MaxSteerRangeValue go from the view model into its
        // MainParameter object. The maximum range and inverse-steering values are two-way, while
        // the minimum range and the steering value are read with the default mode.
        return new[]
        {
            BindToViewModel(nameof(DashboardPageViewModel.InTransportMode)),
            BindToViewModel(nameof(DashboardPageViewModel.DeviceConnected), BindingMode.TwoWay),
            BindToViewModel(nameof(DashboardPageViewModel.SteerCenterCommand)),
            BindToViewModel("MainParameter.MinSteerRangeValue"),
            BindToViewModel("MainParameter.MaxSteerRangeValue", BindingMode.TwoWay),
            BindToViewModel("MainParameter.InverseSteeringValue", BindingMode.TwoWay),
            BindToViewModel("MainParameter.SteeringValue"),
        };
    }

    #region Handlers
    /// <summary>
    /// Does nothing when either the view model or its MainParameter is null. Otherwise the value,
    /// for example 12.5, is stored as SteeringValue unchanged, with no clamping to the steer range.
    /// </summary>
    private static void MainParameterChanged(DashboardPageViewModel? viewModel, decimal value)
    {
        if (viewModel is null)
            return;

        if (viewModel.MainParameter is not null)
            viewModel.MainParameter.SteeringValue = value;
    }

    /// <summary>
    /// Pairs the decrease press command with true. With no view model it returns (null, false), so
    /// Run skips it.
    /// </summary>
    private static (IAsyncRelayCommand? Command, bool IsTrigger) ClickDecrease(DashboardPageViewModel? viewModel)
    {
        if (viewModel is null)
            return default;

        return new(viewModel.SteerDecreasePressCommand, true);
    }
    
    /// <summary>
    /// Same null handling as ClickDecrease, but for the increase press command.
    /// </summary>
    private static (IAsyncRelayCommand? Command, bool IsTrigger) ClickIncrease(DashboardPageViewModel? viewModel)
    {
        if (viewModel is null)
            return default;

        return new(viewModel.SteerIncreasePressCommand, true);
    }
    
    /// <summary>
    /// The release helpers return the synchronous IRelayCommand instead of an async command, and
    /// they handle a null view model the same way as the press helpers.
    /// </summary>
    private static (IRelayCommand? Command, bool IsTrigger) ReleaseDecrease(DashboardPageViewModel? viewModel)
    {
        if (viewModel is null)
            return default;

        return new(viewModel.SteerDecreaseReleaseCommand, true);
    }
    
    private static (IRelayCommand? Command, bool IsTrigger) ReleaseIncrease(DashboardPageViewModel? viewModel)
    {
        if (viewModel is null)
            return default;

        return new(viewModel.SteerIncreaseReleaseCommand, true);
    }
    #endregion
}
