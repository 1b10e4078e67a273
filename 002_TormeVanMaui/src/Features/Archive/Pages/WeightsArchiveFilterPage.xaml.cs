/*
 * Builds the page from an injected view model, passing it to BasePage with an empty string, then
 * using it as the binding context.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Archive.Pages;

public partial class WeightsArchiveFilterPage : BasePage
{
    public WeightsArchiveFilterPage(WeightsArchiveFilterPageViewModel vm)
    : base(vm, "")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
