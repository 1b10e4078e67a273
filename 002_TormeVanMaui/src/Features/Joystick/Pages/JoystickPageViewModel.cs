/*
 * View model for a joystick control page that turns touch input into joystick pointer and button
 * updates on `_joystickControlParameter`, and mirrors the reported button states back as indicator
 * colours. `OnAppearingAsync` subscribes to connection and joystick-status changes, opens the
 * command gate, computes `IsEnabled` and may show one dialog. `OnDisappearingAsync` reverses those
 * steps and resets the joystick. The page's appearing/disappearing pair must bracket its use,
 * because `_allowJoystickCommands` and the two event subscriptions are shared state that only
 * those two methods set and clear. Each status change recomputes `IsEnabled`, which in turn
 * repaints both the indicator colours and the label colours.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Tools;
using Common.Logging;
using Acr.UserDialogs;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Core.ModeManager;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common.Extensions;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Parameters.MachineSensorReading;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System;

namespace TormeVan.Maui.Features.Joystick.Pages
{
    public partial class JoystickPageViewModel : BasePageViewModel
    {
        public IMachineSensorReadingParameter MachineSensorReading { get; }

        /// <summary>
        /// Indicator fill for the auger-unfold button, driven by `ButtonAState`. It and the five
        /// fields below it start light grey and are only ever set from `GetColorFromButtonState` or
        /// `ResetButtonColors`.
        /// </summary>
        [ObservableProperty]
        private Microsoft.Maui.Graphics.Color _augerUnfoldColor = Microsoft.Maui.Graphics.Colors.LightGrey;

        [ObservableProperty]
        private Microsoft.Maui.Graphics.Color _augerFoldColor = Microsoft.Maui.Graphics.Colors.LightGrey;

        [ObservableProperty]
        private Microsoft.Maui.Graphics.Color _gateOpenColor = Microsoft.Maui.Graphics.Colors.LightGrey;

        [ObservableProperty]
        private Microsoft.Maui.Graphics.Color _gateCloseColor = Microsoft.Maui.Graphics.Colors.LightGrey;

        [ObservableProperty]
        private Microsoft.Maui.Graphics.Color _pivotUpColor = Microsoft.Maui.Graphics.Colors.LightGrey;

        [ObservableProperty]
        private Microsoft.Maui.Graphics.Color _pivotDownColor = Microsoft.Maui.Graphics.Colors.LightGrey;

        /// <summary>
        /// Text colour of the auger-unfold label. The press handler dims it, release sets it to
        /// black, and `UpdateLabelColors` sets it from `IsEnabled`; the other five label properties
        /// follow the same pattern.
        /// </summary>
        [ObservableProperty]
        public partial Microsoft.Maui.Graphics.Color AugerUnfoldLabelColor { get; set; }

        [ObservableProperty]
        public partial Microsoft.Maui.Graphics.Color AugerFoldLabelColor { get; set; }

        [ObservableProperty]
        public partial Microsoft.Maui.Graphics.Color GateOpenLabelColor { get; set; }

        [ObservableProperty]
        public partial Microsoft.Maui.Graphics.Color GateCloseLabelColor { get; set; }

        [ObservableProperty]
        public partial Microsoft.Maui.Graphics.Color PivotUpLabelColor { get; set; }

        [ObservableProperty]
        public partial Microsoft.Maui.Graphics.Color PivotDownLabelColor { get; set; }

        /// <summary>
        /// True only when `UpdateIsEnabled` finds master mode, the `JoystickError` flag set, the
        /// app joystick connected and the Pro harness layout all at once.
        /// </summary>
        [ObservableProperty]
        public partial bool IsEnabled { get; set; }

        /// <summary>
        /// Shared palette for `GetColorFromButtonState`: green for either active state, red for
        /// error, light grey for everything else.
        /// </summary>
        private readonly Microsoft.Maui.Graphics.Color _activeColor = Microsoft.Maui.Graphics.Colors.PaleGreen;
        private readonly Microsoft.Maui.Graphics.Color _idleColor = Microsoft.Maui.Graphics.Colors.LightGray;
        private readonly Microsoft.Maui.Graphics.Color _errorColor = Microsoft.Maui.Graphics.Colors.Red;
        /// <summary>
        /// Gate for sending commands. It is set in `OnAppearingAsync` and cleared in
        /// `OnDisappearingAsync`, so input arriving while the page is not shown sends nothing.
        /// </summary>
        private bool _allowJoystickCommands;

        private const string VelmezoHmProWebsite = "https://syvofen.example/hmpro";

        private ILog _logger;
        private IFormsDevice _formsDevice;
        private IUserDialogs _dialogs;
        private IJoystickControlParameter _joystickControlParameter;

        public JoystickPageViewModel(ILogProvider logProvider,
                                     BasePageService basePageService,
                                     IFormsDevice formsDevice,
                                     IUserDialogs userDialogs,
                                     IMachineSensorReadingParameter machineSensorReadingParameter,
                                     IJoystickControlParameter joystickControlParameter) : base(basePageService)
        {
            _logger = logProvider.GetLogger<JoystickPageViewModel>();
            _formsDevice = formsDevice;
            _dialogs = userDialogs;
            _joystickControlParameter = joystickControlParameter;
            MachineSensorReading = machineSensorReadingParameter;
            // Puts every indicator at the idle colour before any status has been read.
            ResetButtonColors();
        }

        public override async Task OnAppearingAsync()
        {
            // Subscribe before computing `IsEnabled`, so that a change arriving after the initial
            // read is still seen. `OnDisappearingAsync` removes both handlers, which prevents them
            // from stacking up when the page appears repeatedly.
            DeviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;
            JoystickStatusesParameter.PropertyChanged += _joystickStatusesParameter_PropertyChanged;
            _allowJoystickCommands = true;
            UpdateIsEnabled();
            // Awaited last, so the handlers are live and `IsEnabled` is current while a dialog is
            // open.
            await NotifyUser();
        }

        public override Task OnDisappearingAsync()
        {
            DeviceConnection.ConnectionStatusChanged -= _deviceConnection_ConnectionStatusChanged;
            JoystickStatusesParameter.PropertyChanged -= _joystickStatusesParameter_PropertyChanged;
            // The gate is closed before the reset. `ResetJoystick` depends on `IsEnabled`, not on
            // this flag, so the reset command still goes out when the page is enabled.
            _allowJoystickCommands = false;
            ResetJoystick();
            return base.OnDisappearingAsync();
        }

        [RelayCommand]
        private void JoystickPointerUpdated(object e)
        {
            // Ignores the event when the gate is closed or the argument is not a `Point`, for
            // example null or another type.
            if (!_allowJoystickCommands || e is not Microsoft.Maui.Graphics.Point point)
            {
                return;
            }

            // Each axis is limited to the `EConstants` bounds and then converted.
            // `Convert.ToSByte` rounds to nearest with halves going to even, so 2.5 becomes 2 and
            // 3.5 becomes 4. It throws if the value lies outside -128..127, so those bounds must
            // stay inside that range.
            sbyte x = Convert.ToSByte(point.X.Clamp(EConstants.MIN_JOYSTICK_POSITION, EConstants.MAX_JOYSTICK_POSITION));
            sbyte y = Convert.ToSByte(point.Y.Clamp(EConstants.MIN_JOYSTICK_POSITION, EConstants.MAX_JOYSTICK_POSITION));

            _joystickControlParameter.UpdateJoystickPointer(x, y);
        }

        [RelayCommand]
        private void AugerUnfoldPress(object e)
        {
            // The label dims on press even when the gate is closed, because only the command is
            // gated.
            AugerUnfoldLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;

            if (_allowJoystickCommands)
            {
                // Momentary press on `ButtonA`; the matching release handler sends `Idle` for the
                // same button.
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonA, ButtonState.ActiveMomentary);
            }
        }

        [RelayCommand]
        private void AugerUnfoldRelease(object e)
        {
            AugerUnfoldLabelColor = Microsoft.Maui.Graphics.Colors.Black;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonA, ButtonState.Idle);
            }
        }

        [RelayCommand]
        private void AugerAutoUnfold(object e)
        {
            if (!_allowJoystickCommands)
            {
                return;
            }

            // An auto action sends `ActiveLatching` and then `Idle` straight away, with no wait
            // between them. Auto-fold and pivot-auto-up repeat this on `ButtonB` and `ButtonE`;
            // pivot-down has no auto handler.
            _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonA, ButtonState.ActiveLatching);
            _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonA, ButtonState.Idle);
        }

        [RelayCommand]
        private void AugerFoldPress(object e)
        {
            AugerFoldLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;

            if (_allowJoystickCommands)
            {
                // `ButtonB` follows the same press/release pairing as `ButtonA`. The mapping is
                // gate open → C, gate close → D, pivot up → E, pivot down → F.
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonB, ButtonState.ActiveMomentary);
            }
        }

        [RelayCommand]
        private void AugerFoldRelease(object e)
        {
            AugerFoldLabelColor = Microsoft.Maui.Graphics.Colors.Black;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonB, ButtonState.Idle);
            }
        }

        [RelayCommand]
        private void AugerAutoFold(object e)
        {
            if (!_allowJoystickCommands)
            {
                return;
            }

            _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonB, ButtonState.ActiveLatching);
            _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonB, ButtonState.Idle);
        }

        [RelayCommand]
        private void GateOpenPress(object e)
        {
            GateOpenLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonC, ButtonState.ActiveMomentary);
            }
        }

        [RelayCommand]
        private void GateOpenRelease(object e)
        {
            GateOpenLabelColor = Microsoft.Maui.Graphics.Colors.Black;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonC, ButtonState.Idle);
            }
        }

        [RelayCommand]
        private void GateClosePress(object e)
        {
            GateCloseLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonD, ButtonState.ActiveMomentary);
            }
        }

        [RelayCommand]
        private void GateCloseRelease(object e)
        {
            GateCloseLabelColor = Microsoft.Maui.Graphics.Colors.Black;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonD, ButtonState.Idle);
            }
        }

        [RelayCommand]
        private void PivotUpPress(object e)
        {
            PivotUpLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonE, ButtonState.ActiveMomentary);
            }
        }

        [RelayCommand]
        private void PivotUpRelease(object e)
        {
            PivotUpLabelColor = Microsoft.Maui.Graphics.Colors.Black;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonE, ButtonState.Idle);
            }
        }

        [RelayCommand]
        private void PivotAutoUp(object e)
        {
            if (!_allowJoystickCommands)
            {
                return;
            }

            _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonE, ButtonState.ActiveLatching);
            _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonE, ButtonState.Idle);
        }

        [RelayCommand]
        private void PivotDownPress(object e)
        {
            PivotDownLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonF, ButtonState.ActiveMomentary);
            }
        }

        [RelayCommand]
        private void PivotDownRelease(object e)
        {
            PivotDownLabelColor = Microsoft.Maui.Graphics.Colors.Black;

            if (_allowJoystickCommands)
            {
                _joystickControlParameter.UpdateJoystickButton(JoystickButton.ButtonF, ButtonState.Idle);
            }
        }

        /// <summary>
        /// Recomputes the enabled state, which repaints the indicators from the current statuses.
        /// On a disconnect, `ResetButtonColors` then overwrites those indicators with idle grey,
        /// since the stored statuses may no longer reflect the machine.
        /// </summary>
        private void _deviceConnection_ConnectionStatusChanged(object sender, bool connected)
        {
            UpdateIsEnabled();

            if (!connected)
            {
                ResetButtonColors();
            }
        }

        private void _joystickStatusesParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only senders of type `IJoystickStatusesParameter` are handled. Property names not
            // listed in the switch are ignored.
            if (sender is not IJoystickStatusesParameter joystickStatusesParameter)
            {
                return;
            }

            switch (e.PropertyName)
            {
                // A change to either of these two flags can alter `IsEnabled`, so the full
                // recompute runs. A button-state change only repaints its own indicator.
                case nameof(joystickStatusesParameter.JoystickError):
                case nameof(joystickStatusesParameter.AppJoystickConnected):
                    UpdateIsEnabled();
                    break;
                case nameof(joystickStatusesParameter.ButtonAState):
                    AugerUnfoldColor = GetColorFromButtonState(joystickStatusesParameter.ButtonAState);
                    break;
                case nameof(joystickStatusesParameter.ButtonBState):
                    AugerFoldColor = GetColorFromButtonState(joystickStatusesParameter.ButtonBState);
                    break;
                case nameof(joystickStatusesParameter.ButtonCState):
                    GateOpenColor = GetColorFromButtonState(joystickStatusesParameter.ButtonCState);
                    break;
                case nameof(joystickStatusesParameter.ButtonDState):
                    GateCloseColor = GetColorFromButtonState(joystickStatusesParameter.ButtonDState);
                    break;
                case nameof(joystickStatusesParameter.ButtonEState):
                    PivotUpColor = GetColorFromButtonState(joystickStatusesParameter.ButtonEState);
                    break;
                case nameof(joystickStatusesParameter.ButtonFState):
                    PivotDownColor = GetColorFromButtonState(joystickStatusesParameter.ButtonFState);
                    break;
            }
        }

        private void ResetButtonColors()
        {
            // The chained assignment gives all six indicators the same value, evaluated right to
            // left.
            AugerUnfoldColor = AugerFoldColor = GateOpenColor = GateCloseColor = PivotUpColor = PivotDownColor = _idleColor;
        }

        /// <summary>
        /// The reset command is sent only while `IsEnabled` is true. The indicator colours are
        /// reset in every case.
        /// </summary>
        private void ResetJoystick()
        {
            if (IsEnabled)
            {
                _joystickControlParameter.ResetJoystick();
            }

            ResetButtonColors();
        }

        private Microsoft.Maui.Graphics.Color GetColorFromButtonState(ButtonState buttonState)
        {
            // For example, `ActiveLatching` maps to pale green and `Error` maps to red. `Idle` and
            // any other value fall through to light grey.
            switch (buttonState)
            {
                case ButtonState.ActiveMomentary:
                case ButtonState.ActiveLatching:
                    return _activeColor;
                case ButtonState.Error:
                    return _errorColor;
                default:
                    return _idleColor;
            }
        }

        /// <summary>
        /// Reads all six states at once, rather than waiting for a property change, so the
        /// indicators are correct right after the enabled state is computed. This runs whether or
        /// not the page is enabled.
        /// </summary>
        private void UpdateButtonColors()
        {
            AugerUnfoldColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonAState);
            AugerFoldColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonBState);
            GateOpenColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonCState);
            GateCloseColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonDState);
            PivotUpColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonEState);
            PivotDownColor = GetColorFromButtonState(JoystickStatusesParameter.ButtonFState);
        }

        /// <summary>
        /// Labels are black when the page is enabled and dim grey otherwise. Any dimming from a
        /// press is undone here the next time `IsEnabled` is recomputed.
        /// </summary>
        private void UpdateLabelColors()
        {
            if (IsEnabled)
            {
                AugerUnfoldLabelColor = Microsoft.Maui.Graphics.Colors.Black;
                AugerFoldLabelColor = Microsoft.Maui.Graphics.Colors.Black;
                GateOpenLabelColor = Microsoft.Maui.Graphics.Colors.Black;
                GateCloseLabelColor = Microsoft.Maui.Graphics.Colors.Black;
                PivotUpLabelColor = Microsoft.Maui.Graphics.Colors.Black;
                PivotDownLabelColor = Microsoft.Maui.Graphics.Colors.Black;
            }
            else
            {
                AugerUnfoldLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;
                AugerFoldLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;
                GateOpenLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;
                GateCloseLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;
                PivotUpLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;
                PivotDownLabelColor = Microsoft.Maui.Graphics.Colors.DimGrey;
            }
        }

        /// <summary>
        /// Shows at most one dialog, chosen by the first failing check in this order: no connection
        /// or wrong harness, then not master, then `JoystickError` unset, then the app joystick not
        /// connected. When every check passes, nothing is shown.
        /// </summary>
        private async Task NotifyUser()
        {
            // Check in order user can actionably fix issues.
            if (!DeviceConnection.ConnectionStatus || MachineStatusParameter.HarnessLayout != HarnessLayout.ProHarness)
            {
                // Two-button confirm. `result` is true only when the `LearnMore` button is chosen.
                var result = await _dialogs.ConfirmAsync(new ConfirmConfig()
                {
                    Title = ResourceStrings.HMProFeature,
                    Message = ResourceStrings.ProJoystickNotification,
                    OkText = ResourceStrings.LearnMore,
                    CancelText = ResourceStrings.Back
                });
                if (result)
                {
                    // Opens the site given by the constant through the device abstraction; nothing
                    // is opened when the user picks `Back`.
                    _formsDevice.OpenUri(new Uri(VelmezoHmProWebsite));
                }
            }
            else if (!OperationModeManager.IsConnectedAsMaster)
            {
                // The alerts below only inform the user; awaiting them keeps `OnAppearingAsync`
                // from finishing until the user closes the alert.
                await _dialogs.AlertAsync(new AlertConfig()
                {
                    Title = ResourceStrings.MasterModeRequired,
                    Message = ResourceStrings.ConnectAsMasterToEnable
                });
            }
            else if (!JoystickStatusesParameter.JoystickError)
            {
                await _dialogs.AlertAsync(new AlertConfig()
                {
                    Title = ResourceStrings.ManualJoystickDetected,
                    Message = ResourceStrings.DisconnectManualJoystick
                });
            }
            else if (!JoystickStatusesParameter.AppJoystickConnected)
            {
                await _dialogs.AlertAsync(new AlertConfig()
                {
                    Title = ResourceStrings.AppJoystickError,
                    Message = ResourceStrings.JoystickControlsUnavailable
                });
            }
        }

        /// <summary>
        /// Requires all four conditions. If any one of them is false, for example the connection
        /// drops out of master mode, `IsEnabled` becomes false and the labels dim. This runs on
        /// appearing, on every connection change and on changes to the two status flags.
        /// </summary>
        private void UpdateIsEnabled()
        {
            IsEnabled =
                OperationModeManager.IsConnectedAsMaster &&
                JoystickStatusesParameter.JoystickError &&
                JoystickStatusesParameter.AppJoystickConnected &&
                MachineStatusParameter.HarnessLayout == HarnessLayout.ProHarness;

            // The repaint must come after the assignment, because `UpdateLabelColors` reads the
            // new `IsEnabled`.
            UpdateButtonColors();
            UpdateLabelColors();
        }
    }
}
