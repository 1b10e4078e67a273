using Velmezo.SD7.App.Maui.Features.Diagnostics.ViewModels;

namespace Velmezo.SD7.App.Maui.Features.Main.ViewModels;

/// <summary>
/// The view models of the app's main sections, for pages made with a main view model.
/// </summary>
public class MainPageViewModel
{
    public MainPageViewModel(DiagnosticsPageViewModel diagnosticsPageViewModel)
    {
        DiagnosticsPageViewModel = diagnosticsPageViewModel;
    }

    public DiagnosticsPageViewModel DiagnosticsPageViewModel { get; }
}
