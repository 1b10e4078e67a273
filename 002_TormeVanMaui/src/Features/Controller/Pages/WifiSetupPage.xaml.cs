/*
 * Hosts the Wifi setup view, titled through the base page and bound to its injected view model.
 */
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.Controller.Pages;

public partial class WifiSetupPage : BasePage
{
    public WifiSetupPage(WifiSetupPageViewModel vm) : base(vm, "Wifi Setup")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
