/*
 * Builds a diagnostics page that shows controller, machine status, weight, angle sensor, farm
 * object, joystick and unload readings taken from a ParameterReadingDiagnosticsPageViewModel. The
 * constructor creates the XAML controls, makes the view model the BindingContext, and then wires
 * bindings in three styles. Named labels get string paths with the view model as explicit source.
 * Generated rows and the entries get sourceless string paths, and the sensor and farm object rows
 * get compiled lambda bindings; both of these resolve against the inherited BindingContext. Three
 * entries are bound two-way so typed text is written back, and every other entry is one-way.
 */
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Maui.Utils.Converters;
using System.Diagnostics;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.Xaml;

namespace TormeVan.Maui.Features.Diagnostics.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ParameterReadingDiagnosticsPage : BasePage
{
    /// <summary>
    /// Each binding is built with Binding.Create over a typed lambda, so the path is checked at
    /// compile time instead of parsed from a string; every read builds a new instance, as a binding
    /// serves one target.
    /// </summary>
    private static BindingBase FoldReversedBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.Reversed );
    /// <summary>
    /// Fold readings. This group has no ErrorStatus binding; the fold error status goes to
    /// FoldSensorErrorLbl in the constructor instead.
    /// </summary>
    private static BindingBase FoldVoltageBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.Voltage );
    private static BindingBase FoldAbsoluteAngleBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.AbsoluteAngle );
    private static BindingBase FoldCalibratedAngleBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.CalibratedAngle );
    private static BindingBase FoldPositionBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.Position );
    private static BindingBase FoldMinAngleBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.MinAngle );
    private static BindingBase FoldMaxAngleBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.MaxAngle );

    /// <summary>
    /// Gate readings start with ErrorStatus, so this group has eight bindings against the fold
    /// group's seven.
    /// </summary>
    private static BindingBase GateErrorStatusBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.ErrorStatus );
    private static BindingBase GateReversedBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.Reversed );
    private static BindingBase GateVoltageBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.Voltage );
    private static BindingBase GateAbsoluteAngleBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.AbsoluteAngle );
    private static BindingBase GateCalibratedAngleBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.CalibratedAngle );
    private static BindingBase GatePositionBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.Position );
    private static BindingBase GateMinAngleBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.MinAngle );
    private static BindingBase GateMaxAngleBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.MaxAngle );

    /// <summary>
    /// Pivot readings follow the same eight-property pattern as the gate group, from ErrorStatus
    /// through MaxAngle.
    /// </summary>
    private static BindingBase PivotErrorStatusBinding => Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Pivot.ErrorStatus );

    // Pivot angle sensor bindings
    private static BindingBase PivotReversedBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.Reversed);

    /// <summary>
    /// Each binding is a compiled expression, so the property path is checked at build time, and
    /// each read builds a new instance. The lambdas capture nothing, which is why they can be static.
    /// </summary>
    private static BindingBase PivotVoltageBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.Voltage);

    /// <summary>
    /// These pivot bindings are read only when the constructor passes them to AddReadingRows;
    /// declaring one without passing it shows nothing.
    /// </summary>
    private static BindingBase PivotAbsoluteAngleBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.AbsoluteAngle);

    private static BindingBase PivotCalibratedAngleBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.CalibratedAngle);

    private static BindingBase PivotPositionBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.Position);

    private static BindingBase PivotMinAngleBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.MinAngle);

    private static BindingBase PivotMaxAngleBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.MaxAngle);

    // Spout Z angle sensor bindings
    private static BindingBase SpoutZErrorStatusBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.ErrorStatus);

    /// <summary>
    /// SpoutZ readings repeat the pivot pattern but end with an extra StoredAngle binding, nine in
    /// total.
    /// </summary>
    private static BindingBase SpoutZReversedBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.Reversed);

    private static BindingBase SpoutZVoltageBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.Voltage);

    private static BindingBase SpoutZAbsoluteAngleBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.AbsoluteAngle);

    private static BindingBase SpoutZCalibratedAngleBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.CalibratedAngle);

    private static BindingBase SpoutZPositionBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.Position);

    private static BindingBase SpoutZMinAngleBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.MinAngle);

    private static BindingBase SpoutZMaxAngleBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.MaxAngle);

    /// <summary>
    /// StoredAngle appears only on SpoutZ among the four angle sensors, so it has no counterpart in
    /// the fold, gate or pivot groups.
    /// </summary>
    private static BindingBase SpoutZStoredAngleBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.StoredAngle);

    /// <summary>
    /// Farm object bindings read through CurrentFieldCropParameter, whose active crop, field and
    /// truck each expose an Id and a Name.
    /// </summary>
    private static BindingBase ActiveCropIdBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveCrop.Id);

    private static BindingBase ActiveCropNameBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveCrop.Name);

    private static BindingBase ActiveCropDensityBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveCrop.Density);

    private static BindingBase ActiveCropMoistureBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveCrop.Moisture);

    private static BindingBase ActiveCropTemperatureBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveCrop.Temperature);

    private static BindingBase ActiveFieldIdBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveField.Id);

    private static BindingBase ActiveFieldNameBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveField.Name);

    private static BindingBase ActiveFieldAccumulatedWeightKgBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveField.AccumulatedWeightKg);

    private static BindingBase ActiveFieldAccumulatedVolumeBushelsBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveField.AccumulatedVolumeBushels);

    /// <summary>
    /// This path goes one level deeper than the others, through the Area object to its Acres value.
    /// </summary>
    private static BindingBase ActiveFieldAreaAcresBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveField.Area.Acres);

    /// <summary>
    /// Active truck bindings: besides its own Id, the truck carries a TruckloadId, shown as a
    /// separate row.
    /// </summary>
    private static BindingBase ActiveTruckIdBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveTruck.Id);

    private static BindingBase ActiveTruckTruckloadIdBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveTruck.TruckloadId);

    private static BindingBase ActiveTruckNameBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveTruck.Name);

    private static BindingBase ActiveTruckWeightCapacityKgBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveTruck.WeightCapacityKg);

    private static BindingBase ActiveTruckAccumulatedWeightKgBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveTruck.AccumulatedWeightKg);

    private static BindingBase ActiveTruckAccumulatedVolumeBushelsBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveTruck.AccumulatedVolumeBushels);

    /// <summary>
    /// String paths for rows that have no compiled binding. Only the first segment is checked by
    /// nameof. The rest is looked up by name on the BindingContext at runtime, so a misspelt
    /// segment compiles and simply leaves its label without a value. The array order is the
    /// on-screen row order.
    /// </summary>
    private static readonly string[] ParameterReadingPaths =
    {
        nameof(ParameterReadingDiagnosticsPageViewModel.CurrentFieldCropParameter) + ".ActiveBin.Id",
        nameof(ParameterReadingDiagnosticsPageViewModel.CurrentFieldCropParameter) + ".ActiveBin.Name",
        nameof(ParameterReadingDiagnosticsPageViewModel.CurrentFieldCropParameter) + ".ActiveBin.VolumeCapacityBushels",
        nameof(ParameterReadingDiagnosticsPageViewModel.CurrentFieldCropParameter) + ".ActiveBin.AccumulatedWeightKg",
        nameof(ParameterReadingDiagnosticsPageViewModel.CurrentFieldCropParameter) + ".ActiveBin.AccumulatedVolumeBushels",
        nameof(ParameterReadingDiagnosticsPageViewModel.CurrentFieldCropParameter) + ".ActiveParentTruckloadId",
        nameof(ParameterReadingDiagnosticsPageViewModel.CurrentFieldCropParameter) + ".ActiveParentTruckId",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".JoystickError",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".AppJoystickConnected",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".XAxis",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".YAxis",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".ButtonAState",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".ButtonBState",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".ButtonCState",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".ButtonDState",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".ButtonEState",
        nameof(BasePageViewModel.JoystickStatusesParameter) + ".ButtonFState",
        nameof(ParameterReadingDiagnosticsPageViewModel.UnloadWeightChangeParameter) + ".WeightChangeState",
        nameof(ParameterReadingDiagnosticsPageViewModel.UnloadWeightChangeParameter) + ".UnloadEventMode",
        nameof(ParameterReadingDiagnosticsPageViewModel.UnloadWeightChangeParameter) + ".FilteredWeight",
        nameof(ParameterReadingDiagnosticsPageViewModel.UnloadWeightChangeParameter) + ".TopThresholdWeight",
        nameof(ParameterReadingDiagnosticsPageViewModel.UnloadWeightChangeParameter) + ".UnloadStartWeight",
        nameof(ParameterReadingDiagnosticsPageViewModel.UnloadWeightChangeParameter) + ".UnloadEndWeight",
        nameof(ParameterReadingDiagnosticsPageViewModel.UnloadWeightChangeParameter) + ".WeightUnloading",
        nameof(ParameterReadingDiagnosticsPageViewModel.UnloadWeightChangeParameter) + ".UnloadTotalWeight",
        nameof(ParameterReadingDiagnosticsPageViewModel.UnloadWeightChangeParameter) + ".ResidualWeightEstimate",
    };

    /// <summary>
    /// Makes one label per entry in ParameterReadingPaths. The bindings carry no source, so they
    /// resolve only after the returned layout is placed under an element whose BindingContext is
    /// the view model. An empty array would give an empty stack.
    /// </summary>
    private static View CreateParameterReadingRows()
    {
        // A VerticalStackLayout stacks the labels top to bottom in array order.
        var layout = new VerticalStackLayout();
        foreach (var path in ParameterReadingPaths)
        {
            // Each label shows only the bound value and has no caption, so its position is the
            // only thing that identifies the reading.
            var label = new Label();
            // Label.Text binds one-way by default, so these rows never write back to the view
            // model.
            label.SetBinding(Label.TextProperty, path);
            layout.Children.Add(label);
        }

        return layout;
    }

    /// <summary>
    /// Wiring order matters: the XAML controls must exist before SetBinding is called on them, and
    /// ViewModel must be non-null before any explicit-source binding reads it.
    /// </summary>
    public ParameterReadingDiagnosticsPage(ParameterReadingDiagnosticsPageViewModel vm) : base(vm, "Parameters Readings")
    {
        // Creates the named XAML elements such as ConnectionStatusLabel and the entries; before
        // this call those fields are null.
        InitializeComponent();
        // The generated rows, the entries and the compiled bindings all take their source from
        // this BindingContext, and the ViewModel property casts it back to the concrete view model
        // type.
        BindingContext = vm;

        // All bindings below name this.ViewModel as their explicit source, so ViewModel must already exist here.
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
            // These bindings fix Source to the view model read at construction, so they keep
            // showing it even if BindingContext is later replaced; the sourceless bindings would
            // follow the new context.
            this.DeviceSerialNumberLbl.SetBinding(Label.TextProperty, new Binding("CartParameter.CartName", source: this.ViewModel));
            this.CartSerialNumberLbl.SetBinding(Label.TextProperty, new Binding("CartParameter.CartSerialNumber", source: this.ViewModel));
            // The master key and the stored controller key each get their own
            // MasterKeyToHexConverter instance; the label shows the converter's output, not the
            // raw value.
            this.MasterKeyLbl.SetBinding(Label.TextProperty, new Binding("OperationModeManager.MasterKey",
                converter: new MasterKeyToHexConverter(), source: this.ViewModel));
            this.MachineStatusMasterKeyLbl.SetBinding(Label.TextProperty, new Binding("OperationModeManager.ControllerStoredKey",
               converter: new MasterKeyToHexConverter(), source: this.ViewModel));
            // OperationModeManager paths are resolved by name at runtime, like the other string
            // paths in this block.
            this.IsControllerMasterLbl.SetBinding(Label.TextProperty, new Binding("OperationModeManager.IsConnectedAsMaster", source: this.ViewModel));
            this.CurrentOperatingModeLbl.SetBinding(Label.TextProperty, new Binding("OperationModeManager.CurrentMode", source: this.ViewModel));
            // MachineStatusParameter readings: speed, direction in raw and filtered form, steer
            // lock, PTO speed, odometer, GPS and moisture sensor status, and crop moisture and
            // temperature.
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
            // The six totals bind straight to properties on the view model, not through a
            // parameter object, and each receives a dictionary keyed by the SelectedWeightUnit
            // property name.
            this.TotalAvailableDataVolumeLbl.SetBinding(Label.TextProperty, new Binding(nameof(this.ViewModel.TotalAvailableDataVolume),
                converterParameter: new Dictionary<string, string>()
                {
                    [nameof(this.ViewModel.SelectedWeightUnit)] = this.ViewModel.SelectedWeightUnit,
                },
                mode: BindingMode.TwoWay, source: this.ViewModel));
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
            // MachineHoursParameter supplies three counters: powered, traveled and auger hours.
            this.PoweredHourLbl.SetBinding(Label.TextProperty, new Binding("MachineHoursParameter.PoweredHours", source: this.ViewModel));
            this.TraveledHourLbl.SetBinding(Label.TextProperty, new Binding("MachineHoursParameter.TraveledHours", source: this.ViewModel));
            this.AugerHourLbl.SetBinding(Label.TextProperty, new Binding("MachineHoursParameter.AugerHours", source: this.ViewModel));
            // The fold sensor's error status is bound here with a string path, not as a compiled
            // row with the other fold readings.
            this.FoldSensorErrorLbl.SetBinding(Label.TextProperty, new Binding("MachineSensorReadingParameter.Fold.ErrorStatus", source: this.ViewModel));

            // Reached only when every SetBinding call in the block returned without throwing.
            Debug.WriteLine("Binding is Done");
        }
        catch(Exception ex)
        {
            // Any exception stops the remaining bindings in the block but not the constructor, so
            // bindings made before the failure stay and the generated rows below are still built.
            // Debug.WriteLine is compiled only into DEBUG builds, so release builds drop the
            // message.
            Debug.WriteLine(ex.Message);
        }

        // Content is replaced with a new layout; its sourceless labels pick up the page's
        // BindingContext through this parent.
        ParameterReadingRows.Content = CreateParameterReadingRows();
        // Entry bindings are sourceless too, so they resolve against the same BindingContext set
        // above.
        ApplyParameterReadingBindings();
        // Passes the 32 angle sensor bindings, fold through SpoutZ. Each property read yields a
        // new binding, so no instance is shared between labels, and the argument order is the row
        // order.
        AddReadingRows(SensorReadingsLayout, FoldReversedBinding, FoldVoltageBinding, FoldAbsoluteAngleBinding, FoldCalibratedAngleBinding,
            FoldPositionBinding, FoldMinAngleBinding, FoldMaxAngleBinding, GateErrorStatusBinding, GateReversedBinding, GateVoltageBinding,
            GateAbsoluteAngleBinding, GateCalibratedAngleBinding, GatePositionBinding, GateMinAngleBinding, GateMaxAngleBinding,
            PivotErrorStatusBinding, PivotReversedBinding, PivotVoltageBinding, PivotAbsoluteAngleBinding, PivotCalibratedAngleBinding,
            PivotPositionBinding, PivotMinAngleBinding, PivotMaxAngleBinding, SpoutZErrorStatusBinding, SpoutZReversedBinding,
            SpoutZVoltageBinding, SpoutZAbsoluteAngleBinding, SpoutZCalibratedAngleBinding, SpoutZPositionBinding, SpoutZMinAngleBinding,
            SpoutZMaxAngleBinding, SpoutZStoredAngleBinding);
        // Passes 16 farm object bindings: five for the crop, five for the field and six for the
        // truck, shown in this order.
        AddReadingRows(FarmObjectReadingsLayout, ActiveCropIdBinding, ActiveCropNameBinding, ActiveCropDensityBinding,
            ActiveCropMoistureBinding, ActiveCropTemperatureBinding, ActiveFieldIdBinding, ActiveFieldNameBinding,
            ActiveFieldAccumulatedWeightKgBinding, ActiveFieldAccumulatedVolumeBushelsBinding, ActiveFieldAreaAcresBinding,
            ActiveTruckIdBinding, ActiveTruckTruckloadIdBinding, ActiveTruckNameBinding, ActiveTruckWeightCapacityKgBinding,
            ActiveTruckAccumulatedWeightKgBinding, ActiveTruckAccumulatedVolumeBushelsBinding);
    }

    /// <summary>
    /// The cast throws InvalidCastException if BindingContext holds another type. It yields null if
    /// BindingContext is null, and then the member access that follows fails.
    /// </summary>
    private ParameterReadingDiagnosticsPageViewModel ViewModel => (ParameterReadingDiagnosticsPageViewModel)BindingContext;

    /// <summary>
    /// Binds the named entries by string path with no explicit source; every entry is one-way
    /// except the three that go through BindEditable.
    /// </summary>
    private void ApplyParameterReadingBindings()
    {
        BindReading(this.MachineSensorReadingParameterWheelSpeedPPREntry, "MachineSensorReadingParameter.WheelSpeedPPR");
        BindReading(this.MachineSensorReadingParameterWheelRadiusEntry, "MachineSensorReadingParameter.WheelRadius");
        // This entry shows PTOShaftPPR from MachineSensorReadingParameter; the binding is defined
        // by the path, not by the entry's name.
        BindReading(this.MachineSensorReadingParameterSpinnerShaftPPREntry, "MachineSensorReadingParameter.PTOShaftPPR");
        BindReading(this.MerlinWeightParameterCartWeightEntry, "MerlinWeightParameter.CartWeight");
        BindReading(this.MerlinWeightParameterEmaWeightEntry, "MerlinWeightParameter.EmaWeight");
        // This value comes from VelmezoSavedProperties rather than MerlinWeightParameter and is
        // two-way, so text typed here is written back to that property.
        BindEditable(this.MerlinWeightParameterZeroTarePointValueEntry, "VelmezoSavedProperties.ZeroTarePointValue");
        BindReading(this.MerlinWeightParameterAxleWeightEntry, "MerlinWeightParameter.AxleWeight");
        // Load cells 1 to 5 are shown, in order, in the auger loadbin, front tower, left axle,
        // right axle and rear tower entries.
        BindReading(this.MerlinWeightParameterAugerLoadbinEntry, "MerlinWeightParameter.Loadcell1Weight");
        BindReading(this.MerlinWeightParameterFrontTowerEntry, "MerlinWeightParameter.Loadcell2Weight");
        BindReading(this.MerlinWeightParameterLeftAxleEntry, "MerlinWeightParameter.Loadcell3Weight");
        BindReading(this.MerlinWeightParameterRightAxleEntry, "MerlinWeightParameter.Loadcell4Weight");
        BindReading(this.MerlinWeightParameterRearTowerEntry, "MerlinWeightParameter.Loadcell5Weight");
        BindReading(this.MerlinWeightParameterLastUnloadEntry, "MerlinWeightParameter.LastUnloadWeight");
        BindReading(this.MerlinWeightParameterLastUnloadTimeEntry, "MerlinWeightParameter.LastUnloadTime");
        BindReading(this.MerlinWeightParameterMerlin1OnlineEntry, "MerlinWeightParameter.Merlin1Online");
        BindReading(this.MerlinWeightParameterMerlin2OnlineEntry, "MerlinWeightParameter.Merlin2Online");
        // The reversed flags for all five load cells are read from MachineStatusParameter,
        // although the entries sit with the weight readings.
        BindReading(this.MerlinWeightParameterLoadcell1ReversedEntry, "MachineStatusParameter.Loadcell1Reversed");
        BindReading(this.MerlinWeightParameterLoadcell2ReversedEntry, "MachineStatusParameter.Loadcell2Reversed");
        BindReading(this.MerlinWeightParameterLoadcell3ReversedEntry, "MachineStatusParameter.Loadcell3Reversed");
        BindReading(this.MerlinWeightParameterLoadcell4ReversedEntry, "MachineStatusParameter.Loadcell4Reversed");
        BindReading(this.MerlinWeightParameterLoadcell5ReversedEntry, "MachineStatusParameter.Loadcell5Reversed");
        BindReading(this.MerlinWeightParameterLoadBalanceEntry, "MerlinWeightParameter.LoadBalance");
        BindReading(this.MerlinWeightParameterOverloadedStateEntry, "MerlinWeightParameter.OverloadedState");
        BindReading(this.MerlinWeightParameterLoadcell1ErrorEntry, "MerlinWeightParameter.Loadcell1Error");
        BindReading(this.MerlinWeightParameterLoadcell2ErrorEntry, "MerlinWeightParameter.Loadcell2Error");
        BindReading(this.MerlinWeightParameterLoadcell3ErrorEntry, "MerlinWeightParameter.Loadcell3Error");
        BindReading(this.MerlinWeightParameterLoadcell4ErrorEntry, "MerlinWeightParameter.Loadcell4Error");
        BindReading(this.MerlinWeightParameterLoadcell5ErrorEntry, "MerlinWeightParameter.Loadcell5Error");
        // The cart GUID and the active data container Id are editable. Two-way writes go to the
        // last object in each path, so that object must be non-null and its property must have a
        // setter.
        BindEditable(this.CurrentFieldCropInfoParameterCartGuidEntry, "CurrentFieldCropParameter.CartGuid");
        BindEditable(this.CurrentFieldCropInfoParameterDataContainerGuidEntry, "CurrentFieldCropParameter.ActiveDataContainer.Id");
    }

    /// <summary>
    /// Entry.Text binds two-way by default, so OneWay is set explicitly to keep anything typed into
    /// a reading field from reaching the view model.
    /// </summary>
    private static void BindReading(Entry entry, string path)
    {
        entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.OneWay));
    }

    /// <summary>
    /// Two-way binding pushes the view model value into the entry and sends each text change back
    /// along the same path.
    /// </summary>
    private static void BindEditable(Entry entry, string path)
    {
        entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.TwoWay));
    }

    /// <summary>
    /// One label per compiled binding, in the order given.
    /// </summary>
    private static void AddReadingRows(Layout layout, params BindingBase[] bindings)
    {
        // An empty bindings array adds nothing. Each binding is applied to exactly one label,
        // which matches the fresh instance each property read returns.
        foreach (var binding in bindings)
        {
            var label = new Label();
            // No source is given, so the compiled lambda runs against the BindingContext that the
            // label inherits once it is under the page.
            label.SetBinding(Label.TextProperty, binding);
            layout.Children.Add(label);
        }
    }
}
