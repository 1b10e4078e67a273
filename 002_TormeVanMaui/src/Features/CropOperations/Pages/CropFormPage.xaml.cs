/*
 * Builds the page from XAML, passes the view model and an empty string to the base page, and binds
 * to it.
 */
using TormeVan.Maui.Utils;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.CropOperations.Pages;

public partial class CropFormPage : BasePage
{
    public CropFormPage( CropFormPageViewModel vm ) : base(vm, "")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
