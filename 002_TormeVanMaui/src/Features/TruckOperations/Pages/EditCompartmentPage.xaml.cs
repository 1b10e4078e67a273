using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.TruckOperations.Pages;

public partial class EditCompartmentPage : BasePage
{
	/// <summary>
	/// Empty title passed to the base page; the screen shows no title.
	/// </summary>
	public EditCompartmentPage(EditCompartmentPageViewModel vm) : base(vm, "")
	{
		InitializeComponent();
		// Binding context set after InitializeComponent, so layout bindings resolve against vm.
		BindingContext = vm;
	}
}
