/*
 * Form page that passes its view model to the base page and binds it as the data source.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class BinFormPage : BasePage
{
    public BinFormPage(BinFormPageViewModel vm) : base(vm, "")
    {
        InitializeComponent();
        // Assigned after InitializeComponent, so bindings declared in the XAML resolve against
        // this view model.
        BindingContext = vm;
    }
}
