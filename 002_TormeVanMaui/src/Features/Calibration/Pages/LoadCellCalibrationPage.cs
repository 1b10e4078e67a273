using Microsoft.Maui;
using Microsoft.Maui.Controls;

using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class LoadCellCalibrationPage : BasePage
{
    /// <summary>
    /// Resolved with its view model injected; the base receives it with the page title.
    /// </summary>
    public LoadCellCalibrationPage(LoadCellCalibrationPageViewModel vm)
        : base(vm, "Load Cell Polarities")
    {
        InitializeComponent();

        // Set after InitializeComponent so bindings in the markup resolve against the view model.
        BindingContext = vm;
    }
}
