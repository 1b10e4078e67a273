/*
 * Drives the angle sensor calibration preview screen by deciding whether the user may disable
 * automatic controls or start calibrating, based on the device connection status and the machine's
 * auto-controls-disabled flag. While the page is visible, it listens for connection and machine
 * status changes, and each change re-evaluates command availability and two visibility flags on
 * the main thread. Disabling auto controls asks for confirmation, then sets the machine flag and
 * clears the calibrated flag on the fold, spout Z, pivot and gate sensors. Completing calibration
 * or tapping a sensor row navigates to the matching page.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using TormeVan.Maui.Utils.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.MachineSensorReading.AngleSensors;
using RenviRio.Communication;
using Microsoft.Maui.ApplicationModel;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration
{
    public partial class AngleSensorCalibrationPreviewPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Set only in CheckCommandsCanExecute, and true only when connected with auto controls
        /// still enabled.
        /// </summary>
        [ObservableProperty]
        private bool _showAutoControlDisable = false;

        /// <summary>
        /// Set only in CheckCommandsCanExecute, and true only when connected with auto controls
        /// already disabled.
        /// </summary>
        [ObservableProperty]
        private bool _showCompleteCalibrationToEnableMessage = false;

        private readonly ILog _logger;
        private readonly IUserDialogs _userDialogs;
        private readonly IMachineControlParameter _machineControlParameter;

        private readonly IDeviceConnection _deviceConnection;

        /// <summary>
        /// Gates both CompleteCalibration and RowTapped, so calibration pages open only while
        /// connected and with auto controls off.
        /// </summary>
        private bool BeginCalibrationCanExecute => _deviceConnection.ConnectionStatus && MachineStatusParameter.AutoControlsDisabled;
        /// <summary>
        /// Uses the opposite flag test from BeginCalibrationCanExecute, so while connected exactly
        /// one of the two groups of commands can run.
        /// </summary>
        private bool DisableAutoControlsCanExecute => _deviceConnection.ConnectionStatus && !MachineStatusParameter.AutoControlsDisabled;
        public IMachineSensorReadingParameter MachineSensorReadingParameter { get; }

        public AngleSensorCalibrationPreviewPageViewModel(ILogProvider logProvider,
                                                          IUserDialogs userDialogs,
                                                          IMachineSensorReadingParameter machineSensorReadingParameter,
                                                          IMachineControlParameter machineControlParameter,
                                                          IDeviceConnection deviceConnection,
                                                          BasePageService basePageService) : base(basePageService)
        {
            _logger = logProvider.GetLogger<AngleSensorCalibrationPreviewPageViewModel>();
            _userDialogs = userDialogs;
            _machineControlParameter = machineControlParameter;

            _deviceConnection = deviceConnection;
            MachineSensorReadingParameter = machineSensorReadingParameter;
        }

        public override Task OnAppearingAsync()
        {
            // Each subscription is paired with a removal in OnDisappearingAsync, so handlers are
            // attached only while the page is shown.
            _deviceConnection.ConnectionStatusChanged += _deviceConnection_ConnectionStatusChanged;
            MachineStatusParameter.PropertyChanged += MachineStatusParameter_PropertyChanged;
            // The events fire only on later changes, so the current state is evaluated once here
            // on appearing.
            CheckCommandsCanExecute();

            return base.OnAppearingAsync();
        }

        public override Task OnDisappearingAsync()
        {
            // Detaching here stops status changes from updating this view model while its page is
            // hidden.
            _deviceConnection.ConnectionStatusChanged -= _deviceConnection_ConnectionStatusChanged;
            MachineStatusParameter.PropertyChanged -= MachineStatusParameter_PropertyChanged;

            return base.OnDisappearingAsync();
        }

        [RelayCommand(CanExecute = nameof(BeginCalibrationCanExecute))]
        private async Task CompleteCalibration(object e)
        {
            // Navigation is marshalled onto the main thread and awaited until it completes.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await NavigateAsync(nameof(AngleSensorCalibrationSummaryPage));
            });
        }

        [RelayCommand(CanExecute = nameof(DisableAutoControlsCanExecute))]
        private async Task DisableAutoControls()
        {
            var confirm = await _userDialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = ResourceStrings.DisableAutoControlsDialogToggledTitle,
                Message = ResourceStrings.DisableAutoControlsDialogToggledMessage,
                OkText = "Disable",
            });

            // ConfirmAsync yields true only when the user picks the OK option, so cancelling
            // leaves the machine and the sensors untouched.
            if (confirm)
            {
                _machineControlParameter.SetAutomaticControlDisabled(true);

                // Clearing each sensor's calibrated flag after disabling auto controls means every
                // sensor shows as needing calibration again.
                MachineSensorReadingParameter.Fold.Calibrated = false;
                MachineSensorReadingParameter.SpoutZ.Calibrated = false;
                MachineSensorReadingParameter.Pivot.Calibrated = false;
                MachineSensorReadingParameter.Gate.Calibrated = false;
            }
        }

        [RelayCommand(CanExecute = nameof(BeginCalibrationCanExecute))]
        private async Task RowTapped(BaseAngleSensor sensor)
        {
            // Sensor types other than these four fall through the switch without navigating
            // anywhere.
            switch (sensor.SensorType)
            {
                case TormeVan.Common.Enums.AngleSensor.Fold:

                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await NavigateAsync(nameof(FoldSensorCalibrationPage));
                    });
                    break;

                case TormeVan.Common.Enums.AngleSensor.SpoutZ:

                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await NavigateAsync(nameof(SpoutZSensorCalibrationPage));
                    });
                    break;

                case TormeVan.Common.Enums.AngleSensor.Pivot:

                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await NavigateAsync(nameof(PivotSensorCalibrationPage));
                    });
                    break;

                case TormeVan.Common.Enums.AngleSensor.Gate:

                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await NavigateAsync(nameof(GateSensorCalibrationPage));
                    });
                    break;
            }
        }

        private void MachineStatusParameter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only this property feeds the can-execute conditions, so other machine status changes
            // are ignored.
            if (e.PropertyName is nameof(MachineStatusParameter.AutoControlsDisabled))
            {
                CheckCommandsCanExecute();
            }
        }

        private void CheckCommandsCanExecute()
        {
            // The handlers that call this may run off the UI thread, so the command and property
            // updates are posted to the main thread without waiting.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var isConnected = _deviceConnection.ConnectionStatus;
                var autoControlsEnabled = !MachineStatusParameter.AutoControlsDisabled;

                // Makes bound controls re-query BeginCalibrationCanExecute and
                // DisableAutoControlsCanExecute.
                CompleteCalibrationCommand.NotifyCanExecuteChanged();
                DisableAutoControlsCommand.NotifyCanExecuteChanged();

                // For example, when connected with auto controls enabled, the disable option shows
                // and the message hides; when disconnected, both are false.
                ShowAutoControlDisable = isConnected && autoControlsEnabled;
                ShowCompleteCalibrationToEnableMessage = isConnected && !autoControlsEnabled;
            });
        }

        /// <summary>
        /// The bool argument is ignored because CheckCommandsCanExecute re-reads ConnectionStatus
        /// itself.
        /// </summary>
        private void _deviceConnection_ConnectionStatusChanged(object? sender, bool e)
        {
            CheckCommandsCanExecute();
        }
    }
}
