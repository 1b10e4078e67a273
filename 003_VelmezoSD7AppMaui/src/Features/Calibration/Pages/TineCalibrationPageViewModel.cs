/*
 * Supplies the tine calibration page's view model by taking the seven navigation, connection,
 * parameter and dialog services and handing them unchanged to the shared calibration view model,
 * so all behavior comes from that base class.
 */
using Acr.UserDialogs;
using Velmezo.SD7.Parameters.CalibrationParameters;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using RenviRio.Communication;

namespace Velmezo.SD7.App.Maui.Features.Calibration.Pages;

public class TineCalibrationPageViewModel : CalibrationPageViewModel
{
    /// <summary>
    /// Arguments go to the base constructor in the order received, and the body is empty, so
    /// construction does nothing beyond the base.
    /// </summary>
    public TineCalibrationPageViewModel(
        IAppNavigator appNavigator,
        IDeviceConnection deviceConnection,
        IManualControlParameter manualControlParameter,
        ICalibrationParameter calibrationParameter,
        IErrorParameter errorParameter,
        IUserDialogs userDialogs,
        IMainParameter mainParameter)
            : base(
                 appNavigator,
                 deviceConnection,
                 manualControlParameter,
                 calibrationParameter,
                 errorParameter,
                 userDialogs,
                 mainParameter) { }

}
