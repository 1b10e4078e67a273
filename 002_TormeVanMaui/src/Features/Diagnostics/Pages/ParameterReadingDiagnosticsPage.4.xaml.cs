using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TormeVan.Maui.Features.Diagnostics.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ParameterReadingDiagnosticsPage : BasePage
{
    // Pivot angle sensor bindings
    private static readonly BindingBase PivotReversedBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.Reversed);

    /// <summary>
    /// Each binding is a static, compiled expression, so the property path is checked at build time
    /// and one instance is shared by every page instance. The lambdas capture nothing, which is why
    /// they can be static.
    /// </summary>
    private static readonly BindingBase PivotVoltageBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.Voltage);

    /// <summary>
    /// Absolute and calibrated angles come through separate bindings, so the page can show both the
    /// raw sensor angle and the calibrated one side by side.
    /// </summary>
    private static readonly BindingBase PivotAbsoluteAngleBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.AbsoluteAngle);

    private static readonly BindingBase PivotCalibratedAngleBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.CalibratedAngle);

    private static readonly BindingBase PivotPositionBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.Position);

    private static readonly BindingBase PivotMinAngleBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.MinAngle);

    private static readonly BindingBase PivotMaxAngleBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.Pivot.MaxAngle);

    // Spout Z angle sensor bindings
    private static readonly BindingBase SpoutZErrorStatusBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.ErrorStatus);

    /// <summary>
    /// The spout Z group mirrors the pivot group with two extra readings, error status and stored
    /// angle. A field added to one group has no counterpart in the other unless it is added there
    /// too.
    /// </summary>
    private static readonly BindingBase SpoutZReversedBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.Reversed);

    private static readonly BindingBase SpoutZVoltageBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.Voltage);

    private static readonly BindingBase SpoutZAbsoluteAngleBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.AbsoluteAngle);

    private static readonly BindingBase SpoutZCalibratedAngleBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.CalibratedAngle);

    private static readonly BindingBase SpoutZPositionBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.Position);

    private static readonly BindingBase SpoutZMinAngleBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.MinAngle);

    private static readonly BindingBase SpoutZMaxAngleBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.MaxAngle);

    /// <summary>
    /// Every binding walks the path through MachineSensorReadingParameter to Pivot or SpoutZ. If
    /// the view model swaps that object, it must raise change notification at that level, or the
    /// page keeps showing the old readings.
    /// </summary>
    private static readonly BindingBase SpoutZStoredAngleBinding =
        BindingBase.Create(static (ParameterReadingDiagnosticsPageViewModel vm) => vm.MachineSensorReadingParameter.SpoutZ.StoredAngle);
}
