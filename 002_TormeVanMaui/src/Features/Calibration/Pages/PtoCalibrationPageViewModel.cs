/*
 * Shows the PTO shaft PPR reported by the sensor reading parameter and lets the user enter a new
 * one through a number prompt. A valid entry is sent through the machine control parameter. The
 * displayed value is not set here; it follows the reading parameter, whose PropertyChanged events
 * are handled only while the page is visible.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineSensorReading;

namespace TormeVan.Maui.Features.Calibration.Pages
{
    public partial class PtoCalibrationPageViewModel : BasePageViewModel
    {
        private IUserDialogs _userDialogs;
        private readonly IMachineSensorReadingParameter _machineSensorReadingParameter;
        private readonly IMachineControlParameter _machineControlParameter;

        /// <summary>
        /// Displayed value, seeded in the constructor and refreshed by the PropertyChanged handler.
        /// </summary>
        [ObservableProperty] private int _ptoShaftPpr;
        
        public PtoCalibrationPageViewModel(
            IUserDialogs userDialogs,
            IMachineSensorReadingParameter machineSensorReadingParameter,
            IMachineControlParameter machineControlParameter,
            BasePageService basePageService) : base(basePageService)
        {
            _userDialogs = userDialogs;
            _machineSensorReadingParameter = machineSensorReadingParameter;
            _machineControlParameter = machineControlParameter;
            
            PtoShaftPpr = _machineSensorReadingParameter.PTOShaftPPR;
        }

        public override Task OnAppearingAsync()
        {
            // Subscribing here and unsubscribing in OnDisappearingAsync limits the handler to the
            // time the page is shown.
            _machineSensorReadingParameter.PropertyChanged += MachineSensorReadingParameter_PropertyChanged;
            return base.OnAppearingAsync();
        }

        public override Task OnDisappearingAsync()
        {
            _machineSensorReadingParameter.PropertyChanged -= MachineSensorReadingParameter_PropertyChanged;
            return base.OnDisappearingAsync();
        }
        
        [RelayCommand]
        private async Task SetPtoShaftPpr()
        {
            // The current value is only a placeholder, so an empty entry does not reuse it: it
            // fails to parse and shows the range alert.
            var response = await _userDialogs.PromptAsync(new PromptConfig
            {
                Title = ResourceStrings.EnterNewPTOShaftPPR,
                OkText = ResourceStrings.Save,
                CancelText = ResourceStrings.Cancel,
                IsCancellable = true,
                InputType = InputType.Number,
                Placeholder = $"{PtoShaftPpr}"
            });

            // Cancel returns without any message.
            if (response.Ok)
            {
                var result = int.TryParse(response.Text, out int ptoShaftPpr);
                
                // A parse failure and an out-of-range number both give the same alert, which names
                // the allowed range.
                if (result && ValidatePtoShaftPpr(ptoShaftPpr))
                {
                    _machineControlParameter.SendPTOShaftPPR(ptoShaftPpr);
                }
                else
                {
                    await _userDialogs.AlertAsync(
                        string.Format(ResourceStrings.InvalidPTOShaftPPR,
                            EConstants.MIN_PTO_SHAFT_PPR, EConstants.MAX_PTO_SHAFT_PPR));
                }
            }
        }

        private bool ValidatePtoShaftPpr(int value)
        {
            // Both bounds are inclusive.
            return value >= EConstants.MIN_PTO_SHAFT_PPR &&
                   value <= EConstants.MAX_PTO_SHAFT_PPR; 
        }
        
        
        private void MachineSensorReadingParameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reads from the sender rather than the field, and copies the PPR on any property
            // change, since the event's property name is not checked.
            var machineSensorReadingParameter = (IMachineSensorReadingParameter)sender;
            PtoShaftPpr = machineSensorReadingParameter.PTOShaftPPR;
        }
    }
}
