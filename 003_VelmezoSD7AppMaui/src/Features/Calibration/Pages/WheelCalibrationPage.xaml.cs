/*
 * Builds the page's XAML-defined view and binds it to the wheel calibration view model passed into
 * the constructor.
 */
using Velmezo.SD7.App.Maui.Features.Calibration.Pages;
using Velmezo.SD7.Parameters.CalibrationParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;

namespace Velmezo.SD7.App.Maui.Features.Calibration.Pages;

public partial class WheelCalibrationPage : BasePage
{ 
		public WheelCalibrationPage(WheelCalibrationPageViewModel vm)
		{
			InitializeComponent();
			// Bindings declared in the page's XAML take their values from this view model.
			BindingContext = vm;
		}
}
