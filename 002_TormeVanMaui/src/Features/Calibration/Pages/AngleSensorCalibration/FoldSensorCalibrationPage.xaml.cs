using TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration.Controls;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;

/// <summary>
/// Handles page logic for fold sensor calibration page
/// </summary>
public partial class FoldSensorCalibrationPage : BasePage
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="vm">page viewmodel</param>
    public FoldSensorCalibrationPage(FoldSensorCalibrationPageViewModel vm) :
        base(vm, "Fold Sensor Calibration")
    {
        InitializeComponent();
        // The XAML bindings declare the page viewmodel as their data type, so the context must be
        // this viewmodel instance for the compiled bindings to resolve.
        BindingContext = vm;
    }
}
