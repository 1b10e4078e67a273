using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;

public partial class AngleSensorCalibrationSummaryPage : BasePage
{
    /// <summary>
    /// The view model is passed to the base page together with the fixed "Calibration Summary"
    /// title.
    /// </summary>
    public AngleSensorCalibrationSummaryPage(AngleSensorCalibrationSummaryPageViewModel vm) : base(vm, "Calibration Summary")
    {
        InitializeComponent();
        // Set after InitializeComponent so XAML bindings resolve against this view model.
        this.BindingContext = vm;
    }
}
