/*
 * Lets the user adjust the maximum, minimum and home output duty cycles for the gate, pivot, spout
 * X/Z and fold outputs, and send each one to the machine. OnAppearingAsync loads the editable
 * properties from the sensor reading parameter. Each Set command sends its property's current
 * value through the machine control parameter. The two fold commands check against the fold limits
 * currently reported by the sensor reading parameter, not the edited properties, and show a dialog
 * instead of sending when the check fails.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineSensorReading;

namespace TormeVan.Maui.Features.Calibration.Pages
{
    public partial class OutputsCalibrationPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Editable values bound to the page; the generated properties raise change notifications
        /// so the page shows the values loaded in OnAppearingAsync.
        /// </summary>
        [ObservableProperty]
        double _gateMaxDutyCycle;

        [ObservableProperty]
        double _pivotMaxDutyCycle;

        [ObservableProperty]
        double _xMaxDutyCycle;

        [ObservableProperty]
        double _zMaxDutyCycle;

        [ObservableProperty]
        double _foldMaxDutyCycle;

        [ObservableProperty]
        double _foldMinDutyCycle;

        [ObservableProperty]
        double _spoutZHomeDutyCycle;

        /// <summary>
        /// Step sizes exposed through BigStep and SmallStep.
        /// </summary>
        private const double StepAmount = 5.0;
        private const double SmallStepAmount = 1.0;

        /// <summary>
        /// Fold minimum duty cycles above this value need confirmation in SetFoldMin; a value of
        /// exactly 35 is sent without asking.
        /// </summary>
        private const double DutyCycleWarning = 35.0;

        private global::Common.Logging.ILog _logger;
        private readonly IMachineControlParameter _machineControlParameter;
        private Acr.UserDialogs.IUserDialogs _userDialogs;

        public OutputsCalibrationPageViewModel(
            global::Common.Tools.ILogProvider logProvider,
            Acr.UserDialogs.IUserDialogs dialogs,
            IMachineControlParameter machineControlParameter,
            IMachineSensorReadingParameter machineSensorReadingParameter,
            BasePageService basePageService) : base(basePageService) 
        {
            _userDialogs = dialogs;
            _logger = logProvider.GetLogger<OutputsCalibrationPageViewModel>();
            _machineControlParameter = machineControlParameter;
            MachineSensorReadingParameter = machineSensorReadingParameter;
        }

        public double BigStep { get { return StepAmount; } }
        public double SmallStep { get { return SmallStepAmount; } }

        public IMachineSensorReadingParameter MachineSensorReadingParameter { get; }

        /// <summary>
        /// Reloads every editable value each time the page appears, so any value the user did not
        /// send is replaced by the reported one. X max is read from the SpoutZ reading, alongside Z
        /// max.
        /// </summary>
        public override Task OnAppearingAsync()
        {
            GateMaxDutyCycle = MachineSensorReadingParameter.Gate.MaxOutputDutyCycle;
            PivotMaxDutyCycle = MachineSensorReadingParameter.Pivot.MaxOutputDutyCycle;
            XMaxDutyCycle = MachineSensorReadingParameter.SpoutZ.XMaxOutputDutyCycle;
            ZMaxDutyCycle = MachineSensorReadingParameter.SpoutZ.MaxOutputDutyCycle;
            FoldMaxDutyCycle = MachineSensorReadingParameter.Fold.MaxOutputDutyCycle;
            FoldMinDutyCycle = MachineSensorReadingParameter.Fold.MinOutputDutyCycle;
            SpoutZHomeDutyCycle = MachineSensorReadingParameter.SpoutZ.HomeOutputDutyCycle;

            return base.OnAppearingAsync();
        }

        [RelayCommand]
        private void SetGateMax()
        {
            _machineControlParameter.SendAugerGateMaxDutyCycle(GateMaxDutyCycle);
        }

        [RelayCommand]
        private void SetPivotMax()
        {
            _machineControlParameter.SendAugerPivotMaxDutyCycle(PivotMaxDutyCycle);
        }

        [RelayCommand]
        private void SetXMax()
        {
            _machineControlParameter.SendAugerXMaxDutyCycle(XMaxDutyCycle);
        }

        [RelayCommand]
        private void SetZMax()
        {
            _machineControlParameter.SendAugerZMaxDutyCycle(ZMaxDutyCycle);
        }

        [RelayCommand]
        private void SetFoldMax()
        {
            // The comparison is strict, so a max equal to the reported fold min is rejected: with
            // a reported min of 20, a max of 20 shows the alert and 21 is sent.
            if (FoldMaxDutyCycle > MachineSensorReadingParameter.Fold.MinOutputDutyCycle)
            {
                _machineControlParameter.SendAugerFoldMaxDutyCycle(FoldMaxDutyCycle);
            }
            else
            {
                // The alert is not awaited, so the command finishes while the dialog is still
                // open.
                _userDialogs.AlertAsync(
                    new Acr.UserDialogs.AlertConfig { Title = "Invalid Duty Cycle", Message = "Fold Max Duty Cycle must be larger than Fold Min Duty Cycle" }
                );
            }
        }

        [RelayCommand]
        private async Task SetFoldMin()
        {
            // Rejects any min at or above the reported fold max; the warning check runs only after
            // this passes.
            if (FoldMinDutyCycle >= MachineSensorReadingParameter.Fold.MaxOutputDutyCycle)
            {
                await _userDialogs.AlertAsync(
                    new Acr.UserDialogs.AlertConfig { Title = "Invalid Duty Cycle", Message = "Fold Min Duty Cycle must be smaller than Fold Max Duty Cycle" }
                );
            }
            else if (FoldMinDutyCycle > DutyCycleWarning)
            {
                // A value below the reported max but above 35 needs confirming: with min 40 and
                // reported max 80, this dialog opens.
                var result = await _userDialogs.ConfirmAsync(
                    new Acr.UserDialogs.ConfirmConfig
                    {
                        Title = "Duty Cycle Warning",
                        Message = $"Fold Min Duty Cycle above {DutyCycleWarning}% could cause damage",
                        OkText = "Set Duty Cycle",
                        CancelText = "Cancel"
                    }
                );

                // Cancel sends nothing and leaves FoldMinDutyCycle at the edited value.
                if (result)
                    _machineControlParameter.SendAugerFoldMinDutyCycle(FoldMinDutyCycle);
            }
            else
            {
                // Values at or below 35 that are also below the reported max are sent at once.
                _machineControlParameter.SendAugerFoldMinDutyCycle(FoldMinDutyCycle);
            }
        }

        [RelayCommand]
        private void SetSpoutZHome()
        {
            _machineControlParameter.SendAugerSpoutzHomeDutyCycle(SpoutZHomeDutyCycle);
        }
    }
}
