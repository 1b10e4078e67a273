/*
 * Builds the angle sensor calibration preview page from its XAML and binds it to the given view
 * model.
 */
using TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;

public partial class AngleSensorCalibrationPreviewPage : BasePage
{
    public AngleSensorCalibrationPreviewPage(AngleSensorCalibrationPreviewPageViewModel vm) : base(vm, "Angle Sensor Calibration")
    {
        this.InitializeComponent();
        // XAML bindings on this page resolve against vm.
        this.BindingContext = vm;
    }
}
