/*
 * Passes its injected view model and a fixed title to BasePage, then binds the page to that same
 * view model.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.About.Pages;

public partial class UpdateAndManualPage : BasePage
{
    public UpdateAndManualPage(UpdateAndManualPageViewModel vm) : base(vm, "Software Update & Manual")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
