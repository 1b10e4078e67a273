/*
 * Builds the page by giving the view model and "Limits" to the base page, loading the XAML, then
 * binding to the view model.
 */
using Velmezo.SyvofenApp.Maui.Features.Calibration.Pages;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class LimitsCalibrationPage : BasePage
{
    public LimitsCalibrationPage(LimitsCalibrationPageViewModel vm) : base(vm, "Limits")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
