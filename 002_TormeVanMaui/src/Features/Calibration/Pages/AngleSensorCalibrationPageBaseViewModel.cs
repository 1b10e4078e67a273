/*
 * Drives a calibration page for one angle sensor, which a subclass supplies through the abstract
 * Sensor property. OnAppearingAsync seeds the desired min, max, stored and reverse values from
 * Sensor and subscribes to connection, joystick, sensor and result events; OnDisappearingAsync
 * removes every one of those handlers. The user captures live angles with SetMin and SetMax and
 * sends them with SendAngleCalibration, or toggles the reverse setting. Each request goes through
 * IRequestSender with a timeout, and the matching result listener cancels that timeout and shows
 * the outcome. On-screen buttons also drive the joystick parameter, and their colors mirror the
 * live joystick status.
 */
using System.Globalization;
using Acr.UserDialogs;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Graphics;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.Communication;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineSensorReading;
using Common.Logging;
using Common.Tools;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;

namespace TormeVan.Maui.Features.Calibration.Pages
{
    public abstract partial class AngleSensorCalibrationPageBaseViewModel : BasePageViewModel
    {
        /// <summary>
        /// Desired angles are multiplied by this and rounded before Convert.ToUInt16, so 45.37
        /// becomes 454. Convert.ToUInt16 throws OverflowException outside 0..65535, so angles must
        /// lie between 0 and 6553.5.
        /// </summary>
        const uint TenthsScale = 10;
        /// <summary>
        /// Passed, together with SendDelayMs, as the last two arguments of both
        /// SendRequestWithTimeout calls, for calibration and for reverse.
        /// </summary>
        const ushort ResponseTimeoutMs = 5000;
        const ushort SendDelayMs = 500;
        /// <summary>
        /// Both texts are shown by ActionLabel; Skip is also the OK text of the skip-calibration
        /// confirm dialog.
        /// </summary>
        const string Calibrate = "Calibrate";
        const string Skip = "Skip";
        /// <summary>
        /// Read once in the constructor from SpoutZ.HomeOutputDutyCycle and cast to sbyte. ZCCW
        /// sends it as the pointer X value and ZCW sends its negation, so a value of 40 gives +40
        /// and -40.
        /// </summary>
        sbyte _spoutzHomeDutyCycle;
        /// <summary>
        /// A joystick XAxis above 15 lights ZCCW and one below -15 lights ZCW. For example, 20
        /// lights ZCCW, -20 lights ZCW, and 10 lights neither.
        /// </summary>
        const sbyte ThumbStickTolerance = 15;

        readonly ILog _logger;
        readonly IUserDialogs _userDialogs;
        readonly IMachineControlParameter _machineControlParameter;
        readonly IRequestSender _requestSender;
        readonly IAngleCalibrateResultListener _angleCalibrateResultListener;
        readonly ISetReverseFoldSensorResultListener _setReverseFoldSensorResultListener;
        readonly ISetReverseGateSensorResultListener _setReverseGateSensorResultListener;
        readonly ISetReversePivotSensorResultListener _setReversePivotSensorResultListener;
        readonly ISetReverseSpoutZSensorResultListener _setReverseSpoutZSensorResultListener;
        readonly IJoystickControlParameter _joystickControlParameter;
        /// <summary>
        /// SensorType must be Fold, Gate, Pivot or SpoutZ, or OnAppearingAsync throws. Its angles,
        /// reverse flag and labels feed every request and dialog here.
        /// </summary>
        public abstract BaseAngleSensor Sensor { get; }

        /// <summary>
        /// CanExecute for SetMin, SetMax, SetStored, ResetHardstops and ReverseAngleSensor. It is
        /// not a bound notifier itself, so CheckCommandsCanExecute re-raises it when the connection
        /// or ErrorStatus changes.
        /// </summary>
        public bool EnableSet => DeviceConnection.ConnectionStatus && Sensor.ErrorStatus == false;
        public bool IsConnected => DeviceConnection.ConnectionStatus;
        /// <summary>
        /// Uses the same test as EnableSet, so the label reads Skip whenever the controller is
        /// disconnected or the sensor reports an error.
        /// </summary>
        public string ActionLabel => DeviceConnection.ConnectionStatus && Sensor.ErrorStatus == false ? Calibrate : Skip;
        public Color CalibrateActionColor => Sensor.ActiveColor;

        public IMachineSensorReadingParameter MachineSensorReadings { get; }

        /// <summary>
        /// Button fill colors follow joystick status through UpdateButtonColors and the joystick
        /// handler. The matching label colors follow presses and IsEnabled.
        /// </summary>
        [ObservableProperty]
        Color _augerUnfoldColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _augerUnfoldLabelColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _augerFoldColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _augerFoldLabelColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _gateOpenColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _gateOpenLabelColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _gateCloseColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _gateCloseLabelColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _pivotUpColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _pivotUpLabelColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _pivotDownColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _pivotDownLabelColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _zCCWColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _zCCWLabelColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _zCWColor = MauiEColors.LighterGray;

        [ObservableProperty]
        Color _zCWLabelColor = MauiEColors.LighterGray;

        /// <summary>
        /// Editable targets seeded from Sensor by SetCalibrationAnglesFromSource. They are also
        /// restored from Sensor on a calibration timeout or a reconnect, which discards unsent
        /// edits.
        /// </summary>
        [ObservableProperty]
        double _desiredMinAngle;

        [ObservableProperty]
        double _desiredMaxAngle;

        [ObservableProperty]
        double _desiredStoredAngle;

        /// <summary>
        /// Seeded from Sensor.Reversed. ReverseAngleSensor sends it only when it differs from the
        /// sensor's current flag.
        /// </summary>
        [ObservableProperty]
        bool _desiredReverseSetting;

        /// <summary>
        /// Both overlays start visible on every new instance and are hidden only by their
        /// acknowledge commands.
        /// </summary>
        [ObservableProperty]
        bool _displaySafetyWarning = true;

        [ObservableProperty]
        bool _displayInstructions = true;

        /// <summary>
        /// Set only by UpdateIsEnabled. It selects label colors and whether ResetJoystick touches
        /// the joystick parameter.
        /// </summary>
        [ObservableProperty]
        bool _isEnabled;

        readonly Color _activeColor = MauiEColors.ActiveGreen;
        readonly Color _idleColor = MauiEColors.LighterGray;
        readonly Color _errorColor = MauiEColors.Red;
        /// <summary>
        /// Checked by each press and release command before writing to the joystick parameter.
        /// </summary>
        readonly bool _allowJoystickCommands = true;

        /// <summary>
        /// Stores the dependencies, reads the SpoutZ duty cycle once, and paints every button idle.
        /// Later changes to HomeOutputDutyCycle are not seen by this instance.
        /// </summary>
        public AngleSensorCalibrationPageBaseViewModel(ILogProvider logProvider, IUserDialogs userDialogs, IMachineControlParameter machineControlParameter, IMachineSensorReadingParameter machineSensorReadingParameter, IRequestSender requestSender, IAngleCalibrateResultListener angleCalibrateResultListener, ISetReverseFoldSensorResultListener setReverseFoldSensorResultListener, ISetReverseGateSensorResultListener setReverseGateSensorResultListener, ISetReversePivotSensorResultListener setReversePivotSensorResultListener, ISetReverseSpoutZSensorResultListener setReverseSpoutZSensorResultListener, IJoystickControlParameter joystickControlParameter, BasePageService basePageService)
            : base(basePageService)
        {
            _logger = logProvider.GetLogger<AngleSensorCalibrationPageBaseViewModel>();
            _userDialogs = userDialogs;
            _machineControlParameter = machineControlParameter;
            _requestSender = requestSender;
            _angleCalibrateResultListener = angleCalibrateResultListener;
            _setReverseFoldSensorResultListener = setReverseFoldSensorResultListener;
            _setReverseGateSensorResultListener = setReverseGateSensorResultListener;
            _setReversePivotSensorResultListener = setReversePivotSensorResultListener;
            _setReverseSpoutZSensorResultListener = setReverseSpoutZSensorResultListener;
            _joystickControlParameter = joystickControlParameter;
            MachineSensorReadings = machineSensorReadingParameter;
            UpdateMaxDutyCycleSetting();
            ResetButtonColors();
        }

        /// <summary>
        /// Only the reverse-result listener matching SensorType is subscribed, and an unknown type
        /// throws before any other handler is attached. Calibrated is cleared so that only the
        /// success dialog's Next can set it again. When offline, ErrorStatus is forced true, which
        /// re-evaluates commands if Sensor raises PropertyChanged for it.
        /// </summary>
        public override Task OnAppearingAsync()
        {
            switch (Sensor.SensorType)
            {
                case AngleSensor.Fold:
                    _setReverseFoldSensorResultListener.ReverseFoldSensorResultReceived += ReverseSensorResultReceived;
                    break;
                case AngleSensor.Gate:
                    _setReverseGateSensorResultListener.ReverseGateSensorResultReceived += ReverseSensorResultReceived;
                    break;
                case AngleSensor.Pivot:
                    _setReversePivotSensorResultListener.ReversePivotSensorResultReceived += ReverseSensorResultReceived;
                    break;
                case AngleSensor.SpoutZ:
                    _setReverseSpoutZSensorResultListener.ReverseSpoutZSensorResultReceived += ReverseSensorResultReceived;
                    break;
                default:
                    throw new ArgumentException($"Unexpected AngleSensor type: {Sensor.SensorType}", nameof(Sensor.SensorType));
            }
            Sensor.PropertyChanged += Sensor_PropertyChanged;
            _angleCalibrateResultListener.AngleCalibrateResultReceived += AngleCalibrateResultReceived;
            DeviceConnection.ConnectionStatusChanged += ConnectionStatusChanged;
            JoystickStatusesParameter.PropertyChanged += _JoystickStatusesParameter_PropertyChanged;
            UpdateIsEnabled();
            SetCalibrationAnglesFromSource();
            SetReverseFromSource();
            Sensor.Calibrated = false;
            if (!DeviceConnection.ConnectionStatus)
                Sensor.ErrorStatus = true;
            return base.OnAppearingAsync();
        }

        public override Task OnDisappearingAsync()
        {
            // All four reverse listeners are detached whatever the sensor type. Removing a handler
            // that was never attached is a no-op for C# events.
            _setReverseFoldSensorResultListener.ReverseFoldSensorResultReceived -= ReverseSensorResultReceived;
            _setReverseGateSensorResultListener.ReverseGateSensorResultReceived -= ReverseSensorResultReceived;
            _setReversePivotSensorResultListener.ReversePivotSensorResultReceived -= ReverseSensorResultReceived;
            _setReverseSpoutZSensorResultListener.ReverseSpoutZSensorResultReceived -= ReverseSensorResultReceived;
            JoystickStatusesParameter.PropertyChanged -= _JoystickStatusesParameter_PropertyChanged;
            _angleCalibrateResultListener.AngleCalibrateResultReceived -= AngleCalibrateResultReceived;
            DeviceConnection.ConnectionStatusChanged -= ConnectionStatusChanged;
            Sensor.PropertyChanged -= Sensor_PropertyChanged;
            return base.OnDisappearingAsync();
        }

        [RelayCommand]
        void AcknowledgeWarning()
        {
            DisplaySafetyWarning = false;
        }

        [RelayCommand]
        void AcknowledgeInstructions()
        {
            DisplayInstructions = false;
        }

        [RelayCommand]
        void DisplayInstructionsPressed()
        {
            DisplayInstructions = true;
        }


        /// <summary>
        /// Captures the sensor's live AbsoluteAngle as the lower bound, so the machine must first
        /// be moved to that position.
        /// </summary>
        [RelayCommand(CanExecute = nameof(EnableSet))]
        void SetMin()
        {
            DesiredMinAngle = Sensor.AbsoluteAngle;
        }

        [RelayCommand(CanExecute = nameof(EnableSet))]
        void SetMax()
        {
            DesiredMaxAngle = Sensor.AbsoluteAngle;
        }

        /// <summary>
        /// The double is formatted and reparsed with the invariant culture. A failed parse throws
        /// InvalidCastException rather than leaving DesiredStoredAngle unchanged.
        /// </summary>
        [RelayCommand(CanExecute = nameof(EnableSet))]
        void SetStored(double param)
        {
            if (double.TryParse(param.ToString(CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var received))
            {
                DesiredStoredAngle = received;
            }
            else
            {
                throw new InvalidCastException("Parameter is not expected type (double).");
            }
        }

        [RelayCommand(CanExecute = nameof(EnableSet))]
        void ResetHardstops()
        {
            ResetHardstopsPressed();
        }

        [RelayCommand(CanExecute = nameof(EnableSet))]
        async Task ReverseAngleSensor()
        {
            // No request is sent, and no loading dialog is shown, when the toggle already matches
            // the sensor.
            if (DesiredReverseSetting == Sensor.Reversed)
                return;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.ShowLoading($"Changing {Sensor.SensorType} Sensor Reverse Setting...");
            });

            // Built before sending, so later edits to DesiredReverseSetting do not change a
            // request that is already in flight.
            var reverseRequestData = new SensorReverseData
            {
                Sensor = Sensor.SensorType,
                SensorReversed = DesiredReverseSetting
            };

            // The first delegate sends the request. The second resets the toggle from
            // Sensor.Reversed, and the message names the timeout. ReverseSensorResultReceived and
            // a disconnect both call CancelCurrentTimeout and hide the loading dialog.
            await _requestSender.SendRequestWithTimeout(
                () =>
                {
                    SendReverseRequest(reverseRequestData);
                },
                () =>
                {
                    SetReverseFromSource();
                },
                "Reverse Setting Timed Out!"
            , SendDelayMs, ResponseTimeoutMs).ConfigureAwait(false);
        }

        /// <summary>
        /// Guarded by IsConnected rather than EnableSet, so the command still runs when the sensor
        /// reports an error, in order to offer skipping.
        /// </summary>
        [RelayCommand(CanExecute = nameof(IsConnected))]
        async Task SendAngleCalibration()
        {
            if (Sensor.ErrorStatus)
            {
                // Choosing Skip calls NextAction(true), which navigates back without sending any
                // calibration.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _userDialogs.Confirm(new ConfirmConfig
                    {
                        Title = $"Skip {Sensor.SensorType} Calibration?",
                        Message = $"There is an error detected in the {Sensor.SensorType} sensor. Calibration cannot be completed at this time." +
                        "\n\nWould you like to skip calibration for this sensor?",
                        OkText = Skip,
                        OnAction = NextAction
                    });
                });

                return;
            }

            await SendAngleCalibrationPressed().ConfigureAwait(false);
        }

        /// <summary>
        /// Each press and release pair darkens its label while held and restores it on release. The
        /// pairs map Unfold to ButtonA, Fold to B, Gate Open to C, Gate Close to D, Pivot Up to E
        /// and Pivot Down to F. Button fill colors change only when joystick status reports back.
        /// </summary>
        [RelayCommand]
        void AugerUnfoldPressed()
        {
            AugerUnfoldLabelColor = MauiEColors.DarkerGray;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonA, ButtonState.Pressed);
            }
        }

        [RelayCommand]
        void AugerUnfoldReleased()
        {
            AugerUnfoldLabelColor = MauiEColors.PrimaryText;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonA, ButtonState.Released);
            }
        }

        [RelayCommand]
        void AugerFoldPressed()
        {
            AugerFoldLabelColor = MauiEColors.DarkerGray;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonB, ButtonState.Pressed);
            }
        }

        [RelayCommand]
        void AugerFoldReleased()
        {
            AugerFoldLabelColor = MauiEColors.PrimaryText;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonB, ButtonState.Released);
            }
        }

        [RelayCommand]
        void GateOpenPressed()
        {
            GateOpenLabelColor = MauiEColors.DarkerGray;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonC, ButtonState.Pressed);
            }
        }

        [RelayCommand]
        void GateOpenReleased()
        {
            GateOpenLabelColor = MauiEColors.PrimaryText;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonC, ButtonState.Released);
            }
        }

        [RelayCommand]
        void GateClosePressed()
        {
            GateCloseLabelColor = MauiEColors.DarkerGray;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonD, ButtonState.Pressed);
            }
        }

        [RelayCommand]
        void GateCloseReleased()
        {
            GateCloseLabelColor = MauiEColors.PrimaryText;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonD, ButtonState.Released);
            }
        }

        [RelayCommand]
        void PivotUpPressed()
        {
            PivotUpLabelColor = MauiEColors.DarkerGray;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonE, ButtonState.Pressed);
            }
        }

        [RelayCommand]
        void PivotUpReleased()
        {
            PivotUpLabelColor = MauiEColors.PrimaryText;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonE, ButtonState.Released);
            }
        }

        [RelayCommand]
        void PivotDownPressed()
        {
            PivotDownLabelColor = MauiEColors.DarkerGray;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonF, ButtonState.Pressed);
            }
        }

        [RelayCommand]
        void PivotDownReleased()
        {
            PivotDownLabelColor = MauiEColors.PrimaryText;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonF, ButtonState.Released);
            }
        }

        /// <summary>
        /// The spout Z direction uses the pointer X axis instead of a button. With a duty cycle of
        /// 40, ZCCW sends (40, 0), ZCW sends (-40, 0), and either release sends (0, 0).
        /// </summary>
        [RelayCommand]
        void ZCCWPressed()
        {
            ZCCWLabelColor = MauiEColors.DarkerGray;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickPointer(_spoutzHomeDutyCycle, 0);
            }
        }

        [RelayCommand]
        void ZCCWReleased()
        {
            ZCCWLabelColor = MauiEColors.PrimaryText;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickPointer(0, 0);
            }
        }

        [RelayCommand]
        void ZCWPressed()
        {
            ZCWLabelColor = MauiEColors.DarkerGray;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickPointer((sbyte)-_spoutzHomeDutyCycle, 0);
            }
        }

        [RelayCommand]
        void ZCWReleased()
        {
            ZCWLabelColor = MauiEColors.PrimaryText;
            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickPointer(0, 0);
            }
        }

        /// <summary>
        /// All eight labels share one state: PrimaryText when IsEnabled, otherwise DarkerGray. This
        /// is the same gray a held button shows.
        /// </summary>
        void UpdateLabelColors()
        {
            if (IsEnabled)
            {
                AugerUnfoldLabelColor = MauiEColors.PrimaryText;
                AugerFoldLabelColor = MauiEColors.PrimaryText;
                GateOpenLabelColor = MauiEColors.PrimaryText;
                GateCloseLabelColor = MauiEColors.PrimaryText;
                PivotUpLabelColor = MauiEColors.PrimaryText;
                PivotDownLabelColor = MauiEColors.PrimaryText;
                ZCCWLabelColor = MauiEColors.PrimaryText;
                ZCWLabelColor = MauiEColors.PrimaryText;
            }
            else
            {
                AugerUnfoldLabelColor = MauiEColors.DarkerGray;
                AugerFoldLabelColor = MauiEColors.DarkerGray;
                GateOpenLabelColor = MauiEColors.DarkerGray;
                GateCloseLabelColor = MauiEColors.DarkerGray;
                PivotUpLabelColor = MauiEColors.DarkerGray;
                PivotDownLabelColor = MauiEColors.DarkerGray;
                ZCCWLabelColor = MauiEColors.DarkerGray;
                ZCWLabelColor = MauiEColors.DarkerGray;
            }
        }

        /// <summary>
        /// Full repaint from the current joystick status, used by UpdateIsEnabled. The joystick
        /// property handler repaints one button at a time instead.
        /// </summary>
        void UpdateButtonColors()
        {
            AugerUnfoldColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonAState);
            AugerFoldColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonBState);
            GateOpenColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonCState);
            GateCloseColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonDState);
            PivotUpColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonEState);
            PivotDownColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonFState);
            ZCCWColor = GetColorFromThumbstick(JoystickStatusesParameter.XAxis, SpoutDirection.Min);
            ZCWColor = GetColorFromThumbstick(JoystickStatusesParameter.XAxis, SpoutDirection.Max);
        }

        void UpdateMaxDutyCycleSetting()
        {
            // The cast to sbyte keeps the low byte of the duty-cycle value.
            _spoutzHomeDutyCycle = (sbyte)MachineSensorReadings.SpoutZ.HomeOutputDutyCycle;
        }

        /// <summary>
        /// Navigates back only when the dialog was confirmed, and marshals the navigation to the
        /// main thread because dialog callbacks supply this.
        /// </summary>
        protected void NextAction(bool confirmed)
        {
            if (confirmed)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    NavigateBackAsync(null);
                });
            }
        }

        /// <summary>
        /// The joystick parameter is reset only while IsEnabled, but the button colors return to
        /// idle in either case.
        /// </summary>
        void ResetJoystick()
        {
            if (IsEnabled)
            {
                _joystickControlParameter.ResetJoystick();
            }
            ResetButtonColors();
        }

        void ResetButtonColors()
        {
            AugerUnfoldColor = AugerFoldColor = GateOpenColor = GateCloseColor = PivotUpColor = PivotDownColor = ZCCWColor = ZCWColor = _idleColor;
        }

        /// <summary>
        /// Shows the loading dialog, scales all three angles to tenths and sends them. For example,
        /// min 10.04, max 85.06 and stored 30.0 become 100, 851 and 300. On timeout, the desired
        /// angles are reloaded from Sensor.
        /// </summary>
        async Task SendAngleCalibrationPressed()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.ShowLoading("Setting Calibration...");
            });

            // The angles are captured here, so edits made while waiting for the result do not
            // affect the request.
            var calibrateRequestData = new AngleCalibrationData
            {
                Sensor = Sensor.SensorType,
                MaxAngle = Convert.ToUInt16(Math.Round(DesiredMaxAngle * TenthsScale)),
                MinAngle = Convert.ToUInt16(Math.Round(DesiredMinAngle * TenthsScale)),
                StoredAngle = Convert.ToUInt16(Math.Round(DesiredStoredAngle * TenthsScale))
            };

            await _requestSender.SendRequestWithTimeout(
                () =>
                {
                    SendCalibrationRequest(calibrateRequestData);
                },
                () => SetCalibrationAnglesFromSource(),
                $"{Sensor.SensorType} Calibration Request Timed Out!",
                SendDelayMs, ResponseTimeoutMs);
        }

        /// <summary>
        /// Logs the already scaled values that will be sent, before handing them to the machine
        /// control parameter.
        /// </summary>
        void SendCalibrationRequest(AngleCalibrationData calibrationData)
        {
            _logger.Info($"Sending Calibration to controller: Sensor:{calibrationData.Sensor}, Min:{calibrationData.MinAngle}, Max:{calibrationData.MaxAngle}, Stored:{calibrationData.StoredAngle}");
            _machineControlParameter.SendAngleCalibration(calibrationData);
        }

        void SendReverseRequest(SensorReverseData reverseData)
        {
            _logger.Info($"Sending Reverse Setting to controller: Sensor:{reverseData.Sensor} Reverse:{reverseData.SensorReversed}");
            _machineControlParameter.SendReverseSetting(reverseData);
        }

        /// <summary>
        /// Hook for ResetHardstopsCommand; the base class does nothing here, and subclasses
        /// override it.
        /// </summary>
        protected virtual void ResetHardstopsPressed()
        {
            //Default for Page that don't need to do anything here
        }

        /// <summary>
        /// Only ErrorStatus affects command availability, so other sensor property changes, such as
        /// angle updates, are ignored.
        /// </summary>
        private void Sensor_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Sensor.ErrorStatus))
            {
                CheckCommandsCanExecute();
            }
        }

        /// <summary>
        /// Re-evaluates commands on every change. On disconnect, it cancels any pending request
        /// timeout, hides the loading dialog and leaves the page once the alert is dismissed. On
        /// reconnect, it reloads the desired angles and reverse flag from Sensor.
        /// </summary>
        void ConnectionStatusChanged(object? sender, bool connected)
        {
            _logger.Debug("Controller Connection Changed!");
            CheckCommandsCanExecute();
            if (!connected)
            {
                _requestSender.CancelCurrentTimeout();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _userDialogs.HideLoading();
                    _userDialogs.Alert(
                        new AlertConfig
                        {
                            Title = "Controller Disconnected!",
                            Message = "Calibration could not be completed. Please reconnect and try again.",
                            OnAction = () =>
                            {
                                NavigateBackAsync(null);
                            }

                        });
                });
            }
            else
            {
                SetCalibrationAnglesFromSource();
                SetReverseFromSource();
            }
        }

        void SetReverseFromSource()
        {
            DesiredReverseSetting = Sensor.Reversed;
        }

        /// <summary>
        /// Virtual so that a sensor page can seed its targets differently. It is reused on
        /// appearing, on reconnect and on calibration timeout.
        /// </summary>
        protected virtual void SetCalibrationAnglesFromSource()
        {
            DesiredMinAngle = Sensor.MinAngle;
            DesiredMaxAngle = Sensor.MaxAngle;
            DesiredStoredAngle = Sensor.StoredAngle;
        }

        /// <summary>
        /// Raises PropertyChanged for the derived properties and CanExecuteChanged for five
        /// commands on the main thread, where bound controls observe them.
        /// ReverseAngleSensorCommand is not among those notified.
        /// </summary>
        void CheckCommandsCanExecute()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _logger.Debug("Check Commands Can Execute");
                OnPropertyChanged(nameof(EnableSet));
                OnPropertyChanged(nameof(ActionLabel));
                OnPropertyChanged(nameof(CalibrateActionColor));
                SetMaxCommand.NotifyCanExecuteChanged();
                SetMinCommand.NotifyCanExecuteChanged();
                SetStoredCommand.NotifyCanExecuteChanged();
                SendAngleCalibrationCommand.NotifyCanExecuteChanged();
                ResetHardstopsCommand.NotifyCanExecuteChanged();
            });
        }

        /// <summary>
        /// Cancels the pending timeout first, then builds both dialogs on the main thread. Success
        /// shows a confirm whose Next marks the sensor calibrated before NextAction navigates back.
        /// Every other code shows an alert. Error and unknown codes include the numeric value
        /// through the short cast.
        /// </summary>
        void AngleCalibrateResultReceived(object? sender, AngleCalibrateResultCode result)
        {
            _logger.Info($"Angle Calibration Result Received: {result}");
            _requestSender.CancelCurrentTimeout();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var alertConfig = new AlertConfig();
                var confirmConfig = new ConfirmConfig
                {
                    Title = "Success!",
                    Message = $"The {Sensor.SensorType} sensor has been calibrated successfully.",
                    OkText = "Next",
                    OnAction = (confirmed) =>
                    {
                        Sensor.Calibrated = true;
                        NextAction(confirmed);
                    }
                };

                // Only Success leaves alertConfig empty. In that case the confirm dialog is shown
                // instead, so the empty alert is never displayed.
                switch (result)
                {
                    case AngleCalibrateResultCode.Success:
                        break;
                    case AngleCalibrateResultCode.InvalidStoredAngle:
                        alertConfig.Title = $"Invalid {Sensor.StoredLabel} Value";
                        alertConfig.Message = $"The {Sensor.SensorType}-{Sensor.StoredLabel} value must be within the ({Sensor.MinLabel}/{Sensor.MaxLabel}) value range.";
                        break;
                    case AngleCalibrateResultCode.InvalidMinMax:
                        alertConfig.Title = $"Invalid ({Sensor.MinLabel}/{Sensor.MaxLabel}) Values";
                        alertConfig.Message = $"Ensure the {Sensor.MinLabel} value is less than the {Sensor.MaxLabel} value.";
                        break;
                    case AngleCalibrateResultCode.InvalidMinMaxDifference:
                        alertConfig.Title = $"Invalid ({Sensor.MinLabel}/{Sensor.MaxLabel}) Values";
                        alertConfig.Message = $"The ({Sensor.MinLabel}/{Sensor.MaxLabel}) value range is too small!\n\nIncrease the range and try again.";
                        break;
                    case AngleCalibrateResultCode.Error:
                    default:
                        alertConfig.Title = "Calibration Failed";
                        alertConfig.Message = $"There was an error during calibration.\n\n -- Code :({(short)result})";
                        break;
                }
                _userDialogs.HideLoading();
                if (result == AngleCalibrateResultCode.Success)
                {
                    _userDialogs.Confirm(confirmConfig);
                }
                else
                {
                    _userDialogs.Alert(alertConfig);
                }
            });
        }

        /// <summary>
        /// Cancels the timeout and hides the loading dialog. An OK result shows nothing, and the
        /// new setting is read back from Sensor.Reversed the next time SetReverseFromSource runs.
        /// Any other result shows an alert with its numeric code.
        /// </summary>
        void ReverseSensorResultReceived(object? sender, ParameterResult result)
        {
            _logger.Info($"Reverse {Sensor.SensorType} Sensor Result: {result}");
            _requestSender.CancelCurrentTimeout();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.HideLoading();
                if (result != ParameterResult.OK)
                {
                    _userDialogs.Alert($"There was a problem reversing the {Sensor.SensorType} sensor.\n\n -- Code:({(short)result})", $"Reverse {Sensor.SensorType} Sensor Failed");
                }
            });
        }

        /// <summary>
        /// Pressed and DoublePress both count as active and Error shows red. Released and every
        /// other state show idle gray.
        /// </summary>
        Color GetColorFromButtonState(ButtonState buttonState)
        {
            return buttonState switch
            {
                ButtonState.Pressed or
                ButtonState.DoublePress => _activeColor,
                ButtonState.Error => _errorColor,
                _ => _idleColor
            };
        }

        /// <summary>
        /// Min means counter-clockwise and needs a positive X above the tolerance. Max means
        /// clockwise and needs a negative X below it. Any other direction stays idle.
        /// </summary>
        Color GetColorFromThumbstick(double xAxis, SpoutDirection zSpout)
        {
            return zSpout switch
            {
                SpoutDirection.Min => (xAxis > ThumbStickTolerance) ? _activeColor : _idleColor,
                SpoutDirection.Max => (xAxis < -ThumbStickTolerance) ? _activeColor : _idleColor,
                _ => _idleColor
            };
        }

        /// <summary>
        /// Events from a sender that is not an IJoystickStatusesParameter are ignored. Each
        /// button-state change repaints only its own button, while an XAxis change repaints both
        /// spout Z buttons. Error and connection changes recompute IsEnabled, which repaints
        /// everything.
        /// </summary>
        void _JoystickStatusesParameter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is not IJoystickStatusesParameter buttonStatus)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case nameof(buttonStatus.JoystickError):
                case nameof(buttonStatus.AppJoystickConnected):
                    UpdateIsEnabled();
                    break;
                case nameof(buttonStatus.ButtonAState):
                    AugerUnfoldColor = GetColorFromButtonState(buttonStatus.ButtonAState);
                    break;
                case nameof(buttonStatus.ButtonBState):
                    AugerFoldColor = GetColorFromButtonState(buttonStatus.ButtonBState);
                    break;
                case nameof(buttonStatus.ButtonCState):
                    GateOpenColor = GetColorFromButtonState(buttonStatus.ButtonCState);
                    break;
                case nameof(buttonStatus.ButtonDState):
                    GateCloseColor = GetColorFromButtonState(buttonStatus.ButtonDState);
                    break;
                case nameof(buttonStatus.ButtonEState):
                    PivotUpColor = GetColorFromButtonState(buttonStatus.ButtonEState);
                    break;
                case nameof(buttonStatus.ButtonFState):
                    PivotDownColor = GetColorFromButtonState(buttonStatus.ButtonFState);
                    break;
                case nameof(buttonStatus.XAxis):
                    ZCCWColor = GetColorFromThumbstick(JoystickStatusesParameter.XAxis, SpoutDirection.Min);
                    ZCWColor = GetColorFromThumbstick(JoystickStatusesParameter.XAxis, SpoutDirection.Max);
                    break;
            }
        }

        /// <summary>
        /// Requires master mode, JoystickError and AppJoystickConnected all to be true. It then
        /// repaints button fills and label colors so that both match the new IsEnabled.
        /// </summary>
        void UpdateIsEnabled()
        {
            IsEnabled = OperationModeManager.IsConnectedAsMaster &&
                        JoystickStatusesParameter.JoystickError &&
                        JoystickStatusesParameter.AppJoystickConnected;
            UpdateButtonColors();
            UpdateLabelColors();
        }
    }
}
