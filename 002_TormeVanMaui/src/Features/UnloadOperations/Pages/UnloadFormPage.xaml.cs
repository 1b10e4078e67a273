/*
 * Builds the unload form page, passing its view model to BasePage and binding the XAML to it.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

public partial class UnloadFormPage : BasePage
{
	public UnloadFormPage(UnloadFormPageViewModel vm) : base (vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
