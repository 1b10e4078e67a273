/*
 * Builds the page from its XAML markup and binds it to the view model passed into the constructor,
 * which the base page also receives.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

public partial class TruckloadSelectForUnloadPage : BasePage
{
    public TruckloadSelectForUnloadPage(TruckloadSelectForUnloadPageViewModel vm) : base(vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
