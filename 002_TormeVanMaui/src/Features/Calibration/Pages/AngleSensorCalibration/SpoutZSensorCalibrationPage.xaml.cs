/*
 * Builds the spout Z sensor calibration page, passing its view model and a fixed title to the base
 * page, then binding the view to it.
 */
#nullable disable
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;
/// <summary>
/// Interaction logic for SpoutZSensorCalibrationPage.xaml
/// </summary>
public partial class SpoutZSensorCalibrationPage : BasePage
{
  public SpoutZSensorCalibrationPage(
    SpoutZSensorCalibrationPageViewModel vm)
    : base((BasePageViewModel) vm, "Spout Z Sensor Calibration")
  {
    this.InitializeComponent();
    // Set after InitializeComponent so the bindings declared in the XAML resolve against this view
    // model.
    this.BindingContext = (object) vm;
  }
}
#nullable restore
