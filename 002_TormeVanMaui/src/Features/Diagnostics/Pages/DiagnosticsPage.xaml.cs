/*
 * Diagnostics page bound to its injected view model, whose two commands navigate by route name to
 * the send and parameter-reading diagnostics pages.
 */
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Diagnostics.Pages;

public partial class DiagnosticsPage
{
    public DiagnosticsPage(DiagnosticsPageViewModel vm) : base(vm, "Diagnostics")
    {
        InitializeComponent();
        // The same view model also goes to the base constructor; XAML bindings resolve against it.
        BindingContext = vm;
    }
}

public partial class DiagnosticsPageViewModel(BasePageService basePageService) : BasePageViewModel(basePageService)
{
    /// <summary>
    /// The toolkit generates a bindable NavigateToSendDiagnosticsPageCommand from this method.
    /// </summary>
    [RelayCommand]
    private async Task NavigateToSendDiagnosticsPage()
    {
        await NavigateAsync("SendDiagnosticsPage", null);
    }

    [RelayCommand]
    private async Task NavigateToParameterReadingDiagnosticsPage()
    {
        await NavigateAsync("ParameterReadingDiagnosticsPage", null);
    }
}
