using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace TormeVan.Maui.Features.Diagnostics.Pages;

public partial class ParameterReadingDiagnosticsPage : BasePage
{
    /// <summary>
    /// Page wiring only; the view model supplies data and logic, and "Parameters Readings" is
    /// passed as the title.
    /// </summary>
    public ParameterReadingDiagnosticsPage(ParameterReadingDiagnosticsPageViewModel vm) : base(vm, "Parameters Readings")
    {
        InitializeComponent();
        // Set after InitializeComponent so XAML bindings resolve against the injected view model.
        BindingContext = vm;
    }
}
