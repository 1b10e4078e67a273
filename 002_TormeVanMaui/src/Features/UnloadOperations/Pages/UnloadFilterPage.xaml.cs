/*
 * Builds the unload filter screen, giving its view model and the "Select Filter" title to the base
 * page, then binding the XAML to that view model.
 */
using CommunityToolkit.Maui.Views;
using TormeVan.Common;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;
public partial class UnloadFilterPage : BasePage
{
    public UnloadFilterPage(UnloadFilterPageViewModel vm)
        : base(vm, "Select Filter")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
