using CommunityToolkit.Maui.Alerts;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration;
public partial class AngleSensorCalibrationSummaryPage : BasePage
{
    /// <summary>
    /// The view model arrives through the constructor, so the page must be resolved where that type
    /// is registered.
    /// </summary>
    public AngleSensorCalibrationSummaryPage(AngleSensorCalibrationSummaryPageViewModel angleSensorCalibrationSummaryPageViewModel)
    {
        // Loads the XAML, including the summary templates and selector that the sensor list uses.
        InitializeComponent();
    }
}
