using TormeVan.Maui.Utils.Mvvm;
using System.Diagnostics;

namespace TormeVan.Maui.Features.Diagnostics.Pages
{
    public partial class ParameterReadingDiagnosticsPage : BasePage
    {
        /// <summary>
        /// All bindings name this.ViewModel as their explicit source, so BindingContext is not
        /// used; ViewModel must already exist when this constructor runs.
        /// </summary>
        public ParameterReadingDiagnosticsPage()
        {
            InitializeComponent();

            // Every binding sits in one try block, so if one throws, the bindings after it are
            // never set and the page opens partly empty; the only trace is the debug output.
            try
            {
                // Monitor connection status
                ConnectionStatusLabel.SetBinding(Label.TextProperty, new Binding(nameof(this.ViewModel.IsControllerConnected),
                   converter: new ConnectionStatusToStringConverter(),
                   converterParameter: new Tuple<string, string>("Disconnected", "Connected"),
                   source: this.ViewModel
                ));

                // Binding labels
                this.ControllerTypeLbl.SetBinding(Label.TextProperty, new Binding(nameof(this.ViewModel.ControllerType), source: this.ViewModel));
                // Dotted paths such as "CartParameter.CartName" are strings, not nameof, so
                // renaming a nested property breaks the binding silently at runtime rather than at
                // compile time. The label name and the bound property differ here, so check which
                // one is meant before editing.
                this.DeviceSerialNumberLbl.SetBinding(Label.TextProperty, new Binding("CartParameter.CartName", source: this.ViewModel));
                this.CartSerialNumberLbl.SetBinding(Label.TextProperty, new Binding("CartParameter.CartSerialNumber", source: this.ViewModel));
                // MasterKey and ControllerStoredKey both go through MasterKeyToHexConverter, so
                // the app-side key and the key stored on the controller are shown in the same
                // format and can be compared by eye.
                this.MasterKeyLbl.SetBinding(Label.TextProperty, new Binding("OperationModeManager.MasterKey",
                    converter: new MasterKeyToHexConverter(), source: this.ViewModel));
                this.MachineStatusMasterKeyLbl.SetBinding(Label.TextProperty, new Binding("OperationModeManager.ControllerStoredKey",
                   converter: new MasterKeyToHexConverter(), source: this.ViewModel));
                this.IsControllerMasterLbl.SetBinding(Label.TextProperty, new Binding("OperationModeManager.IsConnectedAsMaster", source: this.ViewModel));
                this.CurrentOperatingModeLbl.SetBinding(Label.TextProperty, new Binding("OperationModeManager.CurrentMode", source: this.ViewModel));
                this.WheelSpeedLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.WheelSpeedKPH", source: this.ViewModel));
                this.ForwardLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.WheelDirectionIsForward", source: this.ViewModel));
                this.RawForwardLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.WheelDirectionRaw", source: this.ViewModel));
                this.FilteredValueLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.WheelDirectionFiltered", source: this.ViewModel));
                this.CurrentSteerLockModeLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.SteerLockMode", source: this.ViewModel));
                this.CurrentSteerLockStateLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.SteerLockSmState", source: this.ViewModel));
                this.PTOSpeedLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.PTOSpeed", source: this.ViewModel));
                this.OdometerReadingLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.OdometerReadingKM", source: this.ViewModel));
                this.OnlineStatusLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.GPSOnlineStatus", source: this.ViewModel));
                this.AutoFoldFailLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.AutoFoldFail", source: this.ViewModel));
                this.MoistureSensorOnlineStatusLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.MoistureSensorOnlineStatus", source: this.ViewModel));
                this.CropMoistureLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.CropMoisture", source: this.ViewModel));
                this.CropTemperatureLbl.SetBinding(Label.TextProperty, new Binding("MachineStatusParameter.CropTemperature", source: this.ViewModel));
                // The converter parameter is built once, here, from the SelectedWeightUnit value
                // at construction time; a later change of unit does not update this dictionary. No
                // converter is set on these bindings, so the parameter is not read unless one is
                // added.
                this.TotalAvailableDataVolumeLbl.SetBinding(Label.TextProperty, new Binding(nameof(this.ViewModel.TotalAvailableDataVolume),
                    converterParameter: new Dictionary<string, string>()
                    {
                        [nameof(this.ViewModel.SelectedWeightUnit)] = this.ViewModel.SelectedWeightUnit,
                    },
                    mode: BindingMode.TwoWay, source: this.ViewModel));
                // Same pattern as the volume total: the unit is captured at construction, and
                // TwoWay mode has no effect on a Label's text, which the user cannot edit.
                this.TotalAvailableDataWeightLbl.SetBinding(Label.TextProperty, new Binding(nameof(this.ViewModel.TotalAvailableDataWeight),
                    converterParameter: new Dictionary<string, string>() { [nameof(this.ViewModel.SelectedWeightUnit)] = this.ViewModel.SelectedWeightUnit, },
                    mode: BindingMode.TwoWay, source: this.ViewModel));
                this.TotalOpenSeasonVolumeLbl.SetBinding(Label.TextProperty, new Binding(nameof(this.ViewModel.TotalOpenSeasonVolume),
                    converterParameter: new Dictionary<string, string>() { [nameof(this.ViewModel.SelectedWeightUnit)] = this.ViewModel.SelectedWeightUnit, },
                    mode: BindingMode.TwoWay, source: this.ViewModel));
                this.TotalOpenSeasonWeightLbl.SetBinding(Label.TextProperty, new Binding(nameof(this.ViewModel.TotalOpenSeasonWeight),
                    converterParameter: new Dictionary<string, string>() { [nameof(this.ViewModel.SelectedWeightUnit)] = this.ViewModel.SelectedWeightUnit, },
                    mode: BindingMode.TwoWay, source: this.ViewModel));
                this.TotalArchivedVolumeLbl.SetBinding(Label.TextProperty, new Binding(nameof(this.ViewModel.TotalArchivedVolume),
                    converterParameter: new Dictionary<string, string>() { [nameof(this.ViewModel.SelectedWeightUnit)] = this.ViewModel.SelectedWeightUnit, },
                    mode: BindingMode.TwoWay, source: this.ViewModel));
                this.TotalArchivedWeightLbl.SetBinding(Label.TextProperty, new Binding(nameof(this.ViewModel.TotalArchivedWeight),
                    converterParameter: new Dictionary<string, string>() { [nameof(this.ViewModel.SelectedWeightUnit)] = this.ViewModel.SelectedWeightUnit, },
                    mode: BindingMode.TwoWay, source: this.ViewModel));
                this.PoweredHourLbl.SetBinding(Label.TextProperty, new Binding("MachineHoursParameter.PoweredHours", source: this.ViewModel));
                this.TraveledHourLbl.SetBinding(Label.TextProperty, new Binding("MachineHoursParameter.TraveledHours", source: this.ViewModel));
                this.AugerHourLbl.SetBinding(Label.TextProperty, new Binding("MachineHoursParameter.AugerHours", source: this.ViewModel));
                // This path goes two levels deep; if Fold is null, the label stays empty and no
                // exception is thrown.
                this.FoldSensorErrorLbl.SetBinding(Label.TextProperty, new Binding("MachineSensorReadingParameter.Fold.ErrorStatus", source: this.ViewModel));

                Debug.WriteLine("Binding is Done");
            }
            catch(Exception ex)
            {
                // Only the message is written and the stack trace is lost; nothing shows on
                // screen, and output from Debug.WriteLine is dropped in release builds.
                Debug.WriteLine(ex.Message);
            }
        }
    }
}
