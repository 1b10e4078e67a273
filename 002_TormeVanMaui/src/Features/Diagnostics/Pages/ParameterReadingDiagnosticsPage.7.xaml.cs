using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.Features.Diagnostics.Pages;

public partial class ParameterReadingDiagnosticsPage : BasePage
{
    /// <summary>
    /// Each entry is a binding path resolved against the page's BindingContext, so the first
    /// segment must match a property name on the view model; nameof keeps that segment checked at
    /// compile time, but the dotted tail is plain text and a rename there fails silently at run
    /// time.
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
    /// Builds one label per path, in array order, so the screen order follows the array; reordering
    /// or adding a reading only needs an edit to the array.
    /// </summary>
    private static View CreateParameterReadingRows()
    {
        var layout = new VerticalStackLayout();
        foreach (var path in ParameterReadingPaths)
        {
            var label = new Label();
            // The path is passed as a string with no converter or format, so each label shows the
            // value's ToString(); an unresolved or null step in the path leaves the label empty
            // rather than throwing.
            label.SetBinding(Label.TextProperty, path);
            layout.Children.Add(label);
        }

        return layout;
    }
}
