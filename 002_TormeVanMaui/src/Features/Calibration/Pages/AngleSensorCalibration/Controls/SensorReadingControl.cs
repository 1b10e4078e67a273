/*
 * Displays an angle sensor's reading in a content view, with the sensor supplied through a
 * bindable property so markup or a parent can bind it.
 */
#pragma warning disable
namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration.Controls;
public partial class SensorReadingControl : global::Microsoft.Maui.Controls.ContentView
{
	/// <summary>
	/// Registered as "Sensor" with a null default, so no sensor is set until one is bound or
	/// assigned.
	/// </summary>
	public static readonly global::Microsoft.Maui.Controls.BindableProperty SensorProperty = global::Microsoft.Maui.Controls.BindableProperty.Create("Sensor", typeof(global::TormeVan.Parameters.MachineSensorReading.AngleSensors.BaseAngleSensor), typeof(global::TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration.Controls.InstructionsControl), null);
	public SensorReadingControl()
	{
		InitializeComponent();
	}
	/// <summary>
	/// Uses GetValue/SetValue so bindings see every assignment.
	/// </summary>
	public global::TormeVan.Parameters.MachineSensorReading.AngleSensors.BaseAngleSensor Sensor
	{
		get
		{
			return (global::TormeVan.Parameters.MachineSensorReading.AngleSensors.BaseAngleSensor)GetValue(SensorProperty);
		}
		set
		{
			SetValue(SensorProperty, value);
		}
	}
}
