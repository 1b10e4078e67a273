/*
 * Creates the field form page, binding its injected view model after XAML loads.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class FieldFormPage : BasePage
{
    public FieldFormPage(FieldFormPageViewModel vm) : base(vm, "")
    {
        InitializeComponent();

        // Assigned after InitializeComponent, once the XAML-defined controls exist.
        BindingContext = vm;
    }
}
