/*
 * Code-behind that passes the view model and the "PTO Calibration" title to BasePage, then binds
 * the XAML to that view model.
 */
using TormeVan.Maui.Features.Calibration.Pages;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;

namespace Velmezo.SyvofenApp.Maui.Features.Calibration.Pages
{
	public partial class PtoCalibrationPage : BasePage
	{
		public PtoCalibrationPage(PtoCalibrationPageViewModel vm) : base(vm, "PTO Calibration")
		{
			InitializeComponent();

            BindingContext = vm;
		}
	}
}
