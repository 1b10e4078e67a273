using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common.Enums;
using TormeVan.Common.Extensions;
using TormeVan.Common;
using TormeVan.Core;
using TormeVan.Farm.FarmObjects;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.TruckOperations.Pages;
public partial class TruckFormPage : BasePage
{
    /// <summary>
    /// Each helper returns a new Binding on every call because one Binding instance cannot be
    /// attached to more than one target property. The paths are plain strings resolved against the
    /// page's BindingContext at runtime. nameof only keeps the names in step with the view model;
    /// the compiler does not check that the context type matches.
    /// </summary>
    private static Binding ViewModelBinding(string property) => new(property);

    /// <summary>
    /// The dotted path re-resolves when TempTruck itself raises PropertyChanged, so replacing the
    /// whole temporary truck refreshes every field bound through this helper.
    /// </summary>
    private static Binding TempTruckBinding(string property) =>
        new($"{nameof(TruckFormPageViewModel.TempTruck)}.{property}");

    /// <summary>
    /// The same re-resolution applies here: swapping the UnitSettings instance updates the inner
    /// property bindings.
    /// </summary>
    private static Binding UnitSettingsBinding(string property) =>
        new($"{nameof(TruckFormPageViewModel.UnitSettings)}.{property}");

    // Header
    private static Binding EditModeBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.IsTruckEditMode));

    /// <summary>
    /// Binding the command lets its CanExecute state drive whether the delete control is enabled.
    /// </summary>
    private static Binding DeleteCommandBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.DeleteCommand));

    private static Binding DefaultTruckBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.IsDefault));

    // Accumulated load
    private static Binding AccumulatedVolumeBinding() => TempTruckBinding(nameof(Truck.AccumulatedVolumeBushels));

    private static Binding AccumulatedVolumeCapacityBinding() => TempTruckBinding(nameof(Truck.WeightCapacityKg));

    private static Binding AccumulatedWeightBinding() => TempTruckBinding(nameof(Truck.AccumulatedWeightKg));

    private static Binding AccumulatedWeightCapacityBinding() => TempTruckBinding(nameof(Truck.WeightCapacityKg));

    /// <summary>
    /// This binds only the override property, so the target updates when that property raises
    /// PropertyChanged, not when other unit settings change.
    /// </summary>
    private static Binding TruckUnitTypeBinding() => UnitSettingsBinding(nameof(IUnitSettings.TruckUnitTypeOverride));

    /// <summary>
    /// This binds the whole UnitSettings object, for example as a converter parameter or a second
    /// multi-binding input. A change inside the object does not refresh the target. Only assigning
    /// a new UnitSettings to the view model does.
    /// </summary>
    private static Binding AccumulatedUnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

    private static Binding ClearWeightCommandBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.ClearWeightCommand));

    // Name
    private static Binding EnterTruckNameCommandBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckNameCommand));

    /// <summary>
    /// The name is read from the temporary truck, so the edits shown here are those made to
    /// TempTruck.
    /// </summary>
    private static Binding TruckNameBinding() => TempTruckBinding(nameof(Truck.Name));

    private static Binding SingleTruckWeightAlarmBinding() =>
        ViewModelBinding(nameof(TruckFormPageViewModel.ShowOrHideSingleTruckWeightAlarm));

    // Capacity
    private static Binding EnterWeightCapacityCommandBinding() =>
        ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckWeightCapacityCommand));

    private static Binding WeightCapacityBinding() => TempTruckBinding(nameof(Truck.WeightCapacityKg));

    private static Binding WeightCapacityUnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

    // Alarm 1
    private static Binding EnterWeightAlarm1CommandBinding() =>
        ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckWeightAlarm1Command));

    private static Binding WeightAlarm1Binding() => TempTruckBinding(nameof(Truck.WeightAlarm1Kg));

    private static Binding WeightAlarm1UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

    private static Binding EnterVolumeAlarm1CommandBinding() =>
        ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckVolumeAlarm1Command));

    private static Binding VolumeAlarm1Binding() => TempTruckBinding(nameof(Truck.WeightAlarm1Kg));

    private static Binding VolumeAlarm1UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

    // Alarm 2
    private static Binding EnterWeightAlarm2CommandBinding() =>
        ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckWeightAlarm2Command));

    private static Binding WeightAlarm2Binding() => TempTruckBinding(nameof(Truck.WeightAlarm2Kg));

    private static Binding WeightAlarm2UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

    private static Binding EnterVolumeAlarm2CommandBinding() =>
        ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckVolumeAlarm2Command));

    private static Binding VolumeAlarm2Binding() => TempTruckBinding(nameof(Truck.WeightAlarm2Kg));

    private static Binding VolumeAlarm2UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

    // Alarm 3
    private static Binding EnterWeightAlarm3CommandBinding() =>
        ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckWeightAlarm3Command));

    private static Binding WeightAlarm3Binding() => TempTruckBinding(nameof(Truck.WeightAlarm3Kg));

    private static Binding WeightAlarm3UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

    private static Binding EnterVolumeAlarm3CommandBinding() =>
        ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckVolumeAlarm3Command));

    private static Binding VolumeAlarm3Binding() => TempTruckBinding(nameof(Truck.WeightAlarm3Kg));
}
