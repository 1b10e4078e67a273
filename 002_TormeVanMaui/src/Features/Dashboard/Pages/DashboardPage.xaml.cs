/*
 * Code-behind for the dashboard page, which shows the active truck's and active bin's weights,
 * volumes and capacities, the parent totals and the steer-lock controls. The constructor loads the
 * XAML and sets the view model as binding context. BindControls then wires each named control to a
 * path on DashboardPageViewModel, in most cases through unit-converting helpers that read the
 * value and write it back. Tapping the truck image opens a popup listing the view model's trucks.
 * The chosen truck is handed to the view model's select-truck command.
 */
using TormeVan.Common.Enums;
using RenviRio.Communication;
using Microsoft.Maui.Layouts;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using TormeVan.Core;

namespace TormeVan.Maui.Features.Dashboard.Pages;

/// <summary>
/// The main display.
/// </summary>
public partial class DashboardPage : BasePage
{
    /// <summary>
    /// The view model goes to the base with an empty string. InitializeComponent runs first so the
    /// named XAML controls exist before BindingContext is set and flows down to them.
    /// </summary>
    public DashboardPage(DashboardPageViewModel vm) : base(vm, "")
    {
        InitializeComponent();
        BindingContext = vm;
    }

    /// <summary>
    /// A hard cast, so it throws InvalidCastException if BindingContext is replaced by another
    /// type, and yields null if BindingContext is cleared.
    /// </summary>
    private DashboardPageViewModel ViewModel => (DashboardPageViewModel)BindingContext;

    // The truck popup offers the view model's trucks and marks its active one.
    private DashboardPageViewModel ActiveFarmObjects => ViewModel;

    /// <summary>
    /// This is an async void event handler, so an exception thrown by the popup or the command is
    /// not returned to any caller. The anchor is `sender as View`, which is null when the sender is
    /// not a View.
    /// </summary>
    private async void OnTruckImageTapped(object? sender, TappedEventArgs args)
    {
        // When there are no tap arguments, the handler returns and no popup opens.
        if (args == null)
            return;

        // The current ActiveTruck is passed as the preselected item. Picking an entry awaits
        // SelectTruckCommand with that truck, so the active truck changes in the view model rather
        // than on this page.
        await DisplayPopupItemSelectionAsync(
            sender as View,
            items: ActiveFarmObjects.Trucks,
            selectedItem: ActiveFarmObjects.ActiveTruck,
            onItemSelected: async (selectedTruck) => await ViewModel.SelectTruckCommand.ExecuteAsync(selectedTruck)
        );
    }

    /// <summary>
    /// Binds the controls on the View.
    /// </summary>
    protected override void BindControls()
    {
        // Accumulated weight.
        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects?.ActiveTruck?.AccumulatedWeightKg,
            (DashboardPageViewModel dashboardPageViewModel, double value) => { if (dashboardPageViewModel?.ActiveFarmObjects?.ActiveTruck is Truck truck) { truck.AccumulatedWeightKg = value; } },
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects.ActiveTruck,
            this.TruckAccumulatedWeightLabel);

        // This follows the same pattern as the binding above. The getter uses null-conditionals
        // and yields null when there is no active truck. The setter writes back only when an
        // active truck exists, so edits made with no truck are dropped. The three trailing lambdas
        // name each object on the path from the view model down to the truck.
        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects?.ActiveTruck?.WeightCapacityKg,
            (DashboardPageViewModel dashboardPageViewModel, double value) => { if (dashboardPageViewModel?.ActiveFarmObjects?.ActiveTruck is Truck truck) { truck.WeightCapacityKg = value; } },
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects.ActiveTruck,
            this.TruckWeightCapacityLabel);

        // The `!` on UnitSettings only silences the nullable warning and does not guard at
        // runtime. The 3 and the formatter that always returns an empty string are passed to the
        // helper as they stand.
        this.BindLabelWithUnits(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.UnitSettings,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.UnitSettings!.TruckUnitTypeOverride,
            this.TruckWeightCapacityUnitsLabel,
            3,
            _ => string.Empty);

        // The tap parameter follows TruckIsClearing, so the clear command receives the clearing
        // state as it is at the moment of the tap.
        this.TruckClearButton.Bind(MenuButton.TapCommandParameterProperty, (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.TruckIsClearing);

        // The clear pickers are shown only while CanClearTruck is true.
        this.ClearPickers.BindIsVisible((DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.CanClearTruck);

        // The binding targets the property by its nameof string, so renaming Command on MenuButton
        // would break it at runtime rather than at compile time.
        this.TruckClearButton.BindCommand(nameof(this.TruckClearButton.Command), (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ClearTruckCommand);

        // Accumulated volume.
        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects?.ActiveTruck?.AccumulatedVolumeBushels,
            (DashboardPageViewModel dashboardPageViewModel, double value) => { if (dashboardPageViewModel?.ActiveFarmObjects?.ActiveTruck is Truck truck) { truck.AccumulatedVolumeBushels = value; } },
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects.ActiveTruck,
            this.TruckAccumulatedVolumeLabel);

        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects?.ActiveTruck?.WeightCapacityKg,
            (DashboardPageViewModel dashboardPageViewModel, double value) => { if (dashboardPageViewModel?.ActiveFarmObjects?.ActiveTruck is Truck truck) { truck.WeightCapacityKg = value; } },
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects.ActiveTruck,
            this.TruckWeightCapacityLabel);

        // The parent totals live directly on the view model, so the view model is the only object
        // listed on the path. The setter assigns without any null guard.
        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ParentAccumulatedWeightKg,
            (DashboardPageViewModel dashboardPageViewModel, double value) => dashboardPageViewModel.ParentAccumulatedWeightKg = value,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            this.ParentTodaysGrossLabel);

        // The parent gross-capacity label is read and written through ParentWeightCapacityKg in
        // the same way as the parent total above.
        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ParentWeightCapacityKg,
            (DashboardPageViewModel dashboardPageViewModel, double value) => dashboardPageViewModel.ParentWeightCapacityKg = value,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            this.ParentTodaysGrossCapacityLabel);

        // The parent capacity units come from TruckUnitTypeOverride, the same setting the truck
        // units use, so the two labels change units together.
        this.BindLabelWithUnits(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.UnitSettings,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.UnitSettings!.TruckUnitTypeOverride,
            this.ParentWeightCapacityUnitLabel,
            3,
            _ => string.Empty);

        // Compartment entry.
        this.BindingsWithConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.HasCompartments,
            this.ManualCompartmentEntry,
            nameof(this.ManualCompartmentEntry.IsVisible));

        // Tap and long press on the same button run two separate view model commands.
        this.BinClearButton.Bind(MenuButton.TapCommandProperty, (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.SelectBinTappedCommand);
        // The long-press command is bound alongside the tap command, so one button drives both
        // bin-selection actions.
        this.BinClearButton.Bind(MenuButton.LongPressCommandProperty, (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.SelectBinLongPressedCommand);

        // With no active bin, the path yields null and the label receives null text.
        this.BinNameLabel.Bind(Label.TextProperty, (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects?.ActiveBin?.Name);

        // Bin Volume Warning Exceeded Label
        this.BinVolumeWarningExceededLabel.Bind(nameof(this.BinVolumeWarningExceededLabel.IsVisible), (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.BinVolumeWarningLimitExceeded);
        // The command is bound by its nameof property name, in the same way as the truck clear
        // button.
        this.WriteBinWarningButton.Bind(nameof(this.WriteBinWarningButton.Command), (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.SetBinLimitWarningValueCommand);

        // The steer-lock control's visibility follows VisibleSteerLockControl on the view model.
        this.SteerLockControl.BindIsVisible((DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.VisibleSteerLockControl);

        // Bin Accumulated weight.
        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects?.ActiveBin?.AccumulatedWeightKg,
            (DashboardPageViewModel dashboardPageViewModel, double value) => { if (dashboardPageViewModel?.ActiveFarmObjects?.ActiveBin is Bin bin) { bin.AccumulatedWeightKg = value; } },
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects.ActiveBin,
            this.BinTotalWeightLabel);

        // Like the truck bindings, the setter writes to the bin only when ActiveBin is a Bin, and
        // otherwise ignores the value.
        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects?.ActiveBin?.VolumeCapacityBushels,
            (DashboardPageViewModel dashboardPageViewModel, double value) => { if (dashboardPageViewModel?.ActiveFarmObjects?.ActiveBin is Bin bin) { bin.VolumeCapacityBushels = value; } },
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects.ActiveBin,
            this.BinWeightCapacityLabel);

        // Bin Accumulated volume.
        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects?.ActiveBin?.AccumulatedVolumeBushels,
            (DashboardPageViewModel dashboardPageViewModel, double value) => { if (dashboardPageViewModel?.ActiveFarmObjects?.ActiveBin is Bin bin) { bin.AccumulatedVolumeBushels = value; } },
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects.ActiveBin,
            this.BinVolumeLabel);

        // The capacity label reads and writes VolumeCapacityBushels on the active bin, guarded the
        // same way.
        this.BindingWithUnitConversion(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects?.ActiveBin?.VolumeCapacityBushels,
            (DashboardPageViewModel dashboardPageViewModel, double value) => { if (dashboardPageViewModel?.ActiveFarmObjects?.ActiveBin is Bin bin) { bin.VolumeCapacityBushels = value; } },
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ActiveFarmObjects.ActiveBin,
            this.BinCapacityLabel);

        // The bin labels use BinUnitTypeOverride, so their units can differ from the truck's.
        this.BindLabelWithUnits(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.UnitSettings,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.UnitSettings!.BinUnitTypeOverride,
            this.BinWeightCapacityUnitLabel,
            3,
            _ => string.Empty);

        // The button is enabled only while IsConnectedAsMaster is true.
        this.ChangeSteerLockModeButton.BindIsEnabled(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.IsConnectedAsMaster);

        // The command is bound through the named sourcePath argument, which is given as a typed
        // lambda rather than a string.
        this.ChangeSteerLockModeButton.BindCommand(
            sourcePath: (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.ChangeSteerLockModeCommand);

        // Two sources feed one visibility value. For example, forward = true with SteerLockMode at
        // its default (zero) value shows the box, while forward = false or any other mode hides
        // it. The `!` on MachineStatusParameter adds no runtime null check.
        this.SteerLockMode0HighlightBoxView.BindIsVisible(
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.MachineStatusParameter!.WheelDirectionIsForward,
            (DashboardPageViewModel dashboardPageViewModel) => dashboardPageViewModel.MachineStatusParameter!.SteerLockMode,
            (forwardIsTrue, steerLockMode) => forwardIsTrue && steerLockMode == default(SteerLockMode));
    }
}
