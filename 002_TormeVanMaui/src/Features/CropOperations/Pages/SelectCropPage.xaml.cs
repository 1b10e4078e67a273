/*
 * Page that loads its XAML layout and binds it to the injected view model.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.CropOperations.Pages;

public partial class SelectCropPage : BasePage
{

	public SelectCropPage(SelectCropPageViewModel vm) : base(vm, "")
    {
        InitializeComponent();
        // XAML bindings resolve against the same view model given to the base page.
        BindingContext = vm;
    }
}
