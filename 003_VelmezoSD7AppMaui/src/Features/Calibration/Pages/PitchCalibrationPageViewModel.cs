/*
 * Adds no members of its own; it takes the navigator, device connection, dialog service and
 * parameter interfaces and passes each unchanged to the shared calibration base class.
 */
using Acr.UserDialogs;
using Common.Logging;
using Velmezo.SD7.Parameters.CalibrationParameters;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using RenviRio.Communication;

namespace Velmezo.SD7.App.Maui.Features.Calibration.Pages;
public class PitchCalibrationPageViewModel : CalibrationPageViewModel
{
	/// <summary>
	/// Arguments go to the base constructor in the order they arrive, so a change to its parameter
	/// list must be made here too.
	/// </summary>
	public PitchCalibrationPageViewModel(IAppNavigator appNavigator, IDeviceConnection deviceConnection,
		IManualControlParameter manualControlParameter, ICalibrationParameter calibrationParameter,
		IErrorParameter errorParameter, IUserDialogs userDialogs, IMainParameter mainParameter)
		: base(appNavigator, deviceConnection, manualControlParameter, calibrationParameter, errorParameter,
			userDialogs, mainParameter)
	{
	}
}
