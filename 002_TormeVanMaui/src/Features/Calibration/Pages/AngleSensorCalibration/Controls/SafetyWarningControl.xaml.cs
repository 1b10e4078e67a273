/*
 * A content view that exposes an angle sensor and an acknowledge command as bindable properties,
 * so a parent page can bind them in XAML; the wrapper properties just read and write the bindable
 * property store.
 */
using System.Windows.Input;
using TormeVan.Common;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration.Controls;

public partial class SafetyWarningControl : ContentView
{
    /// <summary>
    /// No default value is given, so Sensor stays null until a binding or setter supplies one; the
    /// getter's cast passes null through.
    /// </summary>
    public static readonly BindableProperty SensorProperty =
        BindableProperty.Create(
            nameof(Sensor),
            typeof(BaseAngleSensor),
            typeof(SafetyWarningControl)
        );

    public BaseAngleSensor? Sensor
    {
        get => (BaseAngleSensor)GetValue(SensorProperty);
        set => SetValue(SensorProperty, value);
    }

    public static readonly BindableProperty AcknowledgeWarningCommandProperty =
        BindableProperty.Create(
            nameof(AcknowledgeWarningCommand),
            typeof(ICommand),
            typeof(SafetyWarningControl)
        );

    public ICommand AcknowledgeWarningCommand
    {
        get => (ICommand)GetValue(AcknowledgeWarningCommandProperty);
        set => SetValue(AcknowledgeWarningCommandProperty, value);
    }

    public SafetyWarningControl()
    {
        InitializeComponent();
    }
}
