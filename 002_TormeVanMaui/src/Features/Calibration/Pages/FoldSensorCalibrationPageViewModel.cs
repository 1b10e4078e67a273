/*
 * Binds the shared angle-sensor calibration page to the fold sensor. The constructor passes every
 * injected dependency straight through to AngleSensorCalibrationPageBaseViewModel and then picks
 * the fold reading from the sensor-reading parameter as the sensor the base class works on. This
 * class adds no calibration steps of its own.
 */
using Acr.UserDialogs;
using Common.Tools;
using TormeVan.Common.Enums;
using TormeVan.Core.Communication;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;

namespace TormeVan.Maui.Features.Calibration.Pages
{
    public class FoldSensorCalibrationPageViewModel : AngleSensorCalibrationPageBaseViewModel
    {
        private global::Common.Logging.ILog _logger;

        /// <summary>
        /// The parameter order differs from the base call, where basePageService comes last and
        /// joystickControlParameter comes before it. Forwarding is by position, so any change to
        /// either signature must keep that mapping.
        /// </summary>
        public FoldSensorCalibrationPageViewModel(
            global::Common.Tools.ILogProvider logProvider,
            IUserDialogs userDialogs,
            IMachineControlParameter machineControlParameter,
            IMachineSensorReadingParameter machineSensorReadingParameter,
            IRequestSender requestSender,
            IAngleCalibrateResultListener angleCalibrateResultListener,
            ISetReverseFoldSensorResultListener setReverseFoldSensorResultListener,
            ISetReverseGateSensorResultListener setReverseGateSensorResultListener,
            ISetReversePivotSensorResultListener setReversePivotSensorResultListener,
            ISetReverseSpoutZSensorResultListener setReverseSpoutZSensorResultListener,
            TormeVan.Maui.Utils.Mvvm.BasePageService basePageService,
            IJoystickControlParameter joystickControlParameter) : base(
                logProvider,
                userDialogs,
                machineControlParameter,
                machineSensorReadingParameter,
                requestSender,
                angleCalibrateResultListener,
                setReverseFoldSensorResultListener,
                setReverseGateSensorResultListener,
                setReversePivotSensorResultListener,
                setReverseSpoutZSensorResultListener,
                joystickControlParameter,
                basePageService)
        {
            // The logger is created for the concrete type, so log entries name this view model.
            _logger = logProvider.GetLogger<FoldSensorCalibrationPageViewModel>();

            // Sensor is assigned after the base constructor has finished. Any base-constructor
            // code that read the overridden Sensor would still see null at that point.
            Sensor = machineSensorReadingParameter.Fold;
        }

        /// <summary>
        /// The getter is get-only, so the fold sensor object chosen in the constructor stays fixed
        /// for the life of the view model.
        /// </summary>
        public override BaseAngleSensor Sensor { get; }
    }
}
