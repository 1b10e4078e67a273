/*
 * Reuses the shared angle-sensor calibration page for the pivot sensor. The constructor hands
 * every dependency to AngleSensorCalibrationPageBaseViewModel as received, then sets the pivot
 * reading from the sensor-reading parameter as the sensor the base class calibrates. No other
 * members are added or overridden.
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
    public class PivotSensorCalibrationPageViewModel : AngleSensorCalibrationPageBaseViewModel
    {
        private global::Common.Logging.ILog _logger;

        /// <summary>
        /// The last two parameters appear here in the opposite order to the base call. Reordering
        /// either list without the other would bind the wrong arguments.
        /// </summary>
        public PivotSensorCalibrationPageViewModel(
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
            // The logger is keyed to this concrete type.
            _logger = logProvider.GetLogger<PivotSensorCalibrationPageViewModel>();

            // The assignment happens only after base construction. A virtual read of Sensor from
            // the base constructor would return null.
            Sensor = machineSensorReadingParameter.Pivot;
        }

        /// <summary>
        /// Read-only override, fixed to the pivot sensor for the view model's lifetime.
        /// </summary>
        public override BaseAngleSensor Sensor { get; }
    }
}
