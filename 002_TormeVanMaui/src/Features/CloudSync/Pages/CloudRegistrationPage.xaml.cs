/*
 * Builds the page from an injected view model, passes it with the title-like text "Register" to
 * the base page, then binds it.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.CloudSync.Pages;

public partial class CloudRegistrationPage : BasePage
{
    public CloudRegistrationPage(CloudRegistrationPageViewModel vm) : base(vm, "Register")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
