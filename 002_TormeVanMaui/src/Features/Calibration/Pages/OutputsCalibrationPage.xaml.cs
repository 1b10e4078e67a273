/*
 * Builds the outputs calibration page, passing the injected view model and a fixed title to
 * BasePage, then binding its XAML to that view model.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class OutputsCalibrationPage : BasePage
{
	public OutputsCalibrationPage(OutputsCalibrationPageViewModel vm) : base(vm, "Outputs Calibration")
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
