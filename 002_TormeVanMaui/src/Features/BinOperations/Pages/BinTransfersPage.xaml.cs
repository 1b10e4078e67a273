using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class BinTransfersPage : BasePage
{
	public BinTransfersPage(BinTransfersPageViewModel vm) : base(vm,"")
	{
		InitializeComponent();
        // Set after InitializeComponent so the XAML's bindings resolve against this view model.
        BindingContext = vm;
    }
}
