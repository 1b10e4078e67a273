using Acr.UserDialogs;

using Velmezo.SD7.Parameters.CalibrationParameters;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using Velmezo.SD7.Parameters.MainParameters;

using RenviRio.Communication;


namespace Velmezo.SD7.App.Maui.Features.Calibration.Pages;


/// <summary>
/// This ViewModel represents the wheel calibration page of the app.
/// </summary>
public class WheelCalibrationPageViewModel : CalibrationPageViewModel
{
   #region ---- Constructors ----

   /// <summary>
   /// Initializes a new instance of <see cref="WheelCalibrationPageViewModel" />. 
   /// </summary>
   public WheelCalibrationPageViewModel(IAppNavigator appNavigator, IDeviceConnection deviceConnection, IManualControlParameter manualControlParameter, ICalibrationParameter calibrationParameter, IErrorParameter errorParameter, IUserDialogs userDialogs, IMainParameter mainParameter) : base(appNavigator, deviceConnection, manualControlParameter, calibrationParameter, errorParameter, userDialogs, mainParameter)
   {}

   #endregion
}
