using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.Diagnostics.Pages;

public partial class ParameterReadingDiagnosticsPage : BasePage
{
    /// <summary>
    /// These are expression-bodied properties, so every read builds a new binding object; caching
    /// one instance would share it across targets.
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
    /// This path goes one level deeper than the others, through Area, so a change notification on
    /// ActiveField or on Area must be raised for the acres to refresh.
    /// </summary>
    private static BindingBase ActiveFieldAreaAcresBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveField.Area.Acres);

    private static BindingBase ActiveTruckIdBinding =>
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.CurrentFieldCropParameter.ActiveTruck.Id);

    /// <summary>
    /// Reads the current truckload id from the truck, separate from the truck's own Id above.
    /// </summary>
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
}
