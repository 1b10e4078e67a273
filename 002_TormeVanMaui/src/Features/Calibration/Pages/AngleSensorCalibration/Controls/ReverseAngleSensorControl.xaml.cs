/*
 * A reusable content view that lets a page bind a reverse-angle-sensor command, a desired reverse
 * flag and an enable flag. Each CLR property wraps a static bindable property through GetValue and
 * SetValue.
 */
using System.Windows.Input;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReverseAngleSensorControl : ContentView
{
    public ReverseAngleSensorControl()
    {
        // Builds the view's visual tree from its XAML, which is compiled at build time because of
        // the attribute above.
        InitializeComponent();
    }
 
    /// <summary>
    /// One-way, so the command flows from the bound source into the control only.
    /// </summary>
    public static readonly BindableProperty ReverseAngleSensorCommandProperty =
        BindableProperty.Create(
            nameof(ReverseAngleSensorCommand),
            typeof(ICommand),
            typeof(ReverseAngleSensorControl),
            null,
            BindingMode.OneWay);
 
    public ICommand ReverseAngleSensorCommand
    {
        // Returns null until a command is bound, since the default value is null.
        get => (ICommand)GetValue(ReverseAngleSensorCommandProperty);
        set => SetValue(ReverseAngleSensorCommandProperty, value);
    }

    /// <summary>
    /// Two-way, so a value changed inside the control is written back to the bound source.
    /// </summary>
    public static readonly BindableProperty DesiredReverseSettingProperty =
        BindableProperty.Create(
            nameof(DesiredReverseSetting),
            typeof(bool),
            typeof(ReverseAngleSensorControl),
            null,
            BindingMode.TwoWay);

    public bool DesiredReverseSetting
    {
        get => (bool)GetValue(DesiredReverseSettingProperty);
        set => SetValue(DesiredReverseSettingProperty, value);
    }

    /// <summary>
    /// One-way: the flag is supplied by the source and not pushed back.
    /// </summary>
    public static readonly BindableProperty EnableSetProperty =
        BindableProperty.Create(
            nameof(EnableSet),
            typeof(bool),
            typeof(ReverseAngleSensorControl),
            null,
            BindingMode.OneWay);
 
    public bool EnableSet
    {
        get => (bool)GetValue(EnableSetProperty);
        set => SetValue(EnableSetProperty, value);
    }
}
