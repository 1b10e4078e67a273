namespace Velmezo.SD7.App.Maui.Features.Calibration.Pages;

/// <summary>
/// The Pitch Calibration page.
/// </summary>
public partial class PitchCalibrationPage : BasePage
{
	/// <summary>
	/// Initializes a new instance of the <see cref="PitchCalibrationPage"/> class.
	/// </summary>
	/// <param name="vm">Initial view model.</param>
	public PitchCalibrationPage(PitchCalibrationPageViewModel vm)
	{
		this.InitializeComponent();
		// The XAML's compiled bindings declare PitchCalibrationPageViewModel as x:DataType, so the
		// context must be that type.
		this.BindingContext = vm;
	}
}
