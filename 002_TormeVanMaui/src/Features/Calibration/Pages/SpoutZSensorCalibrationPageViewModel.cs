/*
 * Specializes the angle-sensor calibration page for the Spout-Z sensor and adds a hardstop reset
 * round trip. Pressing reset shows a loading dialog and sends the reset through the request sender
 * with a timeout; the send clears all reply state before issuing the machine command. Three
 * handlers, attached while the page is visible, record the min result, the max result and a
 * fresh-values signal, and each then calls CheckReceivedResults. When all three have arrived, it
 * cancels the timeout, reloads the desired angles from the sensor and hides the dialog, alerting
 * if the combined result is not OK.
 */
using Acr.UserDialogs;
using Common.Tools;
using TormeVan.Common.Enums;
using TormeVan.Core.Communication;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;
using System;
using System.Threading.Tasks;

namespace TormeVan.Maui.Features.Calibration.Pages
{
    public class SpoutZSensorCalibrationPageViewModel : AngleSensorCalibrationPageBaseViewModel
    {
        /// <summary>
        /// These hold the last result codes reported for this reset. They stay None until a result
        /// event arrives.
        /// </summary>
        private ParameterResult _minHardStopSetResult = ParameterResult.None;
        private ParameterResult _maxHardStopSetResult = ParameterResult.None;
        /// <summary>
        /// Receipt is tracked apart from the value, so a reply that carries None still counts as
        /// received.
        /// </summary>
        private bool _minHardStopSetResultReceived = false;
        private bool _maxHardStopSetResultReceived = false;
        /// <summary>
        /// This is set when the sensor-reading parameter reports fresh min/max hardstop values.
        /// Completion waits on it so the reloaded angles reflect the reset.
        /// </summary>
        private bool _freshMinMaxValues = false;

        private readonly global::Common.Logging.ILog _logger;
        private readonly IRequestSender _requestSender;
        private readonly IMachineControlParameter _machineControlParameter;
        private readonly IUserDialogs _userDialogs;
        private readonly ISetSpoutZHardStopsResultListener _setSpoutZHardStopsResultListener;
        private readonly IMachineSensorReadingParameter _machineSensorReadingParameter;

        /// <summary>
        /// Both flags are cleared by SendResetHardstopsRequest, so this only becomes true again
        /// once both replies to the latest reset have arrived.
        /// </summary>
        private bool MinAndMaxHardstopSetResultsReceived => _minHardStopSetResultReceived && _maxHardStopSetResultReceived;
        /// <summary>
        /// Mismatched min and max results collapse to None, so a reset
        /// counts as successful only when both report OK.
        /// </summary>
        private ParameterResult MinAndMaxHardstopSetResult => _minHardStopSetResult != _maxHardStopSetResult ? ParameterResult.None : _minHardStopSetResult;

        /// <summary>
        /// Unlike the other sensor pages, this one keeps its own references to the dependencies its
        /// reset flow uses directly. The extra hardstop result listener is not passed to the base.
        /// </summary>
        public SpoutZSensorCalibrationPageViewModel(
            TormeVan.Maui.Utils.Mvvm.BasePageService basePageService,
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
            IJoystickControlParameter joystickControlParameter,
            ISetSpoutZHardStopsResultListener setSpoutZHardStopsResultListener) : base(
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
            _logger = logProvider.GetLogger<SpoutZSensorCalibrationPageViewModel>();
            _userDialogs = userDialogs;
            _requestSender = requestSender;
            _machineControlParameter = machineControlParameter;
            _setSpoutZHardStopsResultListener = setSpoutZHardStopsResultListener;
            _machineSensorReadingParameter = machineSensorReadingParameter;

            Sensor = machineSensorReadingParameter.SpoutZ;
        }

        public override BaseAngleSensor Sensor { get; }

        /// <summary>
        /// Handlers are attached before the base appearing logic and removed on disappearing, so
        /// results raised while the page is hidden are not handled here.
        /// </summary>
        public override Task OnAppearingAsync()
        {
            _setSpoutZHardStopsResultListener.SpoutZMinHardstopResultReceived += _setSpoutZHardStopsResultListener_SpoutZMinHardstopResultReceived;
            _setSpoutZHardStopsResultListener.SpoutZMaxHardstopResultReceived += _setSpoutZHardStopsResultListener_SpoutZMaxHardstopResultReceived;
            _machineSensorReadingParameter.SpoutZMinMaxHardstopReadonlyValuesFresh += _machineSensorReadingParameter_SpoutZMinMaxHardstopReadonlyValuesFresh;

            return base.OnAppearingAsync();
        }

        /// <summary>
        /// Detaching mirrors OnAppearingAsync exactly. Leaving one attached would let a hidden page
        /// keep reacting to later events.
        /// </summary>
        public override Task OnDisappearingAsync()
        {
            _setSpoutZHardStopsResultListener.SpoutZMinHardstopResultReceived -= _setSpoutZHardStopsResultListener_SpoutZMinHardstopResultReceived;
            _setSpoutZHardStopsResultListener.SpoutZMaxHardstopResultReceived -= _setSpoutZHardStopsResultListener_SpoutZMaxHardstopResultReceived;
            _machineSensorReadingParameter.SpoutZMinMaxHardstopReadonlyValuesFresh -= _machineSensorReadingParameter_SpoutZMinMaxHardstopReadonlyValuesFresh;

            return base.OnDisappearingAsync();
        }

        /// <summary>
        /// The desired min and max come from the sensor's hardstop angles. After a completed reset,
        /// this makes the page show the values the controller now reports.
        /// </summary>
        protected override void SetCalibrationAnglesFromSource()
        {
            DesiredMinAngle = Sensor.MinHardstopAngle;
            DesiredMaxAngle = Sensor.MaxHardstopAngle;
            DesiredStoredAngle = Sensor.StoredAngle;

            _logger.Debug($"Set Spout-Z Angles from Source. Min-HS: {DesiredMinAngle}  Max-HS: {DesiredMaxAngle}  Store: {DesiredStoredAngle}");
        }

        protected override async void ResetHardstopsPressed()
        {
            // The loading dialog is queued on the main thread, where the dialog calls are made.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.ShowLoading("Resetting Spout-Z Hardstop Angles...");
            });

            // The request sender invokes SendResetHardstopsRequest. The timeout callback does
            // nothing, and CheckReceivedResults cancels the timeout once every reply is in.
            await _requestSender.SendRequestWithTimeout(
                requestMethod: SendResetHardstopsRequest,
                timedOutCallback: () => { },
                timedOutMessage: "Hardstop Reset Timed-Out.", 
                delay: 500, 
                timeoutMs: 5000).ConfigureAwait(false);
        }

        /// <summary>
        /// The min result is stored even when it is not OK, then completion is rechecked. The max
        /// handler below follows the same pattern.
        /// </summary>
        private void _setSpoutZHardStopsResultListener_SpoutZMinHardstopResultReceived(object sender, ParameterResult result)
        {
            _logger.Debug($"Min Hardstop Set Result Received - {result}");

            _minHardStopSetResultReceived = true;
            _minHardStopSetResult = result;

            CheckReceivedResults();
        }

        private void _setSpoutZHardStopsResultListener_SpoutZMaxHardstopResultReceived(object sender, ParameterResult result)
        {
            _logger.Debug($"Max Hardstop Set Result Received - {result}");

            _maxHardStopSetResultReceived = true;
            _maxHardStopSetResult = result;

            CheckReceivedResults();
        }

        /// <summary>
        /// Fresh values count toward completion just like the two result events.
        /// </summary>
        private void _machineSensorReadingParameter_SpoutZMinMaxHardstopReadonlyValuesFresh(object sender, EventArgs e)
        {
            _logger.Debug("Fresh Min Max Hardstop Values Receieved");

            _freshMinMaxValues = true;

            CheckReceivedResults();
        }

        /// <summary>
        /// Completion gate that accepts the three signals in any order. Example: max arrives, then
        /// fresh values, then min. The first two calls return early, and the min call runs the
        /// rest.
        /// </summary>
        private void CheckReceivedResults()
        {
            if (MinAndMaxHardstopSetResultsReceived == false || _freshMinMaxValues == false)
            {
                return;
            }

            // Cancelling stops the request sender's timeout handling from firing for a reset that
            // has already completed.
            _requestSender.CancelCurrentTimeout();

            // This runs on the event's thread, before the dialog is hidden.
            SetCalibrationAnglesFromSource();

            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.HideLoading();

                // If min and max are both OK, the combined result is OK and no alert is shown. If
                // min is OK and max is None, the mismatch collapses to None and the alert lists
                // both codes.
                if (MinAndMaxHardstopSetResult != ParameterResult.OK)
                {
                    // The codes are cast to short so they appear as numbers rather than enum
                    // names.
                    _userDialogs.Alert($"There was a problem resetting the hardstops.\n\n -- Min Result Code:({(short)_minHardStopSetResult})\n -- Max Result Code:({(short)_maxHardStopSetResult})", "Failed Resetting Spout-Z Hardstops");
                }
            });
        }

        private void SendResetHardstopsRequest()
        {
            _logger.Debug("Resetting Hard Stops");

            // Reply state is cleared before the command is sent, so a reply to this request is not
            // wiped by the reset.
            _minHardStopSetResultReceived = false;
            _maxHardStopSetResultReceived = false;
            _minHardStopSetResult = ParameterResult.None;
            _maxHardStopSetResult = ParameterResult.None;

            _machineControlParameter.SendResetSpoutZHardstops();

            _freshMinMaxValues = false;
            // Clearing both the local flag and the parameter's fresh state means values from
            // before this reset cannot complete the gate.
            _machineSensorReadingParameter.ResetFreshHardstopValues();
        }
    }
}
