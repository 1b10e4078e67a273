/*
 * Calibration page that passes its view model and "Calibration" to the base page, then binds to
 * it.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class CalibrationPage : BasePage
{
    public CalibrationPage(CalibrationPageViewModel vm) : base(vm, "Calibration")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
