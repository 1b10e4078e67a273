using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class WeightCalibrationPage : BasePage
{
	public WeightCalibrationPage(WeightCalibrationPageViewModel vm) : base(vm)
	{
		InitializeComponent();
		// Binding context is set after InitializeComponent, so XAML bindings resolve against this
		// view model.
		BindingContext = vm;
	}
}
