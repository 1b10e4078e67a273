using CommunityToolkit.Maui.Views;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class WeightCalibrationPage : BasePage
{
    /// <summary>
    /// Code-behind only loads the XAML; binding and behaviour for the calibration screen are set up
    /// in the markup and base page.
    /// </summary>
    public WeightCalibrationPage()
    {
        // Must run first so named XAML elements exist before anything else touches them.
        this.InitializeComponent();
    }
}
