using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.TruckOperations.Pages;

public partial class TruckFormPage : BasePage
{
	/// <summary>
	/// The view model is passed to BasePage along with an empty string.
	/// </summary>
	public TruckFormPage(TruckFormPageViewModel vm)  : base(vm, "")
	{
		InitializeComponent();
		// Setting the binding context after InitializeComponent lets the XAML bindings resolve
		// against vm.
		BindingContext = vm;
	}
}
