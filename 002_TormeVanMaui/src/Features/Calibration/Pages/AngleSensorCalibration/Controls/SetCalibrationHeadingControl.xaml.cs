/*
 * Content view exposing a bindable DisplayInstructionsCommand, so a parent page can bind an
 * ICommand that the control's markup presumably invokes; the CLR property reads and writes the
 * bindable store.
 */
using System.Windows.Input;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration.Controls;

public partial class SetCalibrationHeadingControl : ContentView
{
    /// <summary>
    /// No default value or change callback is given, so the command stays null until bound.
    /// </summary>
    public static readonly BindableProperty DisplayInstructionsCommandProperty = BindableProperty.Create(
        nameof(DisplayInstructionsCommand),
        typeof(ICommand),
        typeof(SetCalibrationHeadingControl));
    public SetCalibrationHeadingControl()
    {
        InitializeComponent();
    }

    public ICommand DisplayInstructionsCommand
    {
        get => (ICommand)GetValue(DisplayInstructionsCommandProperty);
        set => SetValue(DisplayInstructionsCommandProperty, value);
    }
}
