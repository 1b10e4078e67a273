/*
 * A page whose view model exposes four generated commands, each navigating by page name through
 * the base class's NavigateAsync.
 */
using System.Reflection;
using TormeVan.Maui.Utils.Mvvm;
using CommunityToolkit.Mvvm.Input;

namespace TormeVan.Maui.Features.Controller.Pages;

public partial class ControllerPage : BasePage
{
    public ControllerPage(ControllerPageViewModel vm) : base(vm, "Controller")
    {
        InitializeComponent();
        // Bindings declared in the XAML resolve against the same view model passed to the base
        // constructor.
        BindingContext = vm;
    }
}

public partial class ControllerPageViewModel : BasePageViewModel
{
    public ControllerPageViewModel(BasePageService basePageService) : base(basePageService)
    { }

    /// <summary>
    /// The toolkit generates an async command property from each such method, e.g.
    /// NavigateToWifiSetupPageCommand.
    /// </summary>
    [RelayCommand]
    private async Task NavigateToWifiSetupPage()
    {
        await NavigateAsync(nameof(WifiSetupPage));
    }

    [RelayCommand]
    private async Task NavigateToReprogrammingPage()
    {
        // Unlike the other commands, this one also passes the assembly that defines this
        // instance's runtime type.
        await NavigateAsync(nameof(ReprogrammingPage), GetType().GetTypeInfo().Assembly);
    }

    [RelayCommand] 
    private async Task NavigateToSetLoggingPage()
    {
        await NavigateAsync(nameof(SetLoggingPage));
    }

    [RelayCommand]
    private async Task NavigateToRestoreControllerPage()
    {
        await NavigateAsync(nameof(RestoreControllerPage));
    }
}
