/*
 * Builds the page's XAML view and binds it to the constructor-supplied view model.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Controller.Pages;

public partial class ReprogrammingPage : BasePage
{
    public ReprogrammingPage(ReprogrammingPageViewModel vm) : base(vm, "Reprogramming")
    {
        InitializeComponent();
        // XAML bindings on this page resolve their paths against this view model.
        BindingContext = vm;
    }
}
