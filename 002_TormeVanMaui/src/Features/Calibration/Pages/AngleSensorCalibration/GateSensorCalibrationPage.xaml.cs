/*
 * Builds the page's XAML view, binds it to the injected view model, and passes the base page the
 * same model with a fixed title.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;

public partial class GateSensorCalibrationPage : BasePage
{
    public GateSensorCalibrationPage(GateSensorCalibrationPageViewModel vm) : base(vm, "Gate Sensor Calibration")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
