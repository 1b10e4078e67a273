/*
 * Page that hands its injected view model to BasePage and binds its XAML to it.
 */
using TormeVan.Maui.Features.FieldOperations.Pages;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class FarmFormPage : BasePage
{
	public FarmFormPage(FarmFormPageViewModel vm) : base(vm, "")
	{
		InitializeComponent();
		// Set after InitializeComponent, so the XAML-built controls bind to this view model.
		BindingContext = vm;
	}
}
