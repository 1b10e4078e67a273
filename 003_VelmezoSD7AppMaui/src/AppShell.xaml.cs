/*
 * Configures the app's Shell navigation: the constructor registers string routes for page types,
 * keeps the injected view model and binds the shell to it, and forwards Shell's navigating and
 * navigated events to that view model. Navigating is awaited after the base call; Navigated is
 * forwarded synchronously.
 */
using System.Diagnostics.CodeAnalysis;
using Velmezo.SD7.App.Maui.Features.About.Pages;
using Velmezo.SD7.App.Maui.Features.Calibration.Pages;
using Velmezo.SD7.App.Maui.Features.ManualControl.Pages;
using Velmezo.SD7.App.Maui.Features.Controller.Pages;
using Velmezo.SD7.App.Maui.Features.Dashboard.Pages;
using Velmezo.SD7.App.Maui.Features.Diagnostics.Pages;
using Velmezo.SD7.App.Maui.Features.General.Pages;
using Velmezo.SD7.App.Maui.Features.Presets.Pages;
using Microsoft.Maui.Controls;

namespace Velmezo.SD7.App.Maui;

public partial class AppShell : Shell
{
    private readonly AppShellViewModel _appShellViewModel;

    public AppShell(AppShellViewModel vm)
    {
        InitializeComponent();

        // Each name maps to a page type so that Shell.GoToAsync can resolve and create that page
        // from the route string.
        Routing.RegisterRoute("DashboardPage", typeof(DashboardPage));
        Routing.RegisterRoute("GeneralPage", typeof(GeneralPage));
        Routing.RegisterRoute("DiagnosticsPage", typeof(DiagnosticsPage));
        Routing.RegisterRoute("ManualControlPage", typeof(ManualControlPage));
        Routing.RegisterRoute("PresetsPage", typeof(PresetsPage));
        Routing.RegisterRoute("PresetsFormPage", typeof(PresetsFormPage));
        Routing.RegisterRoute("SendDiagnosticsPage", typeof(SendDiagnosticsPage));
        Routing.RegisterRoute("SoftwareUpdatePage", typeof(SoftwareUpdatePage));
        Routing.RegisterRoute("UpdateAndManualPage", typeof(UpdateAndManualPage));
        Routing.RegisterRoute("TermsAndConditionsPage", typeof(TermsAndConditionsPage));
        _appShellViewModel = vm;
        
        // Bindings declared in the shell's XAML resolve against the view model.
        BindingContext = vm;
    }
    
    /// <summary>
    /// Because this is async void, Shell does not wait for Navigating to finish, so the view model
    /// must cancel or defer the navigation through args before its first await.
    /// </summary>
    protected override async void OnNavigating(ShellNavigatingEventArgs args)
    {
        base.OnNavigating(args);
        if (_appShellViewModel != null)
        {
            await _appShellViewModel.Navigating(args);
        }
    }

    protected override void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);
        _appShellViewModel?.Navigated(args);
    }

    /// <summary>
    /// These overrides add no behavior beyond the base call.
    /// </summary>
    protected override void OnNavigatingFrom(NavigatingFromEventArgs args)
    {
        base.OnNavigatingFrom(args);
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }
}
