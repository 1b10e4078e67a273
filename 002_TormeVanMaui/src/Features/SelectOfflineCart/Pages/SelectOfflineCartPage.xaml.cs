/*
 * Builds the page from XAML, passes its injected view model and title to the base page, then binds
 * it.
 */
using TormeVan.Common;
using TormeVan.Maui.Features.SelectOfflineCart.Models;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.SelectOfflineCart.Pages;

public partial class SelectOfflineCartPage : BasePage
{
    public SelectOfflineCartPage(SelectOfflineCartPageViewModel vm) : base(vm, "Select Offline Cart")
    {
        InitializeComponent();
        // Bindings declared in the XAML resolve against this view model.
        BindingContext = vm;
    }
}
