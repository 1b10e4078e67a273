/*
 * Builds the pivot sensor calibration page, passing its view model and title to the base page.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;

public partial class PivotSensorCalibrationPage :BasePage
{
    public PivotSensorCalibrationPage(PivotSensorCalibrationPageViewModel vm) : base(vm, "Pivot Sensor Calibration")
    {
        this.InitializeComponent();
        // Assigned after InitializeComponent, so the XAML elements already exist when they bind to
        // the view model.
        this.BindingContext = vm;
    }
}
