/*
 * Builds the steer-lock calibration page around an injected view model, passing it and "SteerLock"
 * to BasePage, then making it the binding context.
 */
using TormeVan.Maui.Features.Calibration.Pages;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class SteerLockCalibrationPage : BasePage
{
    public SteerLockCalibrationPage(SteerLockCalibrationPageViewModel vm)
        : base(vm, "SteerLock")
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
