namespace TormeVan.Maui.Features.Diagnostics.Pages;

using TormeVan.Maui.Utils.Mvvm;

[XamlFilePath( "Features/Diagnostics/Pages/ParameterReadingDiagnosticsPage.xaml" )]
public partial class ParameterReadingDiagnosticsPage : BasePage
{
    /// <summary>
    /// Each binding is built once per type with Binding.Create over a typed lambda, so the path is
    /// checked at compile time instead of parsed from a string, and the static instances are shared
    /// by every page instance.
    /// </summary>
    private static readonly BindingBase FoldReversedBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.Reversed );
    /// <summary>
    /// The lambda runs through the whole chain from the view model to the sensor property, so a new
    /// MachineSensorReadingParameter or Fold object updates the bound control only if each step in
    /// the chain raises a property change.
    /// </summary>
    private static readonly BindingBase FoldVoltageBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.Voltage );
    private static readonly BindingBase FoldAbsoluteAngleBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.AbsoluteAngle );
    private static readonly BindingBase FoldCalibratedAngleBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.CalibratedAngle );
    private static readonly BindingBase FoldPositionBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.Position );
    private static readonly BindingBase FoldMinAngleBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.MinAngle );
    private static readonly BindingBase FoldMaxAngleBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Fold.MaxAngle );

    /// <summary>
    /// Gate has an ErrorStatus binding that Fold lacks, so the two sensor groups do not expose the
    /// same set of fields on this page.
    /// </summary>
    private static readonly BindingBase GateErrorStatusBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.ErrorStatus );
    private static readonly BindingBase GateReversedBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.Reversed );
    private static readonly BindingBase GateVoltageBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.Voltage );
    private static readonly BindingBase GateAbsoluteAngleBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.AbsoluteAngle );
    private static readonly BindingBase GateCalibratedAngleBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.CalibratedAngle );
    private static readonly BindingBase GatePositionBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.Position );
    private static readonly BindingBase GateMinAngleBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.MinAngle );
    private static readonly BindingBase GateMaxAngleBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Gate.MaxAngle );

    /// <summary>
    /// Pivot is bound only for ErrorStatus here; its other readings have no binding on this page.
    /// </summary>
    private static readonly BindingBase PivotErrorStatusBinding = Binding.Create( static ( ParameterReadingDiagnosticsPageViewModel viewModel ) => viewModel.MachineSensorReadingParameter.Pivot.ErrorStatus );
}
