/*
 * Builds the truck selection page from its view model, passing an empty string to the base page.
 */
using TormeVan.Farm.FarmObjects;

using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Converters;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.TruckOperations.Pages;

public partial class SelectTruckPage : BasePage
{
    public SelectTruckPage(SelectTruckPageViewModel vm) : base(vm, "")
    {
        InitializeComponent();
        // Bindings in the page's markup resolve against this view model.
        BindingContext = vm;
    }
}
