/*
 * Page that loads its XAML view on construction and binds it to the passed-in view model.
 */
using TormeVan.Common;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Calibration.Pages;
public partial class AutoControlsCalibrationPage : BasePage
{
	public AutoControlsCalibrationPage(AutoControlsCalibrationPageViewModel vm)
		: base(vm, "")
	{
		InitializeComponent();
		// Set after InitializeComponent so the bindings built from XAML resolve against this view
		// model.
		this.BindingContext = vm;
	}
}
