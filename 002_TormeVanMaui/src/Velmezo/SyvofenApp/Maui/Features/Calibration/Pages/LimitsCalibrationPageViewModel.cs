/*
 * Backs the limits calibration page, which edits the gate max-open, pivot min-stop and pivot home
 * limits. On each appearance the three editable values are loaded from the sensor-reading
 * parameter, and the generated commands send them through the machine-control parameter. Change
 * handlers keep each value a whole number.
 */
using Common.Logging;
using Common.Tools;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineSensorReading;

namespace Velmezo.SyvofenApp.Maui.Features.Calibration.Pages
{
    public partial class LimitsCalibrationPageViewModel : BasePageViewModel
    {
        private ILog _logger;

        #region Steps

        /// <summary>
        /// Exposes the fixed step of 5 for binding. It plays no part in the rounding below.
        /// </summary>
        public double BigStep { get => StepAmount; }
        const double StepAmount = 5;

        #endregion

        #region Machine Controls

        readonly IMachineControlParameter _machineControlParameter;

        #endregion

        #region Machine Sensors

        public int PivotPosition => ((int)MachineSensorReadingParameter.Pivot.Position);
        public int GatePosition => ((int)MachineSensorReadingParameter.Gate.Position);

        /// <summary>
        /// Also gives the page live gate and pivot readings through the two position properties
        /// above, which cast them to int.
        /// </summary>
        public IMachineSensorReadingParameter MachineSensorReadingParameter { get; }

        #endregion

        [ObservableProperty]
        private double _maxGateOpen;
        [ObservableProperty]
        private double _pivotMinStop;
        [ObservableProperty]
        private double _pivotHome;

        public LimitsCalibrationPageViewModel(
            ILogProvider logProvider,
            IMachineControlParameter machineControlParameter,
            IMachineSensorReadingParameter machineSensorReadingParameter,
            BasePageService basePageService) : base(basePageService)
        {
            _logger = logProvider.GetLogger<LimitsCalibrationPageViewModel>();

            _machineControlParameter = machineControlParameter;

            MachineSensorReadingParameter = machineSensorReadingParameter;
        }

        public override Task OnAppearingAsync()
        {
            // These values are reloaded on every appearance, so edits that were never sent are
            // replaced by the stored limits. Each assignment also runs its rounding handler.
            MaxGateOpen = MachineSensorReadingParameter.Gate.MaxOpen;
            PivotMinStop = MachineSensorReadingParameter.Pivot.MinStop;
            PivotHome = MachineSensorReadingParameter.Pivot.Home;

            return base.OnAppearingAsync();
        }

        [RelayCommand]
        private void SetMaxGateOpen()
        {
            // Sends the value as it stands, already rounded by the handler below. There is no
            // range check here.
            _machineControlParameter.SendAugerGateMaxOpen(MaxGateOpen);
        }

        [RelayCommand]
        private void SetPivotMinStop()
        {
            _machineControlParameter.SendAugerPivotMinStop(PivotMinStop);
        }

        [RelayCommand]
        private void SetPivotHome()
        {
            _machineControlParameter.SendAugerPivotHome(PivotHome);
        }

        partial void OnMaxGateOpenChanged(double value)
        {
            // Math.Round rounds midpoints to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
            double roundedValue = Math.Round(value);

            // The assignment runs this handler again. On that second pass the value is already
            // whole, the difference is 0, and the loop stops. For example, 12.6 is set to 13, and
            // the rerun with 13 changes nothing.
            if (Math.Abs(MaxGateOpen - roundedValue) > 0.00001)
            {
                MaxGateOpen = roundedValue;
            }
        }

        partial void OnPivotMinStopChanged(double value)
        {
            // Same rounding and re-entry guard as for the gate value.
            double roundedValue = Math.Round(value);

            if (Math.Abs(PivotMinStop - roundedValue) > 0.00001)
            {
                PivotMinStop = roundedValue;
            }
        }

        partial void OnPivotHomeChanged(double value)
        {
            // Same rounding and re-entry guard as for the gate value.
            double roundedValue = Math.Round(value);

            if (Math.Abs(PivotHome - roundedValue) > 0.00001)
            {
                PivotHome = roundedValue;
            }
        }
    }
}
