/*
 * View model for the summary page that closes angle sensor calibration. While the page is visible
 * it watches the error status of the fold, gate, pivot and SpoutZ sensors and turns the completion
 * button color red if any reports an error and green otherwise. Completing calibration warns about
 * each failing sensor, then asks whether to enable automatic controls. If the user agrees, it
 * clears the sensors' calibrated flags, shows a loading dialog and sends the enable request with a
 * timeout. The controller's result arrives as a listener event that hides the loading dialog and
 * shows either a success alert, which navigates back, or a failure alert with the result code.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.Communication;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;
using TormeVan.Parameters.MachineControl;
using System.ComponentModel;
using Color = Microsoft.Maui.Graphics.Color;
using Common.Tools;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration
{
    public partial class AngleSensorCalibrationSummaryPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Passed to SendRequestWithTimeout together with SendDelayMs when the enable request is
        /// sent.
        /// </summary>
        private const ushort ResponseTimeoutMs = 5000;
        private const ushort SendDelayMs = 500;

        private readonly global::Common.Logging.ILog _logger;
        private readonly IUserDialogs _userDialogs;

        private readonly IMachineControlParameter _machineControlParameter;
        private readonly IRequestSender _requestSender;
        private readonly ISetAutomaticControlsDisabledResultListener _setAutomaticControlsDisabledResultListener;

        private static readonly Color Red = MauiEColors.Red;
        private static readonly Color Green = MauiEColors.Green;
        /// <summary>
        /// True when at least one of the four sensors reports an error; both the button color and
        /// the branch in CompleteCalibration read it.
        /// </summary>
        private bool SensorErrorExists { get => MachineSensorReadingParameter.Fold.ErrorStatus || MachineSensorReadingParameter.Gate.ErrorStatus || MachineSensorReadingParameter.Pivot.ErrorStatus || MachineSensorReadingParameter.SpoutZ.ErrorStatus; }
        public Color CompleteCalibrationColor
        {
            get
            {
                // Has no setter, so the UI learns of changes only through the notification raised
                // in Sensor_PropertyChanged.
                return SensorErrorExists ? Red : Green;
            }
        }
        public IMachineSensorReadingParameter MachineSensorReadingParameter { get; }
        #region ConfirmConfigs
        private readonly ConfirmConfig _sensorErrorExistsConfirmConfig = new()
        {
            Title = ResourceStrings.SensorErrorExists,
            Message = ResourceStrings.SensorErrorExistsMessage,
            OkText = ResourceStrings.Enable,
            CancelText = ResourceStrings.Exit,
        };
        private readonly ConfirmConfig _enableAutoControlsConfirmConfig = new()
        {
            Title = ResourceStrings.EnableAutomaticControls,
            Message = ResourceStrings.EnableAutomaticControlsMessage,
            OkText = ResourceStrings.Enable,
            CancelText = ResourceStrings.Cancel,
        };
        #endregion
        #region AlertConfigs
        private readonly AlertConfig _failedToSetAutoControlsAlertConfig = new()
        {
            Title = ResourceStrings.AutomaticControlSetFailed,
        };
        /// <summary>
        /// Base text of the failure alert; each failed result appends its own code to it.
        /// </summary>
        private readonly string _failedToSetAutoControlsMessage = ResourceStrings.FailedToSetAuotControlsMessage;
        private readonly AlertConfig _calibrationCompletedSuccessfully = new()
        {
            Title = ResourceStrings.CalibrationSuccesful,
            Message = ResourceStrings.AngleCalibrationSuccesfulMessage
        };
        #endregion

        public AngleSensorCalibrationSummaryPageViewModel(
            ILogProvider logProvider,
            IUserDialogs userDialogs,
            IMachineSensorReadingParameter machineSensorReadingParameter,
            IMachineControlParameter machineControlParameter,
            IRequestSender requestSender,
            ISetAutomaticControlsDisabledResultListener setAutomaticControlsDisabledResultListener,
            BasePageService basePageService) : base(basePageService)
        {
            _logger = logProvider.GetLogger<AngleSensorCalibrationSummaryPageViewModel>();
            _userDialogs = userDialogs;

            MachineSensorReadingParameter = machineSensorReadingParameter;
            _machineControlParameter = machineControlParameter;
            _requestSender = requestSender;

            _setAutomaticControlsDisabledResultListener = setAutomaticControlsDisabledResultListener;

            // Acr.UserDialogs passes the user's choice to a ConfirmConfig OnAction as a bool,
            // while an AlertConfig OnAction runs when the alert is dismissed. Wiring them here
            // means the non-blocking Confirm and Alert calls lead on to enabling or navigation.
            _sensorErrorExistsConfirmConfig.OnAction = _popToRootConfirm;
            _enableAutoControlsConfirmConfig.OnAction = _enableAutoControls;
            _calibrationCompletedSuccessfully.OnAction = _popToRoot;
        }
        #region Mvvm Base Page Logic
        public override Task OnAppearingAsync()
        {
            // Subscribed only while the page is shown; OnDisappearingAsync removes the same
            // handlers, so a reappearing page does not attach them twice.
            MachineSensorReadingParameter.Fold.PropertyChanged += Sensor_PropertyChanged;
            MachineSensorReadingParameter.Gate.PropertyChanged += Sensor_PropertyChanged;
            MachineSensorReadingParameter.Pivot.PropertyChanged += Sensor_PropertyChanged;
            MachineSensorReadingParameter.SpoutZ.PropertyChanged += Sensor_PropertyChanged;
            // The result of the enable request arrives through this event instead of as a return
            // value of the send call.
            _setAutomaticControlsDisabledResultListener.AutomaticControlsDisabledResultReceived += _setAutomaticControlsDisabledResultListener_AutomaticControlsDisabledResultReceived;

            return base.OnAppearingAsync();
        }

        /// <summary>
        /// Mirrors OnAppearingAsync so sensor updates and controller results no longer reach this
        /// page once it is hidden.
        /// </summary>
        public override Task OnDisappearingAsync()
        {
            MachineSensorReadingParameter.Fold.PropertyChanged -= Sensor_PropertyChanged;
            MachineSensorReadingParameter.Gate.PropertyChanged -= Sensor_PropertyChanged;
            MachineSensorReadingParameter.Pivot.PropertyChanged -= Sensor_PropertyChanged;
            MachineSensorReadingParameter.SpoutZ.PropertyChanged -= Sensor_PropertyChanged;
            _setAutomaticControlsDisabledResultListener.AutomaticControlsDisabledResultReceived -= _setAutomaticControlsDisabledResultListener_AutomaticControlsDisabledResultReceived;

            return base.OnDisappearingAsync();
        }
        #endregion
        #region RelayCommands
        [RelayCommand]
        private async Task CompleteCalibration()
        {
            // With errors present, one alert is awaited for each failing sensor in the order fold,
            // SpoutZ, pivot, gate, and then the user chooses between enabling anyway and leaving.
            if (SensorErrorExists)
            {
                if (MachineSensorReadingParameter.Fold.ErrorStatus)
                {
                    await _userDialogs.AlertAsync(new AlertConfig
                    {
                        Title = ResourceStrings.FoldSensorError,
                        Message = ResourceStrings.FoldSensorErrorMessage
                    });
                }
                if (MachineSensorReadingParameter.SpoutZ.ErrorStatus)
                {
                    await _userDialogs.AlertAsync(new AlertConfig
                    {
                        Title = ResourceStrings.SpoutZSensorError,
                        Message = ResourceStrings.SpoutZSensorErrorMessage
                    });
                }
                if (MachineSensorReadingParameter.Pivot.ErrorStatus)
                {
                    await _userDialogs.AlertAsync(new AlertConfig
                    {
                        Title = ResourceStrings.PivotSensorError,
                        Message = ResourceStrings.PivotSensorErrorMessage
                    });
                }
                if (MachineSensorReadingParameter.Gate.ErrorStatus)
                {
                    await _userDialogs.AlertAsync(new AlertConfig
                    {
                        Title = ResourceStrings.GateSensorError,
                        Message = ResourceStrings.GateSensorErrorMessage
                    });
                }
                // OK goes on to enable automatic controls; cancel leaves the calibration pages
                // without sending anything.
                if (await _userDialogs.ConfirmAsync(new ConfirmConfig
                {
                    Title = ResourceStrings.SensorErrorExists,
                    Message = ResourceStrings.SensorErrorExistsMessage,
                    OkText = ResourceStrings.Enable,
                    CancelText = ResourceStrings.Exit,
                }))
                {
                    _enableAutoControls(true);
                }
                else
                {
                    // Passing true makes _popToRootConfirm navigate unconditionally.
                    _popToRootConfirm(true);
                }
            }
            else
            {
                // Not awaited; the user's answer reaches _enableAutoControls through the OnAction
                // wired in the constructor.
                _userDialogs.Confirm (_enableAutoControlsConfirmConfig);
            }
        }
        #endregion
        #region Private Methods
        private void Sensor_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only a change to ErrorStatus can change the color, so other sensor property changes
            // are ignored.
            if (e.PropertyName == nameof(BaseAngleSensor.ErrorStatus))
            {
                OnPropertyChanged(nameof(CompleteCalibrationColor));
            }
        }
        private void _setAutomaticControlsDisabledResultListener_AutomaticControlsDisabledResultReceived(object? sender, ParameterResult result)
        {
            _logger.Info($"Automatic Control Disable Result: {result}");
            // The response has arrived, so the pending timeout started by SendRequestWithTimeout
            // is cancelled.
            _requestSender.CancelCurrentTimeout();
            // The event may be raised off the UI thread, so dialog work is marshalled to the main
            // thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.HideLoading();
                if (result == ParameterResult.OK)
                {
                    _userDialogs.Alert(_calibrationCompletedSuccessfully);
                    return;
                }
                // The enum's numeric value, cast to short, follows the base message on a new line,
                // so a result whose value is 3 shows "-- Code:(3)".
                _failedToSetAutoControlsAlertConfig.Message = $"{_failedToSetAutoControlsMessage}\n -- Code:({(short)result})";
                _userDialogs.Alert(_failedToSetAutoControlsAlertConfig);
            });
        }
        private void _enableAutoControls(bool confirmed)
        {
            // The flags are reset before the confirmation check, so even a cancelled confirmation
            // leaves all four sensors marked uncalibrated.
            MachineSensorReadingParameter.Fold.Calibrated = false;
            MachineSensorReadingParameter.SpoutZ.Calibrated = false;
            MachineSensorReadingParameter.Pivot.Calibrated = false;
            MachineSensorReadingParameter.Gate.Calibrated = false;

            if (!confirmed)
            {
                return;
            }
            MainThread.BeginInvokeOnMainThread(()=>
            {
                // Runs on the main thread because this method is also reached from dialog
                // callbacks.
                _userDialogs.ShowLoading(ResourceStrings.EnablingAutomaticControls);
            });
            // SendEnableAutomaticControlsRequest is handed over as the action to run, with an
            // empty callback and the timeout message. The returned task is not awaited, so this
            // method returns immediately and the outcome is handled by the result listener.
            _requestSender.SendRequestWithTimeout(SendEnableAutomaticControlsRequest, () => { }, ResourceStrings.ReverseSettingTimedOut, SendDelayMs, ResponseTimeoutMs).ConfigureAwait(false);
        }
        private void SendEnableAutomaticControlsRequest()
        {
            _logger.Debug($"Sending Automatic Control Request to controller: Disable {false}");
            // Writing false to the disabled setting is what enables automatic controls on the
            // controller.
            _machineControlParameter.SetAutomaticControlDisabled(false);
        }
        private void _popToRootConfirm(bool confirmed)
        {
            if (confirmed)
            {
                _popToRoot();
            }
        }
        private void _popToRoot()
        {
            // Not awaited, so callers return before navigation ends.
            Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Relative Shell route that goes back two levels in the navigation stack.
                await Shell.Current.GoToAsync("../..");
            });
        }
        #endregion
    }
}
