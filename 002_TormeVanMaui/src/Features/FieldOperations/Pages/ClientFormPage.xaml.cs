/*
 * Page code-behind that hands its view model to the base page, builds the XAML, then binds to it.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class ClientFormPage : BasePage
{ 
    public ClientFormPage(ClientFormPageViewModel vm) : base(vm)
    {
        InitializeComponent();

        // XAML bindings on this page read from this view model.
        BindingContext = vm; 
    } 
}
