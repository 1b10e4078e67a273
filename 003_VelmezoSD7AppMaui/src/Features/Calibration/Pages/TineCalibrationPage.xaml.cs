/*
 * Builds the page's markup-defined view and uses the injected view model as its binding source.
 */
using Velmezo.SD7.App.Maui.Features.Calibration.Pages;

namespace Velmezo.SD7.App.Maui.Features.Calibration.Pages;

public partial class TineCalibrationPage : BasePage
{
    public TineCalibrationPage(TineCalibrationPageViewModel vm)
    {
        InitializeComponent();

        // Bindings declared in the page's markup resolve against this view model.
        BindingContext = vm;
    }
}
