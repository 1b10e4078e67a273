/*
 * Page that hands its view model and an empty string to the base page, then binds to it.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

public partial class UnloadSelectPage : BasePage
{
    public UnloadSelectPage(UnloadSelectPageViewModel vm) : base(vm, "")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
