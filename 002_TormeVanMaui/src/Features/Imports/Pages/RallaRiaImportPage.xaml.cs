/*
 * Hands the injected view model and a name to the base page, then binds the page to it.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Imports.Pages;

public partial class RallaRiaImportPage : BasePage
{
    public RallaRiaImportPage(RallaRiaImportPageViewModel vm) : base(vm, "RallaRia")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
